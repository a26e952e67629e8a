using System;
using System.Collections.Generic;

namespace inMotionService
{
    #region instrument information

    /// <summary>
    /// Typification and versions of the connected instrument.
    /// </summary>
    public class InMotionInstrumentInfo
    {
        public InMotionError error = new InMotionError();
        public string deviceId = "";
        public EModernTimes_DevicePlatform devicePlatform = EModernTimes_DevicePlatform.Untypified;
        public EModernTimes_DeviceType deviceType = EModernTimes_DeviceType.Untypified;
        public string serialNumber = "";
        public string softwareVersion = "";
        public string hardwareVersion = "";
    }

    /// <summary>
    /// Production data stored in the instrument.
    /// </summary>
    public class InMotionProductionInfo
    {
        public InMotionError error = new InMotionError();
        public string serialNumber = "";
        public string productionDate = "";
        public EModernTimes_DevicePlatform devicePlatform = EModernTimes_DevicePlatform.Untypified;
        public EModernTimes_DeviceType deviceType = EModernTimes_DeviceType.Untypified;
        public string hardwareVersion = "";
    }

    /// <summary>
    /// Type of one tower as the instrument reports it.
    /// </summary>
    public class InMotionTowerType
    {
        public bool towerAvailable = false;
        public EModernTimes_TowerType towerType = EModernTimes_TowerType.Untypified;
        public EModernTimes_TowerOrientation towerOrientation = EModernTimes_TowerOrientation.None;
    }

    /// <summary>
    /// Components the instrument detected: the motor driver chips (L6470) and IO expanders
    /// (PCA9575) of each axis, the function boards, the RFID rack manager and the tower types.
    /// </summary>
    public class InMotionDiagnosticsResults
    {
        public InMotionError error = new InMotionError();
        public bool L6470_X_available;
        public bool L6470_Y1_available;
        public bool L6470_Z1_available;
        public bool L6470_Y2_available;
        public bool L6470_Z2_available;
        public bool PCA9575_X_available;
        public bool PCA9575_Y1_available;
        public bool PCA9575_Z1_available;
        public bool PCA9575_Y2_available;
        public bool PCA9575_Z2_available;
        public bool kfBoard_available;
        public bool ovenPowerBoard_available;
        public bool pxFunctionBoard_available;
        public bool rfidRackManager_available;
        public InMotionTowerType towerAType = new InMotionTowerType();
        public InMotionTowerType towerBType = new InMotionTowerType();
    }

    public class InMotionHWConfig
    {
        public EInMotionDeviceFamily deviceFamily = EInMotionDeviceFamily.Undefined;
        public EModernTimes_DeviceType deviceType = EModernTimes_DeviceType.NOF_TYPES;
    }

    /// <summary>
    /// Result of the hardware detection check: each component with its status for the device
    /// type. A missing required component sets the error.
    /// </summary>
    public class InMotionHWDetectionResults
    {
        public bool success = false;
        public InMotionError error = new InMotionError();
        public Dictionary<EInMotionErrorSource, EInMotionComponentStatus> componentList = new Dictionary<EInMotionErrorSource, EInMotionComponentStatus>();
    }

    /// <summary>
    /// Option boards and accessory counts, derived from ModernTimesOptions.
    /// </summary>
    public class InMotionOptions
    {
        public bool functionOptionBoard1_available;
        public bool functionOptionBoard2_available;
        public bool dataOptionBoard_available;
        public bool kfBoard_available;
        public bool ovenPowerBoard_available;
        public bool pxFunctionBoard_available;
        public uint hardwareRevisionSlot0;
        public uint hardwareRevisionSlot1;
        public EModernTimes_BoardInSlot boardInSlot0;
        public EModernTimes_BoardInSlot boardInSlot1;
        public uint nrOfCoverUps;
        public uint nrOfStirrers;
        public uint nrOfPumps;
    }

    /// <summary>
    /// The mounted rack. beakerHeight is in tenths of a millimetre.
    /// </summary>
    public class InMotionRackType
    {
        public EModernTimes_RackType type = EModernTimes_RackType.eModernTimes_RackType_None;
        public EModernTimes_RackFamily family = EModernTimes_RackFamily.eModernTimesRackFamily_Standard;
        public EModernTimes_RackValid valid = EModernTimes_RackValid.eModernTimesRackValid_NoRack;
        public int nrOfRows = 0;
        public int nrOfReachableBeakers = 0;
        public uint beakerHeight = 0;
    }

    public class InMotionPXFunctionBoardInfo
    {
        public bool pxFunctionBoardAvailable = false;
        public ulong chipId = 0;
        public int hwRevision = 0;
        public int boardType = 0;
    }

    /// <summary>
    /// Type of the accessory on one pump output.
    /// </summary>
    public class InMotionAccessoryInfo
    {
        public uint index;
        public bool present;
        public EModernTimes_ChannelType type = EModernTimes_ChannelType.EModernTimesChannelType_None;
    }

