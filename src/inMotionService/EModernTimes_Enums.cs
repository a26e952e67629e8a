using System;

#region Enum ControlDLL - Customers (further enumerations of the instrument control interface)

/// <summary>
/// Device types as the instrument stores them in its typification. The values match
/// EInMotionDeviceTypesLars for the types that are cast directly; NOF_TYPES marks "could not
/// determine".
/// </summary>
public enum EModernTimes_DeviceType
{
    Untypified = 0,
    Test = 1,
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
    NOF_TYPES = 13,
    IM7_7866_DCP_MetaboQC_Mass_Flow_Transmitter = 14,
    IM7_7863_DCP_Mass_Flow_Controller = 15,
}

/// <summary>
/// Platform part of the typification; together with the device type it forms the model name,
/// for example "InMotion Pro".
/// </summary>
public enum EModernTimes_DevicePlatform
{
    Untypified = 0,
    InMotion = 1,
}

/// <summary>
/// Rack types as stored on the rack RFID tag (or, for racks without a tag, in the instrument).
/// The name gives the number of rows, the number of samples and the beaker volume.
/// </summary>
public enum EModernTimes_RackType
{
    eModernTimes_RackType_None = 0,
    eModernTimes_Rack_1_18_100mL = 1,
    eModernTimes_Rack_1_11_250mL = 2,
    eModernTimes_Rack_1_15_180mL = 3,
    eModernTimes_Rack_1_27_80mL = 4,
    eModernTimes_Rack_1_50_25mL = 5,
    eModernTimes_Rack_3_34_100mL = 6,
    eModernTimes_Rack_2_23_180mL = 7,
    eModernTimes_Rack_4_69_80mL = 8,
    eModernTimes_Rack_5_182_25mL = 9,
    eModernTimes_RackMax_3_55_100mL = 10,
    eModernTimes_RackMax_2_24_250mL = 11,
    eModernTimes_RackMax_2_43_180mL = 12,
    eModernTimes_RackMax_4_113_80mL = 13,
    eModernTimes_RackMax_6_303_25mL = 14,
    eModernTimes_RackSegment_100mL_250mL = 15,
    eModernTimes_Water_Rack_1_18_100mL = 16,
    eModernTimes_Water_Rack_2_29_100mL = 17,
    eModernTimes_Water_Rack_3_61_80mL = 18,
    eModernTimes_KF_Rack_Compact_5mL = 19,
    eModernTimes_KF_Rack_Compact_10mL = 20,
    eModernTimes_KF_Rack_Compact_20mL = 21,
    eModernTimes_KF_Rack_Compact_10mL_6pos = 22,
    eModernTimes_PX_Rack_250_46 = 23,
    eModernTimes_PX_Rack_250_36 = 24,
    eModernTimes_PX_Rack_250_22 = 25,
    eModernTimes_PX_Rack_420_72 = 26,
    eModernTimes_PX_Rack_420_92 = 27,
    eModernTimes_PX_Rack_Single = 28,
    eModernTimes_PX_Rack_420_60 = 29,
    eModernTimes_PX_Rack_420_32 = 30,
    IM7_Rack = 31,
    emt_RackType_KnifeSix = 32,
}

public enum EModernTimes_RackFamily
{
    eModernTimesRackFamily_Standard = 0,
    eModernTimesRackFamily_Water,
    eModernTimesRackFamily_Dual,
    eModernTimesRackFamily_KF,
    eModernTimesRackFamily_PX,
}

/// <summary>
/// Result of reading the rack: Ok means a known rack type was read without error.
/// </summary>
public enum EModernTimes_RackValid
{
    eModernTimesRackValid_Ok = 0,
    eModernTimesRackValid_NoRack = 1,
    eModernTimesRackValid_Unknown = 2,
    eModernTimesRackValid_ChecksumError = 3,
}

