using System.ComponentModel;

namespace inMotionService
{
    #region towers, motors and sensors

    /// <summary>
    /// Tower (lift) of the instrument. The value is the tower index the instrument uses, and also
    /// the motor id of the tower's lift.
    /// </summary>
    public enum EInMotionTower
    {
        eInMotionTower_TowerA = 0,
        eInMotionTower_TowerB = 1,
    }

    /// <summary>
    /// Motor ids of the axes, the same numbers as TCDM204_Axis.
    /// </summary>
    public enum EInMotionMotors
    {
        towerA = (int)TCDM204_Axis.eCDM204Axis_TowerAdrive,
        towerB = (int)TCDM204_Axis.eCDM204Axis_TowerB,
        arm = (int)TCDM204_Axis.eCDM204Axis_ArmMotor,
        armB = (int)TCDM204_Axis.eCDM204Axis_ArmB,
        rackX = (int)TCDM204_Axis.eCDM204Axis_RackMotor,
    }

    /// <summary>
    /// Ids of the stored motor adjustments. The tower values are the tower motor ids; the rotation
    /// and PX values are adjustments of their own.
    /// </summary>
    public enum EInMotionMotorType
    {
        eInMotionMotorType_ZMotorTowerA = (int)TCDM204_Axis.eCDM204Axis_TowerAdrive,
        eInMotionMotorType_ZMotorTowerB = (int)TCDM204_Axis.eCDM204Axis_TowerB,
        eInMotionMotorType_RotationMotorPx = 5,
        eInMotionMotorType_RotationLiftPosVials = 6,
        eInMotionMotorType_RotationAdjColumn = 7,
        eInMotionMotorType_LiftPositionPXVialScan = 8,
    }

    /// <summary>
    /// Ids of adjustments kept in the instrument EEPROM that belong to no motor axis: the second row
    /// offset of the PX arm (also addressed as 210) and the rinsing station position.
    /// </summary>
    public enum EMotorEEePosition
    {
        eMotorEEePosition_Clamping2Adjustment2 = 210,
        eMotorEEePosition_RinsingStationAdjust = 211,
    }

    /// <summary>
    /// Commands of the motor test interface: Activate sets a motor parameter, Goto moves to an
    /// absolute position, Stop halts the motor.
    /// </summary>
    public enum EInMotionMotorCommand
    {
        eInMotionMotorCommand_Activate = 0,
        eInMotionMotorCommand_Goto = 1,
        eInMotionMotorCommand_Stop = 2,
    }

    /// <summary>
    /// Parameter of a motor test command.
    /// </summary>
    public enum EMotorTestCmdParam
    {
        eMotorTestCmdParam_None = 0,
        eMotorTestCmdParam_VelocityHighAcceleration = 1,
    }

    /// <summary>
    /// Sensor ids (EModernTimes_SensorStateTest values) of the light barriers the tests read. A home
    /// sensor reads 0 at home, a rotation sensor 0 inside the rotation window, a beaker detection
    /// sensor 1 when a beaker is detected.
    /// </summary>
    public enum ESensor
    {
        eSensor_TowerARotationPosition = (int)EModernTimes_SensorStateTest.RotationPositionTowerA,
        eSensor_TowerBRotationPosition = (int)EModernTimes_SensorStateTest.RotationPositionTowerB,
        eSensor_TowerABeakerDetection = (int)EModernTimes_SensorStateTest.BeakerDetectionTowerA,
        eSensor_TowerBBeakerDetection = (int)EModernTimes_SensorStateTest.BeakerDetectionTowerB,
        eSensor_RackDriveHome = (int)EModernTimes_SensorStateTest.HomeSensorX,
        eSensor_ArmAHome = (int)EModernTimes_SensorStateTest.HomeSensorY1,
        eSensor_TowerAHome = (int)EModernTimes_SensorStateTest.HomeSensorZ1,
        eSensor_ArmBHome = (int)EModernTimes_SensorStateTest.HomeSensorY2,
        eSensor_TowerBHome = (int)EModernTimes_SensorStateTest.HomeSensorZ2,
        eSensor_TowerAXYZ = (int)EModernTimes_SensorStateTest.VialSensor,
    }

    /// <summary>
    /// Sensors read on their own: the PX vial detection gives the lift position at which the vial
    /// sensor saw the vial in the last descent.
    /// </summary>
    public enum EInMotionStandAloneSensors
    {
        eInMotionStandAloneSensor_PXVialDetection = (int)EModernTimes_SensorStateTest.VialDetectionPosition,
    }

    public enum EInMotionSensorValue_TestMotorL6470
    {
        no = 0,
        yes = 1,
    }

    public enum EInMotionSensorValue_TestMotorPCA9575
    {
        no = 0,
        yes = 1,
    }

