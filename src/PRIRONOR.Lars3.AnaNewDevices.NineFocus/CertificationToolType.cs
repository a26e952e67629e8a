/*
 * Lists kinds of certification tool, with Unknown and None as the first two values.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus
{
    public enum CertificationToolType
    {
        Unknown,
        None,
        CertifiedDigitalVoltmeter,
        CertifiedTemperatureResistor,
        MeterCalibrationKit,
        CertifiedConductivityResistor,
        SevenConductivityIsfetKit
    }
}