/// <summary>
/// Direction of a rack move. The Direct variants move without the extra homing turn.
/// </summary>
public enum EModernTimes_Direction
{
    eModernTimes_Forward = 0,
    eModernTimes_Backward = 1,
    eModernTimes_Shortest = 2,
    eModernTimes_ForwardDirect = 3,
    eModernTimes_BackwardDirect = 4,
    eModernTimes_ShortestDirect = 5,
}

/// <summary>
/// Named lift positions the firmware knows; Down moves until a beaker is detected or the lift
/// reaches its lowest position.
/// </summary>
public enum EModernTimes_LiftPositionId
{
    eModernTimes_LiftPositionHome = 0,
    eModernTimes_LiftPositionRotate = 1,
    eModernTimes_LiftPositionRotationCheck = 2,
    eModernTimes_LiftPositionDownTest = 3,
    eModernTimes_LiftPositionKF_Vial = 4,
    eModernTimes_LiftPositionPX_Vial = 5,
    eModernTimes_LiftPositionPX_VialDetect = 6,
    eModernTimes_LiftPositionPX_PressureRelease = 7,
    eModernTimes_LiftPositionDown = 8,
}

/// <summary>
/// Named arm positions the firmware knows; Vial is the row of the beaker the rack was last moved
/// to.
/// </summary>
public enum EModernTimes_ArmPositionId
{
    eModernTimes_ArmPositionHome = 0,
    eModernTimes_ArmPositionPX_Home = 1,
    eModernTimes_ArmPositionVial = 2,
    eModernTimes_ArmPositionMaxOut = 3,
    eModernTimes_ArmPositionRinsingStation = 4,
}

/// <summary>
/// Option board types reported for the two option board slots.
/// </summary>
public enum EModernTimes_BoardInSlot
{
    NotAvailable = 0,
    eModernTimes_FunctionOptionBoard = 1,
    eModernTimes_ReflowDataOptionBoard = 2,
    EModernTimesBoardInSlotParallelOption = 3,
}

/// <summary>
/// Bits of ModernTimesOptions.m_availableOptions.
/// </summary>
[Flags]
public enum EModernTimes_AvailableOptions
{
    eModernTimes_AvailableOptions_KfBoard = 0x01,
    eModernTimes_AvailableOptions_OvenPowerBoard = 0x02,
    eModernTimes_AvailableOptions_PxFunctionBoard = 0x04,
}

/// <summary>
/// Channel numbers of the instrument outputs and inputs: the accessory outputs (pumps 0 to 5,
/// stirrers 10 to 15, cover ups 20 to 23), the KF oven fan, the PX pressure sensor; the PX valves
/// (70 to 77) and PX pumps (128, 130, 131) use the numbers of EInMotionPXValve and EInMotionPXPump.
/// </summary>
public enum EModernTimes_Channel
{
    Pump1 = 0,
    Stirrer1 = 10,
    CoverUp1 = 20,
    OvenFan = 43,
    Pressure = 66,
}

/// <summary>
/// Type of the accessory the instrument identified on an accessory output (one wire id).
/// </summary>
public enum EModernTimes_ChannelType
{
    EModernTimesChannelType_None = 0,
    EModernTimesChannelType_PeristalticConstSpeed_DC1 = 1,
    EModernTimesChannelType_PeristalticConstSpeed_SPR200 = 2,
    EModernTimesChannelType_StopValveAC1 = 3,
    EModernTimesChannelType_HeatingTubeDC1 = 4,
    EModernTimesChannelType_Stirrer = 5,
    EModernTimesChannelType_CoverUp = 6,
    EModernTimesChannelType_PeristalticConstSpeed = 7,
}

/// <summary>
/// Channels whose periodic or event notifications can be switched with SetChannelStateWithNotif.
/// </summary>
public enum EModernTimes_SetChannelState
{
    eModernTimes_SetChannelStatePXPressureNotif = 200,
    eModernTimes_SetChannelStatePXLeakTestFinished = 201,
}

