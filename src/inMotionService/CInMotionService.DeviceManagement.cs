/*
 * Answers device-management queries for the connected instrument through the shared device
 * adapter: diagnostic counters, fault records, device state, hardware detection, firmware version
 * strings and usage statistics. Detection works in layers. The option bits read by
 * getOptions-style calls feed the KF, PX and GT checks. detectDeviceFamily combines those checks,
 * and detectDeviceType then narrows the type within the family using motor-driver sensor tests and
 * the rack checks. The parseDiagnostics methods repeat the same decisions from an
 * InMotionDiagnosticsResults value, but still read the live device for the KF Pro check and the FW
 * 1.0 rack fallback. Adapter failures are caught, finalize is called on them, and they become an
 * InMotionError or a fallback value.
 */
using System;
using System.Linq;
using DeviceAdapter;
using System.Runtime.InteropServices;

namespace inMotionService
{
    public partial class CInMotionService
    {
        #region device-management-functions

        #region system diagnose


        /// <summary>
        /// Fills one result with five sensor test values read from the device. success is false and
        /// every counter is zero when the device is not connected or any read throws.
        /// </summary>
        public InMotionLongtermResults getLongtermtestResults()
        {
            // The error object is created before any check so callers can always inspect
            // result.error, even on the early return.
            InMotionLongtermResults result = new InMotionLongtermResults();
            result.error = new InMotionError();

            // Without a connection the device is never touched: the NoConnection code is set and
            // every numeric field is zeroed explicitly.
            if (!connectionstate.connected)
            {
                result.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                result.success = false;
                result.nrOfCycles = 0;
                result.time = 0;
                result.nrOfStarts = 0;
                result.result = 0;
                result.nrOfOvenCycles = 0;
                return result;
            }

            // success is set to true before the reads, and the catch block is the only place that
            // turns it back to false.
            result.success = true;

            try
            {
                // The reads run in this order. If a later read throws, the catch overwrites the
                // values already stored, so a partly filled result is never returned with success
                // true.
                result.result = device.getSensorValueTest(45u);
                result.nrOfCycles = device.getSensorValueTest(46u);
                // The uint casts reinterpret negative readings rather than rejecting them; for
                // example, an adapter value of -1 becomes 4294967295.
                result.time = (uint)device.getSensorValueTest(47u);
                result.nrOfStarts = (uint)device.getSensorValueTest(20u);
                result.nrOfOvenCycles = (uint)device.getSensorValueTest(132u);
            }
            catch (CDeviceAdapterException e)
            {
                // The adapter message is copied into the result's error before finalize is called
                // on the exception.
                result.error.handleException(e.Message);
                e.finalize();
                result.success = false;
                result.nrOfCycles = 0;
                result.time = 0;
                result.nrOfStarts = 0;
                result.result = 0;
                result.nrOfOvenCycles = 0;
            }
            return result;
        }

        /// <summary>
        /// Returns an empty error when the device reports no fault, a NoConnection error when
        /// disconnected, a fatal-error record in the two error states, or the adapter message when
        /// a read fails.
        /// </summary>
        public InMotionError getLastError()
        {
            InMotionError err = new InMotionError();

            // The connection check comes first, so neither getState nor getLastError is called on
            // a disconnected device.
            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            try
            {
                // The fault details are only fetched in the Error or UnrecoverableError states. In any
                // other state the returned error is empty, which means no fault.
                if (device.getState() == (int)EModernTimes_State.Error ||
                    device.getState() == (int)EModernTimes_State.UnrecoverableError)
                {
                    // The device's reason, source and detail values are cast straight into the
                    // service enums, so the numeric values of both enum sets must stay aligned.
                    ModernTimesFatalError taskError = device.getLastError();

                    InMotionFatalError fatalError = new InMotionFatalError();
                    fatalError.code =
                        (EModernTimes_ErrorReason)taskError.m_reason;
                    fatalError.source =
                        (EModernTimes_ErrorSource)taskError.m_source;
                    fatalError.detail =
                        (EModernTimes_ErrorDetail)taskError.m_details;
                    err.setFatalError(fatalError);
                }
            }
            catch (CDeviceAdapterException ex)
            {
                err.handleException(ex.Message);
                ex.finalize();
            }

            // err is returned in every path; it holds nothing when the state was neither Error nor
            // UnrecoverableError.
            return err;
        }

        /// <summary>
        /// Maps the adapter's integer state onto EModernTimes_State. Both a missing connection and
        /// an adapter exception give NotAvailable.
        /// </summary>
        public EModernTimes_State getDeviceState()
        {
            // The error built in this method is never handed back, so callers learn of a failure
            // only through the NotAvailable result.
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return EModernTimes_State.NotAvailable;
            }

            try
            {
                // The integer is cast without a range check; a value outside the enum still comes
                // back as an EModernTimes_State.
                return (EModernTimes_State)device.getState();
            }
            catch (CDeviceAdapterException ex)
            {
                err.handleException(ex.Message);
                ex.finalize();
                return EModernTimes_State.NotAvailable;
            }
        }

        /** gets last stored error
         * @return InMotionError InMotionError, e.errors.size()==0 if successful
         */
        public InMotionError getLastStoredError()
        {
            // Unlike getLastError, this reads the stored fault record whatever state the device is
            // in.
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            try
            {
                // The record's three fields are cast into the service enums in the same way as in
                // getLastError.
                ModernTimesFatalError error = device.getLastStoredError();

                InMotionFatalError fatalError = new InMotionFatalError();
                fatalError.code =
                    (EModernTimes_ErrorReason)error.m_reason;
                fatalError.source =
                    (EModernTimes_ErrorSource)error.m_source;
                fatalError.detail =
                    (EModernTimes_ErrorDetail)error.m_details;
                err.setFatalError(fatalError);
            }
            catch (CDeviceAdapterException ex)
            {
                // On adapter failure the returned error carries the message and no fatal-error
                // record.
                err.handleException(ex.Message);
                ex.finalize();
            }

            return err;
        }

