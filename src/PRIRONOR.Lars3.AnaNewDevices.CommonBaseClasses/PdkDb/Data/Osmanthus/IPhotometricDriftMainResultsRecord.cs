/*
 * Declares the photometric drift main-result record: measured drift, duration as a short, and
 * limit, each paired with a unit, plus the inherited overall status.
 */
using System.Xml.Serialization;
using log4net;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Osmanthus
{
    public interface IPhotometricDriftMainResultsRecord : IMainResultsRecord, IGenericRecord, IXmlSerializable
    {
        decfloat photometric_drift { get; set; }
        EOsmanthusCommonUnit photometric_drift_unit { get; set; }
        short duration { get; set; }
        EOsmanthusCommonUnit duration_unit { get; set; }
        decfloat limit { get; set; }
        EOsmanthusCommonUnit limit_unit { get; set; }
    }
}
