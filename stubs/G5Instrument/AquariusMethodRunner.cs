// Stand-in for the service methods of an Aquarius titrator (EVA, a G5 instrument, see G5InstrumentSimulator): plugged
// in as the simulator's MethodRunner, it answers the functional tests, adjustments and calibrations the program runs on
// the titrator and its modules (method codes "SANTi..."). A method reads the import.xml (and import_limits.xml) the
// program pushed before starting it and writes its result record (a PDK database, as the program reads it): the
// module and tool identification taken from the import, each measured value computed from the import (the test
// points, polarization voltages, generator currents, strokes and volumes it names, the limits it gives) with the
// instrument's reading error Deviation, each status and the overall status from the limits. A method named in
// FailingMethods fails its checks (named with a module's serial number, "code serial", on that module only).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using ServiceInterface;

namespace G5Instrument
{
    /// <summary>
    /// The methods of a simulated Aquarius titrator.
    /// </summary>
    public class AquariusMethodRunner
    {
        /// <summary>The file a method reads its settings from; each method consumes it.</summary>
        public const string ImportFile = "import.xml";

        /// <summary>The file with the limits of a piston force test or adjustment; consumed with the import.</summary>
        public const string LimitsFile = "import_limits.xml";

        private readonly G5InstrumentSimulator _instrument;

        public AquariusMethodRunner(G5InstrumentSimulator instrument)
        {
            _instrument = instrument ?? throw new ArgumentNullException(nameof(instrument));
        }

        /// <summary>
        /// Relative reading error of the titrator's measurements: a nominal value v reads as v * (1 + Deviation).
        /// 0 is a titrator in specification.
        /// </summary>
        public double Deviation { get; set; }

        /// <summary>Method codes whose checks fail (a module that does not respond, a blocked piston, ...); "code serial" fails on that module only.</summary>
        public HashSet<string> FailingMethods { get; } = new HashSet<string>();

        /// <summary>Method codes that also return the log of their run, a second XML file listed before the result.</summary>
        public HashSet<string> LoggingMethods { get; } = new HashSet<string>();

        /// <summary>The methods started so far, in order (the method codes).</summary>
        public List<string> MethodsRun { get; } = new List<string>();

        /// <summary>The import each method read (null without one), by method code; the last run counts.</summary>
        public Dictionary<string, XElement> Imports { get; } = new Dictionary<string, XElement>();

        /// <summary>Makes this runner the instrument's method runner; results go to the temp file system.</summary>
        public AquariusMethodRunner Attach()
        {
            _instrument.MethodRunner = Run;
            _instrument.ResultFileSystem = DeviceFileSystem.Temp;
            return this;
        }

        /// <summary>The result record type of each method code.</summary>
        public static readonly Dictionary<string, string> ResultRecords = new Dictionary<string, string>
        {
            { "SANTiEVAFTSTIR", "LarsIntStirrerRecord" },
            { "SANTiEVAFTUSB", "LarsUsbRecord" },
            { "SANTiEVAFTSENS", "LarsSensorInputComRecord" },
            { "SANTiEVAFTLAN", "LarsEthernetRecord" },
            { "SANTiEVAFTPow", "LarsEthernetRecord" },
            { "SANTiEVAFTTERM", "LarsTerminalTestRecord" },
            { "SANTiEVAFTACT", "LarsActorBusComRecord" },
            { "SANTidDrFTMP", "LarsDDrivePusherPositionMovementRecord" },
            { "SANTidDrFTPF", "LarsDDrivePistonForceTestRecord" },
            { "SANTidDrFTPS", "LarsDDrivePistonStrokeTestRecord" },
            { "SANTidDrFTRFID", "LarsDDriveBuretteRfidTestRecord" },
            { "SANTidDrFTLOCK", "LarsDDriveLockingMechanismTestRecord" },
            { "SANTiBurFTRNSS", "LarsDDriveRinseBuretteRecord" },
            { "SANTiBurFTRFID", "LarsDDriveBuretteRfidTestRecord" },
            { "SANTidSeFTCOM", "LarsDSensCommunicationTestRecord" },
            { "SANTidSeFTPol", "LarsPolarizedDSensFunctionalTestRecord" },
            { "SANTidSeFTCbl", "LarsSensorCableFunctionalTestRecord" },
            { "SANTidSeAdjPol", "LarsPolarizedDSensAdjustmentRecord" },
            { "SANTidDrAdjHom", "LarsDDrivePistonHomePositionAdjustmentRecord" },
            { "SANTidDrCePC", "LarsDDrivePistonCalibrationRecord" },
            { "SANTidSeCePolC", "LarsPolarizedDSensCalibrationRecord" },
            { "SANTiBurCeBCS", "LarsBuretteCalibrationRecord" },
            { "SANTiCouFTGen", "CoulGeneratorFunctionalTestRecord" },
            { "SANTiCouFTEle", "CoulGeneratorElectrodeTestRecord" },
            { "SANTiCouAdjGen", "LarsCoulGeneratorAdjustmentResultRecord" },
            { "SANTiCouCeGen", "LarsCoulGeneratorCalibrationRecord" },
            { "SANTiCouFTCbl", "CoulGeneratorCableFunctionalTestRecord" },
            { "SANTidPKFTpd", "LarsDPumpKFTestRecord" },
            { "SANTidDrAdjPS", "LarsSpindleCompensationAdjustmentRecord" },
            { "SANTidDrAdjPF", "LarsDDrivePistonForceAdjustmentRecord" },
        };