        /** converts instrument enum to lars format
         * @param type device type of the instrument
         * @return EInMotionDeviceTypesLars device type in lars format
         */
        private EInMotionDeviceTypesLars convertDeviceTypeToLARSFormat(
                                                            EModernTimes_DeviceType type)
        {
            // rackType only matters for the four rack-dependent device types; every other type
            // returns before getRackType would be called.
            EModernTimes_RackType rackType =
                    EModernTimes_RackType.eModernTimes_RackType_None;

            // KF_250_Pro: each known compact rack picks its own LARS code. An unknown rack falls
            // back to the 20 mL variant, so a 5 mL rack gives KF_250_Pro_5 and a rack reported as
            // None gives KF_250_Pro_20.
            if (type == EModernTimes_DeviceType.KF_250_Pro)
            {
                rackType = getRackType();
                switch (rackType)
                {
                    case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_5mL:
                        return EInMotionDeviceTypesLars.KF_250_Pro_5;
                    case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL:
                        return EInMotionDeviceTypesLars.KF_250_Pro_10;
                    case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_20mL:
                        return EInMotionDeviceTypesLars.KF_250_Pro_20;
                    case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL_6pos:
                        return EInMotionDeviceTypesLars.KF_250_Six;
                    default:
                        return EInMotionDeviceTypesLars.KF_250_Pro_20;
                }
            }
            else if (type == EModernTimes_DeviceType.KF_250)
            {
                rackType = getRackType();
                switch (rackType)
                {
                    case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL:
                        return EInMotionDeviceTypesLars.KF_250;
                    case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL_6pos:
                        return EInMotionDeviceTypesLars.KF_250_Six;
                    default:
                        return EInMotionDeviceTypesLars.KF_250;
                }
            }
            else if (type == EModernTimes_DeviceType.PX_250)
            {
                rackType = getRackType();
                switch (rackType)
                {
                    case EModernTimes_RackType.eModernTimes_PX_Rack_250_22:
                        return EInMotionDeviceTypesLars.PX_250_22;
                    case EModernTimes_RackType.eModernTimes_PX_Rack_250_36:
                        return EInMotionDeviceTypesLars.PX_250_36;
                    case EModernTimes_RackType.eModernTimes_PX_Rack_250_46:
                        return EInMotionDeviceTypesLars.PX_250_46;
                    default:
                        return EInMotionDeviceTypesLars.PX_250_46;
                }
            }
            else if (type == EModernTimes_DeviceType.PX_250H)
            {
                rackType = getRackType();
                switch (rackType)
                {
                    case EModernTimes_RackType.eModernTimes_PX_Rack_250_22:
                        return EInMotionDeviceTypesLars.PX_250H_22;
                    case EModernTimes_RackType.eModernTimes_PX_Rack_250_36:
                        return EInMotionDeviceTypesLars.PX_250H_36;
                    case EModernTimes_RackType.eModernTimes_PX_Rack_250_46:
                        return EInMotionDeviceTypesLars.PX_250H_46;
                    default:
                        return EInMotionDeviceTypesLars.PX_250H_46;
                }
            }
            else
            {
                // Any other device type is converted by its numeric value alone, so this relies on
                // the two enums sharing values for those types.
                return ((EInMotionDeviceTypesLars)type);
            }
        }

        /// <summary>
        /// Groups device types into families. Types not listed, such as NOF_TYPES, map to
        /// Undefined.
        /// </summary>
        private EInMotionDeviceFamily convertDeviceTypeToFamily(EModernTimes_DeviceType deviceType)
        {
            switch (deviceType)
            {
                case EModernTimes_DeviceType.Flex:
                case EModernTimes_DeviceType.Pro:
                case EModernTimes_DeviceType.Max:
                case EModernTimes_DeviceType.GT_250:
                    return EInMotionDeviceFamily.GT;

                case EModernTimes_DeviceType.KF_250:
                case EModernTimes_DeviceType.KF_250_Pro:
                case EModernTimes_DeviceType.KF_420:
                    return EInMotionDeviceFamily.KF;

                case EModernTimes_DeviceType.PX_Single:
                case EModernTimes_DeviceType.PX_250:
                case EModernTimes_DeviceType.PX_250H:
                case EModernTimes_DeviceType.PX_420:
                    return EInMotionDeviceFamily.PX;
                default:
                    return EInMotionDeviceFamily.Undefined;
            }
        }

        // Check for an option card that is only present on KF and PX instruments
        // Required for devices with FW 1.0
        public bool isKFTypeDetected()
        {
            // A fresh options object is filled by the adapter. If that fails, the catch zeroes the
            // slot, revision and count fields, but it does not touch the m_availableOptions bits.
            ModernTimesOptions options = new ModernTimesOptions();
            try
            {
                device.getOptions(options);
            }
            catch (CDeviceAdapterException ex)
            {
                options.m_boardInSlot0 = 0;
                options.m_boardInSlot1 = 0;
                options.m_boardRevisionInSlot0 = 0;
                options.m_boardRevisionInSlot1 = 0;
                options.m_nofCoverUps = 0;
                options.m_nofPumps = 0;
                options.m_nofStirrers = 0;
                ex.finalize();
            }

            // The KF board bit in m_availableOptions decides the result on its own whenever it is
            // set.
            if ((options.m_availableOptions &
                (byte)EModernTimes_AvailableOptions.eModernTimes_AvailableOptions_KfBoard) > 0)
            {
                return true;
            }

            // In case of FW 1.0 -> check if bachrack is KF rack
            string version = getSoftwareVersion();
            if (version == "1.00" || version == "1.0")
            {
                // Inventory position 0 is read, and only an exact match with this 16-character tag
                // counts as a KF rack.
                String str = readRfidInventory(0); // read batch rack
                if (str == "KF00000000000000")
                {
                    return true;
                }
            }

            return false;
        }

        // Check for a function option card on the Slide 1 connector that is only present on PX instruments
        // Required for devices with FW 1.0
        public bool isPXTypeDetected()
        {
            // Same options read and failure handling as isKFTypeDetected.
            ModernTimesOptions options = new ModernTimesOptions();
            try
            {
                device.getOptions(options);
            }
            catch (CDeviceAdapterException ex)
            {
                options.m_boardInSlot0 = 0;
                options.m_boardInSlot1 = 0;
                options.m_boardRevisionInSlot0 = 0;
                options.m_boardRevisionInSlot1 = 0;
                options.m_nofCoverUps = 0;
                options.m_nofPumps = 0;
                options.m_nofStirrers = 0;
                ex.finalize();
            }

            // Unlike the KF check, the PX check has no firmware 1.0 fallback; only the PX function
            // board bit decides.
            return (options.m_availableOptions &
                    (byte)EModernTimes_AvailableOptions.eModernTimes_AvailableOptions_PxFunctionBoard) > 0;
        }


