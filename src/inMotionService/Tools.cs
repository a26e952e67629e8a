/*
 * Defines the enumerations of the inMotion service: error sources, error details and error codes,
 * notifications, heating states and heating test steps, device types and families, and the parts
 * the service tool addresses. Source and detail values stay below 400, and error codes start at
 * 500, so the code range never meets the other two. Several enums attach a Description attribute
 * from System.ComponentModel, giving each member display text that reflection can read separately
 * from the member name.
 */
using System.ComponentModel;

namespace inMotionService
{
    #region general lars service enumerations
    /// <summary>
    /// Sources are grouped by range: general hardware 0 to 14, detection 20 to 22, option boards
    /// and accessories 30 to 34, adjustment 40, function board 50, KF 200 and 201, rotation
    /// adjustment 240, and PX 301 to 390. Numbers in the gaps, such as 15 to 19, have no name.
    /// </summary>
    public enum EInMotionErrorSource
    {
        eInMotionErrorSource_Unknown = 0,
        eInMotionErrorSource_InMotion = 1,
        eInMotionErrorSource_InstrType = 2,
        eInMotionErrorSource_HwConfig = 3,
        eInMotionErrorSource_Mainboard = 4,
        eInMotionErrorSource_Rack = 5,
        eInMotionErrorSource_TowerA = 6,
        eInMotionErrorSource_TowerB = 7,

        eInMotionErrorSource_ArmA = 8,
        eInMotionErrorSource_ArmB = 9,

        eInMotionErrorSource_PowerSupply = 10,
        eInMotionErrorSource_HomeSensorRack = 11,
        eInMotionErrorSource_HomeSensorTower = 12,
        eInMotionErrorSource_HomeSensorArm = 13,
        eInMotionErrorSource_RotationSensor = 14,

        eInMotionErrorSource_BeakerDetection = 20,
        eInMotionErrorSource_RFID_Rack = 21,
        eInMotionErrorSource_RFID_Rack_Manager = 22,

        eInMotionErrorSource_OptionBoardSlot0 = 30,
        eInMotionErrorSource_OptionBoardSlot1 = 31,
        eInMotionErrorSource_Pump = 32,
        eInMotionErrorSource_Stirrer = 33,
        eInMotionErrorSource_CoverUp = 34,

        eInMotionErrorSource_TowerAdjustment = 40,

        eInMotionErrorSource_FunctionBoard_Generic = 50,

        /// <summary>
        /// KF sources take 200 and 201. Rotation adjustment sits at 240, apart from both KF and PX.
        /// </summary>
        eInMotionErrorSource_KFFunctionBoard = 200,
        eInMotionErrorSource_KFOvenPowerBoard = 201,
        eInMotionErrorSource_RotationAdjustment = 240,

        eInMotionErrorSource_PXFillPump = 301,
        eInMotionErrorSource_PXRinsePump = 302,
        eInMotionErrorSource_PXDryPump = 303,

        /// <summary>
        /// The eight PX valve sources are 310 to 317, so valve n is 309 + n; for example, PXValve3
        /// is 312.
        /// </summary>
        eInMotionErrorSource_PXValve1 = 310,
        eInMotionErrorSource_PXValve2 = 311,
        eInMotionErrorSource_PXValve3 = 312,
        eInMotionErrorSource_PXValve4 = 313,
        eInMotionErrorSource_PXValve5 = 314,
        eInMotionErrorSource_PXValve6 = 315,
        eInMotionErrorSource_PXValve7 = 316,
        eInMotionErrorSource_PXValve8 = 317,

        eInMotionErrorSource_PXFunctionBoard = 320,

        eInMotionErrorSource_PXRinsingStationAdjustment = 330,

        eInMotionErrorSource_PXVialDetection = 340,
        eInMotionErrorSource_PXSafetyCover = 341,
        eInMotionErrorSource_PXPressureSensor = 342,