/// <summary>
/// Ids of the messages the instrument sends: replies to commands (named after the command) and
/// notifications (Notif...). The error texts show the name without the "eModernTimes_" prefix.
/// </summary>
public enum EModernTimes_MsgIdCode
{
    eModernTimes_MsgIdNone = 0x00,
    eModernTimes_MsgIdLifeSign = 0x01,
    eModernTimes_MsgIdResetMechanics = 0x02,
    eModernTimes_MsgIdSetChannelSpeed = 0x10,
    eModernTimes_MsgIdSetChannelState = 0x11,
    eModernTimes_MsgIdSetChannelStateWithNotif = 0x12,
    eModernTimes_MsgIdSetTargetTemperatureAndSlope = 0x20,
    eModernTimes_MsgIdOvenTestCommand = 0x21,
    eModernTimes_MsgIdMoveLiftToPosition = 0x30,
    eModernTimes_MsgIdLiftPositionReached = 0x31,
    eModernTimes_MsgIdMoveRackToPosition = 0x32,
    eModernTimes_MsgIdRackPositionReached = 0x33,
    eModernTimes_MsgIdMoveArmToPosition = 0x34,
    eModernTimes_MsgIdArmPositionReached = 0x35,
    eModernTimes_MsgIdMotorTestCommand = 0x40,
    eModernTimes_MsgIdGetAbsPosition = 0x41,
    eModernTimes_MsgIdSetBeakerHeight = 0x50,
    eModernTimes_MsgIdSetMotorAdjustment = 0x51,
    eModernTimes_MsgIdNotifOvenTemperatureReached = 0x60,
    eModernTimes_MsgIdNotifPXPressure = 0x61,
    eModernTimes_MsgIdNotifPXLeakTestFinished = 0x62,
    eModernTimes_MsgIdNotifPXSafetyCoverRemoved = 0x63,
    eModernTimes_MsgIdNotifPXSafetyCoverAttached = 0x64,
    eModernTimes_MsgIdNotifFatalError = 0x6F,
}

