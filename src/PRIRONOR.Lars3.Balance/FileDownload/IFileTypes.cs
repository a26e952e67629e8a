using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.FileDownload
{
    /// <summary>
    /// The file types a balance family accepts for download; the first is selected by default.
    /// </summary>
    public interface IFileTypes
    {
        IEnumerable<FileType> SupportedFileTypes { get; }
    }
}