        eInMotionErrorSource_PXBarcode = 350,
        eInMotionErrorSource_PXHeatingUnit = 360,
        eInMotionErrorSource_PXPressureLeakage = 390,
    };

    /// <summary>
    /// Detail values reuse numbers that also appear as sources, such as 310 and 340. Casting a
    /// detail to EInMotionErrorSource keeps the number but changes its meaning: 310 is DetectValve
    /// here and PXValve1 as a source.
    /// </summary>
    public enum EInMotionErrorDetail
    {
        eInMotionErrorDetail_Unknown = 0,
        eInMotionErrorDetail_TestRunning = 1,
        eInMotionErrorDetail_ComponentNotDetected = 2,

        eInMotionErrorDetail_PowerSupplyVoltage = 10,
        eInMotionErrorDetail_PowerSupplyCurrent = 11,
        eInMotionErrorDetail_LightBarrierInterrupted = 12,
        eInMotionErrorDetail_LightBarrierNotInterrupted = 13,

        eInMotionErrorDetail_NoBeakerDetected = 20,
        eInMotionErrorDetail_RackRFID_LayoutUnknown = 21,
        eInMotionErrorDetail_RackRFID_DataMismatch = 22,
        eInMotionErrorDetail_RackRFID_ChecksumError = 23,

        eInMotionErrorDetail_TowerAdjustment_PositionTooHigh = 40,
        eInMotionErrorDetail_TowerAdjustment_PositionTooLow = 41,
        eInMotionErrorDetail_TowerAdjustment_Outlier = 42,
        eInMotionErrorDetail_AdjPreReq_Initialize = 43,

        eInMotionErrorDetail_RackInfo_FunctionBoard = 50,
        eInMotionErrorDetail_FunctionBoard_Generic = 51,

        eInMotionErrorDetail_BarcodeRFID_Detect = 80,
        eInMotionErrorDetail_BarcodeRFID_ResultBusy = 81,
        eInMotionErrorDetail_BarcodeRFID_ResultFailure = 82,
        eInMotionErrorDetail_BarcodeRFID_ResultNoData = 83,
        eInMotionErrorDetail_BarcodeRFID_TooManyDevices = 84,
        eInMotionErrorDetail_BarcodeRFID_LayoutFailure = 85,
        eInMotionErrorDetail_BarcodeRFID_DeviceTypeWrong = 86,
        eInMotionErrorDetail_BarcodeRFID_ChecksumFailure = 87,
        eInMotionErrorDetail_OutputVoltage_Accessory = 90,

        eInMotionErrorDetail_DetectKFFunctionBoard = 200,

        /// <summary>
        /// Pump details run 300 to 305 and valve details 310 to 317. InvalidValveCombination (314)
        /// and ValveCurrentOutOfRange (315) sit between the open/close and not-open/not-closed
        /// cases.
        /// </summary>
        eInMotionErrorDetail_DetectPump = 300,
        eInMotionErrorDetail_StartPump = 301,
        eInMotionErrorDetail_StopPump = 302,
        eInMotionErrorDetail_ConfigPump = 303,
        eInMotionErrorDetail_PumpVoltage = 304,
        eInMotionErrorDetail_InvalidPump = 305,

        eInMotionErrorDetail_DetectValve = 310,
        eInMotionErrorDetail_OpenValve = 311,
        eInMotionErrorDetail_CloseValve = 312,
        eInMotionErrorDetail_InvalidValve = 313,
        eInMotionErrorDetail_InvalidValveCombination = 314,
        eInMotionErrorDetail_ValveCurrentOutOfRange = 315,
        eInMotionErrorDetail_PXValve_NotOpen = 316,
        eInMotionErrorDetail_PXValve_NotClosed = 317,

