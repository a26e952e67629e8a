/*
 * One row of the reset-statistics table: display strings for name, cycles and hours, the device id
 * used when resetting, and a Clear flag that notifies observers when set.
 */
using inMotionService;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.ResetPxStatistics
{
    public class InMotionPxDeviceStatistic : ObservableObject
    {
        private bool clear;
        public string DeviceName { get; set; }
        public string OperatingHours { get; set; }
        public EInMotionErrorSource DeviceId { get; set; }
        public bool Clear
        {
            get { return clear; }
            set { clear = value;
                RaisePropertyChanged("Clear");
            }
        }

        public string OperatingCycles { get; set; }
    }
}
