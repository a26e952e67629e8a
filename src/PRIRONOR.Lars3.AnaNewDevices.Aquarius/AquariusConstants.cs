/*
 * Holds the fixed strings of the Aquarius service tool: entity ids for the test definition, module
 * names, CSV export headers, dotted property addresses in the device's system tree, calibration
 * record file names, and model and module display names. Fixed addresses are expression-bodied
 * properties. Addresses for numbered modules come from methods that insert the module number into
 * the path. Enum-keyed lookups are dictionaries built anew on each read. Besides the constants,
 * the class shares mutable state through the public static model fields and name arrays:
 * AquariusModelType reads the model fields at call time, while EvaModelNames copies them once
 * during static initialization.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using System.Collections.Generic;
using System.IO;

using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius
{
    /// <summary>
    /// Every member is static, so callers use it through its type name; the class itself is not
    /// static, so instances can be created, but they carry no state.
    /// </summary>
    public class AquariusConstants
    {
        #region Names for Entities in test definition

        // Identifier for entity DefineModules
        public const string DefineModulesTableId = "DefineModulesData";

        /// <summary>
        /// Each value here equals its field name, so editing a value changes the entity key while
        /// every reference through the field still compiles.
        /// </summary>
        public const string EvaTerminalTests = "EvaTerminalTests";
        public const string EvaMainBoardInterfaceTests = "EvaMainBoardInterfaceTests";
        public const string EvaDeviceBoardInterfaceTests = "EvaDeviceBoardInterfaceTests";
        public const string CoulometerBoardInterfaceTests = "CoulometerBoardInterfaceTests";
        public const string EvaInternalStirrerTests = "EvaInternalStirrerTests";
        public const string EvaSensorCableTests = "EvaSensorCableTests";
        public const string EvaSensorCableAdditionalTests = "EvaSensorCableAdditionalTests";

        // dDrive
        public const string DDriveCheck = "DDriveCheck";
        /// <summary>
        /// The dDrive has two entity ids here, a general check and a piston-stroke entry, unlike
        /// the single check kept for the burette and dPump.
        /// </summary>
        public const string DDrivePistonStroke = "DDrivePistonStroke";

        // dSens
        public const string DSensSensorCommunicationTest = "DSensSensorCommunicationTest";
        /// <summary>
        /// The sensor module is called DSens in these ids, but in the system-tree addresses below
        /// its branch is "Sensor".
        /// </summary>
        public const string DSensPolarizedSensorFunctionalTest = "DSensPolarizedSensorFunctionalTest";

        // Burette
        public const string BuretteCheck = "DBuretteCheck";

        // dPump
        public const string DPumpCheck = "DPumpCheck";

        // Generator Electrode
        public const string EvaGeneratorElectrodeInterfaceTest = "EvaGeneratorElectrodeInterfaceTest";
        /// <summary>
        /// EvaGeneratorElectrodeInterfaceTest and GeneratorElectrodeInterfaceTest differ only by
        /// the prefix, yet they are separate keys, so using one for the other refers to a different
        /// entity.
        /// </summary>
        public const string EvaGeneratorInterfaceCableTest = "EvaGeneratorInterfaceCableTest";
        public const string GeneratorElectrodeFunctionalTest = "GeneratorElectrodeFunctionalTest";
        public const string GeneratorElectrodeInterfaceTest = "GeneratorElectrodeInterfaceTest";


        /// <summary>
        /// Unlike the entries around it, this id is not tied to any one module.
        /// </summary>
        public const string Adjustment = "Adjustment";

        /// <summary>
        /// These name measuring equipment rather than tests; like the test ids, each value equals
        /// its field name.
        /// </summary>
        public const string SensorInterfaceTester = "SensorInterfaceTester";
        public const string Micrometer = "Micrometer";
        public const string MicrometerAdapter = "MicrometerAdapter";
        public const string ForceTestTool = "ForceTestTool";
        public const string HomePositionTool = "HomePositionTool";
        public const string DigitalMultimeter = "DigitalMultimeter";
        public const string ResistorAdapterBox = "ResistorAdapterBox";
        public const string GeneratorInterfaceTester = "GeneratorInterfaceTester";

        // Terminal
        public const string TouchFunctionalityWorks = "TouchFunctionalityWorks";
        /// <summary>
        /// Terminal check results are named as statements, and each value is that statement word
        /// for word.
        /// </summary>
        public const string DisplayWorksWithoutErrors = "DisplayWorksWithoutErrors";
        public const string StatusLightWorks = "StatusLightWorks";

        // Main device
        public const string NoExcessiveNoise = "NoExcessiveNoise";

        /// <summary>
        /// Main device results use the same statement form as the terminal checks.
        /// </summary>
        public const string LeakageTestSuccessful = "LeakageTestSuccessful";
        public const string ValveTestSuccessful = "ValveTestSuccessful";
        public const string FillAndDrainTestSuccessful = "FillAndDrainTestSuccessful";

        // Cleaning
        public const string MainDeviceCleaning = "MainDeviceCleaning";
        /// <summary>
        /// There is one cleaning entry per module: main device, dDrive, dSens, burette, dPump and
        /// generator electrode.
        /// </summary>
        public const string DDriveCleaning = "DDriveCleaning";
        public const string DSensCleaning = "DSensCleaning";
        public const string BuretteCleaning = "BuretteCleaning";
        public const string DPumpCleaning = "DPumpCleaning";
        public const string GeneratorElectrodeCleaning = "GeneratorElectrodeCleaning";

        // Visual checks        
        public const string MainDeviceVisualChecks = "MainDeviceVisualChecks";
        /// <summary>
        /// The visual checks cover the same six modules as the cleaning entries, one for one and in
        /// the same order.
        /// </summary>
        public const string DDriveVisualChecks = "DDriveVisualChecks";
        public const string DSensVisualChecks = "DSensVisualChecks";
        public const string BuretteVisualChecks = "BuretteVisualChecks";
        public const string DPumpVisualChecks = "DPumpVisualChecks";
        public const string GeneratorElectrodeVisualChecks = "GeneratorElectrodeVisualChecks";

        #endregion

        // Module Names
        public const string MainDevice = "MainDevice";
        /// <summary>
        /// This module list has five entries and no burette, although burette ids appear among the
        /// entities and in the ModuleInfo labels.
        /// </summary>
        public const string DDrive = "DDrive";
        public const string DPump = "DPump";
        public const string DSens = "DSens";
        public const string GeneratorElectrode = "GeneratorElectrode";

        // CSV Export - Export file headers
        public const string AsFound = "AsFound";
        /// <summary>
        /// These headers are the two states, AsFound and AsLeft, used in the CSV export.
        /// </summary>
        public const string AsLeft = "AsLeft";

        // CSV Export - Export file headers per module
        public const string Adj = "Adj";
        /// <summary>
        /// These per-module header parts come in pairs, each with a "Repeat" form: Adj with
        /// RepeatAdj and AfterAdj with RepeatAfterAdj.
        /// </summary>
        public const string RepeatAdj = "RepeatAdj";
        public const string AfterAdj = "AfterAdj";
        public const string RepeatAfterAdj = "RepeatAfterAdj";
        public const string Summary = "Summary";

        // Module Information ExportBaseClass
        public const string ModuleInfoEva = "Instrument";
        /// <summary>
        /// These are readable labels that differ from the module names above: DPump appears as
        /// "Pump", DSens as "Sensor" and the generator interface as "Coulometer Board". A string
        /// comparison between the two sets therefore does not match.
        /// </summary>
        public const string ModuleInfoTerminal = "Terminal";
        public const string ModuleInfoDDrive = "dDrive";
        public const string ModuleInfoBurette = "Burette";
        public const string ModuleInfoDPump = "Pump";
        public const string ModuleInfoDSens = "Sensor";
        public const string ModuleInfoGeneratorElectrode = "Generator Electrode";
        public const string ModuleInfoGeneratorInterface = "Coulometer Board";

        #region Addresses of Properties in System tree

        // Device configuration       
        public static string MainDeviceSerialNumberPropertyAddress => "Setup.Device.InstrumentSNR";
        /// <summary>
        /// The instrument type and serial number exist both under Setup.Device and under
        /// Service.Paired. These are separate nodes, so reading one does not read the other.
        /// </summary>
        public static string MainDeviceInstrumentTypePropertyAddress => "Setup.Device.InstrumentType";
        public static string MainDeviceFirmwareVersionPropertyAddress => "Setup.Device.InstrumentFW";
        public static string InstrumentTypeFactoryPropertyAddress => "Service.Paired.InstrumentType";
        public static string InstrumentSnrFactoryPropertyAddress => "Service.Paired.InstrumentSNR";

        /// <summary>
        /// The terminal serial number sits beside the instrument's under Setup.Device, with no
        /// module index.
        /// </summary>
        public static string TerminalSnrPropertyAddress => "Setup.Device.TerminalSNR";

        // Service configuration
        public static string LastServiceDatePropertyAddress => "Service.LastDate";
        /// <summary>
        /// The service values are single leaves under the Service branch, with no index.
        /// </summary>
        public static string NextServiceDatePropertyAddress => "Service.NextDate";
        public static string ServiceLifePropertyAddress => "Service.ServiceLife";
        public static string ServiceContactPropertyAddress => "Service.Contact";

        // Counters
        public static string LabXPropertyAddress => "Counters.LabX";
        /// <summary>
        /// Minimum and maximum temperatures are separate leaves for the terminal and the main
        /// board; the board segment is spelled "Mainboard".
        /// </summary>
        public static string TerminalMinTempPropertyAddress => "Counters.Terminal.MinTemp";
        public static string TerminalMaxTempPropertyAddress => "Counters.Terminal.MaxTemp";
        public static string MainBoardMinTempPropertyAddress => "Counters.Mainboard.MinTemp";
        public static string MainBoardMaxTempPropertyAddress => "Counters.Mainboard.MaxTemp";
        public static string PowerOnOffPropertyAddress => "Counters.PowerOnOff";
        public static string StripPrinterPropertyAddress => "Counters.StripPrinter";

        // Modules   
        public static string DDriveNumberPropertyAddress => "Device.DDrive.Number";
        /// <summary>
        /// These count addresses use tree branch names that differ from the module constants: DSens
        /// is "Sensor", DPump is "Pump" and the generator electrode is "CoulometerElectrode". The
        /// numbered getters below use the same branches with the number added.
        /// </summary>
        public static string BuretteNumberPropertyAddress => "Device.Burette.Number";
        public static string DSensNumberPropertyAddress => "Device.Sensor.Number";
        public static string DPumpNumberPropertyAddress => "Device.Pump.Number";
        public static string GeneratorElectrodeNumberPropertyAddress => "Device.CoulometerElectrode.Number";
        public static string MagneticStirrerRotationNumberPropertyAddress => "Device.MagStirrer.RotationNumber";
        /// <summary>
        /// The magnetic stirrer values take no index, unlike the numbered modules.
        /// </summary>
        public static string MagneticStirrerUsageTimePropertyAddress => "Device.MagStirrer.UsageTime";

        public static string InitialOperationPropertyAddress => "Service.InitialOperation";
        /// <summary>
        /// FactoryReset is a single top-level segment with no dot, unlike every other address here.
        /// </summary>
        public static string FactoryResetPropertyAddress => "FactoryReset";

        /// <summary>
        /// Each value is a module name, a space and "AsLeft Summary", as in "MainDevice" + " " +
        /// "AsLeft Summary". They are separate literals, so changing one does not change the
        /// others.
        /// </summary>
        public static string AsLeftSummary => "AsLeft Summary";
        public static string MainDeviceAsLeftSummary => "MainDevice AsLeft Summary";
        public static string GeneratorElectrodeAsLeftSummary => "GeneratorElectrode AsLeft Summary";

        #endregion

        /// <summary>
        /// This is rebuilt on every access and reads EvaV1 to EvaC3 at that moment, because those
        /// are writable static fields. None maps to an empty string.
        /// </summary>
        public static Dictionary<AquariusModel, string> AquariusModelType =>
            new Dictionary<AquariusModel, string>
            {
                { AquariusModel.None, "" },
                { AquariusModel.EvaV1, EvaV1},
                { AquariusModel.EvaV3, EvaV3 },
                { AquariusModel.EvaC1, EvaC1 },
                { AquariusModel.EvaC3, EvaC3 }
            };

        /// <summary>
        /// A new dictionary is built on each read. Several tests share one method name: Terminal
        /// and TerminalV2, SensorCable and SensorCableAdditional, both dDrive calibrations, all
        /// nine burette calibrations, and both generator electrode interface tests. So the map
        /// cannot be reversed to find a single test. Reading a test missing from the map through
        /// the indexer throws KeyNotFoundException; TryGetValue returns false instead.
        /// </summary>
        public static Dictionary<AquariusTest, string> MethodName =>
            new Dictionary<AquariusTest, string>
            {
               { AquariusTest.InternalStirrer, "SANTiEVAFTSTIR" },
               { AquariusTest.Usb, "SANTiEVAFTUSB" },
               { AquariusTest.SensorInput, "SANTiEVAFTSENS" },
               { AquariusTest.EthernetInterface, "SANTiEVAFTLAN" },
               { AquariusTest.PowerSupply, "SANTiEVAFTPow" },
               { AquariusTest.Terminal, "SANTiEVAFTTERM" },
               { AquariusTest.ActorBus, "SANTiEVAFTACT" },

               { AquariusTest.MovePiston, "SANTidDrFTMP" },
               { AquariusTest.PistonForce, "SANTidDrFTPF" },
               { AquariusTest.PistonStroke, "SANTidDrFTPS" },
               { AquariusTest.DDriveRfid, "SANTidDrFTRFID" },
               { AquariusTest.LockingMechanism, "SANTidDrFTLOCK" },

               { AquariusTest.RinseBurette, "SANTiBurFTRNSS" },
               { AquariusTest.BuretteRfid, "SANTiBurFTRFID" },

               { AquariusTest.SensorCommunication, "SANTidSeFTCOM" },
               { AquariusTest.SensorFunctional, "SANTidSeFTPol" },
               { AquariusTest.SensorCable, "SANTidSeFTCbl" },
               { AquariusTest.SensorCableAdditional, "SANTidSeFTCbl" },
               { AquariusTest.PolarizedSensorAdjustment, "SANTidSeAdjPol" },

               { AquariusTest.PistonHomePositionAdjustment, "SANTidDrAdjHom" },
               { AquariusTest.CalibrateDDrive65mm, "SANTidDrCePC"},
               { AquariusTest.CalibrateDDrive40mm, "SANTidDrCePC"},

               { AquariusTest.CalibrateDSens, "SANTidSeCePolC" },

               { AquariusTest.CalibrateBurette10Percent, "SANTiBurCeBCS" },
               { AquariusTest.CalibrateBurette50Percent, "SANTiBurCeBCS" },
               { AquariusTest.CalibrateBurette100Percent, "SANTiBurCeBCS" },
               { AquariusTest.CalibrateReferenceBurette10Percent, "SANTiBurCeBCS" },
               { AquariusTest.CalibrateReferenceBurette50Percent, "SANTiBurCeBCS" },
               { AquariusTest.CalibrateReferenceBurette100Percent, "SANTiBurCeBCS" },
               { AquariusTest.CalibrateISOBurette10Percent, "SANTiBurCeBCS" },
               { AquariusTest.CalibrateISOBurette50Percent, "SANTiBurCeBCS" },
               { AquariusTest.CalibrateISOBurette100Percent, "SANTiBurCeBCS" },

               { AquariusTest.GeneratorElectrodeInterface, "SANTiCouFTGen"},
               { AquariusTest.GeneratorElectrodeInterfaceSingleModule, "SANTiCouFTGen"},
               { AquariusTest.GeneratorElectrodeFunctional, "SANTiCouFTEle"},
               { AquariusTest.GeneratorInterfaceAdjustment, "SANTiCouAdjGen"},
               { AquariusTest.CalibrateGeneratorInterface, "SANTiCouCeGen"},
               { AquariusTest.GeneratorInterfaceCable, "SANTiCouFTCbl"},

               { AquariusTest.TerminalV2, "SANTiEVAFTTERM" },

               { AquariusTest.FillAndDrain, "SANTidPKFTpd" },

               { AquariusTest.SpindleCompensationV2Adjustment, "SANTidDrAdjPS" },
               { AquariusTest.PistonForceV2Adjustment, "SANTidDrAdjPF" },
            };

        #region AddressesForDDriveProperties

        /// <summary>
        /// Only numbers 1 and 2 are keys, and their values equal what
        /// GetDDriveSerialNumberPropertyAddress returns for them. The indexer throws for 3, while
        /// the method builds an address for any number.
        /// </summary>
        public static Dictionary<int, string> DDriveSerialNumber =>
            new Dictionary<int, string>
            {
                { 1, "Device.DDrive1.SerialNumber" },
                { 2, "Device.DDrive2.SerialNumber" },
            };

        /// <summary>
        /// The number is inserted as given, with no range check: 3 gives
        /// "Device.DDrive3.SerialNumber" and -1 gives "Device.DDrive-1.SerialNumber". The other
        /// numbered getters in this class follow the same pattern.
        /// </summary>
        public static string GetDDriveSerialNumberPropertyAddress(int dDriveNumber) => $"Device.DDrive{dDriveNumber}.SerialNumber";

        public static string GetDDriveIdPropertyAddress(int dDriveNumber) => $"Device.DDrive{dDriveNumber}.Id";

        /// <summary>
        /// The piston and valve counters each have a move (stroke) leaf and a blocked leaf under
        /// the same numbered dDrive branch.
        /// </summary>
        public static string GetDDrivePistonStrokeCounterPropertyAddress(int dDriveNumber) => $"Device.DDrive{dDriveNumber}.PistonStrokeCounter";

        public static string GetDDrivePistonBlockedCounterPropertyAddress(int dDriveNumber) => $"Device.DDrive{dDriveNumber}.PistonBlockedCounter"; 

        public static string GetDDrivePistonMotorCounterPropertyAddress(int dDriveNumber) => $"Device.DDrive{dDriveNumber}.PistonMotorCounter";

        public static string GetDDriveValveMoveCounterPropertyAddress(int dDriveNumber) => $"Device.DDrive{dDriveNumber}.ValveMoveCounter";

        public static string GetDDriveValveBlockedCounterPropertyAddress(int dDriveNumber) => $"Device.DDrive{dDriveNumber}.ValveBlockedCounter";

        /// <summary>
        /// Here the high-temperature marker is a suffix after the counter name, giving
        /// PistonStrokeCounterHighTemp, and not a separate path segment.
        /// </summary>
        public static string GetDDrivePistonStrokeHighTempCounterPropertyAddress(int dDriveNumber) => $"Device.DDrive{dDriveNumber}.PistonStrokeCounterHighTemp";

        /// <summary>
        /// Each dDrive holds three adjustment leaves: piston force, spindle compensation and piston
        /// home.
        /// </summary>
        public static string GetDDrivePistonForceAdjustmentPropertyAddress(int dDriveNumber) => $"Device.DDrive{dDriveNumber}.PistonForceAdjustment";

        public static string GetDDriveSpindleCompensationAdjustmentPropertyAddress(int dDriveNumber) => $"Device.DDrive{dDriveNumber}.SpindleCompensationAdjustment";

        public static string GetDDrivePistonHomeAdjustmentPropertyAddress(int dDriveNumber) => $"Device.DDrive{dDriveNumber}.PistonHomeAdjustment";

        #endregion AddressesForDDriveProperties

        #region AddressesForBuretteProperties

        /// <summary>
        /// The burette getters build "Device.Burette{n}." plus a leaf. Several leaf names match the
        /// dDrive counters, so only the branch tells them apart.
        /// </summary>
        public static string GetBuretteSerialNumberPropertyAddress(int buretteNumber) => $"Device.Burette{buretteNumber}.SerialNumber";

        public static string GetBuretteVolumePropertyAddress(int buretteNumber) => $"Device.Burette{buretteNumber}.Volume";

        public static string GetBuretteValveMoveCounterPropertyAddress(int buretteNumber) => $"Device.Burette{buretteNumber}.ValveMoveCounter";

        public static string GetBuretteValveBlockedCounterPropertyAddress(int buretteNumber) => $"Device.Burette{buretteNumber}.ValveBlockedCounter";

        public static string GetBurettePistonStrokeCounterPropertyAddress(int buretteNumber) => $"Device.Burette{buretteNumber}.PistonStrokeCounter";

        public static string GetBurettePistonBlockedCounterPropertyAddress(int buretteNumber) => $"Device.Burette{buretteNumber}.PistonBlockedCounter";

        #endregion AddressesForBuretteProperties

        #region AddressesForDSensProperties

        /// <summary>
        /// The sensor getters build "Device.Sensor{n}", although the method names say DSensor.
        /// </summary>
        public static string GetDSensorSerialNumberPropertyAddress(int dSensorNumber) => $"Device.Sensor{dSensorNumber}.SerialNumber";

        public static string GetDSensorActiveTimePropertyAddress(int dSensorNumber) => $"Device.Sensor{dSensorNumber}.ActiveTime";

        /// <summary>
        /// The four Dac leaves pair offset and gain for IPol and UPol.
        /// </summary>
        public static string GetDSensorDacAdjOffsetIPolPropertyAddress(int dSensorNumber) => $"Device.Sensor{dSensorNumber}.DacAdjOffsetIPol";

        public static string GetDSensorDacAdjGainIPolPropertyAddress(int dSensorNumber) => $"Device.Sensor{dSensorNumber}.DacAdjGainIPol";

        public static string GetDSensorDacAdjOffsetUPolPropertyAddress(int dSensorNumber) => $"Device.Sensor{dSensorNumber}.DacAdjOffsetUPol";

        public static string GetDSensorDacAdjGainUPolPropertyAddress(int dSensorNumber) => $"Device.Sensor{dSensorNumber}.DacAdjGainUPol";

        /// <summary>
        /// The four Adc leaves pair offset and gain for Umeas and Imeas.
        /// </summary>
        public static string GetDSensorAdcOffsetUmeasPropertyAddress(int dSensorNumber) => $"Device.Sensor{dSensorNumber}.AdcOffsetUmeas";

        public static string GetDSensorAdcGainUmeasPropertyAddress(int dSensorNumber) => $"Device.Sensor{dSensorNumber}.AdcGainUmeas";

        public static string GetDSensorAdcOffsetImeasPropertyAddress(int dSensorNumber) => $"Device.Sensor{dSensorNumber}.AdcOffsetImeas";

        public static string GetDSensorAdcGainImeasPropertyAddress(int dSensorNumber) => $"Device.Sensor{dSensorNumber}.AdcGainImeas";

        #endregion AddressesForDSensProperties

        #region AddressesForDPumpProperties

        /// <summary>
        /// The pump getters use the "Device.Pump{n}" branch.
        /// </summary>
        public static string GetDPumpSerialNumberPropertyAddress(int dPumpNumber) => $"Device.Pump{dPumpNumber}.SerialNumber"; 

        /// <summary>
        /// Takes no number and returns the same string as DPumpNumberPropertyAddress, so the two
        /// are interchangeable.
        /// </summary>
        public static string GetDPumpNumber() => $"Device.Pump.Number";

        /// <summary>
        /// Unlike the other getters, these pump methods lack the PropertyAddress suffix, but they
        /// still return addresses in the same form.
        /// </summary>
        public static string GetDPumpPumpCounter(int dPumpNumber) => $"Device.Pump{dPumpNumber}.PumpCounter";

        public static string GetDPumpDrainCounter(int dPumpNumber) => $"Device.Pump{dPumpNumber}.DrainCounter";

        /// <summary>
        /// The time leaves come as pairs for pumping and draining, each with a current value and a
        /// maximum.
        /// </summary>
        public static string GetDPumpPumpTime(int dPumpNumber) => $"Device.Pump{dPumpNumber}.PumpTime";

        public static string GetDPumpDrainTime(int dPumpNumber) => $"Device.Pump{dPumpNumber}.DrainTime";

        public static string GetDPumpPumpMaxTime(int dPumpNumber) => $"Device.Pump{dPumpNumber}.PumpMaxTime";

        public static string GetDPumpDrainMaxTime(int dPumpNumber) => $"Device.Pump{dPumpNumber}.DrainMaxTime";

        #endregion AddressesForDPumpProperties

        #region AddressesForCoulometerProperties

        /// <summary>
        /// The electrode and the interface use different branches, "CoulometerElectrode{n}" and
        /// "CoulometerBoard{n}"; the interface getter's parameter counts boards.
        /// </summary>
        public static string GetGeneratorElectrodeSerialNumberPropertyAddress(int generatorElectrodeNumber) => $"Device.CoulometerElectrode{generatorElectrodeNumber}.SerialNumber";

        public static string GetGeneratorInterfaceSerialNumberPropertyAddress(int coulometerBoardNumber) => $"Device.CoulometerBoard{coulometerBoardNumber}.SerialNumber";

        /// <summary>
        /// Board and electrode share the leaf names TotalConsumption and ActiveTime, and only the
        /// branch differs. Swapping the board and electrode getters addresses a different node
        /// without any error. The methods say TotalCharge, but the leaf is TotalConsumption.
        /// </summary>
        public static string GetCoulometerBoardTotalChargePropertyAddress(int coulBoardNumber) => $"Device.CoulometerBoard{coulBoardNumber}.TotalConsumption";

        public static string GetCoulometerBoardTotalActiveTimePropertyAddress(int coulBoardNumber) => $"Device.CoulometerBoard{coulBoardNumber}.ActiveTime";

        public static string GetGeneratorElectrodeTotalChargePropertyAddress(int electrodeNumber) => $"Device.CoulometerElectrode{electrodeNumber}.TotalConsumption";

        public static string GetGeneratorElectrodeTotalActiveTimePropertyAddress(int electrodeNumber) => $"Device.CoulometerElectrode{electrodeNumber}.ActiveTime";

        #endregion AddressesForCoulometerProperties


        #region CalibrationFileNames

        /// <summary>
        /// These are bare file names with no directory part, and all of them use the .xml
        /// extension.
        /// </summary>
        public static string FunctionalTestsServiceToolsFileName => "ServiceToolDataInputRecord.xml";
        public static string CalibrationServiceToolsFileName => "CalibrationToolDataInputRecord.xml";
        public static string CalibrationToolBuretteInputFileName => "CalibrationToolBuretteInputRecord.xml";
        public static string CalibrationToolMultiMeterInputFileName => "CalibrationToolMultiMeterInputRecord.xml";
        public static string CalibrationToolMicrometerInputFileName => "CalibrationToolMicrometerInputRecord.xml";
        public static string CalibrationToolMicrometerAdaptorInputFileName => "CalibrationToolMicrometerAdaptorInputRecord.xml";
        public static string CalibrationToolResistorBoxInputFileName => "CalibrationToolResistorBoxInputRecord.xml";
        public static string DDriveCalibrationInputFileName => "DDriveCalibrationInputRecord.xml";
        /// <summary>
        /// Path.Combine runs on every read, so the result follows the current value of
        /// CommonBaseConstants.CertificateExportStoragePath. A base of "X" gives "X", then the
        /// platform separator, then "Calibration".
        /// </summary>
        public static string CalibrationExportStoragePath => Path.Combine(CommonBaseConstants.CertificateExportStoragePath, "Calibration");
        /// <summary>
        /// Built the same way as the calibration path, with the last segment "DataExport".
        /// </summary>
        public static string DataExportStoragePath => Path.Combine(CommonBaseConstants.CertificateExportStoragePath, "DataExport");
        public static string DSensCalibrationInputFileName => "DSensCalibrationInputRecord.xml";
        public static string BuretteCalibrationInputFileName => "BuretteCalibrationInputRecord.xml";
        public static string GeneratorInterfaceCalibrationInputFileName => "GeneratorInterfaceCalibrationInputRecord.xml";
        /// <summary>
        /// Each read returns a new 11-element array, so a caller that changes it does not affect
        /// other callers. Besides path separators and wildcards, it holds the single quote and
        /// '&amp;'.
        /// </summary>
        public static char[] InvalidCharacters => new char[] {
          '\\',
          '/',
          ':',
          '*',
          '?',
          '\'',
          '"',
          '|',
          '&',
          '<',
          '>' };

        #endregion CalibrationFileNames


        /// <summary>
        /// These are public static fields that are not readonly, so any code can assign them.
        /// AquariusModelType picks up a new value on its next read, while EvaModelNames keeps the
        /// value it copied.
        /// </summary>
        public static string EvaV1 = "EVA V1";

        public static string EvaV3 = "EVA V3";

        public static string EvaC1 = "EVA C1";

        public static string EvaC3 = "EVA C3";

        /// <summary>
        /// Static field initializers run in textual order, and the four model fields come first, so
        /// this array is filled with their values once. Later assignments to the fields do not
        /// reach it, and its elements can be overwritten directly.
        /// </summary>
        public static string[] EvaModelNames = new[] { EvaV1, EvaV3, EvaC1, EvaC3 };

        /// <summary>
        /// These name arrays are shared mutable arrays, so overwriting an element changes it for
        /// every reader. "dDrive" also equals the value of ModuleInfoDDrive.
        /// </summary>
        public static string[] DDriveNames = new[] { "dDrive" };

        /// <summary>
        /// The three burette entries differ only by the volume in their text: 2, 5 and 10 mL.
        /// </summary>
        public static string[] BuretteNames = new[] { "Burette 2 mL", "Burette 5 mL", "Burette 10 mL" };

        public static string[] DSensNames = new[] { "dSens M143" };

        public static string[] DPumpNames = new[] { "dPump KF" };

        /// <summary>
        /// There is no module name, entity id or address constant for this entry anywhere else in
        /// the class.
        /// </summary>
        public static string[] SolventManagerNames = new[] { "Solvent manager" };

        /// <summary>
        /// The single entry equals the value of ModuleInfoGeneratorElectrode.
        /// </summary>
        public static string[] GeneratorElectrodeNames = new[] { "Generator Electrode" };

        /// <summary>
        /// "Mainboard" uses the same casing as the Counters.Mainboard address segment.
        /// </summary>
        public static string[] BoardNamesForRecord = new[] {
          "Mainboard",
          "DeviceBoard",
          "Backplane" };

    }
}
