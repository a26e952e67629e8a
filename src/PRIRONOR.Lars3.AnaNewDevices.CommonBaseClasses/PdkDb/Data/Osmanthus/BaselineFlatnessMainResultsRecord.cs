/*
 * Declares a base main-result record carrying an overall EStatus, and a baseline-flatness variant
 * adding maximum deviation and limit, each paired with its own unit field.
 */
using System.Xml.Serialization;
using log4net;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Osmanthus
{
    public interface IMainResultsRecord : IGenericRecord, IXmlSerializable
    {
        EStatus overall_status { get; set; }
    }

    public interface IBaselineFlatnessMainResultsRecord : IMainResultsRecord, IGenericRecord, IXmlSerializable
    {
        decfloat max_deviation { get; set; }
        EOsmanthusCommonUnit max_deviation_unit { get; set; }

        decfloat limit { get; set; }
        EOsmanthusCommonUnit limit_unit { get; set; }
    }
}
