/*
 * Supplies preparation file signatures as string pairs; as a plain sequence, keys may repeat.
 */
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.Preparation
{
  public interface IPreparationFileList
  {
    IEnumerable<KeyValuePair<string, string>> FileSignatures { get; }
  }
}