        eInMotionErrorDetail_PXHeatingTimeout = 320,
        eInMotionErrorDetail_NoPXHeatingNotifReceived = 321,
        eInMotionErrorDetail_NoPXHeatingFinishedNotifReceived = 322,
        eInMotionErrorDetail_PXHeatingTestPrereq_tempTooHigh = 323,
        eInMotionErrorDetail_PXHeatingTestPrereq_wrongState = 324,
        eInMotionErrorDetail_PXHeatingTestUserAbort = 325,

        eInMotionErrorDetail_DetectPXFunctionBoard = 340,

        eInMotionErrorDetail_NoBeakerDetected_PXVialSensor = 350,
        eInMotionErrorDetail_NoBeakerDetected_BeakerDetectionSensor = 351,
        eInMotionErrorDetail_BeakerDetectedUnexpectedly_PXVialSensor = 352,
        eInMotionErrorDetail_PXSafetyCover_NoRemovedNotif = 353,
        eInMotionErrorDetail_PXSafetyCover_NoAttachedNotif = 354,
        eInMotionErrorDetail_PXSafetyCover_StatusLed = 355,
        eInMotionErrorDetail_PXSafetyCoverPrereq_CoverRemoved = 356,
        eInMotionErrorDetail_PXSafetyCoverUserAbort = 357,

        eInMotionErrorDetail_PXPressure_DetectSensor = 360,
        eInMotionErrorDetail_PXPressure_NoPressureNotif = 361,
        eInMotionErrorDetail_PXPressure_PlausibilityCheck = 362,
        eInMotionErrorDetail_PXPressure_BuildUp = 363,
        eInMotionErrorDetail_PXPressure_Hold = 364,
        eInMotionErrorDetail_PXPressure_Release = 365,
        eInMotionErrorDetail_PXPressure_LeakTestInstrFW_Timeout = 366,
        eInMotionErrorDetail_PXPressure_LeakTestInstrFW_Failed = 367,
        eInMotionErrorDetail_PXPressure_LeakTestInstrFW_Aborted = 368,

    };

    /// <summary>
    /// Codes run from 500 to 601, above the largest source value (390) and detail value (368). A
    /// bare number of 500 or more therefore cannot be mistaken for a source or detail.
    /// </summary>
    public enum EInMotionErrorCode
    {
        eInMotionErrorCode_Internal = 500,
        eInMotionErrorCode_Timeout = 501,
        eInMotionErrorCode_InvalidParam = 502,
        eInMotionErrorCode_NotPresent = 503,
        eInMotionErrorCode_SensorValue = 504,
        eInMotionErrorCode_RackPosition = 505,
        eInMotionErrorCode_DataMismatch = 506,
        eInMotionErrorCode_NoConnection = 507,
        eInMotionErrorCode_FwUpdateError = 508,
        eInMotionErrorCode_NotExecuted = 509,

        eInMotionErrorCode_RackPresent = 510,
        eInMotionErrorCode_LongtermTest = 511,
        eInMotionErrorCode_RackType = 512,
        eInMotionErrorCode_AdjustmentValue = 513,

        eInMotionErrorCode_KFOven = 514,
        eInMotionErrorCode_KFGasFlow = 515,

        eInMotionErrorCode_OutOfRange = 516,
        eInMotionErrorCode_UnableToStart = 517,
        eInMotionErrorCode_WrongType = 518,
        eInMotionErrorCode_BeakerDetection = 519,

        eInMotionErrorCode_PXVialDetection = 520,
        eInMotionErrorCode_PXNoVialDetection = 521,
        eInMotionErrorCode_PXSafetyCover = 522,
        eInMotionErrorCode_PXPump = 523,
        eInMotionErrorCode_PXValve = 524,
        eInMotionErrorCode_PXBarcode = 525,
        eInMotionErrorCode_PXHeating = 526,
        eInMotionErrorCode_PXPressureSensor = 527,
        eInMotionErrorCode_PXPressureLeakage = 528,
        eInMotionErrorCode_EmptyBeakerPosition = 529,

