/*
 * Carries a device name, operating hours and operating cycles as plain settable strings.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.HomeActivity
{
    public class InMotionPxDeviceStatistic
    {
        public string DeviceName { get; set; }
        public string OperatingHours { get; set; }
        public string OperatingCycles { get; set; }
    }
}