    #endregion

    #region errors

    /// <summary>
    /// Fatal error as the instrument reports it; InMotionError.setFatalError turns it into an
    /// error code of 400 + reason.
    /// </summary>
    public class InMotionFatalError
    {
        public EModernTimes_ErrorReason code;
        public EModernTimes_ErrorSource source;
        public EModernTimes_ErrorDetail detail;
    }

    /// <summary>
    /// Rejected command: code and detail are the command result, source the message id.
    /// </summary>
    public class InMotionCmdRejectionError
    {
        public uint code;
        public uint source;
        public uint detail;
    }

    #endregion

    #region test results

    public class InMotionLongtermResults
    {
        public bool success;
        public InMotionError error = new InMotionError();
        public int result;
        public int nrOfCycles;
        public uint time;
        public uint nrOfStarts;
        public uint nrOfOvenCycles;
    }

    /// <summary>
    /// Tower test flags; each starts true and is cleared by the check that fails.
    /// </summary>
    public class InMotionTowerResults
    {
        public bool success;
        public InMotionError error = new InMotionError();
        public InMotionTowerType towerType = new InMotionTowerType();
        public bool positioning;
        public bool slowSpeed;
        public bool homeSensor;
        public bool rotationPositionSensor;
        public bool pxVialDetectionSensor;
        public bool beakerDetectionSensor;
    }

    /// <summary>
    /// Arm test: the arm moves out to its maximum position (pos1) and back home (pos2); the home
    /// sensor must read 1 outside and 0 at home.
    /// </summary>
    public class InMotionArmResults
    {
        public bool success;
        public InMotionError error = new InMotionError();
        public bool homeSensor;
        public bool positioningOut;
        public bool positioningIn;
        public int pos1;
        public int pos2;
    }

    public class InMotionRackDriveResults
    {
        public bool success;
        public InMotionError error = new InMotionError();
        public bool homeSensor;
        public bool positioningCW;
        public bool positioningCCW;
        public bool fullTurn;
        public bool slowSpeed;
        public int pos1;
        public int pos2;
        public int pos3;
        public int pos4;
        public int pos5;
    }

    /// <summary>
    /// Rack detection: whether a rack is mounted and what the instrument read from it.
    /// </summary>
    public class InMotionRackResults
    {
        public bool success;
        public InMotionError error = new InMotionError();
        public bool rackPresent;
        public InMotionRackType rackType = new InMotionRackType();
    }

    /// <summary>
    /// Position after one step of a manual adjustment; pos is the value the adjustment would save,
    /// adjOffset its offset from the default.
    /// </summary>
    public class FinalInspectionMotorAdjustmentResults
    {
        public InMotionError error = new InMotionError();
        public int pos;
        public int adjOffset;
    }

    /// <summary>
    /// Supply voltage and current in mV and mA.
    /// </summary>
    public class InMotionPowerSupplyResults
    {
        public bool success;
        public InMotionError error = new InMotionError();
        public int voltage;
        public bool voltage_success;
        public int current;
        public bool current_success;
    }

    /// <summary>
    /// USB test: life signs sent and how many came back wrong or not at all.
    /// </summary>
    public class InMotionUsbResults
    {
        public bool success;
        public InMotionError error = new InMotionError();
        public int nrOfTransmissions;
        public int nrOfErrors;
    }

    /// <summary>
    /// Output voltages of an accessory pump in mV: A is the forward output at 0, 50 and 100 %, B the
    /// reverse output at 0 and 100 %, SPR the output of an SPR200 pump.
    /// </summary>
    public class InMotionPumpResults
    {
        public bool success;
        public InMotionError error = new InMotionError();
        public int voltageA0;
        public bool voltageA0_success;
        public int voltageA50;
        public bool voltageA50_success;
        public int voltageA100;
        public bool voltageA100_success;
        public int voltageB0;
        public bool voltageB0_success;
        public int voltageB100;
        public bool voltageB100_success;
        public int voltageSPR0;
        public bool voltageSPR0_success;
        public int voltageSPR50;
        public bool voltageSPR50_success;
        public int voltageSPR100;
        public bool voltageSPR100_success;
    }

    /// <summary>
    /// Output voltages of a stirrer in mV at 0, 50 and 100 %.
    /// </summary>
    public class InMotionStirrerResults
    {
        public bool success;
        public InMotionError error = new InMotionError();
        public int voltage0;
        public bool voltage0_success;
        public int voltage50;
        public bool voltage50_success;
        public int voltage100;
        public bool voltage100_success;
    }

