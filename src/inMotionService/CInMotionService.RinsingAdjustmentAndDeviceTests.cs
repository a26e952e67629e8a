/*
 * Runs a two-step PX rinsing-station arm adjustment and hardware self-tests for the rack drive and
 * the towers, turning device exceptions into InMotionError values. The adjustment shares the
 * rsaRes field across calls. startRinsingStationAdj records the arm's default position, and
 * saveRinsingStationAdj later derives the adjustment from the arm's distance to that default,
 * checks it against TOL limits and writes it, so start must run first. resetPXAdj writes a slot's
 * default adjustment back. The tests move motors and lifts, compare reached positions and sensor
 * readings with expected values, and record outcomes in flags that start true and are cleared by
 * failing checks. The adjustment and rack and tower test routines first check connectionstate.
 */
using System;
using System.Threading;

using DeviceAdapter;

namespace inMotionService
{
    public partial class CInMotionService
    {
        /// <summary>
        /// Starts an adjustment session by replacing the shared rsaRes, which saveRinsingStationAdj
        /// later reads; only its error and defaultPosition are filled here. The mechanics are reset
        /// first. If the reset reports an error, checkAndResolveHomingError gets one chance to
        /// recover for the rinsing-station adjustment, and the method gives up only when that also
        /// fails. The default position is the arm's current absolute position with the stored
        /// rinsing-station adjustment taken off. Only the error is returned; defaultPosition stays
        /// in the field.
        /// </summary>
        public InMotionError startRinsingStationAdj()
        {
            // A new result on every call discards any earlier session, so a save always works
            // against the most recent start.
            rsaRes = new InMotionRinsingStationAdjRes();
            // Without a connection the fresh result holds only the NoConnection error, and
            // defaultPosition is never filled.
            if (!connectionstate.connected)
            {
                rsaRes.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return rsaRes.error;
            }
            try
            {
                // Any detected type other than the PX function board stops here with a WrongType
                // error tied to the hardware configuration.
                if (!isPXTypeDetected())
                {
                    rsaRes.error.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType, EInMotionErrorSource.eInMotionErrorSource_HwConfig, EInMotionErrorDetail.eInMotionErrorDetail_DetectPXFunctionBoard);
                    return rsaRes.error;
                }
                rsaRes.error = resetMechanics();
                if (rsaRes.error.isSet())
                {
                    // The recovery result overwrites the first reset error, so when recovery
                    // succeeds the session continues as if the reset had worked.
                    rsaRes.error = checkAndResolveHomingError(EInMotionXYZAdjustments.rinsingStationAdj);
                    if (rsaRes.error.isSet())
                        return rsaRes.error;
                }
                int absPos = getAbsPosition((uint)EInMotionMotors.arm);
                // Example: an arm at 1200 with a stored adjustment of 50 gives defaultPosition
                // 1150. Saving with the arm still at 1200 would then write 50 again.
                rsaRes.defaultPosition = absPos - getMotorAdjustmentValue((uint)EMotorEEePosition.eMotorEEePosition_RinsingStationAdjust);
            }
            catch (CDeviceAdapterException dae)
            {
                // A device exception ends the session with its message in the error;
                // defaultPosition keeps whatever value it had at that point.
                rsaRes.error.handleException(dae.Message);
            }

            return rsaRes.error;
        }

        /// <summary>
        /// Completes the session opened by startRinsingStationAdj and returns the shared rsaRes
        /// itself, so the caller sees absPosition, adjValue, error and success together. The new
        /// adjustment is the arm's current absolute position minus the default recorded at start.
        /// It is checked against the TOL limits and written to the rinsing-station EEPROM slot via
        /// saveMotorAdjustment, and then the mechanics are reset. success becomes true only when
        /// all three steps report no error. Each failing step returns at once, so a value outside
        /// the limits is never written.
        /// </summary>
        public InMotionRinsingStationAdjRes saveRinsingStationAdj()
        {
            // Without a started session there is no default position to subtract, so the result is
            // replaced by one carrying only an Internal error.
            if (rsaRes == null || !rsaRes.isAdjInitialized())
            {
                rsaRes = new InMotionRinsingStationAdjRes();
                rsaRes.error.setError(EInMotionErrorCode.eInMotionErrorCode_Internal);
                return rsaRes;
            }
            if (!connectionstate.connected)
            {
                rsaRes.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return rsaRes;
            }
            try
            {
                // The PX board check is repeated here, so a save is refused with WrongType even
                // when the start succeeded.
                if (!isPXTypeDetected())
                {
                    rsaRes.error.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType, EInMotionErrorSource.eInMotionErrorSource_HwConfig, EInMotionErrorDetail.eInMotionErrorDetail_DetectPXFunctionBoard);
                    return rsaRes;
                }
                int absPos = getAbsPosition((uint)EInMotionMotors.arm);
                rsaRes.absPosition = absPos;
                // Example: defaultPosition 1150 with the arm now at 1180 gives adjValue 30; with
                // the arm at 1100 it gives -50.
                rsaRes.adjValue = rsaRes.absPosition - rsaRes.defaultPosition;
                // The check runs before the save, which keeps an out-of-range value out of the
                // EEPROM; its result replaces any earlier error.
                rsaRes.error = checkLimitsRinsingStationAdj(rsaRes.adjValue);
                if (rsaRes.error.isSet())
                    return rsaRes;
                rsaRes.error = saveMotorAdjustment((uint)EMotorEEePosition.eMotorEEePosition_RinsingStationAdjust, rsaRes.adjValue);
                if (rsaRes.error.isSet())
                    return rsaRes;
                // The mechanics are reset only after a successful save. success stays false when
                // the reset itself fails, even though the value is already stored by then.
                rsaRes.error = resetMechanics();
                if (!rsaRes.error.isSet())
                    rsaRes.success = true;
            }
            catch (CDeviceAdapterException dae)
            {
                // An exception in any step leaves success false; if it comes from the reset after
                // saveMotorAdjustment, the new value is already stored.
                rsaRes.error.handleException(dae.Message);
            }