        /// <summary>
        /// UserCancel and ExternalException sit at 600 and 601, apart from the 500 to 529 run.
        /// </summary>
        eInMotionErrorCode_UserCancel = 600,
        eInMotionErrorCode_ExternalException = 601,
    }

    public enum EInMotionNotif
    {
        /// <summary>
        /// notif_none is 0 and the default; the real notifications follow in order as 1 to 6.
        /// </summary>
        notif_none = 0,

        /// <summary>
        /// Notification indicating a fatal error.
        /// </summary>
        notif_fatalError = 1,

        /// <summary>
        /// Notification is sent when oven temperature reaches target value 
        /// after a temperature change request.
        /// </summary>
        notif_kfOvenTempReached = 2,

        /// <summary>
        /// Notification is sent when the module's temperature reaches the target temperature.
        /// </summary>
        notif_pxTempReached = 3,

        /// <summary>
        /// Notification indicates that the safety cover has been removed
        /// to avoid heating while the cover is off.
        /// </summary>
        notif_pxSafetyCoverRemoved = 4,

        /// <summary>
        /// Notification indicates that the safety cover has been put 
        /// back on, so that heating is possible again.
        /// </summary>
        notif_pxSafetyCoverAttached = 5,

        /// <summary>
        /// Notification indicating the PLT instrument-controlled test has finished
        /// and returned a result.
        /// </summary>
        notif_pxLeakTestFinished = 6,
    }

    /// <summary>
    /// The real states count 0 to 7, and MAX is 8, so MAX equals the number of states before it.
    /// </summary>
    public enum EInMotionHeatingState
    {
        eInMotionHeatingState_Uninitialized = 0,
        eInMotionHeatingState_Stopped,
        eInMotionHeatingState_Heating,
        eInMotionHeatingState_HeatingSlope,
        eInMotionHeatingState_HeatingComplete,
        eInMotionHeatingState_Running,
        eInMotionHeatingState_Cooling,
        eInMotionHeatingState_Stabilization,
        eInMotionHeatingState_MAX,
    }

    /// <summary>
    /// Internal, so only code inside this assembly can use it. idle is 0, so an unset field of this
    /// type starts at idle.
    /// </summary>
    internal enum EInMotionPXHeatingTestStep
    {
        idle,
        waitForStartTemp,
        heatUp,
        stabilize,
        finish,
    }

    /// <summary>
    /// Flex is 2 here but 1 in EModernTimes_TowerType. A cast between the two types keeps the
    /// number, not the meaning: TowerType.Flex becomes 1, which has no name here, and this Flex
    /// becomes TowerType.Pro_Max.
    /// </summary>
    public enum EInMotionDeviceTypesLars
    {
        Untypified = 0,
        Flex = 2,
        Pro = 3,
        Max = 4,
        KF_250 = 5,
        KF_250_Pro = 6,
        KF_420 = 7,

        GT_250 = 8,

        PX_Single = 9,
        PX_250 = 10,
        PX_250H = 11,
        PX_420 = 12,

        /// <summary>
        /// The KF variants take 100 to 103 and the PX variants 200 to 205, apart from the base
        /// types 0 to 12.
        /// </summary>
        KF_250_Pro_5 = 100,
        KF_250_Pro_10,
        KF_250_Pro_20,
        KF_250_Six,

        PX_250_22 = 200,
        PX_250_36,
        PX_250_46,
        PX_250H_22,
        PX_250H_36,
        PX_250H_46
    }

    /// <summary>
    /// Values follow declaration order, 0 to 3. The Description text is separate from the member
    /// name, so renaming a member changes neither its number nor its display text, while reordering
    /// changes the numbers.
    /// </summary>
    public enum EInMotionArmPositionLARS
    {
        [Description("Home")]
        armPos_Home,

        [Description("PX Vial")]
        armPos_PXVial,

        [Description("Maximum Position")]
        armPos_MaxOut,

        [Description("Init (Light Barrier)")]
        armPos_Init,
    }