/// <summary>
/// Result code of a command reply: 0 and 1 accept the command, every other value rejects it.
/// </summary>
public enum EModernTimes_CmdResult
{
        eModernTimes_CmdAccepted = 0,
        eModernTimes_CmdAcceptedAndExecuted = 1,
        eModernTimes_CmdRejectionUnknownCmd = 2,
        eModernTimes_CmdRejectionNotImplemented = 3,
        eModernTimes_CmdRejectionInternalError = 4,
        eModernTimes_CmdRejectionParameterRange = 5,
        eModernTimes_CmdRejectionWrongCmd = 6,
        eModernTimes_CmdRejectionDeviceNotPresent = 7,
        eModernTimes_CmdRejectionWrongConfig = 8,
        eModernTimes_CmdRejectionWrongState = 9,
        eModernTimes_CmdRejectionInvalidFwImage = 10,
        eModernTimes_CmdRejectionCrcError = 11,
        eModernTimes_CmdRejectionInternalFlashError = 12,
        eModernTimes_CmdRejectionExternalFlashError = 13,
        eModernTimes_CmdRejectionRackNotReady = 14,
        eModernTimes_CmdRejectionLiftNotReady = 15,
        eModernTimes_CmdRejectionXYZNotReady = 16,
        eModernTimes_CmdRejectionLiftInWrongPosition = 17,
        eModernTimes_CmdRejectionRackInWrongPosition = 18,
        eModernTimes_CmdRejectionCalcTargetLiftFailed = 19,
        eModernTimes_CmdRejectionCalcTargetRackFailed = 20,
        eModernTimes_CmdRejectionWrongMotorState = 21,
        eModernTimes_CmdRejectionGetPresentCallDenied = 22,
        eModernTimes_CmdRejectionOneWireNotPresent = 23,
        eModernTimes_CmdRejectionOneWireAccessError = 24,
        eModernTimes_CmdRejectionOneWireReadError = 25,
        eModernTimes_CmdRejectionOneWireWriteError = 26,
        eModernTimes_CmdRejectionOneWireTypeWrong = 27,
        eModernTimes_CmdRejectionChannelNotPresent = 28,
        eModernTimes_CmdRejectionChannelInUse = 29,
        eModernTimes_CmdRejectionChannelLocked = 30,
        eModernTimes_CmdRejectionAliquotationDenied = 31,
        eModernTimes_CmdRejectionRackAtAliquotation = 32,
        eModernTimes_CmdRejectionRfidUnknownReader = 33,
        eModernTimes_CmdRejectionRfidBadBlockAlign = 34,
        eModernTimes_CmdRejectionRfidReaderError = 35,
        eModernTimes_CmdRejectionRfidNoContactlessDevice = 36,
        eModerntimes_CmdRejectionRfidReaderComm = 37,
        eModerntimes_CmdRejectionRfidTooManyContactlessDev = 38,
        eModerntimes_CmdRejectionRfidNoRespFromContactlessDev = 39,
        eModerntimes_CmdRejectionRfidBadRespFromContactlessDev = 40,
        eModerntimes_CmdRejectionRfidViccCommandError = 41,
        eModerntimes_CmdRejectionRfidViccBlockOutOfRange = 42,
        eModerntimes_CmdRejectionRfidViccGeneralError = 43,
        eModerntimes_CmdRejectionRfidWriteError = 44,
        eModerntimes_CmdRejectionSampleReaderDeviceBusy = 45,
        eModerntimes_CmdRejectionSampleReaderIsReadOnly = 46,
        eModerntimes_CmdRejectionRackTypeNotValid = 47,
        eModerntimes_CmdRejectionRackTypeHasNoCoverUp = 48,
        eModerntimes_CmdRejectionRackTypeHasNoHandlingStation = 49,
        eModerntimes_CmdRejectionLiftBlockedByBeaker = 50,
        eModerntimes_CmdRejectionNoDataAvailable = 51,
        eModernTimes_CmdRejectionArmNotAtAliquotation = 52,
        eModernTimes_CmdRejectionWrongDirection = 53,
        eModernTimes_CmdRejectionWrongRate = 54,
        eModernTimes_CmdRejectionWrongRowForSampleData = 55,
        eModernTimes_CmdRejectionCOD_Denied = 56,
        eModernTimes_CmdRejectionMoveToAliquotationBeakerDenied = 57,
        eModerntimes_CmdRejectionPumpOutputUsedByKF_GasFlowControl = 58,
        eModerntimes_CmdRejectionNotSupportedByKF_Type = 59,
        eModerntimes_CmdRejectionWrongKF_GasFlowControl = 60,
        eModerntimes_CmdRejectionPumpOutputUsedByKF_HeatingTube = 61,
        eModernTimes_CmdRejectionArmNotReady = 62,
        eModernTimes_CmdRejectionArmInWrongPosition = 63,
        eModernTimes_CmdRejectionCalcTargetArmFailed = 64,
}

