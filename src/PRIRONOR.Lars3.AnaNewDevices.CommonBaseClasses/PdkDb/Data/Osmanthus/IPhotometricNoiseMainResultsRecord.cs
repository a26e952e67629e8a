/*
 * Declares the photometric noise main-result record: duration, wavelength, measured noise and
 * limit, each paired with an EOsmanthusCommonUnit field, plus the overall status inherited from
 * IMainResultsRecord.
 */
using System.Xml.Serialization;
using log4net;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Osmanthus
{
    public interface IPhotometricNoiseMainResultsRecord : IMainResultsRecord, IGenericRecord, IXmlSerializable
    {
        short duration { get; set; }
        EOsmanthusCommonUnit duration_unit { get; set; }
        decfloat wavelength { get; set; }
        EOsmanthusCommonUnit wavelength_unit { get; set; }
        decfloat photometric_noise { get; set; }
        EOsmanthusCommonUnit photometric_noise_unit { get; set; }
        decfloat limit { get; set; }
        EOsmanthusCommonUnit limit_unit { get; set; }
    }
}