    public enum EInMotionSensorValue_TestRfidRack
    {
        no = 0,
        yes = 1,
    }

    #endregion

    #region adjustments and positions

    /// <summary>
    /// Tolerance selectors of getTypeSpecificTOL. The Z and Main selectors name the limit they use:
    /// a single beaker of the LARS Z adjustment uses the LARS tower limit, the LARS average the
    /// average limit, the adjustment with a closed LARS the plain tower limit, and the main arm
    /// adjustment the plain arm limit.
    /// </summary>
    public enum EInMotionTOL_TypeSpecific
    {
        maxRackAdjustment = 0,
        maxTowerAdjustment = 1,
        maxAvrgTowerAdjustmentLARS = 2,
        maxTowerAdjustmentLARS = 3,
        maxArmAdjustment = 4,
        maxArmAdjustmentLARS = 5,
        maxRotationAdjustment = 6,
        maxZAdjustmentBeaker = maxTowerAdjustmentLARS,
        maxZAdjustment = maxAvrgTowerAdjustmentLARS,
        maxZAdjustmentLarsClosed = maxTowerAdjustment,
        maxArmAdjustmentMain = maxArmAdjustment,
    }

    /// <summary>
    /// Adjustment whose homing error checkAndResolveHomingError resolves.
    /// </summary>
    public enum EInMotionXYZAdjustments
    {
        rackAndArmAdj,
        towerAdj,
        rinsingStationAdj,
    }

    /// <summary>
    /// Lift positions the service tool can select for manual operation.
    /// </summary>
    public enum EInMotionTowerPositionLARS
    {
        [Description("Home")]
        towerPos_Home,
        [Description("Rotate")]
        towerPos_Rotate,
        [Description("PX Vial Detection")]
        towerPos_PXVialDetect,
        [Description("PX Pressure Release")]
        towerPos_PXPressureRelease,
        [Description("PX Vial")]
        towerPos_PXVial,
        [Description("Down")]
        towerPos_Down,
    }

    #endregion

    #region accessories

    /// <summary>
    /// Accessory pump outputs; the value minus one is the accessory index.
    /// </summary>
    public enum EInMotionPump
    {
        EInMotionPump1 = 1,
        EInMotionPump2 = 2,
        EInMotionPump3 = 3,
        EInMotionPump4 = 4,
        EInMotionPump5 = 5,
        EInMotionPump6 = 6,
    }

    /// <summary>
    /// Stirrer outputs; the value minus one is the stirrer index.
    /// </summary>
    public enum EInMotionStirrer
    {
        EInMotionStirrer1 = 1,
        EInMotionStirrer2 = 2,
        EInMotionStirrer3 = 3,
        EInMotionStirrer4 = 4,
        EInMotionStirrer5 = 5,
        EInMotionStirrer6 = 6,
    }

    /// <summary>
    /// SpeedTest measures the forward output at 0, 50 and 100 %; SpeedTestNGripper measures the
    /// reverse (gripper) output at 0 and 100 % as well.
    /// </summary>
    public enum EInMotionPumpTestMode
    {
        EInMotionPumpTestModeSpeedTest = 0,
        EInMotionPumpTestModeSpeedTestNGripper = 1,
    }

    #endregion

    #region PX

    /// <summary>
    /// Valve combinations that belong to the PX pump functions.
    /// </summary>
    public enum EInMotionPXValveCombination
    {
        eInMotionPXValveCombination_Measuring = 0,
        eInMotionPXValveCombination_Filling = 1,
        eInMotionPXValveCombination_RinseDry = 2,
        eInMotionPXValveCombination_DryWaste = 3,
    }

    /// <summary>
    /// Instructions the service raises through evtUserInputRequired while a test waits for the
    /// user.
    /// </summary>
    public enum EInMotionUserInstruction
    {
        insertVialWithoutCap,
        removeVial,
        removeSafetyCover,
    }

    /// <summary>
    /// State of the running asynchronous test, reported through evtTestStateChanged.
    /// </summary>
    public enum EInMotionTestState
    {
        idle,
        running,
        waitingForUser,
        cancelRequested,
    }

    internal enum EPXPLTState
    {
        start,
        checkInitialPressure,
        buildPressure,
        holdPressure,
        finalize,
    }

    internal enum EPXFillPumpTestState
    {
        start,
        checkInitialPressure,
        buildPressure,
        holdPressure,
        releasePressure,
        rebuildPressure,
        releasePressureSampleValve2,
        finalize,
    }

    internal enum EPXSafetyCoverCheckState
    {
        start,
        waitForNotif,
        finalize,
    }

    internal enum EPXVialDetectionCheckState
    {
        start,
        checkVialDetection,
        checkNoVialDetection,
        finalize,
    }

    #endregion
}