/// <summary>
/// Reason of a fatal error; the service reports it as error code 400 + reason.
/// </summary>
public enum EModernTimes_ErrorReason
{
        eModernTimes_ErrorInternalError = 0,
        eModernTimes_ErrorMotorControlFailure = 1,
        eModernTimes_ErrorMotorHardwareFailure = 2,
        eModernTimes_ErrorMotorTimeoutFailure = 3,
        eModernTimes_ErrorRackBlocked = 4,
        eModernTimes_ErrorRackMovedInStopped = 5,
        eModernTimes_ErrorMotorLostHomePosition = 6,
        eModernTimes_ErrorMotorLostRotationPosition = 7,
        eModernTimes_ErrorMotorMissedRotationPosition = 8,
        eModernTimes_ErrorHomingFailed = 9,
        eModernTimes_ErrorConnectionLost = 10,
        eModernTimes_ErrorIOExpander = 11,
        eModernTimes_ErrorStopInHoming = 12,
        eModernTimes_ErrorI2CEepromFailure = 13,
        eModerntimes_ErrorRackParameterFailure = 14,
        eModerntimes_ErrorOverCurrent = 15,
        eModerntimes_ErrorRfidReaderFailure = 16,
        eModerntimes_ErrorLongTermTestFailure = 17,
        eModernTimes_ErrorLowVoltage = 18,
        eModernTimes_ErrorConfigurationError = 19,
        eModernTimes_ErrorBarcodeReaderError = 20,
        eModernTimes_ErrorWrongPnPDevice = 21,
        eModernTimes_ErrorWrongOneWireDevice = 22,
        eModernTimes_ErrorTooManyOneWireDevices = 23,
        eModernTimes_ErrorNotTypification = 24,
        eModernTimes_ErrorCalibrationData = 25,
        eModernTimes_ErrorMotorDriverBoardDefect = 26,
        eModernTimes_ErrorMotorMoveFailed = 27,
        eModernTimes_ErrorTooManyOptionBoards = 28,
        eModernTimes_ErrorKF_BoardFailure = 29,
        eModernTimes_ErrorKF_OvenTemperature = 30,
        eModernTimes_ErrorKF_TemperatureSensorFailure = 31,
        eModernTimes_ErrorKF_MainsVoltageInstable = 32,
        eModernTimes_ErrorKF_MainsVoltageRelayFailure = 33,
        eModernTimes_ErrorFirmwareUpdateNeededForHardware = 34,
        eModernTimes_ErrorKF_GasFlowSensorFailure = 35,
        eModernTimes_ErrorKF_GasFlowSensorOverFlow = 36,
        eModernTimes_ErrorKF_GasFlowWrongDirection = 37,
        eModernTimes_ErrorKF_GasFlowStaysAtZero = 38,
        eModernTimes_ErrorKF_GasFlowPressureTooLow = 39,
        eModernTimes_ErrorKF_WatchDogFailure = 40,
        eModernTimes_ErrorPX_BoardFailure = 41,
        eModernTimes_ErrorPX_PressureSensorFailure = 42,
        eModernTimes_ErrorPX_HumiditySensorFailure = 43,
        eModernTimes_ErrorPX_HeatingTemperature = 44,
        eModernTimes_ErrorPX_TemperatureSensorFailure = 45,
        eModernTimes_ErrorPX_SafetyCoverFailure = 46,
        eModernTimes_ErrorPX_ValveFailure = 47,
        eModernTimes_ErrorPX_PumpFailure = 48,
        eModernTimes_ErrorPX_MotionSensorFailure = 49,
        eModernTimes_ErrorPX_RinsingStation = 50,
        eModernTimes_ErrorPX_SensorFailure = 51,
}

