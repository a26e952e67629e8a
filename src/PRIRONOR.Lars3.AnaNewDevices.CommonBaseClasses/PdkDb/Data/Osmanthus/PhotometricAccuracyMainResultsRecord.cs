using System.Xml.Serialization;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Osmanthus
{
}
