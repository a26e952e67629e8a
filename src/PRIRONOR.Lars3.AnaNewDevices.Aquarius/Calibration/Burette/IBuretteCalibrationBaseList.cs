/*
 * Burette calibration test list that names the test type used at each of the 10, 50 and 100
 * percent volumes.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.Burette
{
    public interface IBuretteCalibrationBaseList : ITestList, IUniqueExtension
    {
        AquariusTest TenPercentTestType { get; }
        AquariusTest FiftyPercentTestType { get; }
        AquariusTest OneHundredPercentTestType { get; }
    }
}