public enum EModernTimes_ErrorSource
{
        eModernTimes_ErrorSourceMainBoard = 0,
        eModernTimes_ErrorSourceRack = 1,
        eModernTimes_ErrorSourceTowerA = 2,
        eModernTimes_ErrorSourceTowerB = 3,
        eModernTimes_ErrorSourceXYZLogic = 4,
        eModernTimes_ErrorSourceFunctionOptionBoard = 5,
        eModernTimes_ErrorSourceDataOptionBoard = 6,
        eModernTimes_ErrorSourceKFBoard = 7,
        eModernTimes_ErrorSourcePXBoard = 8,
        eModernTimes_ErrorSourceUSB = 9,
        eModernTimes_ErrorSourceMotorX = 10,
        eModernTimes_ErrorSourceMotorY1 = 11,
        eModernTimes_ErrorSourceMotorZ1 = 12,
        eModernTimes_ErrorSourceMotorY2 = 13,
        eModernTimes_ErrorSourceMotorZ2 = 14,
        eModernTimes_ErrorSourcePump1b = 15,
        eModernTimes_ErrorSourcePump2a = 16,
        eModernTimes_ErrorSourcePump2b = 17,
        eModernTimes_ErrorSourcePump3a = 18,
        eModernTimes_ErrorSourcePump3b = 19,
        eModernTimes_ErrorSourcePump4a = 20,
        eModernTimes_ErrorSourcePump4b = 21,
        eModernTimes_ErrorSourcePump5a = 22,
        eModernTimes_ErrorSourcePump5b = 23,
        eModernTimes_ErrorSourcePump6a = 24,
        eModernTimes_ErrorSourcePump6b = 25,
        eModernTimes_ErrorSourceStirrer1 = 26,
        eModernTimes_ErrorSourceStirrer2 = 27,
        eModernTimes_ErrorSourceStirrer3 = 28,
        eModernTimes_ErrorSourceStirrer4 = 29,
        eModernTimes_ErrorSourceStirrer5 = 30,
        eModernTimes_ErrorSourceStirrer6 = 31,
        eModernTimes_ErrorSourceLedGreenTowerA = 32,
        eModernTimes_ErrorSourceLedRedTowerA = 33,
        eModernTimes_ErrorSourceLedGreenTowerB = 34,
        eModernTimes_ErrorSourceLedRedTowerB = 35,
        eModernTimes_ErrorSourceBuzzerTowerA = 36,
        eModernTimes_ErrorSourceBuzzerTowerB = 37,
        eModernTimes_ErrorSourceCoverUp = 38,
        eModernTimes_ErrorSourceCoverUp1 = 39,
        eModernTimes_ErrorSourceCoverUp2 = 40,
        eModernTimes_ErrorSourceCoverUp3 = 41,
        eModernTimes_ErrorSourceCoverUp4 = 42,
        eModernTimes_ErrorSourceCoverUp5 = 43,
        eModernTimes_ErrorSourceRFID1 = 44,
        eModernTimes_ErrorSourceRFID2 = 45,
        eModernTimes_ErrorSourceBarcode1 = 46,
        eModernTimes_ErrorSourceBarcode2 = 47,
        eModernTimes_ErrorSourceKF_TemperatureSensor = 48,
        eModernTimes_ErrorSourceKF_OvenPowerBoard = 49,
        eModernTimes_ErrorSourceKF_RackSensorBoard = 50,
        eModernTimes_ErrorSourceKF_AirPump = 51,
        eModernTimes_ErrorSourceKF_StopValve = 52,
}

