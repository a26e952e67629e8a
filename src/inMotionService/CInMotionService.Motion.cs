using System;
using System.Threading;
using DeviceAdapter;

namespace inMotionService
{
    /// <summary>
    /// Motion of rack, arms and towers: homing, moves, manual operation, adjustment steps and the
    /// motion and sensor tests.
    /// </summary>
    public partial class CInMotionService
    {
        #region adjustment state

        // rack of the running adjustment (checkRack)
        private InMotionRackType rack = new InMotionRackType();
        private EModernTimes_RackType rackType = EModernTimes_RackType.eModernTimes_RackType_None;

        // instrument setup read when an adjustment starts
        private bool aliquotationHead;
        private bool maxNotPro;
        private bool towerB_available;
        private bool adjInDmm = false;

        // XY adjustment: positions the offsets are measured from
        private int rackHomingPos;
        private int armHomingPos;
        private int armHomingPos_row2;

        // Z adjustment: target beakers, their results and the averaged adjustments
        private readonly int[] zAdjustmentBeakers = new int[4];
        private readonly bool[] zAdjustmentBeakersDone = new bool[4];
        private readonly int[] calValuesTowerA = new int[4];
        private readonly int[] calValuesTowerB = new int[4];
        private readonly int[] absPositionsTowerA = new int[4];
        private readonly int[] absPositionsTowerB = new int[4];
        private int calValueZ1;
        private int calValueZ2;
        private int manualCalValueZ1;
        private int manualCalValueZ2;
        private int oldCalValueZ1;
        private int defaultSamplePos;
        private bool beakerDetection;

        // rotation, PX rotation and rinsing station adjustments
        private int rotationHomePosition;
        private int rotationOldAdjustValue;
        private int rotationDefaultPositionSteps = INVALID_VALUE_INT;
        private InMotionPXRotationAdjRes pxRaRes;
        private InMotionRinsingStationAdjRes rsaRes;

        #endregion

        #region homing, positions and adjustments

        /// <summary>
        /// Homes all axes. A homing the stored rack or arm adjustment keeps from finding its home
        /// sensor fails with error code eCEC_SetManualAdjustmentValues.
        /// </summary>
        public InMotionError resetMechanics()
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            try
            {
                // replies and errors of earlier commands must not count for this homing
                clearBuffer();
                receiverThread.resetFatalError();

                device.resetMechanics();
                if (!waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdResetMechanics, DEFAULT_TIMEOUT_XYZ, new uint[0], ref err))
                {
                    // a failed homing is reported as the fatal error the instrument raised for it
                    deviceErrorOccurred(ref err);
                }
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        /// <summary>
        /// Absolute position of a motor in steps; -999999 if it cannot be read.
        /// </summary>
        public int getAbsPosition(uint motorId)
        {
            try
            {
                return device.getAbsPosition(motorId);
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return -999999;
            }
        }

        /// <summary>
        /// Stored adjustment of a motor; throws CDeviceAdapterException when it cannot be read
        /// (getMotorAdjustmentValue returns -999999 instead).
        /// </summary>
        public int getMotorAdjustment(uint motorId)
        {
            return device.getMotorAdjustment(motorId);
        }

        /// <summary>
        /// Stores the adjustment of a motor in the instrument.
        /// </summary>
        public InMotionError saveMotorAdjustment(uint motorId, int value)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            try
            {
                device.setMotorAdjustment(motorId, value);
                waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdSetMotorAdjustment, DEFAULT_TIMEOUT_REPLY, new uint[] { motorId, unchecked((uint)value) }, ref err);
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        /// <summary>
        /// Lift position in tenths of a millimetre.
        /// </summary>
        private float getLiftPosDMM(EInMotionTower tower)
        {
            return getAbsPosition((uint)tower) / (float)RackParameters.LIFT_STEPS_PER_DMM;
        }

        #endregion

        #region moves

