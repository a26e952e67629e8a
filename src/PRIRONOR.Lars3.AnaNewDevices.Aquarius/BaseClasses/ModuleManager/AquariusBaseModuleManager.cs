using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleTestSettings;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager
{
    /// <summary>
    /// Base of the Aquarius module managers: lists the modules as <see cref="BaseModuleManager"/>
    /// does and hands out the settings a test of a module sends to the device.
    /// </summary>
    public abstract class AquariusBaseModuleManager : BaseModuleManager, IAquariusBaseModuleManager
    {
        /// <summary>
        /// Gets the settings of a test: the input record and limits of the module's tests and
        /// calibrations. Tests of the main device and the terminal take no settings (null).
        /// </summary>
        /// <param name="testType">The test to run.</param>
        /// <param name="serialNumber">The serial number of the module the test runs on.</param>
        /// <returns>The settings, or null when the test takes none.</returns>
        public virtual IModuleTestSettings GetModuleTestSettings(AquariusTest testType, string serialNumber)
        {
            switch (testType)
            {
                case AquariusTest.DDriveFunctionalTest:
                case AquariusTest.DDriveAdjustment:
                case AquariusTest.MovePiston:
                case AquariusTest.PistonForce:
                case AquariusTest.PistonStroke:
                case AquariusTest.DDriveRfidV1:
                case AquariusTest.DDriveRfid:
                case AquariusTest.LockingMechanism:
                case AquariusTest.PistonHomePositionAdjustment:
                case AquariusTest.SpindleCompensationV2Adjustment:
                case AquariusTest.PistonForceV2Adjustment:
                    return new DDriveTestSettings(serialNumber, testType);
                case AquariusTest.DDriveCalibration:
                case AquariusTest.CalibrateDDrive65mm:
                case AquariusTest.CalibrateDDrive40mm:
                    return new DDriveCalibrationSettings(serialNumber, testType);
                case AquariusTest.BuretteFunctionalTest:
                case AquariusTest.RinseBurette:
                case AquariusTest.BuretteRfid:
                    return new BuretteTestSettings(serialNumber, testType);
                case AquariusTest.BuretteCalibration:
                case AquariusTest.CalibrateBurette10Percent:
                case AquariusTest.CalibrateBurette50Percent:
                case AquariusTest.CalibrateBurette100Percent:
                case AquariusTest.CalibrateReferenceBurette10Percent:
                case AquariusTest.CalibrateReferenceBurette50Percent:
                case AquariusTest.CalibrateReferenceBurette100Percent:
                case AquariusTest.CalibrateISOBurette10Percent:
                case AquariusTest.CalibrateISOBurette50Percent:
                case AquariusTest.CalibrateISOBurette100Percent:
                    return new BuretteCalibrationSettings(serialNumber, testType);
                case AquariusTest.DSensFunctionalTest:
                case AquariusTest.DSensAdjustment:
                case AquariusTest.SensorCommunication:
                case AquariusTest.SensorFunctional:
                case AquariusTest.SensorCable:
                case AquariusTest.SensorCableAdditional:
                case AquariusTest.PolarizedSensorAdjustment:
                    return new DSensTestSettings(serialNumber, testType);
                case AquariusTest.DSensCalibration:
                case AquariusTest.CalibrateDSens:
                    return new DSensCalibrationSettings(serialNumber, testType);
                case AquariusTest.DPump:
                case AquariusTest.FillAndDrain:
                case AquariusTest.DPumpFunctionalTest:
                    return new DPumpTestSettings(serialNumber, testType);
                case AquariusTest.GeneratorElectrodeInterface:
                case AquariusTest.GeneratorElectrodeInterfaceSingleModule:
                case AquariusTest.GeneratorElectrodeFunctional:
                case AquariusTest.GeneratorElectrodeFunctionalTest:
                case AquariusTest.GeneratorInterfaceCable:
                    return new GeneratorElectrodeTestSettings(serialNumber, testType);
                case AquariusTest.GeneratorInterfaceAdjustment:
                case AquariusTest.GeneratorElectrodeAdjustment:
                    return new GeneratorInterfaceAdjustmentSettings(serialNumber, testType);
                case AquariusTest.CalibrateGeneratorInterface:
                case AquariusTest.GeneratorInterfaceCalibration:
                    return new GeneratorInterfaceCalibrationSettings(serialNumber, testType);
                default:
                    return null;
            }
        }
    }
}
