/*
 * Exposes one certificate value as a string-keyed pair holding an untyped object.
 */
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.TestEquipmentData
{
  public interface ICertificateInfo
  {
    KeyValuePair<string, object> XmlValue { get; }
  }
}
