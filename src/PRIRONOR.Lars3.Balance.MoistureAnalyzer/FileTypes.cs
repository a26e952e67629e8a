/*
 * Lists charge data and usage statistics as the only supported file types, building a new array on
 * each read.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.FileDownload;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    public class FileTypes : IFileTypes, ISharedExtension
    {
        public IEnumerable<FileType> SupportedFileTypes
        {
            get
            {
                return new[]
                {
                    FileType.ChargeData,
                    FileType.UsageStatistics
                };
            }
        }
    }
}