        /// <summary>The parameters ("name:type") of the PDK records, in the order the program writes them.</summary>
        private static readonly Dictionary<string, string[]> Records = new Dictionary<string, string[]>
        {
            { "BalanceRecord", new[] { "SerialNumber:string", "BalanceModel:string", "CertificateNumber:string", "LastCertificationDate:DateTime", "BalanceConnected:string", "BalanceTypeRecord:BalanceTypeRecord" } },
            { "BalanceTypeRecord", new[] { "BalanceType:string", "Rs232Record:Rs232Record" } },
            { "BuretteCalibrationInputRecord", new[] { "Burette10MLDataRecord:BuretteDataRecord", "Burette5MLDataRecord:BuretteDataRecord", "Burette2MLDataRecord:BuretteDataRecord", "BalanceRecord:BalanceRecord", "Volume:decfloat", "DDriveSerialNumber:string" } },
            { "BuretteCertificateRecord", new[] { "PartialVolume:string", "NominalValue:string", "MeasuredValue:string", "Uncertainty:string" } },
            { "BuretteDataRecord", new[] { "ReferenceBuretteRecord:ReferenceBuretteRecord", "BuretteCertificateRecord:BuretteCertificateRecord[]" } },
            { "ChartSectionRecord", new[] { "title:string" } },
            { "CoulGeneratorCableFunctionalTestRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "coul_board:LarsCoulBoard", "titrator:LarsTitrator", "service_tool:LarsServiceTool", "impedance:decfloat", "impedance_unit:ECommonUnit", "communication_status:EAquariusStatus", "signal_check_status:EAquariusStatus", "communication_test_duration:decfloat", "communication_test_duration_unit:ECommonUnit", "signal_check_test_duration:decfloat", "signal_check_test_duration_unit:ECommonUnit" } },
            { "CoulGeneratorElectrodeTestRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "coul_board:LarsCoulBoard", "communication_status:EAquariusStatus", "signal_check_status:EAquariusStatus" } },
            { "CoulGeneratorFunctionalTestRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "coul_board:LarsCoulBoard", "titrator:LarsTitrator", "service_tool:LarsServiceTool", "impedance:decfloat", "impedance_unit:ECommonUnit", "internal_generator_voltage:decfloat", "internal_generator_voltage_unit:ECommonUnit", "internal_supply_voltage:decfloat", "internal_supply_voltage_unit:ECommonUnit", "communication_status:EAquariusStatus", "signal_check_status:EAquariusStatus", "communication_test_duration:decfloat", "communication_test_duration_unit:ECommonUnit", "signal_check_test_duration:decfloat", "signal_check_test_duration_unit:ECommonUnit" } },
            { "DDriveCalibrationInputRecord", new[] { "MicrometerDataRecord:MicrometerDataRecord", "MicrometerAdaptorDataRecord:MicrometerAdaptorDataRecord" } },
            { "DSensCalibrationInputRecord", new[] { "ResistorBoxDataRecord:ResistorBoxDataRecord", "MultiMeterDataRecord:MultiMeterDataRecord" } },
            { "DcVoltageAccuracyRecord", new[] { "Accuracy:string" } },
            { "FunctionalTestToolDataInputRecord", new[] { "PistonForceTool:string", "MicrometerAdapter:string", "HomePositionAdjustmentTool:string", "ResistorAdapterBox:string", "Micrometer:string", "DigitalMultimeter:string", "MicrometerName:string", "DigitalMultimeterName:string" } },
            { "GeneratorInterfaceCalibrationInputRecord", new[] { "MultiMeterDataRecord:MultiMeterDataRecord" } },
            { "LarsActorBusComRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "sequence_main_result:LarsMainResultActorBusCom[]" } },
            { "LarsBacklightTestRecord", new[] { "backlight_100:EAquariusStatus", "backlight_50:EAquariusStatus", "backlight_0:EAquariusStatus" } },
            { "LarsBalanceInputRecord", new[] { "snr:string", "info:string", "connected:bool", "balance_type:EBalanceType", "baud_rate:EBaudRate", "data_bits:EDataBits", "stop_bits:EStopBits", "parity:EParity", "flow_control:EFlowControl" } },
            { "LarsBurette", new[] { "actor_bus:string", "connection:EAquariusStatus", "chip_id:string", "snr:string", "reference_burette:bool", "volume:decfloat", "volume_unit:ECommonUnit", "number_of_ports:int" } },
            { "LarsBuretteCalibrationParameters", new[] { "number_of_replicates:long", "rel_target_volume:decfloat", "rel_target_volume_unit:ECommonUnit", "reset_to_zero:bool", "test_point:LarsBuretteCalibrationTestPoint[]" } },
            { "LarsBuretteCalibrationRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "burette:LarsBurette", "ddrive:LarsDDrive", "balance:LarsBalanceInputRecord", "begin_date_time:DateTime", "titrator_sw:string", "ddrive_sw:string", "sequence_main_result:LarsBuretteCalibrationParameters[]" } },
            { "LarsBuretteCalibrationTestPoint", new[] { "weight:decfloat" } },
            { "LarsBuretteInputRecord", new[] { "burette_snr:string" } },
            { "LarsCoulBoard", new[] { "actor_bus:string", "connection:EAquariusStatus", "chip_id:string", "snr:string", "board_snr:string", "board_rev:string", "sw_version:string" } },
            { "LarsCoulGeneratorAdjustmentInputParameter", new[] { "generator_current_mode:ELarsCoulGeneratorCurrent", "number_of_replicates:int", "delay_time:int", "break_time:int", "interval:int" } },
            { "LarsCoulGeneratorAdjustmentInputRecord", new[] { "coul_board_snr:string", "dvm_snr:string", "adjustment_parameters:LarsCoulGeneratorAdjustmentInputParameter[]" } },
            { "LarsCoulGeneratorAdjustmentLimitsRecord", new[] { "dummy_key:string", "lower_temperature_limit:decfloat", "lower_temperature_limit_unit:ECommonUnit", "upper_temperature_limit:decfloat", "upper_temperature_limit_unit:ECommonUnit", "max_rel_std_dev:decfloat", "max_rel_std_dev_unit:ECommonUnit", "max_adjustment_tolerance:decfloat", "max_adjustment_tolerance_unit:ECommonUnit" } },
            { "LarsCoulGeneratorAdjustmentResultRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "coul_board:LarsCoulBoard", "dvm:LarsDvm", "titrator:LarsTitrator", "service_tool:LarsServiceTool", "temperature1:decfloat", "temperature1_unit:ECommonUnit", "temperature2:decfloat", "temperature2_unit:ECommonUnit", "limits:LarsCoulGeneratorAdjustmentLimitsRecord", "adjustment_results:LarsCoulGeneratorAdjustmentResults[]" } },
            { "LarsCoulGeneratorAdjustmentResults", new[] { "index:int", "status:EAquariusStatus", "generator_current_mode:ELarsCoulGeneratorCurrent", "generator_current:decfloat", "generator_current_unit:ECommonUnit", "generator_former_current:decfloat", "generator_former_current_unit:ECommonUnit", "generator_target_current:decfloat", "generator_target_current_unit:ECommonUnit", "rel_std_dev:decfloat", "rel_std_dev_unit:ECommonUnit" } },
            { "LarsCoulGeneratorCalibrationMeasuredValue", new[] { "measured_generator_current:decfloat", "measured_generator_current_unit:ECommonUnit" } },
            { "LarsCoulGeneratorCalibrationParameters", new[] { "generator_current_mode:ELarsCoulGeneratorCurrent", "number_of_replicates:int", "delay_time:int", "break_time:int", "interval:int", "measured_values:LarsCoulGeneratorCalibrationMeasuredValue[]" } },
            { "LarsCoulGeneratorCalibrationRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "coul_board:LarsCoulBoard", "titrator:LarsTitrator", "dvm:LarsDvm", "temperature_limit:LarsCoulGeneratorTemperatureLimitsRecord", "begin_date_time:DateTime", "sequence_main_result:LarsCoulGeneratorCalibrationParameters[]" } },
            { "LarsCoulGeneratorElectrodeInputRecord", new[] { "electrode_snr:string" } },
            { "LarsCoulGeneratorTemperatureLimitsRecord", new[] { "lower_temperature_limit:decfloat", "lower_temperature_limit_unit:ECommonUnit", "upper_temperature_limit:decfloat", "upper_temperature_limit_unit:ECommonUnit" } },
            { "LarsDDrive", new[] { "actor_bus:string", "connection:EAquariusStatus", "chip_id:string", "snr:string" } },
            { "LarsDDriveBuretteRfidTestRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "ddrive:LarsDDrive", "burette:LarsBurette", "detection_status:EAquariusStatus", "data_integrity_status:EAquariusStatus" } },
            { "LarsDDriveInputRecord", new[] { "drive_snr:string", "micrometer_adapter_snr:string", "piston_force_tool_snr:string", "homeposition_adjustment_tool_snr:string", "micrometer_snr:string" } },
            { "LarsDDriveLockingMechanismTestRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "ddrive:LarsDDrive" } },
            { "LarsDDrivePistonCalibrationParameters", new[] { "number_of_replicates:int", "relative_stroke:decfloat", "relative_stroke_unit:ECommonUnit", "stroke_length:decfloat", "stroke_length_unit:ECommonUnit", "test_point:LarsDDrivePistonCalibrationTestPoint[]" } },
            { "LarsDDrivePistonCalibrationRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "ddrive:LarsDDrive", "micrometer:LarsMicrometer", "micrometer_adapter_snr:string", "begin_date_time:DateTime", "ddrive_sw:string", "titrator_sw:string", "sequence_main_result:LarsDDrivePistonCalibrationParameters[]" } },
            { "LarsDDrivePistonCalibrationTestPoint", new[] { "measured_position:decfloat" } },
            { "LarsDDrivePistonForceAdjustmentLimitsRecord", new[] { "dummy_key:string", "number_of_replicates:int", "max_abs_std_dev:decfloat", "max_rel_std_dev_unit:ECommonUnit", "max_adjustment_tolerance:decfloat", "max_adjustment_tolerance_unit:ECommonUnit", "lower_limit_force:decfloat", "upper_limit_force:decfloat", "lower_limit_pos:decfloat", "upper_limit_pos:decfloat", "adjustment_target_force:decfloat", "pre_test_tolerance_force:decfloat", "lower_adjustment_limit:decfloat", "upper_adjustment_limit:decfloat" } },
            { "LarsDDrivePistonForceAdjustmentRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "ddrive:LarsDDrive", "service_tool_snr:string", "force_adjustment:decfloat", "force_adjustment_unit:ECommonUnit", "limits:LarsDDrivePistonForceAdjustmentLimitsRecord" } },
            { "LarsDDrivePistonForceTestLimitsRecord", new[] { "dummy_key:string", "upper_limit:decfloat", "upper_limit_unit:ECommonUnit", "lower_limit:decfloat", "lower_limit_unit:ECommonUnit" } },
            { "LarsDDrivePistonForceTestRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "ddrive:LarsDDrive", "service_tool_snr:string", "force:decfloat", "force_unit:ECommonUnit", "upper_limit:decfloat", "upper_limit_unit:ECommonUnit", "lower_limit:decfloat", "lower_limit_unit:ECommonUnit" } },
            { "LarsDDrivePistonHomePositionAdjustmentRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "ddrive:LarsDDrive", "service_tool_snr:string", "new_position:decfloat", "new_position_unit:ECommonUnit", "former_position:decfloat", "former_position_unit:ECommonUnit", "upper_limit:decfloat", "upper_limit_unit:ECommonUnit", "lower_limit:decfloat", "lower_limit_unit:ECommonUnit" } },
            { "LarsDDrivePistonStrokeTestRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "ddrive:LarsDDrive", "micrometer:LarsMicrometer", "sequence_main_result:LarsMainResultDDrivePistonStrokeTest[]" } },
            { "LarsDDrivePusherPositionMovementRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "ddrive:LarsDDrive", "cycles:int" } },
            { "LarsDDriveRinseBuretteRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "ddrive:LarsDDrive", "burette:LarsBurette", "cycles:int", "empty_mode:bool" } },
            { "LarsDPumpKF", new[] { "actor_bus:string", "connection:EAquariusStatus", "chip_id:string", "snr:string" } },
            { "LarsDPumpKFTestRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "dpumpkf:LarsDPumpKF", "pump:EAquariusStatus", "drain:EAquariusStatus" } },
            { "LarsDSensCommunicationTestRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "sensor:LarsSensor", "detection_status:EAquariusStatus", "data_integrity_status:EAquariusStatus" } },
            { "LarsDSensInputRecord", new[] { "sensor_snr:string", "resistor_adapter_box_snr:string", "dvm_snr:string" } },
            { "LarsDvm", new[] { "connection:EAquariusStatus", "snr:string", "model:string", "info:string" } },
            { "LarsEthernetRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime" } },
            { "LarsIntStirrerRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "usage_of_solvent:bool", "direction_anti_clockwise:EAquariusStatus", "speed_1:EAquariusStatus", "speed_30:EAquariusStatus", "speed_100:EAquariusStatus" } },
            { "LarsMainResultActorBusCom", new[] { "actor_bus:string", "detection:EAquariusStatus", "communication:EAquariusStatus", "chip_id:string", "snr:string", "actor_type:string" } },
            { "LarsMainResultDDrivePistonStrokeTest", new[] { "title:string", "test:EAquariusStatus", "position:decfloat", "position_unit:ECommonUnit", "upper_limit:decfloat", "upper_limit_unit:ECommonUnit", "lower_limit:decfloat", "lower_limit_unit:ECommonUnit" } },
            { "LarsMainResultSensorInputCom", new[] { "sensor_input:string", "chip_id:string", "snr:string", "sensor_typ:string", "detection:EAquariusStatus", "signal_check:EAquariusStatus" } },
            { "LarsMainResultUsb", new[] { "usb_port:string", "detection:EAquariusStatus", "communication:EAquariusStatus" } },
            { "LarsMicrometer", new[] { "connection:EAquariusStatus", "snr:string", "info:string" } },
            { "LarsPolarizedDSensAdjustmentRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "sensor:LarsSensor", "dvm:LarsDvm", "new_adjustment_values:PolarizedDSensAdjustmentValues", "old_adjustment_values:PolarizedDSensAdjustmentValues" } },
            { "LarsPolarizedDSensCalibrationRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "sensor:LarsSensor", "dvm:LarsDvm", "resistor_adapter_box_snr:string", "begin_date_time:DateTime", "dsens_sw:string", "titrator_sw:string", "sequence_calibration_parameters:LarsSensorCalibrationParameters[]" } },
            { "LarsPolarizedDSensFunctionalTestRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "sensor:LarsSensor", "dvm:LarsDvm", "dvm_value_upol_diff_status:EAquariusStatus", "dvm_value_upol_zero_status:EAquariusStatus", "adc_value_upol_diff_status:EAquariusStatus", "adc_value_upol_zero_status:EAquariusStatus" } },
            { "LarsPumpInputRecord", new[] { "pump_snr:string" } },
            { "LarsSensor", new[] { "sensor_input:string", "chip_id:string", "snr:string", "sensor_typ:string" } },
            { "LarsSensorCableFunctionalTestRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "sensor_input:string", "chip_id:string", "snr:string", "communication_status:EAquariusStatus", "signal_check_status:EAquariusStatus", "test_duration_seconds:int" } },
            { "LarsSensorCalibrationMeasuredValue", new[] { "dmm_value:decfloat", "sensor_i_value:decfloat" } },
            { "LarsSensorCalibrationParameters", new[] { "polarization_mode:ESensorPolarizationMode", "polarization_value:int", "number_of_replicates:int", "delay:int", "measured_values:LarsSensorCalibrationMeasuredValue[]" } },
            { "LarsSensorInputComRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "sequence_main_result:LarsMainResultSensorInputCom[]" } },
            { "LarsServiceTool", new[] { "connection:EAquariusStatus", "chip_id:string", "snr:string", "type_info:string" } },
            { "LarsSpindleCompensationAdjustmentLimitsRecord", new[] { "dummy_key:string", "number_of_replicates:int", "max_abs_std_dev:decfloat", "max_rel_std_dev_unit:ECommonUnit", "max_adjustment_tolerance:decfloat", "max_adjustment_tolerance_unit:ECommonUnit" } },
            { "LarsSpindleCompensationAdjustmentRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "ddrive:LarsDDrive", "micrometer:LarsMicrometer", "service_tool_snr:string", "spindle_adjustment:decfloat", "spindle_adjustment_unit:ECommonUnit", "abs_std_dev:decfloat", "abs_std_dev_unit:ECommonUnit", "limits:LarsSpindleCompensationAdjustmentLimitsRecord" } },
            { "LarsStatuslightTestRecord", new[] { "red:EAquariusStatus", "green:EAquariusStatus", "yellow:EAquariusStatus", "blue:EAquariusStatus" } },
            { "LarsTerminalTestRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "titrator:LarsTitrator", "display:EAquariusStatus", "touch:EAquariusStatus", "backlight:LarsBacklightTestRecord", "statuslight:LarsStatuslightTestRecord", "sound:EAquariusStatus" } },
            { "LarsTitrator", new[] { "snr:string", "type_info:string", "sw_version:string" } },
            { "LarsUsbRecord", new[] { "method_id:string", "overall_status:EAquariusStatus", "finished_date_time:DateTime", "sequence_main_result:LarsMainResultUsb[]" } },
            { "MicrometerAdaptorDataRecord", new[] { "MicrometerAdapterRecord:MicrometerAdaptorRecord" } },
            { "MicrometerAdaptorRecord", new[] { "SerialNumber:string", "Supplier:string" } },
            { "MicrometerDataRecord", new[] { "MicrometerRecord:MicrometerRecord", "MicrometerReferenceRecord:MicrometerReferenceRecord" } },
            { "MicrometerRecord", new[] { "SerialNumber:string", "Model:string", "Supplier:string", "CertificateNumber:string", "LastCertificationDate:DateTime" } },
            { "MicrometerReferenceRecord", new[] { "SpanOfError:string", "Repeatability:string", "Resolution:string" } },
            { "MultiMeterDataRecord", new[] { "MultiMeterRecord:MultiMeterRecord", "DcVoltageAccuracyRecord:DcVoltageAccuracyRecord" } },
            { "MultiMeterRecord", new[] { "SerialNumber:string", "Model:string", "Supplier:string", "CertificateNumber:string", "LastCertificationDate:DateTime" } },
            { "PolarizedDSensAdjustmentValues", new[] { "dac_adj_offset_ipol:long", "dac_adj_gain_ipol_v:decfloat", "dac_adj_offset_upol:long", "dac_adj_gain_upol_v:decfloat", "adc_offset_ch0:long", "adc_gain_ch0:decfloat", "adc_offset_ch1:long", "adc_gain_ch1:decfloat" } },
            { "ReferenceBuretteRecord", new[] { "SerialNumber:string", "SerialNumberOfGlassCylinder:string", "CertificateNumber:string", "BuretteType:string", "Volume:string", "LastCertificationDate:DateTime" } },
            { "ResistorBoxDataRecord", new[] { "ResistorBoxRecord:ResistorBoxRecord" } },
            { "ResistorBoxRecord", new[] { "SerialNumber:string", "Supplier:string", "CertificateNumber:string", "LastCertificationDate:DateTime", "CertifiedValue:string", "TemperatureCoefficient:string", "UncertaintyResistor:string" } },
            { "Rs232Record", new[] { "BaudRate:string", "DataBits:string", "StopBits:string", "Parity:string", "FlowControl:string" } },
            { "ServiceValuesRecord", new[] { "resistor_designation:string", "nominal_value:decfloat", "certified_value:decfloat", "unit:EServiceResistorUnit" } },        };

        /// <summary>The members of the PDK enums, in their order.</summary>
        private static readonly Dictionary<string, string[]> Enums = new Dictionary<string, string[]>
        {
            { "EAquariusStatus", new[] { "eStatus_Failed", "eStatus_Passed", "eStatus_Skipped", "eStatus_NoImportFile", "eStatus_NotApplicable", "eStatus_FailedDeviceNotRecognized", "eStatus_FailedUnexpectedConnection", "eStatus_FailedWrongDeviceDetected", "eStatus_FailedWriteNotPossible", "eStatus_FailedReadNotPossible", "eStatus_FailedDataMismatch", "eStatus_FailedChecksumError", "eStatus_FailedDataCorrupt", "eStatus_FailedDeviceFailure", "eStatus_FailedLowConductivity", "eStatus_FailedMeasurementFailure", "eStatus_FailedDMMCommunicationFailure", "eStatus_FailedOutsideTolerance" } },
            { "EBalanceType", new[] { "eBalanceType_Usb", "eBalanceType_RS232" } },
            { "EBarcodeStatus", new[] { "eBarcodeStatus_NotConnected", "eBarcodeStatus_Connected" } },
            { "EBaudRate", new[] { "eBaudRate_1200", "eBaudRate_2400", "eBaudRate_4800", "eBaudRate_9600", "eBaudRate_19200", "eBaudRate_38400", "eBaudRate_57600", "eBaudRate_115200", "eBaudRate_125000" } },
            { "ECellulaStatus", new[] { "FAILED", "PASSED" } },
            { "ECommonUnit", new[] { "none", "ml", "mm", "percent", "COMMON_UNIT_DEGC", "COMMON_UNIT_PERCENT" } },
            { "EDataBits", new[] { "For7", "For8" } },
            { "EFilterType", new[] { "PhotometricAccuracy", "WavelengthAccuracy", "Straylight", "Holmium600To700", "Neon585", "Neon703", "Argon840", "Didymium" } },
            { "EFlowControl", new[] { "None", "XonXoff", "RtsCts" } },
            { "ELarsCoulGeneratorCurrent", new[] { "eLarsCoulGeneratorCurrent_0mA", "eLarsCoulGeneratorCurrent_100mA", "eLarsCoulGeneratorCurrent_200mA", "eLarsCoulGeneratorCurrent_300mA", "eLarsCoulGeneratorCurrent_400mA", "eLarsCoulGeneratorCurrent_1mA", "eLarsCoulGeneratorCurrent_5mA", "eLarsCoulGeneratorCurrent_10mA", "eLarsCoulGeneratorCurrent_50mA" } },
            { "ELidResult", new[] { "eLid_None", "eLid_Passed", "eLid_Failed_CloseNotDet", "eLid_Failed_OpenNotDet", "eLid_Canceled" } },
            { "ELidStatus", new[] { "eLidStatus_Close", "eLidStatus_Open" } },
            { "EModelCompatibility", new[] { "All", "EUV", "EVIS" } },
            { "ENineFocusStatus", new[] { "eStatus_Failed", "eStatus_Passed", "eStatus_Skipped", "eStatus_NoImportFile", "eStatus_NotApplicable" } },
            { "EOsmanthusCommonUnit", new[] { "eCommonUnit_None", "eCommonUnit_absorbance", "eCommonUnit_transmittance", "eCommonUnit_nm", "eCommonUnit_Second", "eCommonUnit_Max" } },
            { "EParity", new[] { "eParity_None", "eParity_Even", "eParity_Odd" } },
            { "EPhotometricAccuracyMethod", new[] { "ePhotometricAccuracyMethod_Undefined", "ePhotometricAccuracyMethod_1A", "ePhotometricAccuracyMethod_2A", "ePhotometricAccuracyMethod_Alt" } },
            { "EPhotometricNoiseRMSLimit", new[] { "ePhotometricNoiseRMSLimit_0A", "ePhotometricNoiseRMSLimit_1A", "ePhotometricNoiseRMSLimit_2A" } },
            { "EQrResult", new[] { "eQr_None", "eQr_Passed", "eQr_Failed_QrNotDet", "eQr_Failed_QrNotMatch", "eQr_Failed_QrNotRecog", "eQr_NA" } },
            { "ESensorPolarizationMode", new[] { "eSensorPolarizationMode_Ipol", "eSensorPolarizationMode_Upol" } },
            { "EServiceFTUnit", new[] { "eServiceFTUnit_Percent", "eServiceFTUnit_mbar" } },
            { "EServiceResistorUnit", new[] { "eServiceResistorUnit_Ohm", "eServiceResistorUnit_kOhm", "eServiceResistorUnit_MOhm", "eServiceResistorUnit_Max" } },
            { "EServiceSensorTestType", new[] { "eServiceTestType_PH", "eServiceTestType_Conductivity", "eServiceTestType_HighImpedance" } },
            { "EServiceStirSpeed", new[] { "eServiceStirSpeed_10", "eServiceStirSpeed_50", "eServiceStirSpeed_100" } },
            { "EServiceTemperatureType", new[] { "eServiceTemperatureType_PT1000", "eServiceTemperatureType_NTC30KOM", "eServiceTemperatureType_Auto" } },
            { "EServiceTool", new[] { "eServiceTool_Voltmeter", "eServiceTool_Temperature", "eServiceTool_Resistance", "eServiceTool_Max" } },
            { "EStatus", new[] { "eStatus_None", "eStatus_Passed", "eStatus_Failed", "eStatus_Max" } },
            { "EStopBits", new[] { "eStopBits1", "eStopBits2" } },
            { "ETestResult", new[] { "eTestResult_Pass", "eTestResult_Failed", "eTestResult_NotTested" } },
            { "EUsbaResult", new[] { "eUsba_None", "eUsba_Passed", "eUsba_Failed_NotRecog", "eUsba_Failed_RWNotPos", "eUsba_Failed" } },
            { "methodtypes", new[] { "operation", "template" } },
            { "pdk_datatypes", new[] { "boolean", "@short", "wstring", "decfloat", "@long", "datetime", "sequence", "@record" } },        };

        /// <summary>The result file of a method: "Result_&lt;method&gt;.xml", after "Log_&lt;method&gt;.xml" for a logging method.</summary>
        public IDictionary<string, byte[]> Run(string method, string comment)
        {
            var code = method.Trim();
            string recordType;
            if (!ResultRecords.TryGetValue(code, out recordType))
                throw new NotSupportedException("The titrator has no method " + method + ".");

            var import = TakeRecord(ImportFile);
            var limits = TakeRecord(LimitsFile);
            lock (MethodsRun)
            {
                MethodsRun.Add(code);
                Imports[code] = import;
            }

            var run = new MethodRun(this, code, import, limits);
            var record = run.Build(recordType, import != null && (string)import.Attribute("type") == recordType ? import : null, null);
            var document = new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("pdk-db", new XElement("resources", record)));
            var results = new Dictionary<string, byte[]>();
            if (LoggingMethods.Contains(code))
                results.Add("Log_" + code + ".xml", Encoding.UTF8.GetBytes(new XElement("log", new XElement("method", code), new XElement("comment", comment)).ToString()));
            results.Add("Result_" + code + ".xml", Encoding.UTF8.GetBytes(document.Declaration + Environment.NewLine + document.Root));
            return results;
        }

        /// <summary>
        /// The first record of a file the program pushed (to the module file system, or any other); a method consumes
        /// it, so a later method without one does not read it again.
        /// </summary>
        private XElement TakeRecord(string fileName)
        {
            foreach (DeviceFileSystem fileSystem in Enum.GetValues(typeof(DeviceFileSystem)))
            {
                var data = _instrument.GetFile(fileSystem, fileName);
                if (data == null || data.Length == 0)
                    continue;
                _instrument.PutFile(fileSystem, fileName, new byte[0]);
                var document = XDocument.Parse(Encoding.UTF8.GetString(data).TrimStart('\uFEFF'));
                return document.Descendants("record").FirstOrDefault();
            }
            return null;
        }

        /// <summary>One run of a method: builds its result record and keeps track of the failed checks.</summary>
        private sealed class MethodRun
        {
            private readonly AquariusMethodRunner _runner;
            private readonly string _code;
            private readonly XElement _import;
            private readonly XElement _limits;
            private readonly bool _failing;
            private bool _anyCheckFailed;

            public MethodRun(AquariusMethodRunner runner, string code, XElement import, XElement limits)
            {
                _runner = runner;
                _code = code;
                _import = import;
                _limits = limits;
                _failing = runner.FailingMethods.Contains(code) || runner.FailingMethods.Contains(code + " " + Snr("snr"));
            }

            private double Reading(double nominal) => nominal * (1 + _runner.Deviation);

            /// <summary>
            /// A record of the type: the parameters of <paramref name="source"/> (the import, when the method reads and
            /// completes a record of its result type) and the ones the method computes. <paramref name="parent"/> is the
            /// record element the new one is a parameter or sequence entry of (its values give test points).
            /// </summary>
            public XElement Build(string type, XElement source, XElement parent)
            {
                var paramList = new XElement("param-list");
                var record = new XElement("record", new XAttribute("type", type), paramList);
                if (parent != null)
                    record.AddAnnotation(parent);
                string[] fields;
                if (!Records.TryGetValue(type, out fields))
                    return record;

                var values = new Dictionary<string, XElement>();
                foreach (var field in fields)
                {
                    var name = field.Substring(0, field.IndexOf(':'));
                    var fieldType = field.Substring(field.IndexOf(':') + 1);
                    var given = Param(source, name);
                    XElement param;
                    if (given != null && !fieldType.EndsWith("[]") && !Records.ContainsKey(fieldType) && name != "overall_status" && name != "finished_date_time")
                        param = new XElement(given);
                    else
                        param = Compute(name, fieldType, given, record, values);
                    if (param == null)
                        continue;
                    values[name] = param;
                    paramList.Add(param);
                }

                if (type == "LarsCoulGeneratorAdjustmentResults")
                {
                    // The generator current the titrator delivers may be off its target by the adjustment tolerance
                    // of the limits at most.
                    var target = Value(values, "generator_target_current");
                    var off = target > 0 ? Math.Abs(Value(values, "generator_current") - target) / target : 0;
                    var limit = Param(_limits, "max_adjustment_tolerance");
                    double tolerance;
                    var within = limit == null || !double.TryParse(limit.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out tolerance) || off <= tolerance;
                    values["status"].ReplaceWith(Status("status", !_failing && within));
                }

                var overall = values.ContainsKey("overall_status") ? values["overall_status"] : null;
                if (overall != null)
                {
                    // The overall status comes last: any failed check (or a failing method) fails the method.
                    overall.ReplaceWith(Status("overall_status", !_failing && !_anyCheckFailed));
                }
                return record;
            }

            private XElement Compute(string name, string type, XElement given, XElement record, Dictionary<string, XElement> values)
            {
                if (type.EndsWith("[]"))
                    return Sequence(name, type.Substring(0, type.Length - 2), given, record, values);
                if (Records.ContainsKey(type))
                {
                    var nested = Build(type, given?.Element("record") ?? NestedFromImport(type), record);
                    FillIdentification(nested, name);
                    return new XElement("param", new XAttribute("name", name), new XAttribute("type", "record"), nested);
                }
                switch (type)
                {
                    case "string":
                        return Text(name, TextValue(name));
                    case "DateTime":
                        return new XElement("param", new XAttribute("name", name), new XAttribute("type", "datetime"), XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.RoundtripKind));
                    case "bool":
                        return new XElement("param", new XAttribute("name", name), new XAttribute("type", "boolean"), "true");
                    case "int":
                    case "long":
                    case "short":
                        return new XElement("param", new XAttribute("name", name), new XAttribute("type", "long"), "1");
                    case "decfloat":
                    case "double":
                    case "decimal":
                        return Number(name, Measure(name, record, values));
                    case "EAquariusStatus":
                        return Status(name, !_failing);
                    default:
                        string[] members;
                        if (Enums.TryGetValue(type, out members))
                            return Enum(name, type, UnitOf(name, values) ?? members[0]);
                        return null;
                }
            }

            /// <summary>
            /// A sequence: the entries the import gives, completed with their measured values, or the measured values
            /// of the entry the sequence belongs to (one per replicate).
            /// </summary>
            private XElement Sequence(string name, string itemType, XElement given, XElement record, Dictionary<string, XElement> values)
            {
                var param = new XElement("param", new XAttribute("name", name), new XAttribute("type", "sequence"));
                var entries = given?.Elements("record").ToList() ?? new List<XElement>();
                if (entries.Count == 0 && itemType == "LarsCoulGeneratorAdjustmentResults")
                    // One adjustment per generator current the import asks for.
                    entries = Param(_import, "adjustment_parameters")?.Elements("record").ToList() ?? entries;
                if (entries.Count == 0 && itemType == "LarsMainResultDDrivePistonStrokeTest")
                    // The micrometer reads the piston at the top and at the bottom of its stroke.
                    entries = new[] { "Position 100%", "Position 0%" }.Select(title => new XElement("record", new XElement("param-list", Text("title", title)))).ToList();
                if (entries.Count > 0)
                {
                    foreach (var entry in entries)
                    {
                        var built = Build(itemType, entry, record);
                        var index = Param(built, "index");
                        if (index != null)
                            index.Value = (param.Elements().Count() + 1).ToString(CultureInfo.InvariantCulture);
                        param.Add(built);
                    }
                    return param;
                }
                if (!Records.ContainsKey(itemType))
                    return param;
                var count = 1;
                if (values.ContainsKey("number_of_replicates"))
                    int.TryParse(values["number_of_replicates"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out count);
                for (var i = 0; i < Math.Max(count, 0); i++)
                {
                    var entry = Build(itemType, null, record);
                    var index = Param(entry, "index");
                    if (index != null)
                        index.Value = (i + 1).ToString(CultureInfo.InvariantCulture);
                    param.Add(entry);
                }
                return param;
            }

            /// <summary>
            /// A measured value: within the record's limits when it has any (the middle of them read with the
            /// deviation; outside them fails the record's check), else computed from the entry it belongs to.
            /// </summary>
            private double Measure(string name, XElement record, Dictionary<string, XElement> values)
            {
                if (name == "upper_limit" || name == "lower_limit")
                    return Limit(name, record);
                var parentValues = ParentValues(record);
                switch (name)
                {
                    case "dmm_value":
                        // The multimeter reads the polarization voltage (mV) the sensor input puts out.
                        return Reading(Value(parentValues, "polarization_value"));
                    case "sensor_i_value":
                        // The current through the 10 kOhm of the resistor adapter box, in microampere.
                        return Reading(Value(parentValues, "polarization_value") / 10.0);
                    case "measured_generator_current":
                        return Reading(CurrentOf(parentValues));
                    case "generator_current":
                        return Reading(CurrentOf(values));
                    case "generator_target_current":
                    case "generator_former_current":
                        return CurrentOf(values);
                    case "measured_position":
                        // The micrometer reads the stroke the piston made: the relative stroke of the stroke length.
                        return Reading(Value(parentValues, "stroke_length") * Value(parentValues, "relative_stroke") / 100.0);
                    case "weight":
                        // The balance weighs the water the burette dispensed: its part of a 10 mL burette.
                        return Reading(10.0 * Value(parentValues, "rel_target_volume") / 100.0 * 0.998);
                    case "rel_std_dev":
                    case "abs_std_dev":
                        return Math.Abs(_runner.Deviation) * 100;
                    case "temperature1":
                    case "temperature2":
                        return 25.0;
                }
                var upper = Limit("upper_limit", record);
                var lower = Limit("lower_limit", record);
                string[] fields;
                var hasLimits = Records.TryGetValue((string)record.Attribute("type") ?? "", out fields)
                    && fields.Any(f => f.StartsWith("upper_limit:") || f.StartsWith("lower_limit:"));
                if (hasLimits)
                {
                    var value = Reading((upper + lower) / 2);
                    if (value > upper || value < lower)
                        _anyCheckFailed = true;
                    return value;
                }
                return Reading(1.0);
            }

            private double Limit(string name, XElement record)
            {
                var param = Param(record, name) ?? Param(_limits, name);
                double value;
                if (param != null && double.TryParse(param.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    return value;
                // Without limits given, a value may lie 10 off its nominal value.
                return name == "upper_limit" ? Nominal(record) + 10 : Nominal(record) - 10;
            }

            /// <summary>The nominal value of a record: the position a piston stroke entry names (in percent), else 100.</summary>
            private static double Nominal(XElement record)
            {
                var title = (string)Param(record, "title") ?? string.Empty;
                double position;
                return title.StartsWith("Position ") && double.TryParse(title.Substring(9).TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out position) ? position : 100.0;
            }

            private static double CurrentOf(IDictionary<string, XElement> values)
            {
                XElement mode;
                if (values == null || !values.TryGetValue("generator_current_mode", out mode))
                    return 0;
                var text = (string)mode.Attribute("reflection") ?? mode.Value;
                var digits = new string(text.SkipWhile(c => c != '_').Skip(1).TakeWhile(char.IsDigit).ToArray());
                double current;
                return double.TryParse(digits, NumberStyles.Float, CultureInfo.InvariantCulture, out current) ? current : 0;
            }

            private static double Value(IDictionary<string, XElement> values, string name)
            {
                XElement param;
                double value;
                if (values != null && values.TryGetValue(name, out param) && double.TryParse(param.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    return value;
                return 0;
            }

            /// <summary>The parameters of the record the given one is a sequence entry of.</summary>
            private static Dictionary<string, XElement> ParentValues(XElement record)
            {
                var result = new Dictionary<string, XElement>();
                var parent = record.Parent?.Parent?.Parent;
                if (parent == null || parent.Name.LocalName != "record")
                    parent = record.Annotation<XElement>();
                foreach (var param in parent?.Element("param-list")?.Elements("param") ?? Enumerable.Empty<XElement>())
                    result[(string)param.Attribute("name")] = param;
                return result;
            }

            private string UnitOf(string name, IDictionary<string, XElement> values)
            {
                if (!name.EndsWith("_unit"))
                    return null;
                var limitUnit = Param(_limits, name);
                return (string)limitUnit?.Attribute("reflection");
            }

            private string TextValue(string name)
            {
                if (name == "method_id" || name == "title")
                    return _code;
                if (name.EndsWith("_sw") || name == "sw_version")
                    return _runner._instrument.Info.Modules.FirstOrDefault()?.SoftwareVersion ?? string.Empty;
                if (name.Contains("snr"))
                    return Snr(name);
                return string.Empty;
            }

            /// <summary>
            /// The serial number an import names for a parameter: the import's one of the same name, else the first
            /// serial number it gives.
            /// </summary>
            private string Snr(string name)
            {
                var same = Param(_import, name);
                if (same != null)
                    return same.Value;
                var any = _import?.Descendants("param").FirstOrDefault(p => ((string)p.Attribute("name") ?? "").Contains("snr"));
                return any?.Value ?? string.Empty;
            }

            /// <summary>A nested record of the import of the same type (e.g. the module a calibration import names).</summary>
            private XElement NestedFromImport(string type)
            {
                return _import?.Descendants("record").FirstOrDefault(r => (string)r.Attribute("type") == type && r != _import);
            }

            /// <summary>
            /// A module or tool record without a serial number gets the one the import gives for it (e.g. the drive_snr
            /// of a dDrive input for the "ddrive" of the result).
            /// </summary>
            private void FillIdentification(XElement nested, string name)
            {
                var snr = Param(nested, "snr");
                if (snr == null || snr.Value.Length > 0 || _import == null)
                    return;
                var stem = name.Split('_')[0].ToLowerInvariant();
                var match = _import.Descendants("param").FirstOrDefault(p =>
                {
                    var n = ((string)p.Attribute("name") ?? "").ToLowerInvariant();
                    return n.Contains("snr") && (n.StartsWith(stem) || stem.Contains(n.Split('_')[0]));
                }) ?? _import.Descendants("param").FirstOrDefault(p => ((string)p.Attribute("name") ?? "").Contains("snr"));
                if (match != null)
                    snr.Value = match.Value;
            }

            private XElement Status(string name, bool passed)
            {
                if (!passed && name != "overall_status")
                    _anyCheckFailed = true;
                return Enum(name, "EAquariusStatus", passed ? "eStatus_Passed" : "eStatus_Failed");
            }

            private static XElement Param(XElement record, string name)
            {
                return record?.Element("param-list")?.Elements("param").FirstOrDefault(p => (string)p.Attribute("name") == name);
            }

            private static XElement Text(string name, string value) =>
                new XElement("param", new XAttribute("name", name), new XAttribute("type", "wstring"), value);

            private static XElement Number(string name, double value) =>
                new XElement("param", new XAttribute("name", name), new XAttribute("type", "decfloat"), value.ToString("R", CultureInfo.InvariantCulture));

            // The value is left empty: the program reads an enum by the member name ("reflection") then.
            private static XElement Enum(string name, string type, string member) =>
                new XElement("param", new XAttribute("name", name), new XAttribute("type", "enum"), new XAttribute("subtype", type), new XAttribute("reflection", member), "");
        }
    }
}