public enum EModernTimes_ErrorDetail
{
        eModernTimes_ErrorDetailNone = 0,
        eModernTimes_ErrorDetailSteppermotor = 1,
        eModernTimes_ErrorDetailGoUntil = 2,
        eModernTimes_ErrorDetailGetParameter = 3,
        eModernTimes_ErrorDetailGetPosition = 4,
        eModernTimes_ErrorDetailRun = 5,
        eModernTimes_ErrorDetailSetParameter = 6,
        eModernTimes_ErrorDetailQeiAtStart = 7,
        eModernTimes_ErrorDetailQeiAtStopped = 8,
        eModernTimes_ErrorDetailQeiAtMoving = 9,
        eModernTimes_ErrorDetailGoto = 10,
        eModernTimes_ErrorDetailStop = 11,
        eModernTimes_ErrorDetailReleaseSW = 12,
        eModernTimes_ErrorDetailHomeSensorIntrDuringReleaseSW = 13,
        eModernTimes_ErrorDetailHomeSensorIntrGoto = 14,
        eModernTimes_ErrorDetailHomingMove = 15,
        eModernTimes_ErrorDetailStopRack = 16,
        eModernTimes_ErrorDetailStopLift = 17,
        eModernTimes_ErrorDetailUserManipulation = 18,
        eModernTimes_ErrorDetailBeakerDetectionTooEarly = 19,
        eModernTimes_ErrorDetailFlash = 20,
        eModernTimes_ErrorDetailOneWire = 21,
        eModernTimes_ErrorDetailIOExpanderError = 22,
        eModernTimes_ErrorDetailIOExpanderParam = 23,
        eModernTimes_ErrorDetailIOExpanderNotPresent = 24,
        eModernTimes_ErrorDetailIOExpanderPlausibilityFailure = 25,
        eModernTimes_ErrorDetailIOExpanderNotSupported = 26,
        eModernTimes_ErrorDetailPWMExpanderError = 27,
        eModernTimes_ErrorDetailMoveLiftUp = 28,
        eModernTimes_ErrorDetailMoveRack = 29,
        eModernTimes_ErrorDetailMoveLiftDown = 30,
        eModernTimes_ErrorDetailYwithoutZ = 31,
        eModernTimes_ErrorDetailYwithoutX = 32,
        eModernTimes_ErrorDetailNoMotorDetected = 33,
        eModernTimes_ErrorDetailNoI2CEepromDetected = 34,
        eModernTimes_ErrorDetailRackPlatformWrong = 35,
        eModernTimes_ErrorDetailRfidInventaryFailure = 36,
        eModernTimes_ErrorDetailRfidPollingFailure = 37,
        eModernTimes_ErrorDetailRfidReadFailure = 38,
        eModernTimes_ErrorDetailRfidWriteFailure = 39,
        eModernTimes_ErrorDetailRfidComFailure = 40,
        eModernTimes_ErrorDetailRfidIntFailure = 41,
        eModernTimes_ErrorDetailLifeSignMissing = 42,
        eModernTimes_ErrorDetailUSBConnectionLost = 43,
        eModernTimes_ErrorDetailUserFailure = 44,
        eModernTimes_ErrorDetailTypificationChecksum = 45,
        eModernTimes_ErrorDetailTypificationDeviceType = 46,
        eModernTimes_ErrorDetailTypificationHWRevision = 47,
        eModernTimes_ErrorDetailTypificationPlatform = 48,
        eModernTimes_ErrorDetailTypificationMissing = 49,
        eModernTimes_ErrorDetailTowerBwithoutA = 50,
        eModernTimes_ErrorDetailWithoutTowerA = 51,
        eModernTimes_ErrorDetailWithoutX = 52,
        eModernTimes_ErrorDetailWithoutRFIDreader = 53,
        eModernTimes_ErrorDetailNoTowerTypification = 54,
        eModernTimes_ErrorDetailTowerTypificationWrong = 55,
        eModernTimes_ErrorDetailTowerOrientationWrong = 56,
        eModernTimes_ErrorDetailFlexWithY = 57,
        eModernTimes_ErrorDetailProMaxWithoutY = 58,
        eModernTimes_ErrorDetailKF_OvenTemperatureADC = 59,
        eModernTimes_ErrorDetailKF_OvenTemperatureSensor = 60,
        eModernTimes_ErrorDetailKF_BoardMissing = 61,
        eModernTimes_ErrorDetailKF_ConfigurationFailed = 62,
        eModernTimes_ErrorDetailKF_MainsVoltageTooLow = 63,
        eModernTimes_ErrorDetailKF_MainsVoltageTooHigh = 64,
        eModernTimes_ErrorDetailKF_BoardRevisionTooHigh = 65,
        eModernTimes_ErrorDetailKF_OvenTemperatureTooHigh = 66,
        eModernTimes_ErrorDetailKF_OvenTemperatureTooLow = 67,
        eModernTimes_ErrorDetailKF_OvenTemperatureSensorMissing = 68,
        eModernTimes_ErrorDetailKF_TypificationDongleFailure = 69,
        eModernTimes_ErrorDetailKF_GasFlowUserFailure = 70,
        eModernTimes_ErrorDetailKF_HeatingTubeFailure = 71,
        eModernTimes_ErrorDetailKF_RangeRelayNotOpen = 72,
        eModernTimes_ErrorDetailKF_RangeRelayNotClosed = 73,
        eModernTimes_ErrorDetailKF_FanNotDetected = 74,
        eModernTimes_ErrorDetailPX_BoardMissing = 75,
        eModernTimes_ErrorDetailPX_HeatingTemperatureADC = 76,
        eModernTimes_ErrorDetailPX_HeatingTemperatureSensor = 77,
        eModernTimes_ErrorDetailPX_HeatingTemperatureTooHigh = 78,
        eModernTimes_ErrorDetailPX_HeatingTemperatureTooLow = 79,
        eModernTimes_ErrorDetailPX_HeatingTemperatureSensorMissing = 80,
        eModernTimes_ErrorDetailPX_PressureSensorMissing = 81,
        eModernTimes_ErrorDetailPX_HumiditySensorMissing = 82,
        eModernTimes_ErrorDetailPX_WithoutY = 83,
        eModernTimes_ErrorDetailPX_SafetyCoverMissing = 84,
        eModernTimes_ErrorDetailPX_Valve1Missing = 85,
        eModernTimes_ErrorDetailPX_Valve2Missing = 86,
        eModernTimes_ErrorDetailPX_Valve3Missing = 87,
        eModernTimes_ErrorDetailPX_Valve4Missing = 88,
        eModernTimes_ErrorDetailPX_Valve5Missing = 89,
        eModernTimes_ErrorDetailPX_Valve6Missing = 90,
        eModernTimes_ErrorDetailPX_Valve7Missing = 91,
        eModernTimes_ErrorDetailPX_Valve8Missing = 92,
        eModernTimes_ErrorDetailPX_Pump1Missing = 93,
        eModernTimes_ErrorDetailPX_Pump2Missing = 94,
        eModernTimes_ErrorDetailPX_Pump3Missing = 95,
        eModernTimes_ErrorDetailPX_MotionSensorMissing = 96,
        eModernTimes_ErrorDetailPX_RinsingStationMissing = 97,
        eModernTimes_ErrorDetailMoveArm = 98,
        eModernTimes_ErrorDetailPX_SafetyCoverSensor = 99,
        eModernTimes_ErrorDetailPX_VialSensor = 100,
        eModernTimes_ErrorDetailPX_RotateSensor = 101,
        eModernTimes_ErrorDetailPX_BeakerSensor = 102,
}

