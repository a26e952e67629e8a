using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses.Executor;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula
{
    /// <summary>
    /// The service methods the Cellula runs for the tests of this tool, and the addresses of the
    /// device properties the tool reads and writes.
    /// </summary>
    public class CellulaConstants
    {
        #region Methods

        /// <summary>
        /// The method that runs a test on the device. A performance test counts the PVK test slide in
        /// the device six times and writes one result file per count (SANCACDPVKSlide_0.xml to _5.xml);
        /// every other test writes one result file.
        /// </summary>
        public static Dictionary<CellulaTest, string> MethodName { get; } =
            new Dictionary<CellulaTest, string>
            {
                { CellulaTest.Concentration_1_Test, "SANCACDPVK1" },
                { CellulaTest.Concentration_2_Test, "SANCACDPVK2" },
                { CellulaTest.Concentration_3_Test, "SANCACDPVK3" },
                { CellulaTest.Concentration_4_Test, "SANCACDPVK4" },
                { CellulaTest.Concentration_5_Test, "SANCACDPVK5" },
                { CellulaTest.Concentration_6_Test, "SANCACDPVK6" },
                { CellulaTest.UsbCPortCheck, "SANCACDFTUSB" },
                { CellulaTest.WiFiModuleCheck, "SANCACDFTWIFI" },
                { CellulaTest.RfidReaderCheck, "SANCACDFTRFID" },
                { CellulaTest.AdapterDetectionCheck, "SANCACDFTADAPT" },
                { CellulaTest.SampleCarrierDetection, "SANCACDFTCARR" },
                { CellulaTest.MicroscopeSensorCleanlinessCheck, "SANCACDFTCLEAN" },
                { CellulaTest.BatteryStateReadout, "SANCACDFTBATT" },
                { CellulaTest.FanCheck, "SANCACDFTFAN" },
                { CellulaTest.MemoryAvailabilityCheck, "SANCACDFTMEM" },
                { CellulaTest.MicroscopeSensorCheck, "SANCACDFTSENS" },
                { CellulaTest.LightSourceCheck, "SANCACDFTLIGHT" },
                { CellulaTest.StatusLightTest, "SANCACDFTSTAT" },
            };

        #endregion

        #region Property addresses

        public static string LastServiceDatePropertyAddress => "Service.LastDate";
        public static string NextServiceDatePropertyAddress => "Service.NextDate";
        public static string SetToShippingModePropertyAddress => "Service.ShippingMode";

        public static string FreeMemoryAvailableAddress => "Statistics.Memory.Free";
        public static string TotalMemoryAvailableAddress => "Statistics.Memory.Total";
        public static string NumberOfMeasurementsStoredAddress => "Statistics.Measurements.Stored";
        public static string TotalNumberMeasurementAddress => "Statistics.Measurements.Total";
        public static string TotalWorkingTimeOfBatteryAddress => "Statistics.Battery.WorkingTime";
        public static string TotalWorkingTimeOfDeviceAddress => "Statistics.Device.WorkingTime";
        public static string TotalNumberOfFullChargingCyclesAddress => "Statistics.Battery.FullChargingCycles";

        public static string SWApplicationVersionCellCountAndViabilityAddress => "Setup.Plugin.CellCountAndViability.ApplicationVersion";
        public static string SWApplicationVersionCellCountAddress => "Setup.Plugin.CellCount.ApplicationVersion";
        public static string SWAlgoVersionCellCountAndViabilityAddress => "Setup.Plugin.CellCountAndViability.AlgorithmVersion";
        public static string SWAlgoVersionCellCountAddress => "Setup.Plugin.CellCount.AlgorithmVersion";
        public static string SWPlatformVersionAddress => "Setup.Device.PlatformVersion";

        #endregion
    }
}