            return rsaRes;
        }
                
        /// <summary>
        /// Writes the default rinsing-station adjustment back and then resets the mechanics; the
        /// private overload lets callers skip the reset.
        /// </summary>
        public InMotionError resetRinsingStationAdj()
        {
            return resetRinsingStationAdj(true);
        }
        private InMotionError resetRinsingStationAdj(bool resetMech)
        {
            return resetPXAdj((uint)EMotorEEePosition.eMotorEEePosition_RinsingStationAdjust, resetMech);
        }
        /// <summary>
        /// Both bounds are inclusive: with limits of -20 and 20, a value of 20 passes and 21 fails.
        /// The returned error is fresh, so an unset error means the value is in range. The message
        /// carries the value and both limits.
        /// </summary>
        private InMotionError checkLimitsRinsingStationAdj(int adjValue)
        {
            InMotionError error = new InMotionError();
            if (adjValue > TOL.maxPXRinsingStationAdjustment || adjValue < TOL.minPXRinsingStationAdjustment)
                error.setError(EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue, "Rinsing Station", "Adjustment Value: " + adjValue + " (Limit: " + TOL.minPXRinsingStationAdjustment + " ... " + TOL.maxPXRinsingStationAdjustment + ")");
            return error;
        }
        /// <summary>
        /// Shared reset for PX adjustments: motorId is used as the EEPROM position, and its value
        /// is overwritten with getDefaultMotorAdjustment for the same id. The connection and the PX
        /// board are checked first. The method stops before any mechanics reset when the save
        /// fails, and it turns device exceptions into the returned error.
        /// </summary>
        private InMotionError resetPXAdj(uint motorId, bool resetMech = true)
        {
            InMotionError error = new InMotionError();
            if (!connectionstate.connected)
            {
                error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return error;
            }
            try
            {
                if (!isPXTypeDetected())
                {
                    error.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType, EInMotionErrorSource.eInMotionErrorSource_HwConfig, EInMotionErrorDetail.eInMotionErrorDetail_DetectPXFunctionBoard);
                    return error;
                }
                // The same id feeds both getDefaultMotorAdjustment and saveMotorAdjustment, so the
                // slot is overwritten with its own default.
                error = saveMotorAdjustment(motorId, getDefaultMotorAdjustment(motorId));
                if (error.isSet())
                    return error;
                
                // With resetMech false only the stored value changes, and the mechanics are left
                // as they are.
                if (resetMech)
                    error = resetMechanics();
            }
            catch (CDeviceAdapterException dae)
            {
                error.handleException(dae.Message);
            }

            return error;
        }




        /// <summary>
        /// Gives the second-row arm position by subtracting the offset picked by
        /// getActuallyUsed2ndRowOffset from the arm's current absolute position. For example, an
        /// arm at 3000 with an offset of 40 gives 2960.
        /// </summary>
        private int calcArmHomingPos_row2()
        {
            return getAbsPosition((uint)EInMotionMotors.arm) - getActuallyUsed2ndRowOffset();
        }

        private int getActuallyUsed2ndRowOffset()
        {
            // The stored Clamping2Adjustment2 value is used only while its magnitude stays below
            // that slot's default; otherwise the adjustment value read with the arm motor id is
            // returned. Example: with a default of 100, a stored 30 or -30 is returned as is,
            // while a stored -120 (magnitude 120) switches to the arm value. Math.Abs throws
            // OverflowException for int.MinValue.
            if (Math.Abs(getMotorAdjustmentValue((uint)EMotorEEePosition.eMotorEEePosition_Clamping2Adjustment2)) >= getDefaultMotorAdjustment((uint)EMotorEEePosition.eMotorEEePosition_Clamping2Adjustment2))
                return getMotorAdjustmentValue((uint)EInMotionMotors.arm);
            else
                return getMotorAdjustmentValue((uint)EMotorEEePosition.eMotorEEePosition_Clamping2Adjustment2);
        }


        // #region devive tests

        public InMotionRackDriveResults runRackDriveTest()
        {
            // The public rack drive test always runs the variant with bLars set to true.
            return runRackDriveTestReset(true);
        }
        /// <summary>
        /// Runs the rack drive through three moves: to rackTestPos (pos2), to a family-dependent
        /// full-turn position (pos3) and to a family-dependent zero (pos4); pos1 holds the start
        /// position. A position or sensor mismatch clears only its own flags, and the run
        /// continues. A move that reports an error clears every flag, resets the mechanics and
        /// returns. Each move assigns stResult.error, so an error recorded by an earlier mismatch
        /// is replaced by the next move's result, while success and the cleared flags keep the
        /// record. Early returns inside the try skip the final speed command.
        /// </summary>
        private InMotionRackDriveResults runRackDriveTestReset(bool bLars)
        {
            InMotionRackDriveResults stResult = new InMotionRackDriveResults();
            stResult.error = new InMotionError();
            // reachedPosition receives the position reported by each gotoTestPosition call; it is
            // copied into pos2, pos3 and pos4.
            int reachedPosition = 0;

            // Without a connection every flag is reported false rather than left at its default.
            if (!connectionstate.connected)
            {
                stResult.homeSensor = false;
                stResult.positioningCW = false;
                stResult.positioningCCW = false;
                stResult.fullTurn = false;
                stResult.slowSpeed = false;
                stResult.success = false;
                stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return stResult;
            }

            // All flags start true, so each later check only has to clear the ones it disproves.
            stResult.success = true;
            stResult.homeSensor = true;
            stResult.positioningCW = true;
            stResult.positioningCCW = true;
            stResult.fullTurn = true;
            stResult.slowSpeed = true;

            try
            {
                // Family and type are detected once here; they pick the drive speeds and the
                // full-turn and zero targets below.
                EInMotionDeviceFamily deviceFamily = detectDeviceFamily();
                EModernTimes_DeviceType deviceType = detectDeviceType();

                getInstrumentInfo();

                // With bLars false, a tower standing above POS.moveTowerUpBeforeRackDrive is moved
                // back by that amount before the rack turns. With bLars true the mechanics are
                // reset instead, and the reset result is not checked.
                if (!bLars)
                {
                    // tower position checking
                    int towerPos = getAbsPosition((uint)EInMotionMotors.towerA);
                    // Example: tower A at 900 with a threshold of 300 is sent to 600; a tower at
                    // 300 or below is not moved.
                    if (towerPos > POS.moveTowerUpBeforeRackDrive)
                        stResult.error = gotoTestPosition((uint)EInMotionMotors.towerA, towerPos - POS.moveTowerUpBeforeRackDrive, false, true, ref reachedPosition);
                    // Tower B is handled the same way only when getTowerType reports it available.
                    // Its move result replaces tower A's, so the check after both moves sees the
                    // last result.
                    if (device.getTowerType((uint)EInMotionTower.eInMotionTower_TowerB).m_bTowerAvailable)
                    {
                        towerPos = getAbsPosition((uint)EInMotionMotors.towerB);
                        if (towerPos > POS.moveTowerUpBeforeRackDrive)
                            stResult.error = gotoTestPosition((uint)EInMotionMotors.towerB, towerPos - POS.moveTowerUpBeforeRackDrive, false, true, ref reachedPosition);
                    }
                    if (stResult.error.isSet())
                    {
                        stResult.success = false;
                        return stResult;
                    }
                }
                
                else
                    resetMechanics();

                // store original position of the rack
                stResult.pos1 = getAbsPosition((uint)EInMotionMotors.rackX);
                // A reading of -999999 is treated as a failed position request: all flags are
                // cleared, the mechanics are reset and the test ends.
                if (stResult.pos1 == -999999)
                {
                    // deviceErrorOccurred gets the first chance to fill the error from a reported
                    // device error. Only when it reports none is a generic Internal error naming
                    // the GetAbsPosition message used.
                    if (!deviceErrorOccurred(ref stResult.error))
                        stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_Internal, EModernTimes_MsgIdCode.eModernTimes_MsgIdGetAbsPosition);
                    stResult.success = false;
                    stResult.homeSensor = false;
                    stResult.positioningCW = false;
                    stResult.positioningCCW = false;
                    stResult.fullTurn = false;
                    stResult.slowSpeed = false;
                    resetMechanics();
                    return stResult;
                }

                // set normal speed
                uint uSpeed = 35;
                // The first velocity parameter is 35, or 15 for the PX family; it is sent with an
                // Activate test command to the rack drive.
                if (deviceFamily == EInMotionDeviceFamily.PX)
                    uSpeed = 15;
                device.sendMotorTestCommand((uint)EInMotionMotors.rackX, (uint)EInMotionMotorCommand.eInMotionMotorCommand_Activate, (uint)EMotorTestCmdParam.eMotorTestCmdParam_VelocityHighAcceleration, uSpeed);
                // A 100 ms pause and a cleared buffer separate the speed command from the first
                // move.
                Thread.Sleep(100);
                clearBuffer();


                // go to specified test position
                stResult.error = gotoTestPosition((uint)EInMotionMotors.rackX, rackTestPos, bLars, false, ref reachedPosition);
                // reachedPosition is copied before the error is checked, so pos2 holds whatever
                // gotoTestPosition wrote, even on failure.
                stResult.pos2 = reachedPosition;
                if (stResult.error.isSet())
                {
                    stResult.success = false;
                    stResult.homeSensor = false;
                    stResult.positioningCW = false;
                    stResult.positioningCCW = false;
                    stResult.fullTurn = false;
                    stResult.slowSpeed = false;
                    resetMechanics();
                    return stResult;
                }
                else
                {
                    // The target must be reached exactly: for example, rackTestPos 400 with a
                    // reported 398 fails. A miss clears positioningCW and slowSpeed but not
                    // homeSensor, and the run goes on to the sensor check.
                    if (stResult.pos2 != rackTestPos)
                    {
                        stResult.success = false;
                        stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, "Rack Position", stResult.pos2.ToString());
                        stResult.positioningCW = false;
                        stResult.slowSpeed = false;
                    }

                    // home sensor test
                    if (device.getSensorValueTest((uint)ESensor.eSensor_RackDriveHome) != 1)
                    {
                        // At the test position the rack drive home sensor must read 1; any other
                        // value clears homeSensor and success without stopping the run.
                        stResult.homeSensor = false;
                        stResult.success = false;
                        stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, "Home Sensor X", "");
                    }
                }

                // set low speed
                uSpeed = 71;
                // The second velocity parameter is 71, or 29 for PX, and is sent the same way
                // before the full-turn move.
                if (deviceFamily == EInMotionDeviceFamily.PX)
                    uSpeed = 29;
                device.sendMotorTestCommand((uint)EInMotionMotors.rackX, (uint)EInMotionMotorCommand.eInMotionMotorCommand_Activate, (uint)EMotorTestCmdParam.eMotorTestCmdParam_VelocityHighAcceleration, uSpeed);
                Thread.Sleep(100);
                clearBuffer();

                int pos;
                // Full-turn target: KF uses rackFullturnPosKF, PX_420 uses rackFullturnPos, any
                // other PX type uses the KF value, and every remaining family uses
                // rackFullturnPos.
                switch (deviceFamily)
                {
                    case EInMotionDeviceFamily.KF: pos = rackFullturnPosKF; break;
                    case EInMotionDeviceFamily.PX:
                        if (deviceType == EModernTimes_DeviceType.PX_420)
                            pos = rackFullturnPos;
                        else // PX130
                            pos = rackFullturnPosKF;
                        break;
                    default: pos = rackFullturnPos; break;
                }

                // go to position of a full turn
                stResult.error = gotoTestPosition((uint)EInMotionMotors.rackX, pos, bLars, false, ref reachedPosition);
                // Only an exact match with the chosen target counts, and a miss clears fullTurn
                // alone.
                stResult.pos3 = reachedPosition;
                if (stResult.error.isSet())
                {
                    stResult.success = false;
                    stResult.homeSensor = false;
                    stResult.positioningCW = false;
                    stResult.positioningCCW = false;
                    stResult.fullTurn = false;
                    stResult.slowSpeed = false;
                    resetMechanics();
                    return stResult;
                }
                else if (stResult.pos3 != pos)
                {
                    stResult.success = false;
                    stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, "Rack Position", stResult.pos3.ToString());
                    stResult.fullTurn = false;
                }

                // The zero target follows the same family and type split as the full-turn target,
                // with POS.rackZero250 in place of the KF value and POS.rackZero in place of
                // rackFullturnPos.
                switch (deviceFamily)
                {
                    case EInMotionDeviceFamily.KF: pos = POS.rackZero250; break;
                    case EInMotionDeviceFamily.PX:
                        if (deviceType == EModernTimes_DeviceType.PX_420)
                            pos = POS.rackZero;
                        else // PX130
                            pos = POS.rackZero250;
                        break;
                    default: pos = POS.rackZero; break;
                }

                // go back to original position
                stResult.error = gotoTestPosition((uint)EInMotionMotors.rackX, pos, bLars, false, ref reachedPosition);
                // A miss on the return move clears positioningCCW, while a move error still clears
                // every flag and resets.
                stResult.pos4 = reachedPosition;
                if (stResult.error.isSet())
                {
                    stResult.success = false;
                    stResult.homeSensor = false;
                    stResult.positioningCW = false;
                    stResult.positioningCCW = false;
                    stResult.fullTurn = false;
                    stResult.slowSpeed = false;
                    resetMechanics();
                    return stResult;
                }
                else if (stResult.pos4 != pos)
                {
                    stResult.success = false;
                    stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, "Rack Position", stResult.pos4.ToString());
                    stResult.positioningCCW = false;
                }

                // home sensor test
                if (device.getSensorValueTest((uint)ESensor.eSensor_RackDriveHome) != 0)
                {
                    // Back at zero the home sensor must read 0, the opposite of the reading
                    // required at the test position, so both sensor states are checked in one run.
                    stResult.homeSensor = false;
                    stResult.success = false;
                    stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, "Home Sensor X", "");
                }

                if (bLars)
                {
                    // With bLars true the mechanics are reset at the end. The reset error becomes
                    // the result only when no earlier error was recorded, and slowSpeed keeps its
                    // value in that case.
                    InMotionError error = resetMechanics();
                    if (error.isSet() && !stResult.error.isSet())
                    {
                        stResult.success = false;
                        stResult.homeSensor = false;
                        stResult.positioningCW = false;
                        stResult.positioningCCW = false;
                        stResult.fullTurn = false;
                        stResult.error = error;
                        return stResult;
                    }
                }
            }
            catch (CDeviceAdapterException dae)
            {
                // A device exception clears success and the positioning, full-turn and home flags;
                // slowSpeed keeps its current value, and execution falls through to the speed
                // command below.
                stResult.success = false;
                stResult.fullTurn = false;
                stResult.homeSensor = false;
                stResult.positioningCCW = false;
                stResult.positioningCW = false;
                stResult.error.handleException(dae.Message);
            }
            // reset device speed back to normal
            try
            {
                // This runs after normal completion or a caught exception and sends velocity
                // parameter 29 to the rack drive. Any device exception from it is swallowed, so it
                // cannot replace the test result.
                device.sendMotorTestCommand((uint)EInMotionMotors.rackX, (uint)EInMotionMotorCommand.eInMotionMotorCommand_Activate, (uint)EMotorTestCmdParam.eMotorTestCmdParam_VelocityHighAcceleration, 29);
                clearBuffer();
            }
            catch (CDeviceAdapterException) { }
            return stResult;
        }

        /// <summary>
        /// Tests the rack drive with a rack loaded, using moveRackToPosition rack positions instead
        /// of raw motor targets. It moves backwards to testPos, to testPos - 1 (read into pos4) and
        /// to position 1 (pos3). It then steps forward to 2 and 3 (pos1), makes a relative move of
        /// rackTestPosFI (pos2) and resets the mechanics (pos5). Reached positions are recorded but
        /// not compared; failures come only from errors and home sensor readings, and each returns
        /// at once. Outside the final speed command nothing is caught, so a CDeviceAdapterException
        /// propagates to the caller.
        /// </summary>
        private InMotionRackDriveResults runRackDriveTestWithRack()
        {
            InMotionRackDriveResults stResult = new InMotionRackDriveResults();
            stResult.error = new InMotionError();
            if (!connectionstate.connected)
            {
                stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                stResult.success = false;
                return stResult;
            }

            stResult.fullTurn = true;
            stResult.positioningCCW = true;
            stResult.positioningCW = true;
            stResult.success = true;
            stResult.homeSensor = true;
            stResult.slowSpeed = true;

            InMotionRackType rackType = getRackTypeAndInfo();
            // Example: a rack whose last outer-row beaker position is 16 gives testPos 15. A
            // testPos below 5, or a rack type of None, is rejected before anything moves.
            uint testPos = (uint)(RackParameters.getLastBeakerOuterRow(rackType.type) - 1);
            uint uSpeed = 35;
            // Backward is the homing direction unless the rack family is PX, which uses
            // BackwardDirect and a velocity parameter of 15 instead of 35.
            EModernTimes_Direction homingDir = EModernTimes_Direction.eModernTimes_Backward;
            if (testPos < 5 || rackType.type == EModernTimes_RackType.eModernTimes_RackType_None)
            {
                stResult.success = false;
                stResult.fullTurn = false;
                stResult.positioningCCW = false;
                stResult.positioningCW = false;
                stResult.homeSensor = false;
                stResult.slowSpeed = false;
                stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_RackType, "Rack Type invalid", rackType.type.ToString());
                return stResult;
            }

            // The reset result is not checked here; only the moves that follow are checked.
            resetMechanics();

            // set normal speed
            if (rackType.family == EModernTimes_RackFamily.eModernTimesRackFamily_PX)
            {
                homingDir = EModernTimes_Direction.eModernTimes_BackwardDirect;
                uSpeed = 15;
            }
            stResult.error = moveRackToPosition(testPos, homingDir, false);
            if (stResult.error.isSet())
            {
                stResult.success = false;
                stResult.fullTurn = false;
                stResult.positioningCCW = false;
                stResult.positioningCW = false;
                stResult.homeSensor = false;
                stResult.slowSpeed = false;
                return stResult;
            }

            // pos4 is read after this move, so it records the rack drive position for testPos - 1.
            stResult.error = moveRackToPosition(testPos - 1, homingDir, false);
            if (stResult.error.isSet())
            {
                stResult.success = false;
                stResult.fullTurn = false;
                stResult.positioningCCW = false;
                stResult.positioningCW = false;
                stResult.homeSensor = false;
                stResult.slowSpeed = false;
                return stResult;
            }

            // store original position of the rack
            stResult.pos4 = getAbsPosition((uint)EInMotionMotors.rackX);

            // From here each failing step clears fewer flags. A failed move to position 1 keeps
            // positioningCCW, and failed forward moves also keep fullTurn. A failed relative move
            // keeps positioningCW too, and a failed reset clears only success and homeSensor.
            stResult.error = moveRackToPosition(1, homingDir, false);
            if (stResult.error.isSet())
            {
                stResult.success = false;
                stResult.fullTurn = false;
                stResult.positioningCW = false;
                stResult.homeSensor = false;
                stResult.slowSpeed = false;
                return stResult;
            }
            stResult.pos3 = getAbsPosition((uint)EInMotionMotors.rackX);

            // The next two moves use Forward regardless of family.
            stResult.error = moveRackToPosition(2, EModernTimes_Direction.eModernTimes_Forward, false);
            if (stResult.error.isSet())
            {
                stResult.success = false;
                stResult.positioningCW = false;
                stResult.homeSensor = false;
                stResult.slowSpeed = false;
                return stResult;
            }

            stResult.error = moveRackToPosition(3, EModernTimes_Direction.eModernTimes_Forward, false);
            if (stResult.error.isSet())
            {
                stResult.success = false;
                stResult.positioningCW = false;
                stResult.homeSensor = false;
                stResult.slowSpeed = false;
                return stResult;
            }

            stResult.pos1 = getAbsPosition((uint)EInMotionMotors.rackX);

            // set low speed
            device.sendMotorTestCommand((uint)EInMotionMotors.rackX, (uint)EInMotionMotorCommand.eInMotionMotorCommand_Activate, (uint)EMotorTestCmdParam.eMotorTestCmdParam_VelocityHighAcceleration, uSpeed);
            // The rack drive gets uSpeed (35, or 15 for PX) as its velocity parameter before the
            // relative move, followed by the usual 100 ms pause and cleared buffer.
            Thread.Sleep(100);
            clearBuffer();

            // go to specified test position
            stResult.error = gotoTestPosition((uint)EInMotionMotors.rackX, stResult.pos1 + rackTestPosFI, false, true, ref stResult.pos2);  //needed for rack type barcode check
            // The move target is relative to pos1: for example, pos1 2000 and rackTestPosFI 150
            // give 2150. The reached position is written straight into pos2 through the ref
            // argument.
            if (stResult.error.isSet())
            {
                stResult.success = false;
                stResult.homeSensor = false;
                stResult.slowSpeed = false;
                return stResult;
            }
            // Here the home sensor must read 1 after the relative move, and 0 after the reset
            // further down; either mismatch ends the test at once.
            if (device.getSensorValueTest((uint)ESensor.eSensor_RackDriveHome) != 1)
            {
                stResult.homeSensor = false;
                stResult.success = false;
                stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, "Home Sensor X", "");
                return stResult;
            }

            // set original (normal) speed
            device.sendMotorTestCommand((uint)EInMotionMotors.rackX, (uint)EInMotionMotorCommand.eInMotionMotorCommand_Activate, (uint)EMotorTestCmdParam.eMotorTestCmdParam_VelocityHighAcceleration, 71);
            // The velocity parameter 71 is sent before the reset, with the same pause and buffer
            // clear as the earlier speed change.
            Thread.Sleep(100);
            clearBuffer();

            stResult.error = resetMechanics();
            if (stResult.error.isSet())
            {
                stResult.success = false;
                stResult.homeSensor = false;
                return stResult;
            }
            // pos5 records where the reset left the rack drive.
            stResult.pos5 = getAbsPosition((uint)EInMotionMotors.rackX);

            if (device.getSensorValueTest((uint)ESensor.eSensor_RackDriveHome) != 0)
            {
                stResult.homeSensor = false;
                stResult.success = false;
                stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, "Home Sensor X", "");
                return stResult;
            }

            // reset device speed back to normal
            try
            {
                // As in the rack drive test, velocity parameter 29 is sent last and its exceptions
                // are ignored; the early returns above skip it.
                device.sendMotorTestCommand((uint)EInMotionMotors.rackX, (uint)EInMotionMotorCommand.eInMotionMotorCommand_Activate, (uint)EMotorTestCmdParam.eMotorTestCmdParam_VelocityHighAcceleration, 29);
                clearBuffer();
            }
            catch (CDeviceAdapterException){}
            return stResult;
        }

        public InMotionTowerResults runTowerTest(EInMotionTower towerId)
        {
            // The public tower test always runs with bLars true.
            return runTowerTestReset(towerId, true);
        }
        /// <summary>
        /// Exercises one tower's lift and sensors. After validating the rack, tower and family, it
        /// runs a family-specific sensor check and, on PX, a vial detection check. It then lifts to
        /// lift_pos and 50 higher at slow speed. Next it moves down to a family-specific vial test
        /// position and checks the rotation, home and PX beaker sensors there. With bLars true it
        /// ends with a closing check. Sensor mismatches clear their flag and success and continue;
        /// failed moves clear the movement flags, reset the mechanics and return.
        /// </summary>
        private InMotionTowerResults runTowerTestReset(EInMotionTower towerId, bool bLars)
        {
            InMotionTowerResults stResult;
            stResult = new InMotionTowerResults();
            ModernTimesMessage msg = new ModernTimesMessage();
            EInMotionDeviceFamily deviceFamily;
            uint[] extendedParam = new uint[0];
            bool checkRotation = true;

            stResult.error = new InMotionError();

            if (!connectionstate.connected)
            {
                setTowerResults(ref stResult, false);
                stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return stResult;
            }

            // setTowerResults sets the shared flags in one call. The two PX-only sensor flags
            // start false and become true only through their own checks.
            setTowerResults(ref stResult, true);
            stResult.pxVialDetectionSensor = false;
            stResult.beakerDetectionSensor = false;

            try
            {
                deviceFamily = detectDeviceFamily();
                // With bLars true a present rack is allowed only on KF and PX; any other family
                // stops with a RackPresent error before the tower id is checked.
                if (bLars)
                {
                    if (device.getRackPresent() != 0)
                    {
                        if (deviceFamily != EInMotionDeviceFamily.KF && deviceFamily != EInMotionDeviceFamily.PX)
                        {
                            setTowerResults(ref stResult, false);
                            stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_RackPresent,
                                "Rack", "Rack must not be present.");
                            return stResult;
                        }
                    }
                }

                // Only tower A and tower B are valid ids; anything else fails with InvalidParam.
                if ((towerId != EInMotionTower.eInMotionTower_TowerA && towerId != EInMotionTower.eInMotionTower_TowerB))
                {
                    setTowerResults(ref stResult, false);
                    stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_InvalidParam, "Tower ID", towerId.ToString());
                    return stResult;
                }

                // The tower type details are copied into the result before the availability check,
                // so even a missing tower reports what getTowerType returned.
                ModernTimesTowerTypeInfo ti = device.getTowerType((uint)towerId);
                stResult.towerType.towerAvailable = ti.m_bTowerAvailable;
                stResult.towerType.towerType = (EModernTimes_TowerType)ti.m_towerType;
                stResult.towerType.towerOrientation = (EModernTimes_TowerOrientation)ti.m_towerOrientation;
                if (!ti.m_bTowerAvailable)
                {
                    setTowerResults(ref stResult, false);
                    stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, "Tower", "");
                    return stResult;
                }

                // The buffer is cleared before the first lift move, and PX also resets the
                // mechanics before its moves.
                clearBuffer();

                // to be on the safe side, reset the tower and lift as these will be the next commands
                if (deviceFamily == EInMotionDeviceFamily.PX)
                    resetMechanics();

                // First sensor check per family. GT moves to the rotation-check position and needs
                // rotation sensor 0 and home sensor 1 on the tested tower. KF does not move and
                // checks only tower A. PX moves home and checks the home and beaker detection
                // sensors at 0, then moves to the rotate position and checks rotation at 0, all on
                // tower A only. Unknown families fail with NotPresent.
                switch (deviceFamily)
                {
                    case EInMotionDeviceFamily.GT:     // CFW
                        // move tower to position for checking the rotational sensor (= position > max. vial height || position > max. beaker height)
                        if (!moveTowerToRelPositionAndCheck(towerId, EModernTimes_LiftPositionId.eModernTimes_LiftPositionRotationCheck, 10000, ref stResult.error))
                        {
                            setTowerResults(ref stResult, false);
                            resetMechanics();
                            return stResult;
                        }

                        // check if the light barrier is interupted (= NOT detected)
                        // after movement from last position to the test position -> the result should be true
                        if ((device.getSensorValueTest((uint)ESensor.eSensor_TowerARotationPosition) != 0 || device.getSensorValueTest((uint)ESensor.eSensor_TowerAHome) != 1) && (towerId == EInMotionTower.eInMotionTower_TowerA) ||
                            (device.getSensorValueTest((uint)ESensor.eSensor_TowerBRotationPosition) != 0 || device.getSensorValueTest((uint)ESensor.eSensor_TowerBHome) != 1) && (towerId == EInMotionTower.eInMotionTower_TowerB))
                        {
                            // In the condition && binds tighter than ||, so each tower's sensor
                            // pair is tested only when towerId names that tower. A mismatch clears
                            // rotationPositionSensor even when the home sensor was the one that
                            // differed.
                            stResult.success = false;
                            stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_RotationSensor, EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierNotInterrupted);
                            stResult.rotationPositionSensor = false;
                        }
                        break;
                    case EInMotionDeviceFamily.KF:
                        // check if the light barrier is interupted (= NOT detected)
                        // after movement from last position to the test position -> the result should be true
                        if ((device.getSensorValueTest((uint)ESensor.eSensor_TowerARotationPosition) != 0 || device.getSensorValueTest((uint)ESensor.eSensor_TowerAHome) != 1) && (towerId == EInMotionTower.eInMotionTower_TowerA))
                        {
                            // Under KF a tower B id passes this check, because the condition
                            // requires tower A.
                            stResult.success = false;
                            stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_RotationSensor, EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierNotInterrupted);
                            stResult.rotationPositionSensor = false;
                        }
                        break;
                    case EInMotionDeviceFamily.PX:
                        // move tower to position for checking the home sensor
                        if (!moveTowerToRelPositionAndCheck(towerId, EModernTimes_LiftPositionId.eModernTimes_LiftPositionHome, 10000, ref stResult.error))
                        {
                            // A failed move clears every flag and resets the mechanics before
                            // returning; nothing is set here beyond what the helper left in
                            // stResult.error.
                            setTowerResults(ref stResult, false);
                            resetMechanics();
                            return stResult;
                        }

                        // check if the light barrier is interupted (= NOT detected)
                        // after movement from last position to the test position -> the result should be true
                        if ((device.getSensorValueTest((uint)ESensor.eSensor_TowerAHome) != 0 && towerId == EInMotionTower.eInMotionTower_TowerA))
                        {
                            stResult.success = false;
                            stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_HomeSensorTower, EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierNotInterrupted);
                            stResult.homeSensor = false;
                        }

                        // check if the light barrier is interrupted (= detected )
                        // after movement from last position to the test position -> the result should be true
                        if ((device.getSensorValueTest((uint)ESensor.eSensor_TowerABeakerDetection) != 0 && towerId == EInMotionTower.eInMotionTower_TowerA))
                        {
                            stResult.success = false;
                            stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_BeakerDetection, EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierNotInterrupted);
                            stResult.beakerDetectionSensor = false;
                        }
                        if (checkRotation)
                        {
                            // move tower to test position
                            if (!moveTowerToRelPositionAndCheck(towerId, EModernTimes_LiftPositionId.eModernTimes_LiftPositionRotate, 10000, ref stResult.error))
                            {
                                setTowerResults(ref stResult, false);
                                resetMechanics();
                                return stResult;
                            }

                            // check if the light barrier is interupted (= NOT detected)
                            // after movement from last position to the test position -> the result should be true
                            if ((device.getSensorValueTest((uint)ESensor.eSensor_TowerARotationPosition) != 0 && towerId == EInMotionTower.eInMotionTower_TowerA))
                            {
                                stResult.success = false;
                                stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_RotationSensor, EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierNotInterrupted);
                                stResult.rotationPositionSensor = false;
                            }
                        }
                        break;
                    default:
                        setTowerResults(ref stResult, false);
                        stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, "Function Board", "Could not detect device family!");
                        resetMechanics();
                        return stResult;
                }

                // PX only: at the vial-detect position the XYZ sensor must read 1 for tower A to
                // set pxVialDetectionSensor. For tower B the condition is false, and the flag is
                // set true.
                if (deviceFamily == EInMotionDeviceFamily.PX)
                {
                    // position for XYZ checking
                    if (!moveTowerToRelPositionAndCheck(towerId, EModernTimes_LiftPositionId.eModernTimes_LiftPositionPX_VialDetect, 10000, ref stResult.error))
                    {
                        stResult.homeSensor = false;
                        stResult.positioning = false;
                        stResult.slowSpeed = false;
                        stResult.success = false;
                        resetMechanics();
                        return stResult;
                    }

                    // check if the light barrier is interrupted (= detected)
                    // after movement from last position to the test position -> the result should be true
                    if ((device.getSensorValueTest((uint)ESensor.eSensor_TowerAXYZ) != 1 && towerId == EInMotionTower.eInMotionTower_TowerA))
                    {
                        stResult.success = false;
                        stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_PXVialDetection, EInMotionErrorDetail.eInMotionErrorDetail_NoBeakerDetected_PXVialSensor);
                        stResult.pxVialDetectionSensor = false;
                    }
                    else
                        stResult.pxVialDetectionSensor = true;
                }

                // move lift to position over the rack
                uint lift_pos;
                // The first upward target is 508 for KF and PX and 1508 for every other family.
                // The next move goes to that value plus 50, for example 558 on PX.
                if (deviceFamily == EInMotionDeviceFamily.KF || deviceFamily == EInMotionDeviceFamily.PX)
                    lift_pos = 508;
                else
                    lift_pos = 1508;

                // A failed move clears homeSensor, positioning, slowSpeed and success and resets
                // the mechanics.
                if (!moveTowerToAbsPositionAndCheck(towerId, lift_pos, 10000, ref stResult.error))
                {
                    stResult.homeSensor = false;
                    stResult.positioning = false;
                    stResult.slowSpeed = false;
                    stResult.success = false;
                    resetMechanics();
                    return stResult;
                }

                // set the speed for moving the lift up to the rack to slow
                device.setMaxLiftSpeed((uint)towerId, 1);
                // The lift speed is switched with setMaxLiftSpeed, 1 before the slow approach and
                // 0 after it, each followed by a 500 ms pause and a cleared buffer. The slow move
                // gets a 40000 timeout instead of 10000.
                Thread.Sleep(500);
                clearBuffer();

                // move lift above rack to top of the rack tube
                if (!moveTowerToAbsPositionAndCheck(towerId, lift_pos + 50, 40000, ref stResult.error))
                {
                    // On failure the speed is switched back with 0 before the reset, so the lift
                    // does not stay at the setting used for the slow approach.
                    stResult.homeSensor = false;
                    stResult.positioning = false;
                    stResult.slowSpeed = false;
                    stResult.success = false;
                    device.setMaxLiftSpeed((uint)towerId, 0);
                    Thread.Sleep(500);
                    clearBuffer();
                    resetMechanics();
                    return stResult;
                }

                // set the speed for moving the tower back to high
                device.setMaxLiftSpeed((uint)towerId, 0);
                Thread.Sleep(500);
                clearBuffer();


                // lift is up - release the pressure
                if (deviceFamily == EInMotionDeviceFamily.PX)
                {
                    // PX moves to the pressure-release position before going down; a failure there
                    // ends the test like the other failed moves.
                    if (!moveTowerToRelPositionAndCheck(towerId, EModernTimes_LiftPositionId.eModernTimes_LiftPositionPX_PressureRelease, 10000, ref stResult.error))
                    {
                        stResult.homeSensor = false;
                        stResult.positioning = false;
                        stResult.slowSpeed = false;
                        stResult.success = false;
                        resetMechanics();
                        return stResult;
                    }
                }

                EModernTimes_LiftPositionId ltest;
                // Vial test position: KF and PX each have their own id, and every other family
                // uses the DownTest id.
                switch (deviceFamily)
                {
                    case EInMotionDeviceFamily.KF:
                        ltest = EModernTimes_LiftPositionId.eModernTimes_LiftPositionKF_Vial;
                        break;
                    case EInMotionDeviceFamily.PX:
                        ltest = EModernTimes_LiftPositionId.eModernTimes_LiftPositionPX_Vial;
                        break;
                    default:
                        ltest = EModernTimes_LiftPositionId.eModernTimes_LiftPositionDownTest;
                        break;
                }

                // move lift down to correct position for vial test
                device.moveLiftToPosition((uint)towerId, (uint)ltest, 0);

                // The lift command is sent without a wait of its own. Completion is confirmed by
                // two waits: first for the MoveLiftToPosition reply, then for LiftPositionReached
                // with DEFAULT_TIMEOUT_XYZ. Each wait matches the tower, the position id and
                // IGNORE_PARAM in extendedParam, and a failed wait ends the test like a failed
                // move. The first wait passes rackTestPos as its second argument.
                extendedParam = new uint[3] { (uint)towerId, (uint)ltest, IGNORE_PARAM };
                if (!waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdMoveLiftToPosition, rackTestPos, extendedParam, ref stResult.error))
                {
                    stResult.homeSensor = false;
                    stResult.positioning = false;
                    stResult.slowSpeed = false;
                    stResult.success = false;
                    resetMechanics();
                    return stResult;
                }

                if (bLars || deviceFamily != EInMotionDeviceFamily.GT) // lars is actually GT
                    extendedParam = new uint[3] { (uint)towerId, (uint)ltest, IGNORE_PARAM };
                else
                    extendedParam = new uint[3] { (uint)towerId, 10, IGNORE_PARAM };           // for GT the lift goes up by actually only half the distance after moveLiftDown. Use this and bRackPresent to set the sensor result accordingly in the order to be able to do the homing

                if (!waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdLiftPositionReached, DEFAULT_TIMEOUT_XYZ, extendedParam, ref stResult.error))
                {
                    stResult.homeSensor = false;
                    stResult.positioning = false;
                    stResult.slowSpeed = false;
                    stResult.success = false;
                    resetMechanics();
                    return stResult;
                }

                // Down at the vial test position the rotation sensor must now read 1. KF and PX
                // check only tower A, and PX only while checkRotation is set; other families check
                // whichever tower is tested.
                switch (deviceFamily)
                {
                    case EInMotionDeviceFamily.KF:
                        if (device.getSensorValueTest((uint)ESensor.eSensor_TowerARotationPosition) != 1 && (towerId == EInMotionTower.eInMotionTower_TowerA))
                        {
                            stResult.success = false;
                            stResult.rotationPositionSensor = false;
                            stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_RotationSensor, EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierInterrupted);
                        }
                        break;
                    case EInMotionDeviceFamily.PX:
                        if ((checkRotation && device.getSensorValueTest((uint)ESensor.eSensor_TowerARotationPosition) != 1 && (towerId == EInMotionTower.eInMotionTower_TowerA)))
                        {
                            stResult.success = false;
                            stResult.rotationPositionSensor = false;
                            stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_RotationSensor, EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierInterrupted);
                        }
                        break;

                    default:
                        if ((device.getSensorValueTest((uint)ESensor.eSensor_TowerARotationPosition) != 1 && towerId == EInMotionTower.eInMotionTower_TowerA) ||
                            (device.getSensorValueTest((uint)ESensor.eSensor_TowerBRotationPosition) != 1 && towerId == EInMotionTower.eInMotionTower_TowerB))
                        {
                            stResult.success = false;
                            stResult.rotationPositionSensor = false;
                            stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_RotationSensor, EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierInterrupted);
                        }
                        break;
                }
                // check if the light barrier is interrupted (= detected)
                // after movement from last position to the test position -> the result should be true
                if ((device.getSensorValueTest((uint)ESensor.eSensor_TowerAHome) != 1 && towerId == EInMotionTower.eInMotionTower_TowerA) ||
                    (device.getSensorValueTest((uint)ESensor.eSensor_TowerBHome) != 1 && towerId == EInMotionTower.eInMotionTower_TowerB))
                {
                    // The home sensor must read 1 at the vial test position, for either tower.
                    stResult.success = false;
                    stResult.homeSensor = false;
                    stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_HomeSensorTower, EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierInterrupted);
                }

                if (deviceFamily == EInMotionDeviceFamily.PX)
                {
                    // PX needs the beaker detection sensor at 1 on tower A. With a tower B id the
                    // condition is false, and the else branch records a BeakerDetection error.
                    if ((device.getSensorValueTest((uint)ESensor.eSensor_TowerABeakerDetection) == 1) && (towerId == EInMotionTower.eInMotionTower_TowerA))
                        stResult.beakerDetectionSensor = true;
                    else
                    {
                        stResult.success = false;
                        stResult.beakerDetectionSensor = false;
                        stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_BeakerDetection, EInMotionErrorSource.eInMotionErrorSource_BeakerDetection, EInMotionErrorDetail.eInMotionErrorDetail_NoBeakerDetected_BeakerDetectionSensor);
                    }
                }

                // Closing check with bLars true. PX moves back home, expects the home sensor at 0,
                // waits 500 ms, runs a rotate move whose return value is not checked, then resets.
                // Other families reset and read the sensors directly. GT needs rotation 1 and home
                // 0 on the tested tower. KF needs rotation 0 and home 1 on tower A, whatever
                // towerId is.
                if (bLars)
                {
                    switch (deviceFamily)
                    {
                        case EInMotionDeviceFamily.PX: // move the tower down again
                            if (!moveTowerToRelPositionAndCheck(towerId, EModernTimes_LiftPositionId.eModernTimes_LiftPositionHome, DEFAULT_TIMEOUT_XYZ, ref stResult.error))
                            {
                                stResult.homeSensor = false;
                                stResult.positioning = false;
                                stResult.slowSpeed = false;
                                stResult.success = false;
                                resetMechanics();
                                return stResult;
                            }
                            // check if the light barrier is interupted (= NOT detected)
                            // after movement from last position to the test position -> the result should be true
                            if ((device.getSensorValueTest((uint)ESensor.eSensor_TowerAHome) != 0 && towerId == EInMotionTower.eInMotionTower_TowerA) ||
                                (device.getSensorValueTest((uint)ESensor.eSensor_TowerBHome) != 0 && towerId == EInMotionTower.eInMotionTower_TowerB))
                            {
                                stResult.success = false;
                                stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, EInMotionErrorSource.eInMotionErrorSource_HomeSensorTower, EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierNotInterrupted);
                                stResult.homeSensor = false;
                            }

                            Thread.Sleep(500);

                            // start another cw rotation test in order for the CPU1 to homing the rotation
                            moveTowerToRelPositionAndCheck(towerId, EModernTimes_LiftPositionId.eModernTimes_LiftPositionRotate, 10000, ref stResult.error);

                            // reset the sensor values
                            InMotionError errorrest = resetMechanics();
                            // A reset error replaces the result only when no earlier error exists,
                            // so an earlier error stays the reported cause.
                            if (errorrest.isSet() && !stResult.error.isSet())
                            {
                                stResult.success = false;
                                stResult.positioning = false;

                                stResult.error = errorrest;
                                return stResult;
                            }
                            break;
                        default:
                            // reset the sensor values
                            InMotionError error = resetMechanics();
                            if (error.isSet() && !stResult.error.isSet())
                            {
                                stResult.success = false;
                                stResult.homeSensor = false;
                                stResult.positioning = false;

                                stResult.error = error;
                                return stResult;
                            }

                            // check the sensors directly (instead of the re-test)
                            if (deviceFamily != EInMotionDeviceFamily.KF)
                            {   // GT
                                // As before, && binds tighter than ||, so only the sensor pair of
                                // the tested tower counts.
                                if ((device.getSensorValueTest((uint)ESensor.eSensor_TowerARotationPosition) != 1 || device.getSensorValueTest((uint)ESensor.eSensor_TowerAHome) != 0) && (towerId == EInMotionTower.eInMotionTower_TowerA) ||
                                    (device.getSensorValueTest((uint)ESensor.eSensor_TowerBRotationPosition) != 1 || device.getSensorValueTest((uint)ESensor.eSensor_TowerBHome) != 0) && (towerId == EInMotionTower.eInMotionTower_TowerB))
                                {
                                    stResult.success = false;
                                    stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, "Home Sensor or Rotation Position Sensor", "");
                                    stResult.homeSensor = false;
                                }
                            }
                            else
                            {   //KF
                                if (device.getSensorValueTest((uint)ESensor.eSensor_TowerARotationPosition) != 0 || device.getSensorValueTest((uint)ESensor.eSensor_TowerAHome) != 1)
                                {
                                    stResult.success = false;
                                    stResult.error.setError(EInMotionErrorCode.eInMotionErrorCode_SensorValue, "Home Sensor or Rotation Position Sensor", "");
                                    stResult.homeSensor = false;
                                }
                            }
                            break;
                    }
                }
            }
            catch (CDeviceAdapterException dae)
            {
                // A device exception clears every flag and stores the exception message; the
                // clearBuffer call below still runs.
                setTowerResults(ref stResult, false);
                stResult.error.handleException(dae.Message);
            }

            // Reached only at the end of a completed run or after a caught exception; the early
            // returns skip it.
            clearBuffer();
            return stResult;
        }

        // #endregion


        // #region arm test

        public InMotionArmResults runArmTest(EInMotionTower towerId)
        {
            // Delegates to the two-parameter overload with false as the second argument.
            return runArmTest(towerId, false);
        }
        
    }
}