/// <summary>
/// Result of a barcode or RFID read; Success is the only value without an error detail.
/// </summary>
public enum EModernTimes_SampleReaderResult
{
    eModernTimesSampleReader_Busy = 0,
    eModernTimesSampleReader_Success = 1,
    eModernTimesSampleReader_NoData = 2,
    eModernTimesSampleReader_Failure = 3,
    eModernTimesSampleReader_TooManyDevices = 4,
    eModernTimesSampleReader_LayoutFailure = 5,
    eModernTimesSampleReader_DeviceTypeWrong = 6,
    eModernTimesSampleReader_ChecksumFailure = 7,
}

public enum EModernTimes_OvenState
{
    eModernTimesOvenState_StateUnitialized = 0,
    eModernTimesOvenState_StateStopped,
    eModernTimesOvenState_StateHeating,
    eModernTimesOvenState_StateTemperatureReached,
}

/// <summary>
/// Oven test commands: 1 reads the temperature in milli degrees, 29 is the emergency stop.
/// </summary>
public enum EModernTimes_OvenTest
{
    eModernTimesOvenTest_GetTemperature = 1,
    eModernTimesOvenTest_EmergencyStop = 29,
}

/// <summary>
/// Axes of the motor controller, used as motor ids for positions and adjustments.
/// </summary>
public enum TCDM204_Axis
{
    eCDM204Axis_TowerAdrive = 0,
    eCDM204Axis_TowerB = 1,
    eCDM204Axis_ArmMotor = 2,
    eCDM204Axis_ArmB = 3,
    eCDM204Axis_RackMotor = 4,
}

/// <summary>
/// Channels of the KF function board.
/// </summary>
public enum TCDM209_Channel
{
    eCDM209Channel_OvenFan = (int)EModernTimes_Channel.OvenFan,
}

/// <summary>
/// Command specific error codes the instrument returns in a reply. SetManualAdjustmentValues is
/// 400 + HomingFailed, the code of the fatal error raised when the stored rack or arm adjustment
/// keeps the homing outside the home sensor.
/// </summary>
public enum TCommandErrorCode
{
    eCEC_SetOvenTemperature = 101,
    eCEC_OvenTemperatureReachedNotification = 102,
    eCEC_OvenTest = 103,
    eCEC_BeakerHeight = 104,
    eCEC_SetManualAdjustmentValues = 400 + (int)EModernTimes_ErrorReason.eModernTimes_ErrorHomingFailed,
}

#endregion
