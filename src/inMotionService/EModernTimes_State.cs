/*
 * Declares the shared state and id enums and two reading structs of the motion hardware, all in
 * the global namespace rather than inside inMotionService, so they can be referenced without a
 * using directive. The sensor-state enum packs several groups of ids into one integer space. Each
 * group opens at an explicit starting value or MIN marker and closes at a MAX marker. The
 * automatically numbered members of each group run up to, but not into, the next explicit value.
 * Because C# accepts repeated values in an enum without complaint, the block boundaries are the
 * main thing to keep intact when members are added.
 */
using System;

#region Enum ControlDLL - Customers

/// <summary>
/// The values skip 9 and 10 and jump to Moving = 11, so casting the integer 9 or 10 to this type
/// yields a value with no named member.
/// </summary>
public enum EModernTimes_State
    {
        /// <summary>
        /// NotAvailable is 0, so a field of this type that was never set reads as NotAvailable.
        /// </summary>
        NotAvailable = 0,
        Uninitilized = 1,
        Initilizing = 2,
        Ready = 3,
        Error = 4,
        UnrecoverableError = 5,	
	    PowerOff = 6,
        FirmwareUpdate = 7,
        UninitilizedIdle = 8,

        Moving = 11,
    }

    /// <summary>
    /// None is 0 and is the default; Left and Right follow implicitly as 1 and 2.
    /// </summary>
    public enum EModernTimes_TowerOrientation
    {
        None = 0,
        Left,
        Right,
    }

    /// <summary>
    /// The two values are adjacent, and the index is one below the number: 999998 and 999999.
    /// </summary>
    public enum EModernTimes_SpecialBeakerNumbers
    {
       eModernTimes_AliquotationBeakerIndex = 999998,
       eModernTimes_AliquotationBeakerNr = 999999
    }

    /// <summary>
    /// The values are written in hex but numbered 1 to 4 in sequence, without a Flags attribute. KF
    /// (3) equals Flex | Pro_Max bitwise, so compare these values for equality rather than testing
    /// them as bit masks.
    /// </summary>
    public enum EModernTimes_TowerType
    {
        Untypified = 0,
        Flex = 0x1, 
        Pro_Max = 0x2,
        KF = 0x3,
        PX = 0x4,
    }

    /// <summary>
    /// Standard is 0 and the default; Aliquotation, COD and NOF follow as 1, 2 and 3.
    /// </summary>
    public enum EModernTimes_TitrationHead
    {
        eModernTimesTitrationHead_Standard = 0,
        eModernTimesTitrationHead_Aliquotation,
        eModernTimesTitrationHead_COD,
        eModernTimesTitrationHead_NOF,
    }

    #region Long Service Tests

    /// <summary>
    /// Gives one integer id to each readable sensor and settable actor across several boards. The
    /// first block runs 0 to 90, the PX extension 91 to 120, KF 121 to 145, PX sensors 200 to 280,
    /// PX actors 300 to 383, and FillSens 400 to 406 and 500 to 504. Inserting a member shifts
    /// every implicit id after it within its block.
    /// </summary>
    public enum EModernTimes_SensorStateTest 
    {
        #region Sensor State - Methods ResetSensorState, GetSensorState

        // Motor
        RotationPositionTowerA = 0,
        RotationPositionTowerB,
        BeakerDetectionTowerA,
        BeakerDetectionTowerB,

        /// <summary>
        /// The home sensors follow the axis order X, Y1, Z1, Y2, Z2 as ids 4 to 8. The later L6470,
        /// PCA9575, motor adjustment and reset groups repeat the same axis order.
        /// </summary>
        HomeSensorX,
        HomeSensorY1,
        HomeSensorZ1,
        HomeSensorY2,
        HomeSensorZ2,

        // Fix Option Board
        PowerTaste,
        QEI,
        QEI_PHA,
        QEI_PHB,
        ADC_Voltage,
        ADC_Current,
        ADC_Temperature,
        ADC_EXB2,
        FunctionOptionRev0,
        FunctionOptionRev1,
        RS232_BRC1_DET,
        RS232_BRC2_DET,
        IOEXP_NDET_RFID1,
        IOEXP_NDET_RFID2,
        IOEXP_CTS1_IO,
        IOEXP_CTS2_IO,

        // Data Option Board
        DataOptionRev0,
        DataOptionRev1,
        CTS1_RS232_EXB,

        /// <summary>
        /// IsAvailable_L6470 takes ids 28 to 32, IsAvailable_PCA9575 33 to 37, and
        /// GetMotorAdjustment 38 to 42.
        /// </summary>
        IsAvailable_L6470_X,
        IsAvailable_L6470_Y1,
        IsAvailable_L6470_Z1,
        IsAvailable_L6470_Y2,
        IsAvailable_L6470_Z2,

        IsAvailable_PCA9575_X,
        IsAvailable_PCA9575_Y1,
        IsAvailable_PCA9575_Z1,
        IsAvailable_PCA9575_Y2,
        IsAvailable_PCA9575_Z2,

        GetMotorAdjustmentX,
        GetMotorAdjustmentY1,
        GetMotorAdjustmentZ1,
        GetMotorAdjustmentY2,
        GetMotorAdjustmentZ2,

        SmartSensY1, // (EXY1_MOTOR_DECAY & EXY1_MOTOR_TRQ)
        SmartSensY2, // (EXY2_MOTOR_DECAY & EXY2_MOTOR_TRQ)

        LongtermTest_Result,
        LongtermTest_NrOfCycles,
        LongtermTest_Time,
        OperatingHours,
        OperatingMin,
        OperatingSec,

        /// <summary>
        /// SENSOR_ACTOR_SEPARATOR is 51. It sits between the last sensor entry, OperatingSec (50),
        /// and the first actor entry, Sel_C1NC2 (52).
        /// </summary>
        SENSOR_ACTOR_SEPARATOR,
        // Actor:
        Sel_C1NC2,

        // Fix Option Board
        NSEL_EXB,

        // Cover Up Board (KF) :
        CoverUp_EN_EM1,
        CoverUp_EN_EM2,
        CoverUp_EN_EM3,
        CoverUp_EN_EM4,

        CoverUp_EN_HM1,
        CoverUp_EN_HM2,
        CoverUp_EN_HM3,
        CoverUp_EN_HM4,

        CoverUp_24V_CU_EN,

        CoverUp_Sel1,
        CoverUp_Sel2,
        CoverUp_Sel3,
        CoverUp_Sel4,

        // Fix Option Board
        RS232_NEN_BCR1,
        RS232_NEN_BCR2,
        RS232_ON_NOFF,
        RS232_RX_NEN,

        IOEXP_NEN_RFID1,
        IOEXP_NEN_RFID2,
        IOEXP_NLED,

        ConfigEXBGpiosAsOutputs,
        SetEXBGpio1,
        SetEXBGpio2,

        // Data Option Board
        RTS1_RS232_EXB,

        // Lift Setup Board:
        ResetL6470_X,
        /// <summary>
        /// ResetL6470 takes ids 78 to 82, in the same axis order as the availability groups above.
        /// </summary>
        ResetL6470_Y1,
        ResetL6470_Z1,
        ResetL6470_Y2,
        ResetL6470_Z2,

        // Tower LED
        StatusLedGreenA,
        StatusLedRedA,
        BuzzerA,
        StatusLedGreenB,
        StatusLedRedB,
        BuzzerB,
        SuppressHomeSensorError,

        /// <summary>
        /// MAX is counted implicitly to 90, and the next block is pinned at 91. One more member
        /// anywhere above would make MAX 91, the same id as ADCDET_PUMP_1A.
        /// </summary>
        MAX,
        #endregion
        

        #region PX Sensor State - Methods ResetSensorState, GetPXSensorState, SetPXActorState

        #region PXStateTest - Sensor States 

        // I2C Adc input
        // extended KF ADC:
        ADCDET_PUMP_1A = 91,
        /// <summary>
        /// ADCDET_PUMP_1A is pinned at 91, one past MAX. The members below count on from it, so 1B
        /// is 92, 6B is 102, and ADCDET_STIRRER_1 is 103.
        /// </summary>
        ADCDET_PUMP_1B,
        ADCDET_PUMP_2A,
        ADCDET_PUMP_2B,
        ADCDET_PUMP_3A,
        ADCDET_PUMP_3B,
        ADCDET_PUMP_4A,
        ADCDET_PUMP_4B,
        ADCDET_PUMP_5A,
        ADCDET_PUMP_5B,
        ADCDET_PUMP_6A,
        ADCDET_PUMP_6B,

        ADCDET_STIRRER_1,
        ADCDET_STIRRER_2,
        ADCDET_STIRRER_3,
        ADCDET_STIRRER_4,
        ADCDET_STIRRER_5,
        ADCDET_STIRRER_6,
		
		ADCDET_COVERUP_1,
        ADCDET_COVERUP_2,
        ADCDET_COVERUP_3,
        ADCDET_COVERUP_4,

        /// <summary>
        /// The beaker detection positions for towers A and B are 113 and 114.
        /// </summary>
        BeakerDetectionPositionTowerA,
        BeakerDetectionPositionTowerB,

        getLedTimerInitMs,
        getLedTimerOnMs,
        getLedTimerOffMs,
        setLedTimerInitMs,  
        setLedTimerOnMs,  
        /// <summary>
        /// setLedTimerOffMs lands on 120, the last id before KF_MIN (121). Any member added to this
        /// block would collide with KF_MIN.
        /// </summary>
        setLedTimerOffMs,   
         
         #endregion

        #endregion
        

        #region Sensor State - KF Methods, GetKFSensorState

        /// <summary>
        /// KF_MIN is a marker and not a sensor itself; the KF entries start at 122 with
        /// KF_N_DET_110V_RELAY.
        /// </summary>
        KF_MIN = 121,

        // GPIO - direct sensor inputs
        KF_N_DET_110V_RELAY,
        KF_CHK_EN_MAIN_PWR,
        KF_CHK_N_DET_OVERTEMP,
        KF_DET_110V_RANGE,
        KF_CTS_UART,

        // I2C Adc input
        KF_DET_FAN,
        KF_BOARD_REV0,
        KF_BOARD_REV1,
        KF_BOARD_REV2,

        // GetKFCommonData:
        KF_GetNrOfLiftCycles,
        KF_GetNrOfOvenCyclesInLongtermTest,
        KF_Reserve2,


        /// <summary>
        /// KF_SENSOR_ACTOR_SEPARATOR is 134. KF reads sit at 122 to 133 and KF actors at 135 to
        /// 144.
        /// </summary>
        KF_SENSOR_ACTOR_SEPARATOR,


        // GPIO - direct Actor:
        KF_EN_1WIRE,
        KF_EN_110V_RELAY,
        KF_EN_MAIN_PWR,
        KF_N_EN_BARCODE,
        KF_RTS_UART,

        // Motor Control with Timer PWM
        KF_PWM_FAN,
        KF_PWM_GFU_at_P1A,

        // I2C address 0x20: IOEXP
        KF_EXT_WDI_HEAT_PWR,
        KF_EXT_WDI_HEAT_PWR_TEST,

        // IOEXP :
        X_GPIO3_EN_1WIRE,

        /// <summary>
        /// KF_MAX is 145, leaving 146 to 199 without a name before PX_SENSOR_MIN.
        /// </summary>
        KF_MAX,
        #endregion
        

        #region Sensor State - PX Methods, GetPXSensorState

        /// <summary>
        /// PX sensor ids run from 201 (IsAvailable_RfidRackManager) to 279 (GetBoostPumpSpeed),
        /// with PX_SENSOR_MAX at 280.
        /// </summary>
        PX_SENSOR_MIN = 200,

        // direct sensor inputs
        IsAvailable_RfidRackManager,
        GetPXSubType,
        GetValveState,
        ReadI2C,
        WriteI2C,

        // Options
        GetRinseAirDelayMS,
        GetRinseSolventDelayMS,
        GetLiftPressureReleaseOffset,
        GetLiftDrainOffset,
        GetDefFillWasteOn,
        GetDefFillWasteOff,
        GetRinseWasteStart,
        GetRinseWasteDuration,
        GetRinseWasteOn,
        GetRinseWasteOff,
        GetDefRinse1Air,
        GetDefRinse1Solvent,
        GetDefRinse2Air,
        GetDefRinse2Solvent,
        GetDefDryWasteStart,
        GetDefDryWasteDuration,
        GetDefDryWasteOn,
        GetDefDryWasteOff,
        GetDefFillPressureReleaseTime,
        /// <summary>
        /// The eight valve ADC readings are 225 to 232, so ADC_Valve n is 224 + n.
        /// </summary>
        ADC_Valve1,
        ADC_Valve2,
        ADC_Valve3,
        ADC_Valve4,
        ADC_Valve5,
        ADC_Valve6,
        ADC_Valve7,
        ADC_Valve8,
        GetDetectAtVial,
        GetDryPumpTime,

        // Sensors
        ArmSensor,
        CoverSensor,
        VialSensor,
        MotionX,
        MotionY,
        MotionZ,
        MotionTemp,

        GetDrainVialOpen,
        GetDrainWasteOpen,
        GetDrainWasteClose,
        GetRinseOpen,
        GetRinseWait,
        GetRinseClose,

        BeakerSensor,

        NMOTOR_FAULT,

        PXBoardRevision,
        ADC_Pump1,
        ADC_Pump2,
        ADC_Pump3,
        PXBoardType,
        GPIO_IRQ_MD_TA,
        EXP_Z_INPUT,
        EXP_Y_INPUT,
        EXP_Z_IRQ,
        EXP_Y_IRQ,

        // Pump
        GetLiftNrOfCycles,
        GetArmNrOfCycles,
        GetPumpOperatingTime,
        GetPumpNrOfStarts,

        // Valves
        GetRackPositionReached,
        GetValveNrOfStarts,

        // Pressure
        ADC_Pressure,

        // Options
        GetRinse1Air,
        GetRinse1Solvent,
        GetRinse2Air,
        GetRinse2Solvent,
        GetRinse3Air,
        GetRinse3Solvent,
        GetLiftStepsPX_Vial,
        GetLongTermTestMaxTime,
        GetLongTermTestInterval,
        VialDetectionPosition,
        BeakerDetectionPosition,
        GetBoostPumpTime,
        GetBoostPumpSpeed,
        PX_SENSOR_MAX,
        #endregion
        

        #region Sensor State - PX Methods, SetPXActorState

        /// <summary>
        /// PX actor ids run from 301 (SetPXSubType) to 382 (SetBoostPumpSpeed), with PX_ACTOR_MAX
        /// at 383.
        /// </summary>
        PX_ACTOR_MIN = 300,


        // Options:
        SetPXSubType,
        SetLED1,
        SetLED2,
        SetLED3,
        SetLED4,
        SetRinseAirDelayMS,
        SetRinseSolventDelayMS,
        SetLiftPressureReleaseOffset,
        SetLiftDrainOffset,
        SetDefFillWasteOn,
        SetDefFillWasteOff,
        SetRinseWasteStart,
        SetRinseWasteDuration,
        SetRinseWasteOn,
        SetRinseWasteOff,
        SetDefRinse1Air,
        SetDefRinse1Solvent,
        SetDefRinse2Air,
        SetDefRinse2Solvent,
        SetDefDryWasteStart,
        SetDefDryWasteDuration,
        SetDefDryWasteOn,
        SetDefDryWasteOff,
        SetDefFillPressureReleaseTime,
        SetDetectAtVial,
        SetDryPumpTime,
        SetPumpSpeed,

        SetDrainVialOpen,
        SetDrainWasteOpen,
        SetDrainWasteClose,
        SetRinseOpen,
        SetRinseWait,
        SetRinseClose,

        PWM_SLOT0_EN_HM1,
        PWM_SLOT0_EN_EM1,
        PWM_SLOT0_EN_HM2,
        PWM_SLOT0_EN_EM2,
        PWM_SLOT0_EN_HM3,
        PWM_SLOT0_EN_EM3,
        PWM_SLOT0_EN_HM4,
        PWM_SLOT0_EN_EM4,
        PWM_SLOT1_PUMP2,
        PWM_SLOT1_PUMP1,
        EXP_SLOT0_MOTOR_DIR,
        EXP_SLOT0_MOTOR_ENABLE,
        EXP_SLOT0_NMOTOR_SLEEP,
        EXP_SLOT0_MOTOR_M0,
        EXP_SLOT0_MOTOR_M1,
        EXP_SLOT0_MOTOR_TRQ,
        EXP_SLOT0_MOTOR_DECAY,
        EXP_SLOT0_N_EN_BCR,
        EXP_SLOT0_N_EN_24V_VALVE,
        EXP_SLOT0_EN_1WIRE,
        EXP_SLOT0_NOE_VALVE_PWM,
        EXP_SLOT1_SEL_VALVE1,
        EXP_SLOT1_SEL_VALVE2,
        EXP_SLOT1_SEL_VALVE3,
        EXP_SLOT1_SEL_VALVE4,
        EXP_SLOT1_SEL_VALVE5,
        EXP_SLOT1_SEL_VALVE6,
        EXP_SLOT1_SEL_VALVE7,
        EXP_SLOT1_SEL_VALVE8,
        EXP_SLOT1_DET_VALVE,
        EXP_SLOT1_EN_PUMP1_TEST,
        EXP_SLOT1_EN_PUMP2_TEST,
        EXP_SLOT1_EN_PUMP3_TEST,
        EXP_SLOT1_N_EN_24V_PUMP,
        GPIO_SEL_PUMP1,
        GPIO_SEL_PUMP2,
        GPIO_SEL_PUMP3,
        SetValves,

        /// <summary>
        /// This PowerOff has the value 372 and is a different member from
        /// EModernTimes_State.PowerOff (6); the two share a name but not a number.
        /// </summary>
        PowerOff,

        ResetLiftNrOfCycles,
        ResetArmNrOfCycles,
        ResetPumpOperatingTime,
        ResetPumpNrOfStarts,
        ResetRackPositionReached,
        ResetValveNrOfStarts,

        SetLongTermTestMaxTime,
        SetLongTermTestInterval,
        SetBoostPumpTime,
        SetBoostPumpSpeed,

        PX_ACTOR_MAX,

        #endregion
        

        #region Sensor State - FillSensControl Methods, GetFillSensSensorState, SetFillSensActorState

        #region FillSensControl - Sensor States 

        /// <summary>
        /// FillSens reads are 401 to 405, and FILLSENS_SENSOR_MAX is 406.
        /// </summary>
        FILLSENS_SENSOR_MIN = 400,

        GetFillSensADC,
        GetFillSensAdjust,
        GetFillSensADCVoltage,
        GetFillSensSimulate,
        GetFillSensSimInterval,

        FILLSENS_SENSOR_MAX,


        #endregion
        
        #region FillSensControl - Actor States

        /// <summary>
        /// FillSens actors are 501 to 503, and FILLSENS_ACTOR_MAX is 504.
        /// </summary>
        FILLSENS_ACTOR_MIN = 500,

        SetFillSensAdjust,
        SetFillSensSimulate,
        SetFillSensSimInterval,

        FILLSENS_ACTOR_MAX,

        #endregion

        #endregion

        #region Names of the PX counters and sensors used by the PX functions
        // Placed last with explicit values, so no id above moves.
        ReadActValveState = GetPumpNrOfStarts,
        /// <summary>
        /// Each alias takes the value of an existing member: ReadActValveState is 263,
        /// ReadActSwitchFreq 262, SetActValveState 376, SetActSwitchFreq 375, SetValveCounter 378,
        /// PX_ValveBitmask 203 and ADCDET_SCOVER 236. Because these ids repeat, ToString on such a
        /// value can print either name. A switch also cannot list both names of one pair as
        /// separate cases.
        /// </summary>
        ReadActSwitchFreq = GetPumpOperatingTime,
        SetActValveState = ResetPumpNrOfStarts,
        SetActSwitchFreq = ResetPumpOperatingTime,
        SetValveCounter = ResetValveNrOfStarts,
        PX_ValveBitmask = GetValveState,
        ADCDET_SCOVER = CoverSensor,
        #endregion
    };

    #endregion


    #region Simulation Test
    /// <summary>
    /// The members are numbered 0 to 7 in declaration order, so inserting one before the end
    /// renumbers every later test.
    /// </summary>
    public enum EModernTimes_SimulationTest
    {
        eModernTimesSimulationTest_SetRackType = 0,
        eModernTimesSimulationTest_Reserve1,
        eModernTimesSimulationTest_Reserve2,
        eModernTimesSimulationTest_TogglePnPDetection,
        eModernTimesSimulationTest_LongtermTest,
        eModernTimesSimulationTest_SPR200_ConversionForDERE,
        eModernTimesSimulationTest_Test_KF_Watchdog,
        eModernTimesSimulationTest_TemporaryTestDevice,  // Usable for special temporary test device
    };
    #endregion
    #endregion


    #region Class Long Service Tests

    /// <summary>
    /// A plain struct of three public floats. It is copied on assignment, and its default has every
    /// field at 0.
    /// </summary>
    public struct SModernTimes_GasFlowInformation
    {
        public float flowAverage;
        public float flowRaw;
        public float pwm;
    }

    /// <summary>
    /// Same pattern as the gas flow struct. Here state is a plain int, not one of the enum types
    /// above.
    /// </summary>
    public struct SModernTimes_OvenControlInformation
    {
        public int state;
        public float temp;
        public float averageTemp;
        public float nextPWM;
        public float ohm;
        public float target;
        public float averagePwm;
    }

    #endregion
