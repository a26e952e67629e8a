using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.FileDownload;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The files of the laboratory balance that can be downloaded from the service database: its
    /// device configuration (by serial number), cell data (by cell id) and analog PCB data.
    /// </summary>
    public class FileTypes : IFileTypes, IUniqueExtension
    {
        public IEnumerable<FileType> SupportedFileTypes
        {
            get
            {
                return new[]
                {
                    FileType.DeviceConfigurationFile,
                    FileType.CellDataFile,
                    FileType.AnalogPcbDataFile
                };
            }
        }
    }
}