        // For FW 1.0 -> Check for GT type instruments
        public bool isGTTypeDetected()
        {
            // GT is decided by exclusion: the result is true only when neither board bit is set
            // and the FW 1.0 rack check does not find a KF rack.
            ModernTimesOptions options = new ModernTimesOptions();
            try
            {
                device.getOptions(options);
            }
            catch (CDeviceAdapterException ex)
            {
                options.m_boardInSlot0 = 0;
                options.m_boardInSlot1 = 0;
                options.m_boardRevisionInSlot0 = 0;
                options.m_boardRevisionInSlot1 = 0;
                options.m_nofCoverUps = 0;
                options.m_nofPumps = 0;
                options.m_nofStirrers = 0;
                ex.finalize();
            }

            // A PX or KF board bit rules out GT at once, before the firmware version is queried.
            if ((options.m_availableOptions &
                    (byte)EModernTimes_AvailableOptions.eModernTimes_AvailableOptions_PxFunctionBoard) > 0)
            {
                return false;
            }
            else if ((options.m_availableOptions &
                (byte)EModernTimes_AvailableOptions.eModernTimes_AvailableOptions_KfBoard) > 0)
            {
                return false;
            }

            // In case of FW 1.0 -> check if bachrack is KF rack
            string version = getSoftwareVersion();
            // The same FW 1.0 KF-rack test as in isKFTypeDetected, with the answer inverted.
            if (version == "1.00" || version == "1.0")
            {
                String str = readRfidInventory(0); // read batch rack
                if (str == "KF00000000000000")
                {
                    return false;
                }
            }

            return true;
        }

        /** Checks for a drive element and placeholder for V-Mix /
         *  KF ONE WAY RACK DRIVE board at OneWireDefAddress_v2::distributionBoardRackSensorI2CAddress
         * @return bool true if KF Pro rack driver is detected
         */
        public bool isKFProDetected()
        {
            // result starts true. So unless the check explicitly reports false through the ref
            // argument, this method returns false.
            bool result = true;
            InMotionError err = checkRackSensorDriverBoardOneWireEmpty(ref result);
            // KF Pro is reported only when the check reports false and also sets no error; a check
            // that fails counts as not KF Pro.
            if (!result && !err.isSet())
            {
                return true;
            }
            return false;
        }

        /**
         *  Tests if rack drive components are available
         *  @return BOOLEAN true if rack drive components could be detected
         */
        public bool isRackDriveAvailable()
        {
            try
            {
                // With pxOneIgnoreRackDrive set, a PX_Single instrument is treated as having no
                // rack drive. Because of short-circuiting, getInstrumentInfo is called only when
                // the flag is true.
                if (pxOneIgnoreRackDrive &&
                        getInstrumentInfo().deviceType == EModernTimes_DeviceType.PX_Single)
                {
                    return false;
                }
                // Both driver tests must equal their yes value. If sensor 28 is not yes, sensor 33
                // is never read.
                return device.getSensorValueTest(28u)== (int)EInMotionSensorValue_TestMotorL6470.yes
                        && device.getSensorValueTest(33u)== (int)EInMotionSensorValue_TestMotorPCA9575.yes;
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return false;
            }
        }

        /**
         *  Tests if any arm(s) are available
         *  @return BOOLEAN true if arm components could be detected
         */
        public bool isArmAvailable()
        {
            try
            {
                // && binds tighter than ||, so this is true when the first pair (29, 34) or the
                // second pair (31, 36) both report yes. The second pair is read only when the
                // first pair fails.
                return (device.getSensorValueTest(29u)== (int)EInMotionSensorValue_TestMotorL6470.yes
                        && device.getSensorValueTest(34u)== (int)EInMotionSensorValue_TestMotorPCA9575.yes
                        || device.getSensorValueTest(31u)== (int)EInMotionSensorValue_TestMotorL6470.yes
                        && device.getSensorValueTest(36u)== (int)EInMotionSensorValue_TestMotorPCA9575.yes);
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return false;
            }
        }

        /**
         *  Tests if Arm A or B is available
         *  @param towerId tower B (ARM B) is tested if TowerB is given, in all other cases ARM A
         *  @return BOOLEAN true if arm components could be detected
         */
        public bool isArmAvailable(EInMotionTower towerId)
        {
            try
            {
                // Only TowerB selects sensors 31 and 36. Every other enum value, TowerA or not,
                // tests sensors 29 and 34.
                if (towerId == EInMotionTower.eInMotionTower_TowerB)
                {
                    return device.getSensorValueTest(31u)== (int)EInMotionSensorValue_TestMotorL6470.yes
                            && device.getSensorValueTest(36u)== (int)EInMotionSensorValue_TestMotorPCA9575.yes;

                }
                else
                {
                    return device.getSensorValueTest(29u)== (int)EInMotionSensorValue_TestMotorL6470.yes
                            && device.getSensorValueTest(34u)== (int)EInMotionSensorValue_TestMotorPCA9575.yes;

                }
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return false;
            }
        }

        /**
         *  Tests if any tower(s) are available
         *  @return BOOLEAN true if tower components could be detected
         */
        public bool isTowerAvailable()
        {
            try
            {
                // The same pair-or-pair structure as isArmAvailable, using sensors 30 and 35 or 32
                // and 37.
                return (device.getSensorValueTest(30u)== (int)EInMotionSensorValue_TestMotorL6470.yes
                        && device.getSensorValueTest(35u)== (int)EInMotionSensorValue_TestMotorPCA9575.yes
                        || device.getSensorValueTest(32u)== (int)EInMotionSensorValue_TestMotorL6470.yes
                        && device.getSensorValueTest(37u)== (int)EInMotionSensorValue_TestMotorPCA9575.yes);
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return false;
            }
        }

        /**
         *  Tests if Tower A or B is available
         *  @param towerId 	tower B is tested if TowerB is given, in all other cases tower A
         *  @return BOOLEAN true if tower components could be detected
         */
        public bool isTowerAvailable(EInMotionTower towerId)
        {
            try
            {
                // As with the arm overload, any value other than TowerB falls through to the first
                // pair, sensors 30 and 35.
                if (towerId == EInMotionTower.eInMotionTower_TowerB)
                {
                    return device.getSensorValueTest(32u)== (int)EInMotionSensorValue_TestMotorL6470.yes
                            && device.getSensorValueTest(37u)== (int)EInMotionSensorValue_TestMotorPCA9575.yes;

                }
                else
                {
                    return device.getSensorValueTest(30u)== (int)EInMotionSensorValue_TestMotorL6470.yes
                            && device.getSensorValueTest(35u)== (int)EInMotionSensorValue_TestMotorPCA9575.yes;

                }
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return false;
            }
        }

