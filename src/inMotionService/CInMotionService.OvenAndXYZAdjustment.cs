/*
 * Drives the oven and the XYZ adjustment procedures of the instrument through the device adapter.
 * Oven commands send a request, block on receiverThread.waitForMessage and verify the reply with
 * checkReceivedMsg. A failed check becomes a fatal error or a timeout. The XY adjustment has two
 * steps that share fields: a start or check method homes the mechanics, validates the rack and
 * records rackHomingPos, armHomingPos or armHomingPos_row2, and saveXYAdjustment then stores each
 * motor's distance from those references. Z adjustment likewise needs startZAdjustment to fill
 * zAdjustmentBeakers before zAdjustmentMoveToBeaker uses them. The reset methods write zero
 * adjustments per axis, and adapter exceptions become an InMotionError or a sentinel value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceAdapter;

#pragma warning disable CS1591

namespace inMotionService
{
    public  partial class CInMotionService
    {
        /// <summary>
        /// Sends the oven setpoint and slope and waits up to 1000 ms for the matching reply. The
        /// receiver thread is created here on first use. Its temperature-reached flag is cleared
        /// before the command goes out, so isOvenTemperatureReached cannot report a reach from an
        /// earlier setpoint. The reply is checked against both values in tenths: 37.5 and 2.0
        /// become 375 and 20, and any digit past the first decimal is dropped by the cast.
        /// </summary>
        public    InMotionError       setTargetTemperatureAndSlope( float targetTemp, float slope )
        {
            InMotionError error = new InMotionError();           

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            try
            {
                // registerReceiverThreadEvts runs here only when a new thread was just built, so
                // handlers are hooked to each new instance.
                if( receiverThread == null )
                { 
                    receiverThread = new ReceiverThread( device ); 
                    registerReceiverThreadEvts(); 
                }

                receiverThread.resetOvenTemperatureReachedFlag();

                device.setTargetTemperatureAndSlope( targetTemp, slope );

                ModernTimesMessage rx = receiverThread.waitForMessage( EModernTimes_MsgIdCode.eModernTimes_MsgIdSetTargetTemperatureAndSlope, 1000 );

                uint [] param = new uint [2] { (uint) ( targetTemp * 10.0f ), (uint) ( slope * 10.0f ) };

                // A failed check counts as fatal when the receiver thread has recorded a fatal
                // error; otherwise it is reported as a timeout for this message id. The fatal
                // branch returns at once so the timeout code cannot overwrite it.
                if( !checkReceivedMsg( rx, (uint)TCommandErrorCode.eCEC_SetOvenTemperature, param ) )
                {
                    if( receiverThread.isFatalError() == true )
                    { error.setFatalError( receiverThread.getFatalError() ); return error; }

                    error.setError( EInMotionErrorCode.eInMotionErrorCode_Timeout, EModernTimes_MsgIdCode.eModernTimes_MsgIdSetTargetTemperatureAndSlope );
                }
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// Blocks up to timeoutMS for the oven's temperature-reached notification and checks it
        /// like a command reply, with IGNORE_PARAM as its single expected parameter. It only waits:
        /// the setpoint must already have been sent with setTargetTemperatureAndSlope. A
        /// notification that does not arrive in time is returned as a timeout, unless the receiver
        /// thread holds a fatal error.
        /// </summary>
        public    InMotionError       waitForTargetTemperatureReached( int timeoutMS )
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            try
            {
                ModernTimesMessage rx = receiverThread.waitForMessage( EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifOvenTemperatureReached, timeoutMS );

                uint [] param = new uint [1] { IGNORE_PARAM };

                if( !checkReceivedMsg( rx, (uint)TCommandErrorCode.eCEC_OvenTemperatureReachedNotification, param ) )
                {
                    if( receiverThread.isFatalError() == true )
                    { error.setFatalError( receiverThread.getFatalError() ); return error; }

                    error.setError( EInMotionErrorCode.eInMotionErrorCode_Timeout, EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifOvenTemperatureReached );
                }
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// Reads the temperature through the adapter into the ref argument. The argument is left
        /// untouched when there is no connection. Otherwise it is zeroed before the read, so a
        /// failed read yields 0.0 together with the set error.
        /// </summary>
        public    InMotionError       getCurrentTemperature( ref float temperature )
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }
            
            temperature = 0.0f;

            try { temperature = device.getTemperature(); }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// Returns the raw value of oven test command 1 divided by 1000, so 25340 gives 25.34, and
        /// builds no InMotionError. Both a missing connection and an adapter exception return
        /// INVALID_VALUE, so callers must compare the result against it.
        /// </summary>
        public    float               getCurrentTemperatureDirect()
        {
            if( connectionstate.connected == false )
            { return INVALID_VALUE; }

            try 
            {                
                int currentTemperature = device.getOvenTestCommand( 1u );
                return currentTemperature / 1000.0f; 
            }
            catch( CDeviceAdapterException e )
            { e.finalize(); return INVALID_VALUE; }
        }

        /// <summary>
        /// Clears the temperature-reached flag before stopping the oven, so a later
        /// isOvenTemperatureReached does not report the old setpoint as reached. No reply is
        /// awaited.
        /// </summary>
        public    InMotionError       stopOven()
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            try { receiverThread.resetOvenTemperatureReachedFlag(); device.stopOven(); }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// Returns the flag kept by the receiver thread, which setTargetTemperatureAndSlope and
        /// stopOven clear. There is no connection check; receiverThread is read directly.
        /// </summary>
        public    bool                isOvenTemperatureReached()
        { return receiverThread.isOvenTemperatureReached(); }

        /// <summary>
        /// The bound is inclusive and the sign of the difference does not matter: expected 25.0 and
        /// real 25.4 pass only if TOL.maxTemperatureDeviation is at least 0.4.
        /// </summary>
        public    bool                isTemperatureWithinLimits( float expectedTemp, float realTemp )
        {
            float deviation = Math.Abs( expectedTemp - realTemp );

            return deviation <= TOL.maxTemperatureDeviation;
        }

        /// <summary>
        /// Sets the oven fan channel to speed 100 and waits up to 1000 ms for the set-channel-speed
        /// reply. The reply is not passed to checkReceivedMsg. The returned error is therefore set
        /// only by a missing connection or an adapter exception.
        /// </summary>
        public    InMotionError		startOvenFan()
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            // start channel speed fan
            try
            {
                device.setChannelSpeed( (uint)TCDM209_Channel.eCDM209Channel_OvenFan, 100, 0 );

                receiverThread.waitForMessage( EModernTimes_MsgIdCode.eModernTimes_MsgIdSetChannelSpeed, 1000 );
            }   
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// Mirror of startOvenFan with speed 0; the reply is handled the same way.
        /// </summary>
        public    InMotionError		stopOvenFan()
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            // stop channel speed fan
            try
            {
                device.setChannelSpeed( (uint)TCDM209_Channel.eCDM209Channel_OvenFan, 0, 0 );

                receiverThread.waitForMessage( EModernTimes_MsgIdCode.eModernTimes_MsgIdSetChannelSpeed, 1000 );
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// Casts the adapter's oven state to the enum. StateUnitialized is also the result for no
        /// connection and for an adapter exception, so those cases cannot be told apart from a
        /// device that reports that state.
        /// </summary>
        public    EModernTimes_OvenState getOvenState()
        {
            EModernTimes_OvenState ovenState = EModernTimes_OvenState.eModernTimesOvenState_StateUnitialized;

            if( connectionstate.connected == false )
            { return ovenState; }            

            try
            { ovenState = (EModernTimes_OvenState) device.getOvenState(); }
            catch( CDeviceAdapterException e )
            { ovenState = EModernTimes_OvenState.eModernTimesOvenState_StateUnitialized; e.finalize(); }

            return ovenState;
        }

        /// <summary>
        /// Issues oven test command 29 with value 0 and expects the reply to echo both, checked
        /// against the oven-test error code. Failures are handled as in
        /// setTargetTemperatureAndSlope: fatal error first, otherwise a timeout.
        /// </summary>
        public    InMotionError       forceOvenEmergencyStop()
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            try 
            {
                device.setOvenTestCommand( 29u, 0);

                ModernTimesMessage rx = receiverThread.waitForMessage( EModernTimes_MsgIdCode.eModernTimes_MsgIdOvenTestCommand, 1000 );

                uint [] param = new uint [2] { 29u, 0 };

                if( !checkReceivedMsg( rx, (uint)TCommandErrorCode.eCEC_OvenTest, param ) )
                {
                    if( receiverThread.isFatalError() == true )
                    { error.setFatalError( receiverThread.getFatalError() ); return error; }

                    error.setError( EInMotionErrorCode.eInMotionErrorCode_Timeout, EModernTimes_MsgIdCode.eModernTimes_MsgIdOvenTestCommand );
                }
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// Generic form of the oven test command that reports only success or failure. The expected
        /// reply parameters are the command code and 0 whatever value was sent. No connection, an
        /// exception and a failed check all give false, and the receiver thread's fatal-error state
        /// is not consulted.
        /// </summary>
        public    bool                sendOvenTestCommand( EModernTimes_OvenTest cmd, uint value )
        {
            if( connectionstate.connected == false )
            { return false; }

            bool success = true;

            try
            {
                device.setOvenTestCommand( (uint) cmd, value );

                ModernTimesMessage rx = receiverThread.waitForMessage( EModernTimes_MsgIdCode.eModernTimes_MsgIdOvenTestCommand, 1000 );

                uint [] param = new uint [2] { (uint) cmd, 0 };

                if( !checkReceivedMsg( rx, (uint)TCommandErrorCode.eCEC_OvenTest, param ) )
                { success = false; }
            }
            catch( CDeviceAdapterException e )
            { e.finalize(); success = false; }

            return success;
        }

        /// <summary>
        /// Refreshes the shared rack and rackType fields from getRackTypeAndInfo and reports
        /// whether the rack is marked valid. Callers rely on this side effect: rackType goes into
        /// their error text, and rack.type, rack.family and rack.nrOfRows drive later moves.
        /// </summary>
        private   bool                 checkRack()
        {
            rack = getRackTypeAndInfo();
            rackType = rack.type;
            return rack.valid == EModernTimes_RackValid.eModernTimesRackValid_Ok;
        }
        #region XY
        /// <summary>
        /// First step of the XY adjustment. It refreshes the shared hardware flags
        /// aliquotationHead, maxNotPro and towerB_available from instrument info and diagnostics,
        /// homes the mechanics and validates the rack. It then records the reference positions that
        /// saveXYAdjustment subtracts from. A homing failure goes to checkAndResolveHomingError,
        /// which may clear the stored XY offsets and home again; the method returns only if that
        /// also fails.
        /// </summary>
        public    InMotionError			startXYAdjustmentFromLARS()
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            try
            {
                InMotionInstrumentInfo info = getInstrumentInfo();

                InMotionDiagnosticsResults results = runDiagnostics();

                InMotionHWConfig config = parseDiagnosticsResults( results );

                System.Threading.Thread.Sleep( 100 );

                aliquotationHead = ( getTitrationHead() == EModernTimes_TitrationHead.eModernTimesTitrationHead_Aliquotation );

                if( info.deviceType == EModernTimes_DeviceType.Max )
                { maxNotPro = true; }
                else
                { maxNotPro = false; }

                System.Threading.Thread.Sleep( 100 );

                if( results.PCA9575_Z2_available == true )
                { towerB_available = true; }
                else
                { towerB_available = false; }

                System.Threading.Thread.Sleep( 100 );

                error = resetMechanics();

                if( error.isSet() )
                {
                    error = checkAndResolveHomingError( EInMotionXYZAdjustments.rackAndArmAdj );
                    if( error.isSet() )
                    { return error; }
                }

                // The rack is checked only after homing. An invalid rack returns a fresh rack-type
                // error that names the detected rackType.
                if( checkRack() == false )
                {
                    InMotionError err = new InMotionError();                    

                    err.setError( EInMotionErrorCode.eInMotionErrorCode_RackType, "Rack Type invalid", "Rack type detcted: " + rackType.ToString() );

                    return err;
                }

                // On PX the rack goes to the last beaker of the outer row by the shortest direct
                // route, and then the arm moves. The arm move receives the rack move's error by
                // reference, and the combined result is checked once.
                if( config.deviceFamily == EInMotionDeviceFamily.PX )
                {
                    uint lastOuterPos = (uint) RackParameters.getLastBeakerOuterRow( rack.type );

                    error = moveRackToPosition( lastOuterPos, EModernTimes_Direction.eModernTimes_ShortestDirect );

                    moveArmToVialPosition( ref error );

                    if( error.isSet() )
                    { return error; }
                }

                bool rackSize250 = isRackSize250();

                //14.06.19: 
                //webservices may change firmware and therefore motor positions for X/Y
                //internally we will maintain motor positions as reported by the service DLL so that we do not break existing stuff 
         
                if( config.deviceFamily == EInMotionDeviceFamily.GT )
                {
                    // GT references come from the RackParameters tables for this rack type, tower
                    // B, aliquotation head, rack size and device type. They are not read from the
                    // motors.
                    rackHomingPos = RackParameters.getStepsAtBeakerOne( rackType, towerB_available, aliquotationHead, rackSize250 );
                    armHomingPos  = RackParameters.getStepsAtRowOne( rackType, towerB_available, aliquotationHead, maxNotPro );
                }
                else
                {
                    // Other families take the current absolute position minus the stored
                    // adjustment: an absolute 1030 with a stored adjustment of 30 gives a
                    // reference of 1000.
                    rackHomingPos = getAbsPosition( (uint)TCDM204_Axis.eCDM204Axis_RackMotor ) - getMotorAdjustmentValue( (uint)TCDM204_Axis.eCDM204Axis_RackMotor );
                    armHomingPos = getAbsPosition( (uint)TCDM204_Axis.eCDM204Axis_ArmMotor ) - getMotorAdjustmentValue( (uint)TCDM204_Axis.eCDM204Axis_ArmMotor );
                }                               
               
                //cancel any previous steps
                if( isGTTypeDetected() )
                {
                    checkAndMoveTowerDown( EInMotionTower.eInMotionTower_TowerA );
                    if( towerB_available )
                    { checkAndMoveTowerDown( EInMotionTower.eInMotionTower_TowerB ); }
                }                      
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// LARS variant: selects the LARS arm tolerance and saves the first row.
        /// </summary>
        public    InMotionError		saveXYAdjustmentFromLARS() 
        {
            return saveXYAdjustment( true ); 
        }

        /// <summary>
        /// LARS variant for the second row. On PX, arm A's offset is measured from
        /// armHomingPos_row2 and stored on axis 210.
        /// </summary>
        public    InMotionError		saveXYAdjustmentFromLARS_secondRow()
        {
            return saveXYAdjustment( true, true );
        }
        
        /// <summary>
        /// Second step of the XY adjustment: turns how far each motor now sits from its recorded
        /// reference into a stored adjustment, for each axis that diagnostics report present. Each
        /// offset is checked against a type-specific tolerance before it is saved. The first axis
        /// that is out of range or fails to save returns at once and later axes are not touched. It
        /// needs the references set by a preceding start or check call; without them the offsets
        /// are measured against older values.
        /// </summary>
        public    InMotionError		saveXYAdjustment( bool bLars, bool secondRow = false )
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            try
            {
                bool rackSize250 = isRackSize250();

                InMotionDiagnosticsResults results = runDiagnostics();
                InMotionHWConfig config = parseDiagnosticsResults( results );

                if( parseDiagnostics_isRackDriveAvailable( results ) )
                {                    
                    // Rack positions wrap once per turn, so the raw difference is folded to within
                    // half a turn of zero. With 12840 steps per turn a difference of 12800 becomes
                    // -40, and -6500 becomes 6340. Only one turn is ever added or removed.
                    int rackHoming_stepsPerTurn = ( rackSize250 == true ) ? 5220 : 12840;                 
                    int currRackPos              = getAbsPosition( (uint)TCDM204_Axis.eCDM204Axis_RackMotor ) - rackHomingPos;

                    if( currRackPos > ( rackHoming_stepsPerTurn / 2 ) )
                    { currRackPos -= rackHoming_stepsPerTurn; }                     
                    else if( currRackPos < ( rackHoming_stepsPerTurn * -1 / 2 ) )
                    { currRackPos += rackHoming_stepsPerTurn; }

                    // The rack tolerance depends on the device family. A magnitude equal to the
                    // limit is accepted; only a larger one fails.
                    int rackTOL = getTypeSpecificTOL( EInMotionTOL_TypeSpecific.maxRackAdjustment, config.deviceFamily );

                    if( Math.Abs( currRackPos ) > rackTOL )
                    {
                        InMotionError err = new InMotionError();

                        err.setError( EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue, "Rack", "Adjustment value: " + currRackPos.ToString() + " (Limit: " + rackTOL.ToString() + ")" );
                        return err;
                    }

                    error = saveMotorAdjustment( (uint)TCDM204_Axis.eCDM204Axis_RackMotor, currRackPos );
                    if( error.isSet() )
                    { return error; }                    
                }       

                // Arm A and arm B share this tolerance: the LARS limit when bLars is true, the
                // main limit otherwise.
                EInMotionTOL_TypeSpecific armTOL = ( bLars == true ? EInMotionTOL_TypeSpecific.maxArmAdjustmentLARS : EInMotionTOL_TypeSpecific.maxArmAdjustmentMain );
                int armTOL_value = getTypeSpecificTOL( armTOL, config.deviceFamily );

                if( results.PCA9575_Y1_available == true )
                {
                    uint axis = (uint)TCDM204_Axis.eCDM204Axis_ArmMotor;
                    int currArmPos = getAbsPosition( axis );               

                    int armChange_steps = currArmPos - armHomingPos;

                    // For a PX second-row save, arm A's offset is measured from armHomingPos_row2
                    // and stored on axis 210 instead of the arm motor axis.
                    if( config.deviceFamily == EInMotionDeviceFamily.PX )
                    {
                        if( secondRow == true )
                        {
                            axis = 210u;
                            armChange_steps = currArmPos - armHomingPos_row2;
                        }
                    }

                    if( Math.Abs( armChange_steps ) > armTOL_value )
                    {
                        InMotionError err = new InMotionError();

                        err.setError( EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue, "Arm A", "Adjustment value: " + armChange_steps.ToString() + " (Limit: " + armTOL_value.ToString() + ")" );
                        return err;
                    }

                    error = saveMotorAdjustment( axis, armChange_steps );
                    if( error.isSet() )
                    { return error; }
                }

                if( results.PCA9575_Y2_available == true )
                {
                    // Arm B is measured against armHomingPos, the same reference as arm A, and has
                    // no second-row variant.
                    int currArmPos = getAbsPosition( (uint)TCDM204_Axis.eCDM204Axis_ArmB );

                    int armChange_steps = currArmPos - armHomingPos;

                    if( Math.Abs( armChange_steps ) > armTOL_value )
                    {
                        InMotionError err = new InMotionError();

                        err.setError( EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue, "Arm B", "Adjustment value: " + armChange_steps.ToString() + " (Limit: " + armTOL_value.ToString() + ")" );
                        return err;
                    }

                    error = saveMotorAdjustment( (uint)TCDM204_Axis.eCDM204Axis_ArmB, armChange_steps );
                    if( error.isSet() )
                    { return error; }
                }
                       
                //13.11.2018: moved resetMechanics to the end of this function so that it is the last call to firmware
                //this is important to avoid a race condition we see intermittently at customer site
                error = resetMechanics();
                // If this final homing rejects the manual adjustment values, the message gets a
                // hint and all XY offsets are reset. The reset's own result is discarded, so the
                // returned error still carries the original failure. Execution then goes on to the
                // reference refresh below.
                if( error.isSet() )
                {
                    if( error.errorCode == (uint)TCommandErrorCode.eCEC_SetManualAdjustmentValues )
                    {
                        error.errorMessage += " Make sure the rack adjustment position is within the home sensor (light barrier).";
                        resetXYAdjustment();
                    }
                }                               

                //14.06.19: 
                //webservices may change firmware and therefore motor positions for X/Y
                //internally we will maintain motor positions as reported by the service DLL so that we do not break existing stuff  
                
                if( config.deviceFamily != EInMotionDeviceFamily.GT )
                {
                    // Non-GT families derive the references again from the new absolute position
                    // minus the new stored adjustment, so a repeated save measures from the
                    // updated reference. GT keeps its table values.
                    rackHomingPos = getAbsPosition( (uint)TCDM204_Axis.eCDM204Axis_RackMotor ) - getMotorAdjustmentValue( (uint)TCDM204_Axis.eCDM204Axis_RackMotor );
                    // A PX second-row save refreshes only armHomingPos_row2, through
                    // calcArmHomingPos_row2, and leaves armHomingPos unchanged.
                    if( config.deviceFamily == EInMotionDeviceFamily.PX & secondRow == true )
                    {
                        armHomingPos_row2 = calcArmHomingPos_row2();
                    }
                    else
                    {
                        armHomingPos  = getAbsPosition( (uint)TCDM204_Axis.eCDM204Axis_ArmMotor ) - getMotorAdjustmentValue( (uint)TCDM204_Axis.eCDM204Axis_ArmMotor );
                    }
                }          
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// Validates the rack, homes, and moves rack and arm to the beaker given by
        /// RackParameters.get180degreeBeaker for this rack type. It then lowers the towers on GT or
        /// refreshes rackHomingPos and armHomingPos on other families. Unlike
        /// startXYAdjustmentFromLARS, the rack is checked before homing, and a homing failure
        /// returns directly without recovery.
        /// </summary>
        public    InMotionError		checkOppositeBeakerPosition()
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            try
            {

                if( checkRack() == false )
                {
                    InMotionError err = new InMotionError();
                    err.setError( EInMotionErrorCode.eInMotionErrorCode_RackType, "Rack Type invalid", "Rack type detcted: " + rackType.ToString() );
                    return err;
                }


                int lastOpposite = RackParameters.get180degreeBeaker( rackType );

                error = resetMechanics();

                if( error.isSet() )
                { return error; }

                // Uses the default direction of moveRackToPosition.
                error = moveRackToPosition( (uint) lastOpposite );

                moveArmToVialPosition( ref error );

                if( error.isSet() )
                { return error; }                

                if( isGTTypeDetected() == true )
                {
                    checkAndMoveTowerDown( EInMotionTower.eInMotionTower_TowerA );
                    if( towerB_available )
                    { checkAndMoveTowerDown( EInMotionTower.eInMotionTower_TowerB );}
                }
                else
                {
                    rackHomingPos = getAbsPosition( (uint)TCDM204_Axis.eCDM204Axis_RackMotor ) - getMotorAdjustmentValue( (uint)TCDM204_Axis.eCDM204Axis_RackMotor );
                    armHomingPos  = getAbsPosition( (uint)TCDM204_Axis.eCDM204Axis_ArmMotor ) - getMotorAdjustmentValue( (uint)TCDM204_Axis.eCDM204Axis_ArmMotor );

                }
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// Moves to the last reachable beaker and refreshes the references as
        /// checkOppositeBeakerPosition does. A PX rack with more than one row uses
        /// nrOfReachableBeakers as the index; any other rack uses nrOfReachableBeakers - 1, so 16
        /// reachable beakers give 15. PX racks move backward-direct and others move backward. With
        /// secondRow on a PX system only armHomingPos_row2 is computed again, ready for a
        /// second-row save.
        /// </summary>
        public    InMotionError             checkLastBeakerPosition( bool secondRow = false )
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            {
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection );
                return error;
            }

            try
            {
                if( checkRack() == false )
                {
                    InMotionError err = new InMotionError();
                    err.setError( EInMotionErrorCode.eInMotionErrorCode_RackType, "Rack Type invalid", "Rack type detected: " + rackType.ToString() );
                    return err;
                }

                int last;
                if( rack.family == EModernTimes_RackFamily.eModernTimesRackFamily_PX && rack.nrOfRows > 1 )
                { last = rack.nrOfReachableBeakers; }
                else
                { last = rack.nrOfReachableBeakers - 1; }

                error = resetMechanics();

                if( error.isSet() )
                {
                    return error;
                }

                EModernTimes_Direction direction = EModernTimes_Direction.eModernTimes_Backward;
                if( rack.family == EModernTimes_RackFamily.eModernTimesRackFamily_PX )
                { direction = EModernTimes_Direction.eModernTimes_BackwardDirect; }
                error = moveRackToPosition( (uint) last, direction );

                moveArmToVialPosition( ref error );
                if( error.isSet() )
                {
                    return error;
                }

                if( isGTTypeDetected() == true )
                {
                    checkAndMoveTowerDown( EInMotionTower.eInMotionTower_TowerA );
                    if( towerB_available == true )
                    {
                        checkAndMoveTowerDown( EInMotionTower.eInMotionTower_TowerB );
                    }
                }
                else
                {
                    rackHomingPos = getAbsPosition( (uint)TCDM204_Axis.eCDM204Axis_RackMotor )
                                    - getMotorAdjustmentValue( (uint)TCDM204_Axis.eCDM204Axis_RackMotor );
                    if( isPXTypeDetected() == true && secondRow == true )
                    { armHomingPos_row2 = calcArmHomingPos_row2(); }
                    else
                    { armHomingPos = getAbsPosition( (uint)TCDM204_Axis.eCDM204Axis_ArmMotor )
                                    - getMotorAdjustmentValue( (uint)TCDM204_Axis.eCDM204Axis_ArmMotor ); }

                }
            }
            catch( CDeviceAdapterException e )
            {
                error.handleException( e.Message );
                e.finalize();
            }

            return error;
        }

        /// <summary>
        /// Homes first, with the same homing-error recovery as startXYAdjustmentFromLARS, then
        /// validates the rack. It moves to the last beaker of the outer row for every family, not
        /// only PX. An invalid rack error is written into the error object left by homing, which
        /// holds no error at that point.
        /// </summary>
        public    InMotionError		checkInitialBeakerPosition()
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            try
            {               
                error = resetMechanics();
                if( error.isSet() )
                {
                    error = checkAndResolveHomingError( EInMotionXYZAdjustments.rackAndArmAdj );
                    if( error.isSet() )
                    { return error; }
                }

                if( checkRack() == false )
                {
                    error.setError( EInMotionErrorCode.eInMotionErrorCode_RackType, "Rack Type invalid", "Rack type detected: " + rackType.ToString() );

                    return error;
                }

                uint lastOuterPos = (uint) RackParameters.getLastBeakerOuterRow( rack.type );

                error = moveRackToPosition( lastOuterPos, EModernTimes_Direction.eModernTimes_ShortestDirect );

                moveArmToVialPosition( ref error );

                if( error.isSet() )
                { return error; }                

                if( isGTTypeDetected() == true )
                {
                    checkAndMoveTowerDown( EInMotionTower.eInMotionTower_TowerA );
                    if( towerB_available )
                    { checkAndMoveTowerDown( EInMotionTower.eInMotionTower_TowerB ); }
                }
                else
                {
                    rackHomingPos = getAbsPosition( (uint)TCDM204_Axis.eCDM204Axis_RackMotor ) - getMotorAdjustmentValue( (uint)TCDM204_Axis.eCDM204Axis_RackMotor );
                    armHomingPos  = getAbsPosition( (uint)TCDM204_Axis.eCDM204Axis_ArmMotor ) - getMotorAdjustmentValue( (uint)TCDM204_Axis.eCDM204Axis_ArmMotor );
                }
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// Public reset: writes zero XY adjustments and then homes the mechanics.
        /// </summary>
        public    InMotionError             resetXYAdjustment()
        {
            return resetXYAdjustment( true );
        }

        /// <summary>
        /// Writes a zero adjustment to the rack axis and to each arm axis that diagnostics report,
        /// stopping at the first save that fails. PX systems also pass axis 210, the axis used for
        /// second-row saves, to resetPXAdj. resetMech decides whether homing follows;
        /// resetXYZAdjustment passes false.
        /// </summary>
        private   InMotionError             resetXYAdjustment( bool resetMech )
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            try
            {
                List<uint> axis = new List<uint>();                
                axis.Add( (uint)TCDM204_Axis.eCDM204Axis_RackMotor );

                InMotionDiagnosticsResults results = runDiagnostics();
                if( results.PCA9575_Y1_available )
                { axis.Add( (uint)TCDM204_Axis.eCDM204Axis_ArmMotor ); }
                if( results.PCA9575_Y2_available )
                { axis.Add( (uint)TCDM204_Axis.eCDM204Axis_ArmB ); }

                foreach( uint ax in axis )
                {
                    error = saveMotorAdjustment( ax, 0 );
                    if( error.isSet() )
                    { return error; }
                }                

                if( isPXTypeDetected() == true )
                {
                    error = resetPXAdj( 210u, false );
                    if( error.isSet() )
                    { return error; }
                }

                if( resetMech )
                {
                    //Note: We must not reset the mechanics when individual X/Y adjustment is to be saved
                    //e.g for rackAndArmAdj the resetmechanics adj will defeat the purpose as the XY is reinitialized and the previous points are nullified
                    error = resetMechanics();
                }
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        #endregion
        #region Z
        /// <summary>
        /// Public reset: writes zero Z adjustments and then homes the mechanics.
        /// </summary>
        public    InMotionError             resetZAdjustment()
        {
            return resetZAdjustment( true );
        }

        /// <summary>
        /// Writes a zero adjustment for tower A, and for tower B when diagnostics report it,
        /// stopping on the first failure. Homing follows only when resetMech is true.
        /// </summary>
        private   InMotionError             resetZAdjustment( bool resetMech )
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            try
            {
                List<uint> axis = new List<uint>();                
                axis.Add( (uint)TCDM204_Axis.eCDM204Axis_TowerAdrive );

                InMotionDiagnosticsResults results = runDiagnostics();
                if( results.PCA9575_Z2_available )
                { axis.Add( (uint)TCDM204_Axis.eCDM204Axis_TowerB ); }

                foreach( uint ax in axis )
                {
                    error = saveMotorAdjustment( ax, 0 );
                    if( error.isSet() )
                    { return error; }
                }

                if( resetMech )
                {
                    error = resetMechanics();
                }
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }
        #endregion
        #region Combined
        /// <summary>
        /// Resets all adjustments in turn; each step runs only if the previous one left the error
        /// unset. XY and Z are zeroed without homing. PX systems then reset the rinsing station,
        /// rotation and vial detection adjustments, and KF systems reset rotation through the
        /// parameterless overload. The vial-detection reset's result is not assigned, so it cannot
        /// change the returned error.
        /// </summary>
        public    InMotionError		resetXYZAdjustment()
        {
            //Reset XY adjustment
            InMotionError error = resetXYAdjustment( false );
            if( !error.isSet() )
            {
                error = resetZAdjustment( false );
            }

            if( !error.isSet() )
            {
                if( isPXTypeDetected() )
                {
                    error = resetRinsingStationAdj( false );
                    if( !error.isSet() )
                    {
                        error = resetRotationAdj( false );
                        if( !error.isSet() )
                        {
                            resetPXVialDetectionAdj();
                        }
                    }
                }
                else if( isKFTypeDetected() == true )
                { error = resetRotationAdj(); }
            }

            return error;
        }

        /// <summary>
        /// Recovers from a failed homing by reading the last device error and resetting the
        /// matching adjustment. For rackAndArmAdj only the manual-adjustment-values error triggers
        /// an XY reset; any other error is returned as it is. towerAdj and rinsingStationAdj reset
        /// for any set error. The XY and Z resets used here include homing, so an unset result
        /// there means the instrument was homed again and the caller may continue.
        /// </summary>
        private   InMotionError		checkAndResolveHomingError( EInMotionXYZAdjustments adjustment )
        {
            InMotionError error = getLastError();

            switch( adjustment )
            {
                case EInMotionXYZAdjustments.rackAndArmAdj:
                    {
                        if( error.isSet() )
                        {
                            if( error.errorCode == (uint) TCommandErrorCode.eCEC_SetManualAdjustmentValues )
                            {
                                error = resetXYAdjustment();
                            }
                        }
                        break;
                    }
                case EInMotionXYZAdjustments.towerAdj:
                    {
                        if( error.isSet() )
                        { error = resetZAdjustment(); }
                        break;
                    }
                case EInMotionXYZAdjustments.rinsingStationAdj:
                    {
                        if( error.isSet() )
                        { error = resetRinsingStationAdj(); }
                        break;
                    }
                default:
                    { break; }
            }

            return error;
        }

        /// <summary>
        /// Turns a beaker-height reply error into an invalid-parameter error only when both its
        /// code and its source match the set-beaker-height message; any other error passes through.
        /// The height arrives in tenths and is shown divided back, so 1200 prints as 120.
        /// </summary>
        private   InMotionError		checkInvalidBeakerHeightError( InMotionError err, uint beakerHeight_dmm )
        {
            if( err.isSet() && err.errorCode == (uint) TCommandErrorCode.eCEC_BeakerHeight && err.errorSource == InMotionError.convertMessageIdToString( EModernTimes_MsgIdCode.eModernTimes_MsgIdSetBeakerHeight ) )
            { err.setError( EInMotionErrorCode.eInMotionErrorCode_InvalidParam, "Beaker Height", "Invalid beaker height: " + ( beakerHeight_dmm / 10 ).ToString() ); }

            return err;
        }

        /// <summary>
        /// LARS entry: changePositions is true, so the four targets are spread across the rack.
        /// </summary>
        public    InMotionError		startZAdjustmentFromLARS( uint beakerHeight )
        {
            return startZAdjustment( beakerHeight, true );
        }


        /// <summary>
        /// First step of the Z adjustment. It refreshes the hardware flags and sends the beaker
        /// height to tower A, and to tower B when present. It then homes, validates the rack, fills
        /// the four targets in zAdjustmentBeakers and clears zAdjustmentBeakersDone. On PX it also
        /// raises tower A's stored adjustment through setMaxAllowedZAdjustment_PX, which saves the
        /// previous value for cancelZAdjustmentFromLARS.
        /// </summary>
        public    InMotionError       startZAdjustment( uint beakerHeight, bool changePositions )
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            // The height is scaled by 10 before it is sent, so 120 becomes 1200. The upper limit
            // of 5000 is 500 in the caller's units.
            beakerHeight *= 10;

            if( beakerHeight < 0 || beakerHeight > 5000 )
            {
                error.setError( EInMotionErrorCode.eInMotionErrorCode_InvalidParam, "Beaker Height", "Invalid beaker height: " + ( beakerHeight / 10 ).ToString() + "(Limit: " + ( 5000 / 10 ).ToString() + ")" );
                return error;
            }

            try
            {
                InMotionInstrumentInfo info = getInstrumentInfo();

                InMotionDiagnosticsResults  results = runDiagnostics();
                System.Threading.Thread.Sleep( 100 );

                aliquotationHead = ( getTitrationHead() == EModernTimes_TitrationHead.eModernTimesTitrationHead_Aliquotation );
                if( info.deviceType == EModernTimes_DeviceType.Max )
                { maxNotPro = true; }
                else
                { maxNotPro = false; }

                System.Threading.Thread.Sleep( 100 );

                if( results.PCA9575_Z2_available == true )
                { towerB_available = true; }
                else
                { towerB_available = false; }

                System.Threading.Thread.Sleep( 100 );

                device.setBeakerHeight( 0, beakerHeight );       
                // Each height is confirmed with its tower index and the scaled height. A failed
                // confirmation is translated by checkInvalidBeakerHeightError.
                if( !waitForDeviceMsg( EModernTimes_MsgIdCode.eModernTimes_MsgIdSetBeakerHeight, DEFAULT_TIMEOUT_REPLY, new uint[] { 0, beakerHeight }, ref error ) )
                {
                    return checkInvalidBeakerHeightError( error, beakerHeight );
                }

                if( towerB_available == true )
                {
                    device.setBeakerHeight( 1, beakerHeight );
                    if( !waitForDeviceMsg( EModernTimes_MsgIdCode.eModernTimes_MsgIdSetBeakerHeight, DEFAULT_TIMEOUT_REPLY, new uint[] { 1, beakerHeight }, ref error ) )
                    {
                        return checkInvalidBeakerHeightError( error, beakerHeight ); 
                    }
                }

                error = resetMechanics();

                if( error.isSet() )
                { return error; }

                if( checkRack() == false )
                {
                    InMotionError err = new InMotionError();
                    err.setError( EInMotionErrorCode.eInMotionErrorCode_RackType, "Rack Type invalid", "Rack type detected: " + rackType.ToString() );
                    return err;
                }

                // Targets start at beaker 1, or at 2 when tower B is present, and step by a
                // quarter of the rack's first beaker count, at least 2. With 16 beakers and tower
                // B they are 2, 6, 10, 14. With 6 beakers and no tower B the step becomes 2, and
                // 1, 3, 5, 7 has its last value clamped to 6. With changePositions false all four
                // targets are the first beaker.
                int first = 1;

                if( towerB_available == true )
                { first = 2; }

                int nrOfBeakers = RackParameters.getRackParameter( rackType, towerB_available, aliquotationHead ).numberOfBeakers[0];

                int delta = nrOfBeakers / 4;

                if( delta <= 1 )
                { delta = 2; }

                for( int i = 0; i < 4; i++ )
                {
                    if( changePositions == true )
                    {
                        if( first + ( i*delta ) > nrOfBeakers )
                        { zAdjustmentBeakers[i] = nrOfBeakers; }
                        else
                        { zAdjustmentBeakers[i] = first + ( i*delta ); }
                    }
                    else
                    { zAdjustmentBeakers[i] = first; }

                    zAdjustmentBeakersDone[i] = false;
                }

                if( isPXTypeDetected() == true )
                {
                    error = setMaxAllowedZAdjustment_PX();
                }
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// Undoes the PX change made by setMaxAllowedZAdjustment_PX by restoring the saved tower A
        /// value. On other families it does nothing and returns an unset error. It relies on
        /// startZAdjustment having stored oldCalValueZ1.
        /// </summary>
        private   InMotionError		cancelZAdjustmentFromLARS( bool bLars )
        {
            InMotionError error = new InMotionError();

            if( detectDeviceFamily() == EInMotionDeviceFamily.PX )
            {
                error = restoreOldZAdjustment_PX( bLars );
            }

            return error;
        }

        /// <summary>
        /// Saves tower A's current adjustment in oldCalValueZ1, then raises it to
        /// TOL.maxAvrgPXTowerAdjustmentLARS if it is lower. With a limit of 40, a stored 25 becomes
        /// 40, while 40 or 55 stays and an unset error is returned.
        /// </summary>
        private   InMotionError		setMaxAllowedZAdjustment_PX()
        {
            oldCalValueZ1 = getMotorAdjustmentValue( (uint)TCDM204_Axis.eCDM204Axis_TowerAdrive );

            if( oldCalValueZ1 < TOL.maxAvrgPXTowerAdjustmentLARS )
            {
                return saveMotorAdjustment( (uint)TCDM204_Axis.eCDM204Axis_TowerAdrive, TOL.maxAvrgPXTowerAdjustmentLARS );
            }

            return new InMotionError();
        }

        /// <summary>
        /// Puts the value saved by setMaxAllowedZAdjustment_PX back into manualCalValueZ1, then
        /// hands over to saveZAdjustment with bLars.
        /// </summary>
        private   InMotionError		restoreOldZAdjustment_PX( bool bLars )
        {
            manualCalValueZ1 = oldCalValueZ1;
            return saveZAdjustment( true, bLars );
        }

        /// <summary>
        /// Uses the LARS flag for the calculation.
        /// </summary>
        public    InMotionError		zAdjustmentMoveToBeaker( uint beaker )
        {
            return zAdjustmentMoveToBeaker( beaker, true );
        }

        /// <summary>
        /// Measures one Z target: moves rack and arm to zAdjustmentBeakers[beaker], lowers the
        /// towers, checks for a beaker on PX, runs CalculateZAdjustmentPosition and raises the
        /// towers. A failure before the calculation returns with the towers wherever they stopped.
        /// The raising calls at the end do not report their results. Steps are separated by 200 ms
        /// pauses.
        /// </summary>
        public    InMotionError		zAdjustmentMoveToBeaker( uint beaker, bool bLars )
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            // Only indices 0 to 3 of zAdjustmentBeakers are filled by startZAdjustment.
            // startZAdjustment has to run first so the targets exist.
            if( beaker >= 4 )
            {
                error.setError( EInMotionErrorCode.eInMotionErrorCode_InvalidParam, "Beaker Number", beaker.ToString() + " (Limit: " + 4.ToString() + ")" );
                return error;
            }

            try
            {
                EInMotionDeviceFamily family = detectDeviceFamily();

                System.Threading.Thread.Sleep( 200 );

                error = moveRackToPosition( (uint)zAdjustmentBeakers[beaker] );

                moveArmToVialPosition( ref error );

                if( error.isSet() )
                { return error; }

                System.Threading.Thread.Sleep( 200 );

                if( family == EInMotionDeviceFamily.PX )
                {
                    // PX first lowers tower A with vial detection; the checkAndMoveTowerDown call
                    // that follows then runs as on the other families.
                    if( moveTowerDownAndCheckVialDetection( EInMotionTower.eInMotionTower_TowerA, DEFAULT_TIMEOUT_XYZ, ref error ) == false )
                    { return error; }
                }

                if( checkAndMoveTowerDown( EInMotionTower.eInMotionTower_TowerA, ref error ) == false )
                {
                    return error;
                }

                if( towerB_available )
                {
                    System.Threading.Thread.Sleep( 200 );                    
                    // An error from lowering tower B stops the process before the calculation.
                    if( checkAndMoveTowerDown( EInMotionTower.eInMotionTower_TowerB, ref error ) == false )
                    { return error; }
                }

                if( family == EInMotionDeviceFamily.PX )
                {                    
                    // The sensor result is kept in the shared beakerDetection field. If no beaker
                    // is detected, the method returns before any adjustment is calculated.
                    beakerDetection = getBeakerDetectionSensorDirect( EInMotionTower.eInMotionTower_TowerA );

                    if( beakerDetection == false )
                    { error.setError( EInMotionErrorCode.eInMotionErrorCode_BeakerDetection, EInMotionErrorSource.eInMotionErrorSource_BeakerDetection, EInMotionErrorDetail.eInMotionErrorDetail_NoBeakerDetected_BeakerDetectionSensor ); return error; }
                }              

                error = CalculateZAdjustmentPosition( beaker, bLars );
                if( error.isSet() )
                { return error; }

                System.Threading.Thread.Sleep( 200 );

                moveTowerUp( EInMotionTower.eInMotionTower_TowerA );
                if( towerB_available )
                {
                    System.Threading.Thread.Sleep( 200 );
                    moveTowerUp( EInMotionTower.eInMotionTower_TowerB );
                }
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }

            return error;
        }

        /// <summary>
        /// Starts the Z adjustment again with the current beaker height through
        /// startZAdjustmentFromLARS, which homes and computes zAdjustmentBeakers again. It then
        /// raises the towers, moves to target pos and lowers the towers without measuring. The
        /// lowering calls' return values are not checked; their failures reach the caller only
        /// through the error passed by reference.
        /// </summary>
        private   InMotionError             manualZAdjMoveToPos( uint pos )
        {
            InMotionError error = new InMotionError();

            if( connectionstate.connected == false )
            { 
                error.setError( EInMotionErrorCode.eInMotionErrorCode_NoConnection ); 
                return error; 
            }

            // Same bound as zAdjustmentMoveToBeaker: only the four targets 0 to 3 exist.
            if( pos >= 4 )
            {
                error.setError( EInMotionErrorCode.eInMotionErrorCode_InvalidParam, "Beaker Number", pos.ToString() + " (Limit: " + 4.ToString() + ")" );
                return error;
            }

            try
            {
                error = startZAdjustmentFromLARS( getBeakerHeightInMM() );
                if( error.isSet() )
                { return error; }

                moveTowerUp( EInMotionTower.eInMotionTower_TowerA );
                if( towerB_available )
                {
                    moveTowerUp( EInMotionTower.eInMotionTower_TowerB );
                }

                System.Threading.Thread.Sleep( 200 );

                error = moveRackToPosition( (uint)zAdjustmentBeakers[pos] );

                moveArmToVialPosition( ref error );

                if( error.isSet() )
                { return error; }

                System.Threading.Thread.Sleep( 200 );
                checkAndMoveTowerDown( EInMotionTower.eInMotionTower_TowerA, ref error );
                if( towerB_available )
                {
                    System.Threading.Thread.Sleep( 200 );                    
                    checkAndMoveTowerDown( EInMotionTower.eInMotionTower_TowerB, ref error );
                }
            }
            catch( CDeviceAdapterException e )
            { error.handleException( e.Message ); e.finalize(); }            

            return error; 
        }
        #endregion
    }
}