    /// <summary>
    /// GT, KF and PX are 1, 2 and 3, with Undefined at 0 as the default.
    /// </summary>
    public enum EInMotionDeviceFamily
    {
        Undefined = 0,
        GT = 1,
        KF = 2,
        PX = 3,
    }

    #endregion

    #region Service Tool enumerations
    /// <summary>
    /// coverUpN has the value N (coverUp3 is 3), so a cover-up number maps straight onto the enum.
    /// MAX is 5, one past the last real cover-up.
    /// </summary>
    public enum EInMotionCoverUp
    {
        eInMotionCoverUp_None = 0,
        eInMotionCoverUp_coverUp1,
        eInMotionCoverUp_coverUp2,
        eInMotionCoverUp_coverUp3,
        eInMotionCoverUp_coverUp4,
        eInMotionCoverUp_MAX
    }

    /// <summary>
    /// The readers take 1 to 6 in declaration order, and MAX is 7, one past BarcodePX.
    /// </summary>
    public enum EInMotionDataOptionReader
    {
        eInMotionDataOptionReader_None = 0,
        eInMotionDataOptionReader_Barcode1,
        eInMotionDataOptionReader_Barcode2,
        eInMotionDataOptionReader_Rfid1,
        eInMotionDataOptionReader_Rfid2,
        eInMotionDataOptionReader_Rack,
        eInMotionDataOptionReader_BarcodePX,
        eInMotionDataOptionReader_MAX
    }

    /// <summary>
    /// The valves start at 70 and count up to RinseDry at 77. Since 0 is not a member, the default
    /// value of this type has no name.
    /// </summary>
    public enum EInMotionPXValve
    {
        [Description("PX Sample Valve 1")]
        eInMotionPXValve_Sample1 = 70,

        [Description("PX Sample Valve 2")]
        eInMotionPXValve_Sample2,

        [Description("PX Waste Valve")]
        eInMotionPXValve_Waste,

        [Description("PX Rinse Valve 1")]
        eInMotionPXValve_Rinse1,

        [Description("PX Rinse Valve 2")]
        eInMotionPXValve_Rinse2,

        [Description("PX Rinse Valve 3")]
        eInMotionPXValve_Rinse3,

        [Description("PX Dry Valve")]
        eInMotionPXValve_Dry,

        [Description("PX Rinse/Dry Valve")]
        eInMotionPXValve_RinseDry,
    }

    /// <summary>
    /// The pump values 128, 130 and 131 leave 129 without a name, so Enum.IsDefined returns false
    /// for 129.
    /// </summary>
    public enum EInMotionPXPump
    {
        [Description("PX Fill Pump")]
        eInMotionPXFillPump = 128,

        [Description("PX Rinse Pump")]
        eInMotionPXRinsePump = 130,

        [Description("PX Dry Pump")]
        eInMotionPXDryPump = 131,
    }

    /// <summary>
    /// vial is 0 and therefore the default; the rinsing station and second row follow as 1 and 2.
    /// </summary>
    public enum EInMotionArmAdjPos
    {
        [Description("Vial")]
        armAdjPos_vial,

        [Description("Rinsing Station")]
        armAdjPos_rinsingStation,

        [Description("2nd row")]
        armAdjPos_row2,
    }

    /// <summary>
    /// requiredDetected and optionalDetected both carry "present", so looking up a member from its
    /// description text cannot tell them apart. The missing states have distinct texts.
    /// </summary>
    public enum EInMotionComponentStatus
    {
        [Description("present")]
        requiredDetected,

        [Description("missing")]
        requiredMissing,

        [Description("present")]
        optionalDetected,

        [Description("not installed")]
        optionalMissing,
    }

    /// <summary>
    /// userConfig is 0, so an unset value of this type reads as the user configuration.
    /// </summary>
    public enum EInMotionPXPLTConfig
    {
        [Description("User Configuration")]
        userConfig,

        [Description("Service Configuration")]
        serviceConfig,
    }
    #endregion
}