        /**
         *  Tests if a RFID Rack Manager is available
         *  @return BOOLEAN true if a RFID Rack Manager could be detected
         */
        public bool isRFIDRackManagerAvailable()
        {
            try
            {
                // An adapter failure is reported as false, which callers cannot tell apart from a
                // device with no RFID rack manager.
                return device.getSensorValueTest(201u)
                        == (int)EInMotionSensorValue_TestRfidRack.yes;
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return false;
            }
        }

        /// <summary>
        /// Turns the raw adapter options into an InMotionOptions value. Each public option query
        /// calls it again, so each query makes a new device read.
        /// </summary>
        private InMotionOptions getOptions()
        {
            ModernTimesOptions options = new ModernTimesOptions();

            try
            {
                device.getOptions(options);
            }
            catch (CDeviceAdapterException ex)
            {
                // After a failed read both slots are zero and every count is zero. The slot
                // switches below then set no board flags unless zero matches one of the board enum
                // values.
                options.m_boardInSlot0 = 0;
                options.m_boardInSlot1 = 0;
                options.m_boardRevisionInSlot0 = 0;
                options.m_boardRevisionInSlot1 = 0;
                options.m_nofCoverUps = 0;
                options.m_nofPumps = 0;
                options.m_nofStirrers = 0;
                ex.finalize();
            }

            // The three slot-derived flags start false, so an unknown or empty slot leaves them
            // false.
            InMotionOptions ret_options = new InMotionOptions();
            ret_options.functionOptionBoard1_available = false;
            ret_options.functionOptionBoard2_available = false;
            ret_options.dataOptionBoard_available = false;

            // Slot 0 can only set functionOptionBoard1 or the data board.
            switch (options.m_boardInSlot0)
            {
            case (int)EModernTimes_BoardInSlot.eModernTimes_FunctionOptionBoard:
                ret_options.functionOptionBoard1_available = true;
                break;

            case (int)EModernTimes_BoardInSlot.eModernTimes_ReflowDataOptionBoard:
                ret_options.dataOptionBoard_available = true;
                break;

            case (int)EModernTimes_BoardInSlot.NotAvailable:
            // By not knowing what it is let's assume it is not available
            default:
                break;
            }

            // A function board in slot 1 is counted as board 1 when slot 0 had none, and as board
            // 2 when slot 0 already had one. For example, function boards in both slots give
            // board1 and board2 true; a reflow board in slot 0 with a function board in slot 1
            // gives board1 true and board2 false.
            switch (options.m_boardInSlot1)
            {
            case (int)EModernTimes_BoardInSlot.eModernTimes_FunctionOptionBoard:
                if (ret_options.functionOptionBoard1_available)
                {
                    ret_options.functionOptionBoard2_available = true;
                }
                ret_options.functionOptionBoard1_available = true;
                break;

            // A reflow data board in either slot sets the same single flag, so two reflow boards
            // still show as one.
            case (int)EModernTimes_BoardInSlot.eModernTimes_ReflowDataOptionBoard:
                ret_options.dataOptionBoard_available = true;
                break;

            case (int)EModernTimes_BoardInSlot.NotAvailable:
            // By not knowing what it is let's assume it is not available
            default:
                break;
            }



            ret_options.hardwareRevisionSlot0 = (uint)options.m_boardRevisionInSlot0;
            ret_options.hardwareRevisionSlot1 = (uint)options.m_boardRevisionInSlot1;
            ret_options.boardInSlot0 = (EModernTimes_BoardInSlot)options.m_boardInSlot0;
            ret_options.boardInSlot1 = (EModernTimes_BoardInSlot)options.m_boardInSlot1;
            ret_options.nrOfCoverUps = (uint)options.m_nofCoverUps;
            ret_options.nrOfStirrers = (uint)options.m_nofStirrers;
            // Integer division halves the raw pump count, so 4 gives 2 and an odd 5 also gives 2.
            ret_options.nrOfPumps = (uint)(options.m_nofPumps / 2);

            // The KF, oven power and PX board flags come from the m_availableOptions bit mask,
            // independently of what the slots hold.
            if ((options.m_availableOptions &
                    (byte)EModernTimes_AvailableOptions.eModernTimes_AvailableOptions_KfBoard) > 0)
            {
                ret_options.kfBoard_available = true;
            }
            else
            {
                ret_options.kfBoard_available = false;
            }

            if ((options.m_availableOptions &
                    (byte)EModernTimes_AvailableOptions.eModernTimes_AvailableOptions_OvenPowerBoard) > 0)
            {
                ret_options.ovenPowerBoard_available = true;
            }
            else
            {
                ret_options.ovenPowerBoard_available = false;
            }

            if ((options.m_availableOptions &
                    (byte)EModernTimes_AvailableOptions.eModernTimes_AvailableOptions_PxFunctionBoard) > 0)
            {
                ret_options.pxFunctionBoard_available = true;
            }
            else
            {
                ret_options.pxFunctionBoard_available = false;
            }

            return ret_options;
        }

        /**
         * Checks for build in function option card in first option board slot
         * @return bool true if card is available, false if not
         */
        public bool isFunctionOptionBoard1Available()
        {
            // Each of these wrappers triggers a full getOptions read and returns a single field of
            // it.
            return getOptions().functionOptionBoard1_available;
        }

        /**
         * Checks for build in function option card in second option board slot
         * @return bool true if card is available, false if not
         */
        public bool isFunctionOptionBoard2Available()
        {
            return getOptions().functionOptionBoard2_available;
        }

        /**
         * Checks for build in reflow data option card in option board slots
         * @return bool true if card is available, false if not
         */
        public bool isDataOptionBoardAvailable()
        {
            return getOptions().dataOptionBoard_available;
        }

        /**
         * Gets the type of the option board that is plugged into slot 0
         * @return EModernTimes_BoardInSlot type of the option board
         */
        public EModernTimes_BoardInSlot getOptionBoardSlot0()
        {
            // The slot type is the raw slot value cast to the enum, so unknown codes are passed
            // through unchanged.
            return getOptions().boardInSlot0;
        }
        /**
         * Gets the type of the option board that is plugged into slot 1
         * @return EModernTimes_BoardInSlot type of the option board
         */
        public EModernTimes_BoardInSlot getOptionBoardSlot1()
        {
            return getOptions().boardInSlot1;
        }

