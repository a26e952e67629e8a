/*
 * The partial volumes of 10, 50 and 100 percent.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    public enum PartialVolume
    {
        TenPercent,
        FiftyPercent,
        OneHundredPrecent
    }
}