        /// <summary>
        /// Turns the rack until the beaker is under tower A. With moveTowersUp the towers are lifted
        /// out of the rack first.
        /// </summary>
        private InMotionError moveRackToPosition(uint beaker, EModernTimes_Direction direction = EModernTimes_Direction.eModernTimes_Shortest, bool moveTowersUp = true)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            try
            {
                if (moveTowersUp)
                {
                    foreach (EInMotionTower tower in new[] { EInMotionTower.eInMotionTower_TowerA, EInMotionTower.eInMotionTower_TowerB })
                    {
                        if (device.getTowerType((uint)tower).m_bTowerAvailable && !moveTowerToRelPositionAndCheck(tower, EModernTimes_LiftPositionId.eModernTimes_LiftPositionHome, DEFAULT_TIMEOUT_XYZ, ref err))
                        {
                            return err;
                        }
                    }
                }

                device.moveRackToPosition(beaker, (uint)direction);
                if (waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdMoveRackToPosition, DEFAULT_TIMEOUT_REPLY, new uint[] { beaker, (uint)direction }, ref err))
                {
                    waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdRackPositionReached, DEFAULT_TIMEOUT_XYZ, new uint[] { beaker, IGNORE_PARAM }, ref err);
                }
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        /// <summary>
        /// Moves the arm (and arm B with tower B) over the beaker the rack was moved to. Nothing is
        /// moved when error already holds an error, such as a failed rack move, so the caller checks
        /// both moves once.
        /// </summary>
        private void moveArmToVialPosition(ref InMotionError error)
        {
            if (error.isSet())
            {
                return;
            }

            if (isArmAvailable(EInMotionTower.eInMotionTower_TowerA) &&
                !moveArmToRelPositionAndCheck(EInMotionTower.eInMotionTower_TowerA, EModernTimes_ArmPositionId.eModernTimes_ArmPositionVial, DEFAULT_TIMEOUT_XYZ, ref error))
            {
                return;
            }

            if (towerB_available && isArmAvailable(EInMotionTower.eInMotionTower_TowerB))
            {
                moveArmToRelPositionAndCheck(EInMotionTower.eInMotionTower_TowerB, EModernTimes_ArmPositionId.eModernTimes_ArmPositionVial, DEFAULT_TIMEOUT_XYZ, ref error);
            }
        }