        /**
         * Checks for build in oven power unit in option board slots
         * @return bool true if card is available, false if not
         */
        public bool isOvenPowerBoardAvailable()
        {
            return getOptions().ovenPowerBoard_available;
            
        }

        /**
         * Checks for build in heating unit in first option board slot
         * @return bool true if unit is available, false if not
         */
        private bool isPXHeatingUnitAvailable()
        {
            // For now, we simply return false.
            // There may be PX device versions without heating comps.
            // In that case, we could check the py function board revision.

            return false;
        }

        /// <summary>
        /// A PX check comes before the KF check, so a device with both board bits counts as PX
        /// here. For PX the answer depends on the RFID rack manager being absent.
        /// </summary>
        private bool isRackSize250()
        {
            if (isPXTypeDetected())
            {
                // PX with an RFID rack manager is not size 250; PX without one is.
                return !isRFIDRackManagerAvailable();
            }
            else if (isKFTypeDetected())
            {
                return true;
            }

            return false;
        }

        /**
         * Checks if a V-Mix / KF ONE WAY RACK DRIVE board method ifor KF Pro is detected
         * @param InMotionError $err
         * @return bool true if KF Pro is allowed, false if not
         */
        private bool isKFProAllowed(ref InMotionError err)
        {
            // result starts true, so a check that leaves it unchanged leads to the wrong-type
            // error and a false return.
            bool result = true;
            // err is replaced by the check's own error; any error the caller passed in is
            // discarded.
            err = checkRackSensorDriverBoardOneWireEmpty(ref result);

            // KF Flex is found if result is true
            if (result)
            {
                // The wrong-type error is added on top of whatever the check returned.
                err.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType,
                            "Invalid type for this configuration!",
                            "KF Flex vs. KF Pro");
            }
            // Return, if KF Pro Rack is detected or not
            return !result;
        }

        /**
         * Checks if a V-Mix / KF ONE WAY RACK DRIVE board is detected for KF Flex
         * @param InMotionError $err
         * @return bool true if KF Flex is allowed, false if not
         */
        private bool isKFFlexAllowed(ref InMotionError err)
        {
            // result starts false here, the opposite of isKFProAllowed. So when the check does not
            // set result, both KF Pro and KF Flex are refused.
            bool result = false;
            err = checkRackSensorDriverBoardOneWireEmpty(ref result);

            // KF Flex is found if result is true
            if (!result)
            {
                // The same wrong-type error text as in isKFProAllowed, raised when the check does
                // not report true.
                err.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType,
                            "Invalid type for this configuration!",
                            "KF Flex vs. KF Pro");
            }

            return result;
        }

        /**
         *  Detects the device family type
         *  @return InMotionDeviceFamily enum
         */
        public EInMotionDeviceFamily detectDeviceFamily()
        {
            // Runs two separate options reads, one for each detection helper. Any
            // CDeviceAdapterException that escapes them gives Undefined.
            try
            {
                bool isKF = isKFTypeDetected();
                bool isPX = isPXTypeDetected();

                // if both types are found at the same time -> Family type is unknown
                if (Enumerable.Count(new[] { isKF, isPX }, x => x == true) > 1)
                {
                    return EInMotionDeviceFamily.Undefined;
                }

                // if no type is found -> we know that a GT type device is present
                else if (!isKF && !isPX)
                {
                    return EInMotionDeviceFamily.GT;

                }
                else if (isKF)
                {
                    return EInMotionDeviceFamily.KF;
                }
                else if (isPX)
                {
                    return EInMotionDeviceFamily.PX;
                }
                // Only reachable if the branches above stop covering every true/false combination.
                return EInMotionDeviceFamily.Undefined;
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return EInMotionDeviceFamily.Undefined;
            }
        }

        /// <summary>
        /// Only KF and PX rack families map to their device family. Water, Dual, Standard and any
        /// other family map to GT.
        /// </summary>
        private EInMotionDeviceFamily getDeviceFamilyFromRackType(InMotionRackType rack)
        {

            switch (rack.family)
            {
                case EModernTimes_RackFamily.eModernTimesRackFamily_KF:
                    return EInMotionDeviceFamily.KF;
                case EModernTimes_RackFamily.eModernTimesRackFamily_PX:
                    return EInMotionDeviceFamily.PX;
                default:
                    return EInMotionDeviceFamily.GT;
            }
        }

        /**
         *  Converts a rack type to a rack family type
         *  @return EModernTimes_RackFamily $family enum
         */
        public EModernTimes_RackFamily getRackFamilyFromRackType(EModernTimes_RackType rackType)
        {
            // Unlisted rack types, including eModernTimes_RackType_None, fall to the Standard
            // family.
            switch (rackType)
            {

                case EModernTimes_RackType.eModernTimes_Water_Rack_1_18_100mL:
                case EModernTimes_RackType.eModernTimes_Water_Rack_2_29_100mL:
                case EModernTimes_RackType.eModernTimes_Water_Rack_3_61_80mL:
                    return EModernTimes_RackFamily.eModernTimesRackFamily_Water;
                // The mixed 100 mL/250 mL segment is the only type mapped to the Dual family.
                case EModernTimes_RackType.eModernTimes_RackSegment_100mL_250mL:
                    return EModernTimes_RackFamily.eModernTimesRackFamily_Dual;

                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_5mL:
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL:
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_20mL:
                case EModernTimes_RackType.eModernTimes_KF_Rack_Compact_10mL_6pos:
                    return EModernTimes_RackFamily.eModernTimesRackFamily_KF;

                case EModernTimes_RackType.eModernTimes_PX_Rack_250_46:
                case EModernTimes_RackType.eModernTimes_PX_Rack_250_36:
                case EModernTimes_RackType.eModernTimes_PX_Rack_250_22:
                case EModernTimes_RackType.eModernTimes_PX_Rack_420_72:
                case EModernTimes_RackType.eModernTimes_PX_Rack_420_92:
                case EModernTimes_RackType.eModernTimes_PX_Rack_Single:
                case EModernTimes_RackType.eModernTimes_PX_Rack_420_60:
                case EModernTimes_RackType.eModernTimes_PX_Rack_420_32:
                    return EModernTimes_RackFamily.eModernTimesRackFamily_PX;

                default:
                    return EModernTimes_RackFamily.eModernTimesRackFamily_Standard;
            }
        }


        /**
         *  Detects the device type
         *  @return InMotionDeviceTypes enum
         */
        public EModernTimes_DeviceType detectDeviceType()
        {
            try
            {
                // The family is detected first and then narrowed. Max, GT_250 and KF_420 are never
                // returned by this method.
                switch (detectDeviceFamily())
                {

                    case EInMotionDeviceFamily.GT:
                        // Any arm, A or B, makes a GT device a Pro; no arm makes it a Flex.
                        if (isArmAvailable())
                        {
                            return EModernTimes_DeviceType.Pro;
                        }
                        else
                        {
                            return EModernTimes_DeviceType.Flex;
                        }


                    case EInMotionDeviceFamily.KF:
                        // The KF variant depends on isKFProDetected and its rack-sensor check.
                        if (isKFProDetected())
                        {
                            return EModernTimes_DeviceType.KF_250_Pro;
                        }
                        else
                        {
                            return EModernTimes_DeviceType.KF_250;
                        }

                    case EInMotionDeviceFamily.PX:
                        // The PX tests run in a fixed order. No rack drive gives PX_Single before
                        // the RFID and heating checks are made; an RFID rack manager gives PX_420.
                        if (!isRackDriveAvailable())
                        {
                            return EModernTimes_DeviceType.PX_Single;
                        }
                        else if (isRFIDRackManagerAvailable())
                        {
                            return EModernTimes_DeviceType.PX_420;
                        }
                        else if (isPXHeatingUnitAvailable())
                        {
                            return EModernTimes_DeviceType.PX_250H;
                        }
                        else
                        {
                            return EModernTimes_DeviceType.PX_250;
                        }

                    // Undefined, the result for both boards found or an adapter failure, ends here
                    // as NOF_TYPES.
                    default:
                        // This should never happen if the InMotionDeviceFamily test is fine
                        return EModernTimes_DeviceType.NOF_TYPES;
                }
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return EModernTimes_DeviceType.NOF_TYPES;
            }
        }

        /** gets the PX function board information
         * @return InMotionPXFunctionBoardInfo InMotionPXFunctionBoardInfo
         */
        public InMotionPXFunctionBoardInfo getPXFunctionBoardInfo()
        {
            // Initiate default values
            InMotionPXFunctionBoardInfo pxFunctionBoardInfo = new InMotionPXFunctionBoardInfo();
            // Fields are filled in order. If a later read throws, the fields already read are
            // kept, and the rest keep their constructed values.
            try
            {
                // The availability flag comes from the PX function board bit, and the board is
                // queried only when that bit is set.
                pxFunctionBoardInfo.pxFunctionBoardAvailable = isPXTypeDetected();
                if (pxFunctionBoardInfo.pxFunctionBoardAvailable)
                {
                    // The chip id comes from the one-wire channel with id 70; the revision and
                    // board type come from sensor test values 250 and 254.
                    pxFunctionBoardInfo.chipId = device.getChannelOneWireUid(70u);
                    pxFunctionBoardInfo.hwRevision = device.getSensorValueTest(250u);
                    pxFunctionBoardInfo.boardType = device.getSensorValueTest(254u);
                }
                return pxFunctionBoardInfo;
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return pxFunctionBoardInfo;
            }
        }

        /// <summary>
        /// deviceFamily and deviceType are computed separately, and parseDiagnostics_deviceType
        /// works out the family again inside itself.
        /// </summary>
        public InMotionHWConfig parseDiagnosticsResults(
                InMotionDiagnosticsResults diag)
        {
            InMotionHWConfig hwConfig =
                new InMotionHWConfig();

            hwConfig.deviceFamily = parseDiagnostics_deviceFamily(diag);
            hwConfig.deviceType = parseDiagnostics_deviceType(diag);

            return hwConfig;
        }

        /// <summary>
        /// Mirrors detectDeviceFamily but takes the board flags from the diagnostics. The firmware
        /// 1.0 rack fallback still queries the live device, and this fallback is not present in
        /// detectDeviceFamily.
        /// </summary>
        private EInMotionDeviceFamily parseDiagnostics_deviceFamily(InMotionDiagnosticsResults diag)
        {
            // Both boards flagged gives Undefined; this case is checked before either single flag.
            if (diag.kfBoard_available && diag.pxFunctionBoard_available)
                return EInMotionDeviceFamily.Undefined;
            if (diag.kfBoard_available)
                return EInMotionDeviceFamily.KF;
            if (diag.pxFunctionBoard_available)
                return EInMotionDeviceFamily.PX;

            // In case of FW 1.0 -> check if bachrack is KF rack
            string version = getSoftwareVersion();
            // Only the exact strings "1.00" and "1.0" trigger the batch-rack read.
            if (version == "1.00" || version == "1.0")
            {
                string str = readRfidInventory(0); // read batch rack
                if (str == "KF00000000000000")
                    return EInMotionDeviceFamily.KF;
            }
            // KF and PX card not found, we know it is GT
            return EInMotionDeviceFamily.GT;
        }

        /// <summary>
        /// Works out the family from the diagnostics, then the type within it. The KF Pro decision
        /// still calls isKFProDetected on the live device.
        /// </summary>
        private EModernTimes_DeviceType parseDiagnostics_deviceType(
            InMotionDiagnosticsResults diag)
        {

            switch (parseDiagnostics_deviceFamily(diag))
            {

                case EInMotionDeviceFamily.GT:
                    // Arm A decides first: without it the device is a Flex, even when arm B is
                    // flagged. detectDeviceType would call that case a Pro.
                    if (!parseDiagnostics_isArmAvailable(diag, EInMotionTower.eInMotionTower_TowerA))
                        return EModernTimes_DeviceType.Flex;
                    else if (parseDiagnostics_isArmAvailable(diag))
                        return EModernTimes_DeviceType.Pro;
                    else
                        return EModernTimes_DeviceType.NOF_TYPES;

                case EInMotionDeviceFamily.KF:
                    if (isKFProDetected())
                        return EModernTimes_DeviceType.KF_250_Pro;
                    else
                        return EModernTimes_DeviceType.KF_250;

                case EInMotionDeviceFamily.PX:
                    // The same PX decision order as detectDeviceType, taken from the diagnostic
                    // flags instead of live sensor reads.
                    if (!parseDiagnostics_isRackDriveAvailable(diag))
                        return EModernTimes_DeviceType.PX_Single;
                    else if (parseDiagnostics_isRFIDRackManagerAvailable(diag))
                        return EModernTimes_DeviceType.PX_420;
                    else if (parseDiagnostics_isPXHeatingUnitAvailable(diag))
                        return EModernTimes_DeviceType.PX_250H;
                    else
                        return EModernTimes_DeviceType.PX_250;

                default:
                    // This should never happen if the InMotionDeviceFamily test is fine
                    return EModernTimes_DeviceType.NOF_TYPES;
            }
        }

        /// <summary>
        /// The rack drive counts as present only when both X-axis driver flags are set.
        /// </summary>
        private bool parseDiagnostics_isRackDriveAvailable(InMotionDiagnosticsResults diag)
        {
            return diag.L6470_X_available && diag.PCA9575_X_available;
        }

        /// <summary>
        /// True if either tower has both its Z driver flags; tower 1 uses the Z1 flags and tower 2
        /// the Z2 flags.
        /// </summary>
        private bool parseDiagnostics_isTowerAvailable(InMotionDiagnosticsResults diag)
        {
            return (diag.L6470_Z1_available && diag.PCA9575_Z1_available) ||
                    (diag.L6470_Z2_available && diag.PCA9575_Z2_available);
        }

        private bool parseDiagnostics_isTowerAvailable(InMotionDiagnosticsResults diag,
                                                        EInMotionTower towerId)
        {
            // TowerB checks the Z2 flags. TowerA and any other value check the Z1 flags.
            switch (towerId)
            {
                case EInMotionTower.eInMotionTower_TowerB:
                    {
                        return (diag.L6470_Z2_available && diag.PCA9575_Z2_available);
                    }
                case EInMotionTower.eInMotionTower_TowerA:
                default:
                    {
                        return (diag.L6470_Z1_available && diag.PCA9575_Z1_available);
                    }
            }
        }

        /// <summary>
        /// True if either arm has both its Y driver flags, Y1 or Y2.
        /// </summary>
        private bool parseDiagnostics_isArmAvailable(InMotionDiagnosticsResults diag)
        {
            return (diag.L6470_Y1_available && diag.PCA9575_Y1_available) ||
                    (diag.L6470_Y2_available && diag.PCA9575_Y2_available);
        }

        private bool parseDiagnostics_isArmAvailable(InMotionDiagnosticsResults diag,
                                                        EInMotionTower towerId)
        {
            // TowerB checks the Y2 arm flags. TowerA and any other value check the Y1 flags.
            switch (towerId)
            {
                case EInMotionTower.eInMotionTower_TowerB:
                    {
                        return (diag.L6470_Y2_available && diag.PCA9575_Y2_available);
                    }
                case EInMotionTower.eInMotionTower_TowerA:
                default:
                    {
                        return (diag.L6470_Y1_available && diag.PCA9575_Y1_available);
                    }
            }
        }

        /// <summary>
        /// Passes the diagnostics flag through unchanged.
        /// </summary>
        private bool parseDiagnostics_isRFIDRackManagerAvailable(InMotionDiagnosticsResults diag)
        {
            return diag.rfidRackManager_available;
        }

        /// <summary>
        /// Kept in line with isPXHeatingUnitAvailable, so PX_250H is not returned from diagnostics
        /// either.
        /// </summary>
        private bool parseDiagnostics_isPXHeatingUnitAvailable(InMotionDiagnosticsResults diag)
        {
            // For now, we simply return false.
            // There may be PX device versions without heating comps.
            // In that case, we could check the py function board revision.

            return false;
        }

        #endregion

        #endregion

        #region rinse

        // Get expected firmware version for the current device
        // and store it in the string object pointed to by expFwVersion.
        // InMotionError is returned with type "InMotionErrorCode::FwUpdateError"
        // if anything goes wrong
        public InMotionError getExpFwVersion(string fwVersionFile,
                                                bool includePrefix,
                                                ref string expFwVersion)
        {
            // Opens the file, detects the device family, and picks that family's field from the
            // file's first line.
            InMotionError err = new InMotionError();

            // Detect file, return InMotionError
            System.IO.FileStream fstrm = null;
            try
            {
                // Only IOException and UnauthorizedAccessException are turned into the
                // FwUpdateError below. Other exceptions from OpenRead, such as one for an empty
                // path, reach the caller.
                fstrm = System.IO.File.OpenRead(fwVersionFile);
            }
            catch (System.IO.IOException)
            {
                fstrm = null;
            }
            catch (UnauthorizedAccessException)
            {
                fstrm = null;
            }
            if (fstrm == null)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_FwUpdateError,
                            "Version Check File", "Could not open Version Check File.");
                return err;
            }

            // Family detection runs only after the file has opened, so a missing file costs no
            // device reads.
            EInMotionDeviceFamily deviceFamily = detectDeviceFamily();

            // Return InMotionError if error occurred
            err = parseFwVersionFile(fstrm, deviceFamily, ref expFwVersion);
            // The stream is closed after parsing. If the parse throws, this line is not reached.
            fstrm.Close();

            // Removes as many leading characters as fwVersionFilePrefix has, without comparing the
            // text. For example, with a 3-character prefix "ABC1.05" becomes "1.05". The string
            // must be at least that long, or Substring throws.
            if (!includePrefix)
            {
                // remove prefix from version string
                expFwVersion = expFwVersion.Substring(fwVersionFilePrefix.Length);
            }

            return err;
        }

        /// <summary>
        /// Formats the adapter's firmware file version as major, a dot, and minor padded to two
        /// digits. For example, major 2 and minor 5 give "2.05". An adapter failure gives an empty
        /// string.
        /// </summary>
        public string getFwFileVersion(string updateFile)
        {
            try
            {
                FirmwareInformation fw = device.getFirmwareFileVersion(updateFile);

                //we must change the format here to fit with the version in the docu
                return (fw.majorVersion.ToString() + "." + fw.minorVersion.ToString("D2"));
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
            }

            return "";
        }

        private InMotionError parseFwVersionFile(System.IO.FileStream fstrm,
                                                    EInMotionDeviceFamily deviceFamily,
                                                    ref string fileContent)
        {
            // The returned error is only ever set by the null check. Parsing problems surface as
            // exceptions, not as an InMotionError.
            InMotionError err = new InMotionError();

            // Open file for reading
            System.IO.StreamReader file = new System.IO.StreamReader(fstrm, System.Text.Encoding.ASCII);
            if (file == null)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_FwUpdateError,
                            "Version Check File", "Could not read Version Check File.");
                return err;
            }

            // read file information
            string line = file.ReadLine();
            // Only the first line is read, and it is split on '|'. For example, "g|k|p" gives "g"
            // for GT and other families, "k" for KF and "p" for PX. The line must exist and hold
            // enough fields for the family, or ReadLine's null or the array index throws.
            String[] strlist = line.Split('|');

            switch (deviceFamily)
            {
                case EInMotionDeviceFamily.KF:
                    fileContent = strlist[1];
                    break;
                case EInMotionDeviceFamily.PX:
                    fileContent = strlist[2];
                    break;
                default:
                    fileContent = strlist[0];
                    break;
            }

            return err;
        }

        #endregion

        #region statistics
        /// <summary>
        /// Returns sensor test value 48, or INVALID_VALUE_INT when the adapter throws.
        /// </summary>
        public int getOperatingHours()
        {
            try
            {
                return device.getSensorValueTest(48u);
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return INVALID_VALUE_INT;
            }
        }

        /// <summary>
        /// The lift, arm and rack counters follow the same pattern with sensor test values 260, 261
        /// and 264, each falling back to INVALID_VALUE_INT on its own.
        /// </summary>
        public int getNrOfLiftCycles()
        {
            try
            {
                return device.getSensorValueTest(260u);
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return INVALID_VALUE_INT;
            }
        }

        public int getNrOfArmCycles()
        {
            try
            {
                return device.getSensorValueTest(261u);
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return INVALID_VALUE_INT;
            }
        }

        public int getNrOfRackMovements()
        {
            try
            {
                return device.getSensorValueTest(264u);
            }
            catch (CDeviceAdapterException ex)
            {
                ex.finalize();
                return INVALID_VALUE_INT;
            }
        }

        /// <summary>
        /// Refuses non-PX devices with a wrong-type error naming the PX function board detection,
        /// and leaves every statistic unset.
        /// </summary>
        public InMotionPXStats getDeviceStats_PX()
        {
            InMotionPXStats stats = new InMotionPXStats();

            // do nothing if device is not a PX device
            if (detectDeviceFamily() != EInMotionDeviceFamily.PX)
            {
                stats.error.setError(
                    EInMotionErrorCode.eInMotionErrorCode_WrongType,
                    EInMotionErrorSource.eInMotionErrorSource_HwConfig,
                    EInMotionErrorDetail.eInMotionErrorDetail_DetectPXFunctionBoard);
                return stats;
            }

            // device statistics values
            stats.operatingHours = getOperatingHours();
            stats.nrOfLiftCycles = getNrOfLiftCycles();
            stats.nrOfArmCycles = getNrOfArmCycles();
            stats.nrOfRackMovements = getNrOfRackMovements();

            // current stats of valves and pumps
            stats.pxValveStats = getAllPXValveStats();
            stats.pxPumpStats = getAllPXPumpStats();

            return stats;
        }

        /// <summary>
        /// Maps an error-source component to the matching counter reset. Only TowerA and ArmA reset
        /// the lift and arm counters; TowerB, ArmB and any unlisted source fall to the InvalidParam
        /// error.
        /// </summary>
        public InMotionError resetDeviceStats_PX(EInMotionErrorSource component)
        {
            switch (component)
            {
                case EInMotionErrorSource.eInMotionErrorSource_Rack:
                    return resetNrOfRackMovements();
                case EInMotionErrorSource.eInMotionErrorSource_TowerA:
                    return resetNrOfLiftCycles();
                case EInMotionErrorSource.eInMotionErrorSource_ArmA:
                    return resetNrOfArmCycles();
                case EInMotionErrorSource.eInMotionErrorSource_PXFillPump:
                    return resetPXPumpStats(EInMotionPXPump.eInMotionPXFillPump);
                case EInMotionErrorSource.eInMotionErrorSource_PXRinsePump:
                    return resetPXPumpStats(EInMotionPXPump.eInMotionPXRinsePump);
                case EInMotionErrorSource.eInMotionErrorSource_PXDryPump:
                    return resetPXPumpStats(EInMotionPXPump.eInMotionPXDryPump);

                // All eight valve sources share one branch, and
                // InMotionError.convertErrorSourceToPXValve picks the valve.
                case EInMotionErrorSource.eInMotionErrorSource_PXValve1:
                case EInMotionErrorSource.eInMotionErrorSource_PXValve2:
                case EInMotionErrorSource.eInMotionErrorSource_PXValve3:
                case EInMotionErrorSource.eInMotionErrorSource_PXValve4:
                case EInMotionErrorSource.eInMotionErrorSource_PXValve5:
                case EInMotionErrorSource.eInMotionErrorSource_PXValve6:
                case EInMotionErrorSource.eInMotionErrorSource_PXValve7:
                case EInMotionErrorSource.eInMotionErrorSource_PXValve8:
                    return resetPXValveStats(InMotionError.convertErrorSourceToPXValve(component));

                default:
                    InMotionError err = new InMotionError();
                    // The error carries the component's description text, so callers can see which
                    // value was rejected.
                    err.setError(
                        EInMotionErrorCode.eInMotionErrorCode_InvalidParam,
                        component.GetDescription(),
                        "Invalid argument received for resetDeviceStats_PX().");
                    return err;
            }
        }

        /// <summary>
        /// Writes 0 to sensor test value 373. An empty returned error means the write went through
        /// without an adapter exception.
        /// </summary>
        public InMotionError resetNrOfLiftCycles()
        {
            InMotionError err = new InMotionError();
            try
            {
                device.setSensorValueTest(373u, 0);
                return err;
            }
            catch (CDeviceAdapterException ex)
            {
               err.handleException(ex.Message);
               ex.finalize();
               return err;
            }
        }

        /// <summary>
        /// Writes 0 to sensor test value 374, with the same error handling as resetNrOfLiftCycles.
        /// </summary>
        public InMotionError resetNrOfArmCycles()
        {
            InMotionError err = new InMotionError();

            try
            {
                device.setSensorValueTest(374u, 0);
                return err;
            }
            catch (CDeviceAdapterException ex)
            {
                err.handleException(ex.Message);
                ex.finalize();
                return err;
            }
        }

        /// <summary>
        /// Writes 0 to sensor test value 377; on failure the adapter message goes into the returned
        /// error.
        /// </summary>
        public InMotionError resetNrOfRackMovements()
        {
            InMotionError err = new InMotionError();
            try
            {
                device.setSensorValueTest(377u, 0);
                return  err;
            }
            catch (CDeviceAdapterException ex)
            {
                err.handleException(ex.Message);
                ex.finalize();
                return err;
            }
        }

        #endregion

        /// <summary>
        /// Returns a NoConnection error when disconnected and an empty error otherwise, without
        /// contacting the device.
        /// </summary>
        public InMotionError dummyFunction(float targetTemp)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            return err;
        }
    }
}
