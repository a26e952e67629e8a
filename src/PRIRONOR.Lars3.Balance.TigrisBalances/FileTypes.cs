/*
 * Declares BridgeAudit as the only file type the file-download feature offers for these balances;
 * each read returns a new one-element array.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.FileDownload;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
   public class FileTypes : IFileTypes, IUniqueExtension
   {
      public IEnumerable<FileType> SupportedFileTypes
      {
         get
         {
            return new[]
            {
               FileType.BridgeAudit,
            };
         }
      }
   }
}