        /// <summary>
        /// Moves the arm of the tower to a named position and waits until it is reached.
        /// </summary>
        private bool moveArmToRelPositionAndCheck(EInMotionTower tower, EModernTimes_ArmPositionId position, int timeout, ref InMotionError err)
        {
            try
            {
                device.moveArmToPosition((uint)tower, (uint)position);
                if (!waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdMoveArmToPosition, DEFAULT_TIMEOUT_REPLY, new uint[] { (uint)tower, (uint)position }, ref err))
                {
                    return false;
                }
                return waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdArmPositionReached, (uint)timeout, new uint[] { (uint)tower, (uint)position, IGNORE_PARAM }, ref err);
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
                return false;
            }
        }

        /// <summary>
        /// Moves the lift of the tower to a named position and waits until it is reached.
        /// </summary>
        private bool moveTowerToRelPositionAndCheck(EInMotionTower tower, EModernTimes_LiftPositionId position, int timeout, ref InMotionError err)
        {
            try
            {
                device.moveLiftToPosition((uint)tower, (uint)position, 0);
                if (!waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdMoveLiftToPosition, DEFAULT_TIMEOUT_REPLY, new uint[] { (uint)tower, (uint)position, IGNORE_PARAM }, ref err))
                {
                    return false;
                }
                return waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdLiftPositionReached, (uint)timeout, new uint[] { (uint)tower, (uint)position, IGNORE_PARAM }, ref err);
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
                return false;
            }
        }

        /// <summary>
        /// Moves the lift of the tower to an absolute position in steps.
        /// </summary>
        private bool moveTowerToAbsPositionAndCheck(EInMotionTower tower, uint position, int timeout, ref InMotionError err)
        {
            int reached = 0;
            InMotionError res = gotoMotorPosition((uint)tower, (int)position, (uint)timeout, true, ref reached);
            if (res.isSet())
            {
                err = res;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves a motor to an absolute position through the motor test interface; reachedPosition
        /// receives the position the instrument reports. bLars allows the long move timeout of the
        /// service tool, checkPosition makes a position other than the target an error.
        /// </summary>
        private InMotionError gotoTestPosition(uint motorId, int position, bool bLars, bool checkPosition, ref int reachedPosition)
        {
            return gotoMotorPosition(motorId, position, bLars ? DEFAULT_TIMEOUT_XYZ : 10000u, checkPosition, ref reachedPosition);
        }

        private InMotionError gotoMotorPosition(uint motorId, int position, uint timeout, bool checkPosition, ref int reachedPosition)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            try
            {
                device.sendMotorTestCommand(motorId, (uint)EInMotionMotorCommand.eInMotionMotorCommand_Goto, (uint)EMotorTestCmdParam.eMotorTestCmdParam_None, unchecked((uint)position));
                ModernTimesMessage rx = receiveDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdMotorTestCommand, timeout,
                    new uint[] { motorId, (uint)EInMotionMotorCommand.eInMotionMotorCommand_Goto, IGNORE_PARAM, IGNORE_PARAM }, ref err);
                if (rx == null)
                {
                    return err;
                }

                reachedPosition = unchecked((int)msgParam(rx, 3));
                if (checkPosition && reachedPosition != position)
                {
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, "Motor Position", "Motor " + motorId.ToString() + " reached " + reachedPosition.ToString() + " instead of " + position.ToString());
                }
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        private bool checkAndMoveTowerDown(EInMotionTower tower)
        {
            InMotionError err = new InMotionError();
            return checkAndMoveTowerDown(tower, ref err);
        }

        /// <summary>
        /// Lowers the tower until its beaker sensor detects the beaker; no beaker is a beaker
        /// detection error. Nothing moves while error already holds an error.
        /// </summary>
        private bool checkAndMoveTowerDown(EInMotionTower tower, ref InMotionError error)
        {
            if (error.isSet())
            {
                return false;
            }

            if (!moveTowerToRelPositionAndCheck(tower, EModernTimes_LiftPositionId.eModernTimes_LiftPositionDown, DEFAULT_TIMEOUT_XYZ, ref error))
            {
                return false;
            }

            if (!getBeakerDetectionSensorDirect(tower))
            {
                error.setError(EInMotionErrorCode.eInMotionErrorCode_BeakerDetection,
                               tower == EInMotionTower.eInMotionTower_TowerB ? EInMotionErrorSource.eInMotionErrorSource_TowerB : EInMotionErrorSource.eInMotionErrorSource_TowerA,
                               EInMotionErrorDetail.eInMotionErrorDetail_NoBeakerDetected);
                return false;
            }

            return true;
        }

        /// <summary>
        /// PX: lowers the tower to the vial detection position, where the PX vial sensor must see
        /// the vial.
        /// </summary>
        private bool moveTowerDownAndCheckVialDetection(EInMotionTower tower, int timeout, ref InMotionError error)
        {
            if (!moveTowerToRelPositionAndCheck(tower, EModernTimes_LiftPositionId.eModernTimes_LiftPositionPX_VialDetect, timeout, ref error))
            {
                return false;
            }

            try
            {
                if (getSensorValue(EModernTimes_SensorStateTest.VialSensor) != 1)
                {
                    error.setError(EInMotionErrorCode.eInMotionErrorCode_PXVialDetection, EInMotionErrorSource.eInMotionErrorSource_PXVialDetection, EInMotionErrorDetail.eInMotionErrorDetail_NoBeakerDetected_PXVialSensor);
                    return false;
                }
            }
            catch (CDeviceAdapterException e)
            {
                error.handleException(e.Message);
                e.finalize();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lifts the tower to its home position.
        /// </summary>
        public bool moveTowerUp(EInMotionTower tower)
        {
            if (!connectionstate.connected)
            {
                return false;
            }

            InMotionError err = new InMotionError();
            return moveTowerToRelPositionAndCheck(tower, EModernTimes_LiftPositionId.eModernTimes_LiftPositionHome, DEFAULT_TIMEOUT_XYZ, ref err);
        }

        /// <summary>
        /// Lowers the tower to its down position.
        /// </summary>
        public bool moveTowerDown(EInMotionTower tower)
        {
            if (!connectionstate.connected)
            {
                return false;
            }

            InMotionError err = new InMotionError();
            return moveTowerToRelPositionAndCheck(tower, EModernTimes_LiftPositionId.eModernTimes_LiftPositionDown, DEFAULT_TIMEOUT_XYZ, ref err);
        }

        /// <summary>
        /// Stops the rack drive.
        /// </summary>
        public bool stopRackDrive()
        {
            if (!connectionstate.connected)
            {
                return false;
            }

            InMotionError err = new InMotionError();
            try
            {
                device.sendMotorTestCommand((uint)EInMotionMotors.rackX, (uint)EInMotionMotorCommand.eInMotionMotorCommand_Stop, (uint)EMotorTestCmdParam.eMotorTestCmdParam_None, 0);
                return waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdMotorTestCommand, DEFAULT_TIMEOUT_REPLY,
                    new uint[] { (uint)EInMotionMotors.rackX, (uint)EInMotionMotorCommand.eInMotionMotorCommand_Stop }, ref err);
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return false;
            }
        }

        #endregion

        #region manual operation

        /// <summary>
        /// Turns the rack one beaker on, counterclockwise (back) or clockwise (forward).
        /// </summary>
        public InMotionError manOpRack(bool isCCW)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            if (!checkRack())
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_RackType, "Rack Type invalid", "Rack type detected: " + rackType.ToString());
                return err;
            }

            try
            {
                uint actual = device.getActualBeaker();
                uint last = (uint)rack.nrOfReachableBeakers;
                uint next;
                if (isCCW)
                {
                    next = actual <= 1 ? last : actual - 1;
                }
                else
                {
                    next = actual >= last ? 1 : actual + 1;
                }

                err = moveRackToPosition(next, isCCW ? EModernTimes_Direction.eModernTimes_BackwardDirect : EModernTimes_Direction.eModernTimes_ForwardDirect);
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        /// <summary>
        /// Lowers the tower into the beaker when it is at home, else lifts it home.
        /// </summary>
        public InMotionError manOpTower(EInMotionTower tower)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            try
            {
                ESensor home = tower == EInMotionTower.eInMotionTower_TowerB ? ESensor.eSensor_TowerBHome : ESensor.eSensor_TowerAHome;
                EModernTimes_LiftPositionId target = device.getSensorValueTest((uint)home) == 0
                    ? EModernTimes_LiftPositionId.eModernTimes_LiftPositionDown
                    : EModernTimes_LiftPositionId.eModernTimes_LiftPositionHome;
                moveTowerToRelPositionAndCheck(tower, target, DEFAULT_TIMEOUT_XYZ, ref err);
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        /// <summary>
        /// Moves the arm out over the beaker when it is at home, else home; the towers are lifted
        /// first.
        /// </summary>
        public InMotionError manOpArm(EInMotionTower tower)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            try
            {
                if (!isArmAvailable(tower))
                {
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent,
                                 tower == EInMotionTower.eInMotionTower_TowerB ? EInMotionErrorSource.eInMotionErrorSource_ArmB : EInMotionErrorSource.eInMotionErrorSource_ArmA,
                                 EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                    return err;
                }

                foreach (EInMotionTower lift in new[] { EInMotionTower.eInMotionTower_TowerA, EInMotionTower.eInMotionTower_TowerB })
                {
                    if (device.getTowerType((uint)lift).m_bTowerAvailable && !moveTowerToRelPositionAndCheck(lift, EModernTimes_LiftPositionId.eModernTimes_LiftPositionHome, DEFAULT_TIMEOUT_XYZ, ref err))
                    {
                        return err;
                    }
                }

                ESensor home = tower == EInMotionTower.eInMotionTower_TowerB ? ESensor.eSensor_ArmBHome : ESensor.eSensor_ArmAHome;
                EModernTimes_ArmPositionId target = device.getSensorValueTest((uint)home) == 0
                    ? EModernTimes_ArmPositionId.eModernTimes_ArmPositionVial
                    : EModernTimes_ArmPositionId.eModernTimes_ArmPositionHome;
                moveArmToRelPositionAndCheck(tower, target, DEFAULT_TIMEOUT_XYZ, ref err);
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        public InMotionError manOpTowerPos(EInMotionTowerPositionLARS position)
        {
            return manOpTowerPos(position, EInMotionTower.eInMotionTower_TowerA);
        }

        /// <summary>
        /// Moves the lift of the tower to one of the positions the service tool offers.
        /// </summary>
        public InMotionError manOpTowerPos(EInMotionTowerPositionLARS position, EInMotionTower tower)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            EModernTimes_LiftPositionId target;
            switch (position)
            {
                case EInMotionTowerPositionLARS.towerPos_Home: target = EModernTimes_LiftPositionId.eModernTimes_LiftPositionHome; break;
                case EInMotionTowerPositionLARS.towerPos_Rotate: target = EModernTimes_LiftPositionId.eModernTimes_LiftPositionRotate; break;
                case EInMotionTowerPositionLARS.towerPos_PXVialDetect: target = EModernTimes_LiftPositionId.eModernTimes_LiftPositionPX_VialDetect; break;
                case EInMotionTowerPositionLARS.towerPos_PXPressureRelease: target = EModernTimes_LiftPositionId.eModernTimes_LiftPositionPX_PressureRelease; break;
                case EInMotionTowerPositionLARS.towerPos_PXVial: target = EModernTimes_LiftPositionId.eModernTimes_LiftPositionPX_Vial; break;
                case EInMotionTowerPositionLARS.towerPos_Down: target = EModernTimes_LiftPositionId.eModernTimes_LiftPositionDown; break;
                default:
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_InvalidParam, "Tower Position", position.ToString());
                    return err;
            }

            moveTowerToRelPositionAndCheck(tower, target, DEFAULT_TIMEOUT_XYZ, ref err);
            return err;
        }

        /// <summary>
        /// Moves the rack to the beaker and the arm over it; with moveTowerDown the tower is
        /// lowered into the beaker, liftOffset steps further.
        /// </summary>
        private InMotionError manOpBeakerPos(uint beaker, EInMotionTower tower, bool moveTowerDown, int liftOffset)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            if (isRackDriveAvailable())
            {
                err = moveRackToPosition(beaker);
            }

            moveArmToVialPosition(ref err);

            if (err.isSet() || !moveTowerDown)
            {
                return err;
            }

            if (!moveTowerToRelPositionAndCheck(tower, EModernTimes_LiftPositionId.eModernTimes_LiftPositionDown, DEFAULT_TIMEOUT_XYZ, ref err))
            {
                return err;
            }

            if (liftOffset != 0)
            {
                int reached = 0;
                err = gotoTestPosition((uint)tower, getAbsPosition((uint)tower) + liftOffset, false, true, ref reached);
            }

            return err;
        }

        #endregion

        #region adjustment steps

        /// <summary>
        /// Moves the arm one adjustment step (in: outwards over the rack). pos is the arm
        /// adjustment the position gives against the homing base of the XY adjustment.
        /// </summary>
        public FinalInspectionMotorAdjustmentResults armAdjustmentStep(EInMotionTower tower, bool moveArmIn)
        {
            uint motor = tower == EInMotionTower.eInMotionTower_TowerB ? (uint)TCDM204_Axis.eCDM204Axis_ArmB : (uint)TCDM204_Axis.eCDM204Axis_ArmMotor;
            FinalInspectionMotorAdjustmentResults res = motorAdjustmentStep(motor, moveArmIn ? ADJUSTMENT_STEP : -ADJUSTMENT_STEP);
            res.pos -= armHomingPos;
            res.adjOffset = res.pos;
            return res;
        }

        /// <summary>
        /// Turns the rack one adjustment step. pos is the rack adjustment the position gives against
        /// the homing base of the XY adjustment, folded into half a turn.
        /// </summary>
        public FinalInspectionMotorAdjustmentResults rackAdjustmentStep(bool rotateCCW)
        {
            FinalInspectionMotorAdjustmentResults res = motorAdjustmentStep((uint)TCDM204_Axis.eCDM204Axis_RackMotor, rotateCCW ? -ADJUSTMENT_STEP : ADJUSTMENT_STEP);
            if (res.error.isSet())
            {
                return res;
            }

            int stepsPerTurn = isRackSize250() ? 5220 : 12840;
            int offset = res.pos - rackHomingPos;
            if (offset > stepsPerTurn / 2)
            {
                offset -= stepsPerTurn;
            }
            else if (offset < -stepsPerTurn / 2)
            {
                offset += stepsPerTurn;
            }

            res.pos = offset;
            res.adjOffset = offset;
            return res;
        }

        /// <summary>
        /// PX: moves the arm one step of the rinsing station adjustment; pos is the arm position,
        /// adjOffset the adjustment it gives (startRinsingStationAdj must run first).
        /// </summary>
        public FinalInspectionMotorAdjustmentResults rinsingStationAdjustmentStep(bool moveArmIn)
        {
            if (rsaRes == null || !rsaRes.isAdjInitialized())
            {
                FinalInspectionMotorAdjustmentResults notStarted = new FinalInspectionMotorAdjustmentResults();
                notStarted.error.setError(EInMotionErrorCode.eInMotionErrorCode_UnableToStart, EInMotionErrorSource.eInMotionErrorSource_PXRinsingStationAdjustment, EInMotionErrorDetail.eInMotionErrorDetail_AdjPreReq_Initialize);
                return notStarted;
            }

            FinalInspectionMotorAdjustmentResults res = motorAdjustmentStep((uint)EInMotionMotors.arm, moveArmIn ? ADJUSTMENT_STEP : -ADJUSTMENT_STEP);
            res.adjOffset = res.pos - rsaRes.defaultPosition;
            return res;
        }

        private FinalInspectionMotorAdjustmentResults motorAdjustmentStep(uint motorId, int steps)
        {
            FinalInspectionMotorAdjustmentResults res = new FinalInspectionMotorAdjustmentResults();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            int position = getAbsPosition(motorId);
            if (position == -999999)
            {
                if (!deviceErrorOccurred(ref res.error))
                {
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_Internal, EModernTimes_MsgIdCode.eModernTimes_MsgIdGetAbsPosition);
                }
                return res;
            }

            int reached = position;
            res.error = gotoTestPosition(motorId, position + steps, true, true, ref reached);
            res.pos = reached;
            return res;
        }

        #endregion

        #region motion and sensor tests

        private static void setTowerResults(ref InMotionTowerResults res, bool value)
        {
            res.success = value;
            res.positioning = value;
            res.slowSpeed = value;
            res.homeSensor = value;
            res.rotationPositionSensor = value;
            res.pxVialDetectionSensor = value;
            res.beakerDetectionSensor = value;
        }

        /// <summary>
        /// Arm test: the arm moves out to its maximum position and back home; the home sensor must
        /// read 1 outside and 0 at home. bLars ends with homing.
        /// </summary>
        public InMotionArmResults runArmTest(EInMotionTower towerId, bool bLars)
        {
            InMotionArmResults res = new InMotionArmResults();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            res.success = true;
            res.homeSensor = true;
            res.positioningOut = true;
            res.positioningIn = true;

            try
            {
                bool armB = towerId == EInMotionTower.eInMotionTower_TowerB;
                if (!isArmAvailable(towerId))
                {
                    res.success = res.homeSensor = res.positioningOut = res.positioningIn = false;
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, armB ? EInMotionErrorSource.eInMotionErrorSource_ArmB : EInMotionErrorSource.eInMotionErrorSource_ArmA, EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                    return res;
                }

                uint motor = armB ? (uint)EInMotionMotors.armB : (uint)EInMotionMotors.arm;
                uint homeSensor = armB ? (uint)ESensor.eSensor_ArmBHome : (uint)ESensor.eSensor_ArmAHome;
                int armMax = POS.armMax;
                if (detectDeviceFamily() == EInMotionDeviceFamily.PX)
                {
                    armMax = detectDeviceType() == EModernTimes_DeviceType.PX_420 ? POS.armMaxPX420 : POS.armMaxPX;
                }

                res.error = resetMechanics();
                if (res.error.isSet())
                {
                    res.success = res.homeSensor = res.positioningOut = res.positioningIn = false;
                    return res;
                }

                res.error = gotoTestPosition(motor, armMax, bLars, false, ref res.pos1);
                if (res.error.isSet())
                {
                    res.success = res.homeSensor = res.positioningOut = res.positioningIn = false;
                    resetMechanics();
                    return res;
                }
                if (res.pos1 != armMax)
                {
                    res.success = res.positioningOut = false;
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, "Arm Position", res.pos1.ToString());
                }
                if (device.getSensorValueTest(homeSensor) != 1)
                {
                    res.success = res.homeSensor = false;
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_HomeSensorArm, EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierInterrupted);
                }

                InMotionError err = gotoTestPosition(motor, 0, bLars, false, ref res.pos2);
                if (err.isSet())
                {
                    res.success = res.homeSensor = res.positioningIn = false;
                    res.error = err;
                    resetMechanics();
                    return res;
                }
                if (res.pos2 != 0)
                {
                    res.success = res.positioningIn = false;
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, "Arm Position", res.pos2.ToString());
                }
                if (device.getSensorValueTest(homeSensor) != 0)
                {
                    res.success = res.homeSensor = false;
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_HomeSensorArm, EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierNotInterrupted);
                }

                if (bLars)
                {
                    err = resetMechanics();
                    if (err.isSet() && !res.error.isSet())
                    {
                        res.success = false;
                        res.error = err;
                    }
                }
            }
            catch (CDeviceAdapterException e)
            {
                res.success = res.homeSensor = res.positioningOut = res.positioningIn = false;
                res.error.handleException(e.Message);
                e.finalize();
            }

            return res;
        }

        /// <summary>
        /// Checks that a rack is mounted and its type is read correctly.
        /// </summary>
        public InMotionRackResults checkRackDetection()
        {
            InMotionRackResults res = new InMotionRackResults();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            try
            {
                res.rackPresent = device.getRackPresent() != 0;
                res.rackType = getRackTypeAndInfo();

                if (!res.rackPresent)
                {
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, EInMotionErrorSource.eInMotionErrorSource_Rack, EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                }
                else if (res.rackType.valid != EModernTimes_RackValid.eModernTimesRackValid_Ok)
                {
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_RackType, "Rack Type invalid", "Rack read: " + res.rackType.valid.ToString());
                }
            }
            catch (CDeviceAdapterException e)
            {
                res.error.handleException(e.Message);
                e.finalize();
            }

            res.success = !res.error.isSet();
            return res;
        }

        /// <summary>
        /// Beaker detection test of a tower at rack position 1.
        /// </summary>
        public InMotionError checkBeakerDetection(EInMotionTower tower)
        {
            return checkBeakerDetectionReset(tower, true, 1);
        }

        /// <summary>
        /// Moves to the rack position and lowers the tower into the beaker. No error means the beaker
        /// sensor (and, on tower A of a PX, the PX vial sensor as well) detected the beaker. An empty
        /// position gives EmptyBeakerPosition, a vial seen only by the PX vial sensor
        /// PXNoVialDetection, a beaker the PX vial sensor missed PXVialDetection. bLars homes before
        /// and after.
        /// </summary>
        private InMotionError checkBeakerDetectionReset(EInMotionTower tower, bool bLars, uint rackPos)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            try
            {
                if (!isTowerAvailable(tower))
                {
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent,
                                 tower == EInMotionTower.eInMotionTower_TowerB ? EInMotionErrorSource.eInMotionErrorSource_TowerB : EInMotionErrorSource.eInMotionErrorSource_TowerA,
                                 EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                    return err;
                }

                bool pxVialSensor = tower == EInMotionTower.eInMotionTower_TowerA && isPXTypeDetected();

                if (bLars)
                {
                    err = resetMechanics();
                    if (err.isSet())
                    {
                        return err;
                    }
                }

                if (isRackDriveAvailable())
                {
                    err = moveRackToPosition(rackPos);
                }
                moveArmToVialPosition(ref err);
                if (err.isSet())
                {
                    return err;
                }

                bool vialDetected = false;
                if (pxVialSensor)
                {
                    if (!moveTowerToRelPositionAndCheck(tower, EModernTimes_LiftPositionId.eModernTimes_LiftPositionPX_VialDetect, DEFAULT_TIMEOUT_XYZ, ref err))
                    {
                        return err;
                    }
                    vialDetected = getSensorValue(EModernTimes_SensorStateTest.VialSensor) == 1;
                }

                if (!moveTowerToRelPositionAndCheck(tower, EModernTimes_LiftPositionId.eModernTimes_LiftPositionDown, DEFAULT_TIMEOUT_XYZ, ref err))
                {
                    return err;
                }
                bool beakerDetected = getBeakerDetectionSensorDirect(tower);

                if (!beakerDetected && !vialDetected)
                {
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_EmptyBeakerPosition, EInMotionErrorSource.eInMotionErrorSource_BeakerDetection, EInMotionErrorDetail.eInMotionErrorDetail_NoBeakerDetected);
                }
                else if (!beakerDetected)
                {
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_PXNoVialDetection, EInMotionErrorSource.eInMotionErrorSource_BeakerDetection, EInMotionErrorDetail.eInMotionErrorDetail_NoBeakerDetected_BeakerDetectionSensor);
                }
                else if (pxVialSensor && !vialDetected)
                {
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_PXVialDetection, EInMotionErrorSource.eInMotionErrorSource_PXVialDetection, EInMotionErrorDetail.eInMotionErrorDetail_NoBeakerDetected_PXVialSensor);
                }

                if (bLars)
                {
                    InMotionError resetErr = resetMechanics();
                    if (!err.isSet())
                    {
                        err = resetErr;
                    }
                }
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        /// <summary>
        /// Waits up to timeout_ms for a smart sensor to be connected to the titration head of the
        /// tower.
        /// </summary>
        public InMotionError checkSmartSensor(EInMotionTower tower, uint timeout_ms)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            uint sensor = tower == EInMotionTower.eInMotionTower_TowerB ? (uint)EModernTimes_SensorStateTest.SmartSensY2 : (uint)EModernTimes_SensorStateTest.SmartSensY1;
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeout_ms);

            try
            {
                while (device.getSensorValueTest(sensor) != 1)
                {
                    if (DateTime.UtcNow >= end)
                    {
                        err.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, "Smart Sensor", "No smart sensor detected at " + tower.ToString());
                        break;
                    }
                    Thread.Sleep(200);
                }
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        /// <summary>
        /// Sounds the buzzer of the tower for 200 ms.
        /// </summary>
        public bool beep(EInMotionTower tower)
        {
            if (!connectionstate.connected)
            {
                return false;
            }

            uint buzzer = tower == EInMotionTower.eInMotionTower_TowerB ? (uint)EModernTimes_SensorStateTest.BuzzerB : (uint)EModernTimes_SensorStateTest.BuzzerA;
            try
            {
                device.setSensorValueTest(buzzer, 1);
                Thread.Sleep(200);
                device.setSensorValueTest(buzzer, 0);
                return true;
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return false;
            }
        }

        /// <summary>
        /// Status LED and buzzer test: on each tower the green and the red LED light one second
        /// each and the buzzer sounds; the user judges them.
        /// </summary>
        public InMotionError runStatusTest()
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            try
            {
                foreach (EInMotionTower tower in new[] { EInMotionTower.eInMotionTower_TowerA, EInMotionTower.eInMotionTower_TowerB })
                {
                    if (!device.getTowerType((uint)tower).m_bTowerAvailable)
                    {
                        continue;
                    }

                    bool b = tower == EInMotionTower.eInMotionTower_TowerB;
                    uint green = (uint)(b ? EModernTimes_SensorStateTest.StatusLedGreenB : EModernTimes_SensorStateTest.StatusLedGreenA);
                    uint red = (uint)(b ? EModernTimes_SensorStateTest.StatusLedRedB : EModernTimes_SensorStateTest.StatusLedRedA);

                    device.setSensorValueTest(green, 1);
                    Thread.Sleep(1000);
                    device.setSensorValueTest(green, 0);
                    device.setSensorValueTest(red, 1);
                    Thread.Sleep(1000);
                    device.setSensorValueTest(red, 0);
                    beep(tower);
                }
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        /// <summary>
        /// USB test: ten life signs must come back with their counter.
        /// </summary>
        public InMotionUsbResults runUsbTest()
        {
            const int nrOfLifeSigns = 10;
            InMotionUsbResults res = new InMotionUsbResults();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            clearBuffer();
            try
            {
                for (int i = 0; i < nrOfLifeSigns; i++)
                {
                    uint counter = ++lifeSignCounter;
                    InMotionError err = new InMotionError();
                    device.sendLifeSign(counter);
                    res.nrOfTransmissions++;
                    if (!waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdLifeSign, DEFAULT_TIMEOUT_REPLY, new uint[] { counter }, ref err))
                    {
                        res.nrOfErrors++;
                    }
                }
            }
            catch (CDeviceAdapterException e)
            {
                res.error.handleException(e.Message);
                e.finalize();
            }

            if (!res.error.isSet() && res.nrOfErrors > 0)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_Timeout, "USB", res.nrOfErrors.ToString() + " of " + res.nrOfTransmissions.ToString() + " life signs not answered");
            }

            res.success = !res.error.isSet();
            return res;
        }

        /// <summary>
        /// Supply voltage and current against their limits.
        /// </summary>
        public InMotionPowerSupplyResults checkPowerSupply()
        {
            InMotionPowerSupplyResults res = new InMotionPowerSupplyResults();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            try
            {
                res.voltage = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.ADC_Voltage);
                res.current = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.ADC_Current);
                res.voltage_success = res.voltage >= TOL.supplyVoltage_min && res.voltage <= TOL.supplyVoltage_max;
                res.current_success = res.current >= TOL.supplyCurrent_min && res.current <= TOL.supplyCurrent_max;

                if (!res.voltage_success)
                {
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_OutOfRange, EInMotionErrorSource.eInMotionErrorSource_PowerSupply, EInMotionErrorDetail.eInMotionErrorDetail_PowerSupplyVoltage);
                    res.error.addErrorDetailMeasValue(res.voltage, TOL.supplyVoltage_min, TOL.supplyVoltage_max, "mV", 0);
                }
                else if (!res.current_success)
                {
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_OutOfRange, EInMotionErrorSource.eInMotionErrorSource_PowerSupply, EInMotionErrorDetail.eInMotionErrorDetail_PowerSupplyCurrent);
                    res.error.addErrorDetailMeasValue(res.current, TOL.supplyCurrent_min, TOL.supplyCurrent_max, "mA", 0);
                }
            }
            catch (CDeviceAdapterException e)
            {
                res.voltage_success = false;
                res.current_success = false;
                res.error.handleException(e.Message);
                e.finalize();
            }

            res.success = !res.error.isSet();
            return res;
        }

        #endregion
    }
}