    /// <summary>
    /// Output voltages of a cover up in mV with its holding magnet (HM) and its electro magnet (EM)
    /// switched on and off.
    /// </summary>
    public class InMotionCoverUpResults
    {
        public bool success;
        public InMotionError error = new InMotionError();
        public int voltageHMon;
        public bool voltageHMon_success;
        public int voltageHMoff;
        public bool voltageHMoff_success;
        public int voltageEMon;
        public bool voltageEMon_success;
        public int voltageEMoff;
        public bool voltageEMoff_success;
    }

    /// <summary>
    /// Barcode or RFID read of a data option reader.
    /// </summary>
    public class InMotionDataOptionResults
    {
        public bool success;
        public InMotionError error = new InMotionError();
        public EModernTimes_SampleReaderResult readerResult = EModernTimes_SampleReaderResult.eModernTimesSampleReader_NoData;
        public string data = "";
    }

    #endregion

    #region limits, positions and statistics

    /// <summary>
    /// Limits of the tests and adjustments (voltages in mV, currents in mA, pressures in mbar,
    /// times in s, positions in steps). loadDefaultTolerances fills them.
    /// </summary>
    public class InMotionTolerances
    {
        public int stirrer0_min, stirrer0_max, stirrer50_min, stirrer50_max, stirrer100_min, stirrer100_max;
        public int pumpa0_min, pumpa0_max, pumpa50_min, pumpa50_max, pumpa100_min, pumpa100_max;
        public int pumpb0_min, pumpb0_max, pumpb100_min, pumpb100_max;
        public int pumpspr0_min, pumpspr0_max, pumpspr50_min, pumpspr50_max, pumpspr100_min, pumpspr100_max;
        public int supplyVoltage_min, supplyVoltage_max, supplyCurrent_min, supplyCurrent_max;
        public int coverUpHm_min, coverUpHm_max, coverUpEm_min, coverUpEm_max, coverUpOff_min, coverUpOff_max;

        public int maxRackAdjustment, maxPXRackAdjustment;
        public int maxTowerAdjustment, maxPXTowerAdjustment, maxPXTowerAdjustmentOutlier;
        public int maxAvrgTowerAdjustmentLARS, maxAvrgPXTowerAdjustmentLARS;
        public int maxTowerAdjustmentLARS, maxPXTowerAdjustmentLARS, maxPXTowerAdjustmentOutlierLARS;
        public int maxArmAdjustment, maxPXArmAdjustment, maxArmAdjustmentLARS, maxPXArmAdjustmentLARS;
        public int minPXRinsingStationAdjustment, maxPXRinsingStationAdjustment;
        public int maxTemperatureDeviation, maxGasFlowDeviation;
        public int maxRotationAdjustment, minPXRotationAdjustment, maxPXRotationAdjustment;
        public int minPXRotationAdjustmentDMM, maxPXRotationAdjustmentDMM;
        public int minPXVialDetectPosSteps, maxPXVialDetectPosSteps;

        public int pxFillPump_initialPressure_min, pxFillPump_initialPressure_max;
        public int pxFillPump_targetPressure, pxFillPump_targetPressure_min, pxFillPump_targetPressure_max;
        public int pxFillPump_buildPressureTimeout, pxFillPump_holdTime;
        public int pxFillPump_minPressureLeakage, pxFillPump_maxPressureLeakage;
        public int pxFillPump_releasedPressure_min, pxFillPump_releasedPressure_max;
        public int pxFillPump_switchOff_Delay;

        public int pxPLT_targetPressure, pxPLT_targetPressure_min, pxPLT_targetPressure_max;
        public int pxPLT_minPressureLeakage, pxPLT_maxPressureLeakage;
        public int pxPLT_buildPressureTimeout, pxPLT_buildPressureTimeout_withMeasCell, pxPLT_holdTime;
        public int pxPLT_endUserConfig_targetPressure_min, pxPLT_endUserConfig_minPressureLeakage, pxPLT_endUserConfig_maxPressureLeakage;
        public int pxPLT_endUserConfig_buildPressureTimeout, pxPLT_endUserConfig_holdTime;

        public int pxHeatingTargetTemp, pxHeatingAbsTempDiff_min, pxHeatingAbsTempDiff_max, pxHeatingRate_min;
        public int pxHeatingStartTemp_max, pxTempNotifTimeout, pxHeatingTimeout, pxTempStabilizationTimeout;
    }

    /// <summary>
    /// Motor positions in steps the tests move to; read from servicepositions.xml, with built-in
    /// fallbacks.
    /// </summary>
    public class InMotionPositions
    {
        public int armMax;
        public int armMaxPX;
        public int armMaxPX420;
        public int towerBlock;
        public int rackZero;
        public int rackZero250;
        public int moveTowerUpBeforeRackDrive;
    }

    /// <summary>
    /// Counters of one PX pump; the operating time is in seconds.
    /// </summary>
    public class InMotionPXPumpStats
    {
        public int nrOfPumpStarts = -999;
        public int pumpOperatingTime = -999;
    }

    #endregion
}
