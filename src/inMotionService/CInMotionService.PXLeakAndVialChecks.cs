/*
 * Runs two PX instrument checks, a pressure leakage test and a vial detection check, each as a
 * state machine on a thread-pool task. Each public entry point first calls prepareAsyncTest with
 * the caller's token and returns early if that reports an error; otherwise it starts the state
 * machine under linkedCts.Token. Each state machine loops while isTestActive() holds, sleeps 50 ms
 * between passes and ends in a finalize state. Finalize resets or releases the hardware, calls
 * checkOverallResult on the result and then finalizeAsyncTest. In every step the first error
 * recorded in the result is kept, and later cleanup errors never overwrite it. The leakage test
 * either builds and holds pressure locally by polling the shared pxPressure value, or hands the
 * test to instrument firmware and waits on a notification handle for its results.
 */
using System;
using System.Threading;
using System.IO.Ports;
using DeviceAdapter;
using System.Threading.Tasks;
using System.Diagnostics;

namespace inMotionService
{

    public partial class CInMotionService
    {
        /// <summary>
        /// Runs one leak test in the given configuration and returns its result. A userConfig run
        /// is delegated to the instrument firmware; any other value runs the local build-and-hold
        /// sequence. isMeasCellConnected only chooses the pressure build-up timeout.
        /// </summary>
        public async Task<InMotionPXPressureLeakageResults> startPXPressureLeakageTest(EInMotionPXPLTConfig pxPLTConfig,
                                                                                       bool isMeasCellConnected,
                                                                                       CancellationToken token = default(CancellationToken))
        {
            InMotionPXPressureLeakageResults res = new InMotionPXPressureLeakageResults();

            // prepareAsyncTest must run before Task.Run, because the task is started under
            // linkedCts.Token rather than the caller's token, and the state machine also reads
            // linkedCts.
            res.error = prepareAsyncTest(token);

            // On a preparation error no task is started and finalizeAsyncTest is never reached, so
            // the caller gets only the error.
            if (res.error.isSet())
            {
                return res;
            }

            // smPXPLT is async and returns a Task, so this Task.Run overload unwraps it and the
            // await yields the finished result object.
            return await Task.Run(() =>
            {
                return smPXPLT(pxPLTConfig, isMeasCellConnected);
            }, linkedCts.Token);
        }



        /// <summary>
        /// Runs the userConfig (firmware) test and then the serviceConfig (local) test, both with a
        /// measuring cell assumed connected. The array always has two entries; slot 1 stays a
        /// default result when slot 0 fails.
        /// </summary>
        public async Task<InMotionPXPressureLeakageResults[]> startCombinedPXPressureLeakageTest(CancellationToken token = default(CancellationToken))
        {
            InMotionPXPressureLeakageResults[] res = new InMotionPXPressureLeakageResults[2] { new InMotionPXPressureLeakageResults(), new InMotionPXPressureLeakageResults() };

            res[0] = await startPXPressureLeakageTest(EInMotionPXPLTConfig.userConfig, true, token);

            // Any error in the first run, including a user cancel, ends the sequence, so the
            // service test starts only after a clean firmware test.
            if (res[0].error.isSet())
            {
                return res;
            }

            // Passing the same token means a cancel issued during the first run also stops the
            // second one at its preparation step.
            res[1] = await startPXPressureLeakageTest(EInMotionPXPLTConfig.serviceConfig, true, token);

            return res;
        }

        public async Task<InMotionPXVialDetectionResults> startPXVialDetectionCheck(CancellationToken token = default(CancellationToken))
        {
            // Default positions are the last outer beaker row for the current rack type, then
            // position 1, with position 2 as the empty position for the no-vial check.
            return await startPXVialDetectionCheck((uint)RackParameters.getLastBeakerOuterRow(getRackType()),
                                                   1,
                                                   2,
                                                   token);
        }

        /// <summary>
        /// rackPos0 and rackPos1 must hold vials; emptyRackPos must be empty. On instruments
        /// without a rack drive, the user is asked to place vials instead, and emptyRackPos is
        /// replaced by 1.
        /// </summary>
        public async Task<InMotionPXVialDetectionResults> startPXVialDetectionCheck(uint rackPos0,
                                                                                    uint rackPos1,
                                                                                    uint emptyRackPos,
                                                                                    CancellationToken token = default(CancellationToken))
        {
            InMotionPXVialDetectionResults res = new InMotionPXVialDetectionResults();

            // Same start-up contract as the leakage test: preparation first, then the state
            // machine runs under linkedCts.Token.
            res.error = prepareAsyncTest(token);

            if (res.error.isSet())
            {
                return res;
            }

            return await Task.Run(() =>
            {
                return smPXVialDetectionCheck(rackPos0,
                                              rackPos1,
                                              emptyRackPos);
            }, linkedCts.Token);
        }

        //#####################################################################################
        // Log File
        //#####################################################################################

        public void activatePXPressureLogFiles()
        {
            // initPXPLT reads this flag only at test start, so toggling it affects the next test
            // and not one that is already running.
            pxPressureLoggingActive_global = true;
        }

        /// <summary>
        /// This overload also replaces the log path. The parameterless overload keeps whatever path
        /// was set last.
        /// </summary>
        public void activatePXPressureLogFiles(string filePath)
        {
            pxPressureLoggingActive_global = true;
            pxPressureLogFilePath = filePath;
        }

        public void deactivatePXPressureLogFiles()
        {
            // Takes effect only when the next leakage test initialises. A log file already created
            // for a running test is not touched here.
            pxPressureLoggingActive_global = false;
        }

        //#####################################################################################
        // Notifications
        //#####################################################################################

        private InMotionError setPressureNotifications(bool on)
        {
            // Switches the device's PX pressure notification channel on or off, then blocks until
            // the device echoes the matching message. A device-adapter exception is turned into
            // the returned error instead of propagating.
            InMotionError err = new InMotionError();

            try
            {
                device.setChannelStateWithNotif((uint)EModernTimes_SetChannelState.eModernTimes_SetChannelStatePXPressureNotif,
                                                on);
                // The reply is matched on message id, rackTestPos and the channel number.
                // IGNORE_PARAM accepts any value for the second parameter, so the echoed on/off
                // state is not checked.
                waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdSetChannelStateWithNotif,
                                 rackTestPos,
                                 new uint[2] { (uint)EModernTimes_SetChannelState.eModernTimes_SetChannelStatePXPressureNotif,
                                               IGNORE_PARAM }, ref err);
            }
            catch (CDeviceAdapterException ex)
            {
                err.handleException(ex.Message);
                // finalize() is called on the caught exception right after its message has been
                // copied into err.
                ex.finalize();
            }

            return err;
        }

        private InMotionError waitForPXPressureNotification()
        {
            // Waits up to 2000 ms for the next pressure notification. An error is returned only
            // when none arrives in that time.
            InMotionError err = new InMotionError();

            // Resetting before WaitOne discards any earlier signal, so only a notification
            // arriving after this call counts.
            waitHandlePressureNotifReceived.Reset();
            if (!waitHandlePressureNotifReceived.WaitOne(2000))
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_PXPressureSensor,
                             EInMotionErrorSource.eInMotionErrorSource_PXPressureSensor,
                             EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_NoPressureNotif);
            }

            return err;
        }

        private InMotionError setLeakTestState_InstrFW(bool start)
        {
            // Sends the leak-test channel state to the instrument and waits for its echo. It is
            // called with true to start the firmware leak test in PXPLT_InMotionFW.
            InMotionError err = new InMotionError();

            try
            {
                device.setChannelStateWithNotif((uint)EModernTimes_SetChannelState.eModernTimes_SetChannelStatePXLeakTestFinished,
                                                start);
                // As with the pressure notification channel, only the message id, rackTestPos and
                // channel number must match; the second reply parameter is ignored.
                waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdSetChannelStateWithNotif,
                                 rackTestPos,
                                 new uint[2] { (uint)EModernTimes_SetChannelState.eModernTimes_SetChannelStatePXLeakTestFinished,
                                               IGNORE_PARAM }, ref err);
            }
            catch (CDeviceAdapterException ex)
            {
                err.handleException(ex.Message);
                ex.finalize();
            }

            return err;
        }

        //#####################################################################################
        // PX Vial Detection Check
        //#####################################################################################

        private async Task<InMotionPXVialDetectionResults> smPXVialDetectionCheck(uint rackPos0,
                                                                                  uint rackPos1,
                                                                                  uint emptyRackPos)
        {
            // tempErr collects the results of tower moves and cancellation checks; it is copied
            // into res.error only where a step decides it matters.
            InMotionPXVialDetectionResults res = new InMotionPXVialDetectionResults();
            InMotionError tempErr = new InMotionError();


            EPXVialDetectionCheckState state = EPXVialDetectionCheckState.start;
            // rackPos is shared with the Task.Run lambdas below. They are awaited before the next
            // assignment, so each lambda sees the position chosen for its own pass.
            uint rackPos = 1;

            // If isTestActive() turns false, the loop exits and the result is returned without
            // running finalize.
            while (isTestActive())
            {
                bool detectionResult;
                bool detectionReference;

                switch (state)
                {
                    //##############################################################
                    // preparation
                    //##############################################################

                    case EPXVialDetectionCheckState.start:

                        // Checks that the instrument is connected and of the PX family, resets the
                        // mechanics, then checks for cancellation.
                        res.error = initPXVialDetectionCheck(linkedCts.Token);

                        if (res.error.isSet())
                        {
                            state = EPXVialDetectionCheckState.finalize;
                            break;
                        }
                        state = EPXVialDetectionCheckState.checkVialDetection;

                        break;

                    //##############################################################
                    // test if vial in stirrer with pxVialDetectionSensor
                    //##############################################################

                    case EPXVialDetectionCheckState.checkVialDetection:

                        // Checks rackPos0 on pass 0 and rackPos1 on pass 1. Each break inside this
                        // loop leaves only the for loop, and the state it has set is acted on in
                        // the next while pass.
                        for (int i = 0; i < 2; i++)
                        {
                            detectionResult = false;
                            detectionReference = false;

                            switch (i)
                            {
                                case 0: rackPos = rackPos0; break;
                                case 1: rackPos = rackPos1; break;
                            }

                            // Before the second position, instruments without a rack drive move
                            // the arm home and wait for the user to insert an uncapped vial. With
                            // a rack drive this step does nothing.
                            if (i > 0)
                            {
                                res.error = prepareNextPos_pxOne(EInMotionUserInstruction.insertVialWithoutCap,
                                                                 ref emptyRackPos);

                                if (res.error.isSet())
                                {
                                    state = EPXVialDetectionCheckState.finalize;
                                    break;
                                }
                            }

                            // A clean result from checkBeakerDetectionReset means a vial was found
                            // at rackPos; the PXNoVialDetection code is handled separately below.
                            res.error = await Task.Run(() =>
                            {
                                return checkBeakerDetectionReset(EInMotionTower.eInMotionTower_TowerA,
                                                                 false,
                                                                 rackPos);
                            });

                            if (!res.error.isSet())
                            {
                                detectionResult = true;
                                detectionReference = true;
                                // The lift is moved to the rotate position, with a 20000 timeout,
                                // before the next position is used. If that move fails, its error
                                // replaces the clean detection result.
                                if (!moveTowerToRelPositionAndCheck(EInMotionTower.eInMotionTower_TowerA,
                                                                    EModernTimes_LiftPositionId.eModernTimes_LiftPositionRotate,
                                                                    20000,
                                                                    ref tempErr))
                                {
                                    res.error = tempErr;
                                    state = EPXVialDetectionCheckState.finalize;
                                    break;
                                }
                                else
                                {
                                    // Pass 0 sets this state and pass 1 sets it again, so the
                                    // no-vial check runs only after both positions have been
                                    // checked without error.
                                    state = EPXVialDetectionCheckState.checkNoVialDetection;
                                }
                            }
                            else if (res.error.errorCode == (uint)EInMotionErrorCode.eInMotionErrorCode_PXNoVialDetection)
                            {
                                detectionResult = true;
                                state = EPXVialDetectionCheckState.finalize;
                                break;
                            }
                            else
                            {
                                state = EPXVialDetectionCheckState.finalize;
                                break;
                            }

                            // Both flags are recorded only when the pass finished without breaking
                            // out; a failed position leaves its flags at their defaults.
                            switch (i)
                            {
                                case 0:
                                    res.pxVialDetectionSensor_pos0 = detectionResult;
                                    res.classicBeakerDetectionSensor_pos0 = detectionReference;
                                    break;

                                case 1:
                                    res.pxVialDetectionSensor_pos1 = detectionResult;
                                    res.classicBeakerDetectionSensor_pos1 = detectionReference;
                                    break;
                            }

                            // Cancellation is checked after each position. A detection error
                            // already in res.error is kept in preference to the cancel error.
                            if (isCancellationRequested(linkedCts.Token, ref tempErr))
                            {
                                if (!res.error.isSet())
                                {
                                    res.error = tempErr;
                                }

                                state = EPXVialDetectionCheckState.finalize;
                                break;
                            }
                        }

                        break;

                    //##############################################################
                    // test if no vial on pxVialDetectionSensor
                    //##############################################################

                    case EPXVialDetectionCheckState.checkNoVialDetection:

                        // Without a rack drive, the user is asked to remove the vial and
                        // emptyRackPos becomes 1; with a rack drive, emptyRackPos stays as passed
                        // in.
                        res.error = prepareNextPos_pxOne(EInMotionUserInstruction.removeVial,
                                                         ref emptyRackPos);
                        if (res.error.isSet())
                        {
                            state = EPXVialDetectionCheckState.finalize;
                            break;
                        }


                        res.error = await Task.Run(() =>
                        {
                            return checkBeakerDetectionReset(EInMotionTower.eInMotionTower_TowerA,
                                                             false,
                                                             emptyRackPos);
                        });

                        // At the empty position, EmptyBeakerPosition is the expected outcome: the
                        // result is marked successful and the error is cleared.
                        if (res.error.errorCode == (uint)EInMotionErrorCode.eInMotionErrorCode_EmptyBeakerPosition)
                        {
                            res.emptyPosition = true;
                            res.success = true;
                            res.error = new InMotionError();
                            state = EPXVialDetectionCheckState.finalize;
                        }
                        else if (!res.error.isSet() || res.error.errorCode == (uint)EInMotionErrorCode.eInMotionErrorCode_PXNoVialDetection)
                        {
                            res.error.setError(EInMotionErrorCode.eInMotionErrorCode_PXNoVialDetection,
                                               EInMotionErrorSource.eInMotionErrorSource_PXVialDetection,
                                               EInMotionErrorDetail.eInMotionErrorDetail_BeakerDetectedUnexpectedly_PXVialSensor);
                            state = EPXVialDetectionCheckState.finalize;
                        }
                        else
                        {
                            // Any other error, such as a mechanics or communication failure, is
                            // passed to finalize unchanged.
                            state = EPXVialDetectionCheckState.finalize;
                        }

                        break;

                    //##############################################################
                    // Finish
                    //##############################################################

                    case EPXVialDetectionCheckState.finalize:

                        // Finalize runs on every path that reaches this state and returns from
                        // inside the loop, so the 50 ms sleep after the switch is skipped.
                        finishPXVialDetectionCheck(ref res);

                        return res;
                }

                // Blocks the worker thread between state transitions. Each pass normally changes
                // state, so this adds a fixed delay per step.
                Thread.Sleep(50);
            }

            return res;
        }

        private InMotionError prepareNextPos_pxOne(EInMotionUserInstruction instruction, ref uint rackPos)
        {
            // Returns an empty error when a rack drive is present. rackPos is changed only in the
            // manual path.
            InMotionError err = new InMotionError();
            if (!isRackDriveAvailable())
            {
                // The arm is parked at PX home, with a 10000 timeout, before the user is asked to
                // handle vials. If the move fails, the user is never prompted.
                if (!moveArmToRelPositionAndCheck(EInMotionTower.eInMotionTower_TowerA,
                                                 EModernTimes_ArmPositionId.eModernTimes_ArmPositionPX_Home,
                                                 10000,
                                                 ref err))
                {
                    return err;
                }

                // The vial being checked is expected at position 1 after the user's action, so the
                // caller's position variable is overwritten through the ref parameter.
                rackPos = 1;

                // The event is reset before the prompt, so the wait cannot be satisfied by an
                // earlier continue. WaitOne has no timeout, and the thread blocks until the user
                // continues.
                evtContinueTest.Reset();
                updateTestState(EInMotionTestState.waitingForUser, true);
                onEvtUserInputRequired(instruction);
                evtContinueTest.WaitOne();
                updateTestState(EInMotionTestState.running, true);
            }
            return err;
        }

        private InMotionError initPXVialDetectionCheck(CancellationToken token)
        {
            // Prerequisites are checked first, so an unconnected or non-PX instrument is rejected
            // before any movement.
            InMotionError err = checkPXVialDetectionCheckPreReqs();
            if (err.isSet())
            {
                return err;
            }

            err = resetMechanics();
            if (err.isSet())
            {
                return err;
            }

            // A cancel request is written into err here and returned like any other error; the
            // returned bool is not needed.
            isCancellationRequested(token, ref err);

            return err;
        }

        private InMotionError checkPXVialDetectionCheckPreReqs()
        {
            // Returns on the first failed check: connection first, then device family. An empty
            // error means both passed.
            InMotionError err = new InMotionError();
            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            if (detectDeviceFamily() != EInMotionDeviceFamily.PX)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_WrongType,
                             EInMotionErrorSource.eInMotionErrorSource_HwConfig,
                             EInMotionErrorDetail.eInMotionErrorDetail_DetectPXFunctionBoard);
                return err;
            }

            return err;
        }

        private bool finishPXVialDetectionCheck(ref InMotionPXVialDetectionResults res)
        {
            // resetMechanics always runs. Its error is stored only when the check had none, so the
            // first failure stays the reported one.
            InMotionError err = new InMotionError();

            err = resetMechanics();
            if (!res.error.isSet())
            {
                res.error = err;
            }

            // checkOverallResult runs after the last error is set, so the overall outcome includes
            // cleanup errors. finalizeAsyncTest then ends the async test.
            res.checkOverallResult();
            finalizeAsyncTest();
            return !res.error.isSet();
        }

        //#####################################################################################
        // PX Pressure Leakage Test
        //#####################################################################################

        private InMotionError initPXPLT(CancellationToken token)
        {
            // Steps run in order and the first error returns immediately: prerequisites, mechanics
            // reset, cancel check, lift move, cancel check, optional log file, pressure
            // notifications.
            InMotionError err = new InMotionError();

            err = checkPXPLTPreReqs();
            if (err.isSet())
            {
                return err;
            }

            err = resetMechanics();
            if (err.isSet())
            {
                return err;
            }

            // A cancel here stops before the lift moves to the vial position; the second check
            // stops before logging and notifications are set up.
            if (isCancellationRequested(token, ref err))
            {
                return err;
            }

            err = preparePXPLT();
            if (err.isSet())
            {
                return err;
            }

            if (isCancellationRequested(token, ref err))
            {
                return err;
            }
            
            // Creates a log file for this run under the stored path, using the given test name.
            if (pxPressureLoggingActive_global)
            {
                err = createPXPressureLogFile(pxPressureLogFilePath, "pxPressureLeakageTest");
                if (err.isSet())
                {
                    return err;
                }
            }

            // Pressure notifications are turned on last. The later steps read pressure, and the
            // firmware path turns them back on after its test.
            err = activatePressureNotifications();

            return err;
        }

        private InMotionError checkPXPLTPreReqs()
        {
            // Checks the connection, fill pump, pressure sensor, sample valve 1 and waste valve in
            // that order. Only the first missing part is reported.
            InMotionError err = new InMotionError();
            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            if (!detectPXPump(EInMotionPXPump.eInMotionPXFillPump))
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent,
                             EInMotionErrorSource.eInMotionErrorSource_PXFillPump,
                             EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                return err;
            }

            if (!isPXPressureSensorAvailable())
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent,
                             EInMotionErrorSource.eInMotionErrorSource_PXPressureSensor,
                             EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                return err;
            }

            if (!detectPXValve(EInMotionPXValve.eInMotionPXValve_Sample1))
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent,
                             EInMotionErrorSource.eInMotionErrorSource_PXValve1,
                             EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                return err;
            }

            if (!detectPXValve(EInMotionPXValve.eInMotionPXValve_Waste))
            {
                // The waste valve is reported with the PXValve3 error source.
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent,
                             EInMotionErrorSource.eInMotionErrorSource_PXValve3,
                             EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                return err;
            }

            return err;
        }

        private InMotionError preparePXPLT()
        {
            // The bool returned by moveTowerToRelPositionAndCheck is not needed here; a failed
            // move to the PX vial lift position, with a 20000 timeout, is reported through err.
            InMotionError err = new InMotionError();

            moveTowerToRelPositionAndCheck(EInMotionTower.eInMotionTower_TowerA,
                                           EModernTimes_LiftPositionId.eModernTimes_LiftPositionPX_Vial,
                                           20000,
                                           ref err);
            return err;
        }

        private InMotionError deinitPXPLT()
        {
            // Shuts the test down through the fill-pump test de-initialisation and returns its
            // error.
            InMotionError err = new InMotionError();
            err = deinitPXFillPumpTest();
            return err;
        }

        private bool finishPXPLT(ref InMotionPXPressureLeakageResults res)
        {
            // Pressure is released and checked before de-initialisation. Each step's error is kept
            // only when no earlier error exists.
            InMotionError err = new InMotionError();

            err = checkReleasedPressure(ref res, linkedCts.Token);
            if (!res.error.isSet())
            {
                res.error = err;
            }

            err = deinitPXPLT();
            if (!res.error.isSet())
            {
                res.error = err;
            }

            res.checkOverallResult();
            finalizeAsyncTest();
            // Returns res.success, which checkOverallResult has just set.
            return res.success;
        }
    }


    public partial class CInMotionService
    {
        //#####################################################################################
        // PX Pressure Leakage Test
        //#####################################################################################

        private InMotionPXPressureLeakageResults loadTolerances_pxPLT(bool endUserConfig = false)
        {
            // Both configurations share the initial-pressure, released-pressure and maximum
            // target-pressure limits. userConfig only lowers the target minimum and swaps in its
            // own leakage limits.
            InMotionPXPressureLeakageResults res = new InMotionPXPressureLeakageResults();

            if (endUserConfig)
            {
                res.initialPressure = new SingleTestResult(TOL.pxFillPump_initialPressure_min,
                                                           TOL.pxFillPump_initialPressure_max);
                res.builtUpPressure = new SingleTestResult(TOL.pxPLT_endUserConfig_targetPressure_min,
                                                           TOL.pxPLT_targetPressure_max);
                res.pressureLeakage = new SingleTestResult(TOL.pxPLT_endUserConfig_minPressureLeakage,
                                                           TOL.pxPLT_endUserConfig_maxPressureLeakage);
                res.releasedPressure = new SingleTestResult(TOL.pxFillPump_releasedPressure_min,
                                                            TOL.pxFillPump_releasedPressure_max);
            }
            else
            {
                res.initialPressure = new SingleTestResult(TOL.pxFillPump_initialPressure_min,
                                                           TOL.pxFillPump_initialPressure_max);
                res.builtUpPressure = new SingleTestResult(TOL.pxPLT_targetPressure_min,
                                                           TOL.pxPLT_targetPressure_max);
                res.pressureLeakage = new SingleTestResult(TOL.pxPLT_minPressureLeakage,
                                                           TOL.pxPLT_maxPressureLeakage);
                res.releasedPressure = new SingleTestResult(TOL.pxFillPump_releasedPressure_min,
                                                            TOL.pxFillPump_releasedPressure_max);
            }
            return res;
        }

        private void loadTolerances_pxPLT_finalPressure(ref InMotionPXPressureLeakageResults res)
        {
            // The final-pressure window is derived from the measured build-up. For example, a
            // built-up 500 with leakage limits 5 to 30 gives 470 to 495. It must run after
            // builtUpPressure.value is set.
            res.finalPressure.minLimit = res.builtUpPressure.value - res.pressureLeakage.maxLimit;
            res.finalPressure.maxLimit = res.builtUpPressure.value - res.pressureLeakage.minLimit;
        }

        //#####################################################################################
        // steps 2 to 4
        //#####################################################################################

        private bool PXPLTPressureBuilding(bool isMeasCellConnected,
                                           ref InMotionPXPressureLeakageResults res,
                                           CancellationToken token)
        {
            // The measured pressure is stored in the result even when build-up fails, so a failed
            // run still reports how far it got.
            float builtUpPressure = 0;

            // Sample valve 1 is opened first, so the pump pressurises through it. If the valve
            // fails, the pump is never started.
            res.error = openPXValve(EInMotionPXValve.eInMotionPXValve_Sample1);

            if (res.error.isSet())
            {
                return false;
            }

            // A connected measuring cell selects a separate build-up timeout from the tolerance
            // set.
            int pressureTimeout = isMeasCellConnected ? TOL.pxPLT_buildPressureTimeout_withMeasCell : TOL.pxPLT_buildPressureTimeout;

            res.error = pxPressureBuilding(EInMotionPXPump.eInMotionPXFillPump,
                                           TOL.pxPLT_targetPressure,
                                           TOL.pxPLT_targetPressure_min,
                                           TOL.pxPLT_targetPressure_max,
                                           pressureTimeout,
                                           ref builtUpPressure,
                                           token);
            // After build-up, the final-pressure limits are derived from this value so the hold
            // step can be judged against them.
            res.builtUpPressure.value = builtUpPressure;

            loadTolerances_pxPLT_finalPressure(ref res);

            return !res.error.isSet();
        }

        private InMotionError pxPressureBuilding(EInMotionPXPump pump,
                                                 int targetPressure,
                                                 int minPressure,
                                                 int maxPressure,
                                                 int timeout,
                                                 ref float builtUpPressure,
                                                 CancellationToken token)
        {
            // Runs the pump until pxPressure reaches targetPressure, timeout seconds pass, or the
            // token is cancelled. It then stops the pump, waits for the pressure to settle and
            // checks the reading against the limits.
            InMotionError err = new InMotionError();

            DateTime t0 = DateTime.UtcNow;
            bool timedOut = false;
            builtUpPressure = 0;

            time.Sleepyhead snoozing = new time.Sleepyhead(50, 1000);

            // The pump is started with the value 100. If it fails to start, nothing needs stopping
            // and the error is returned directly.
            err = startPXPump(pump, 100);
            if (err.isSet())
            {
                return err;
            }

            do
            {
                // Elapsed time is checked only on passes where snooze() returns false; pxPressure
                // itself is tested on every pass of the loop condition.
                if (!snoozing.snooze())
                {
                    pxPressure = pxPressure;
                    timedOut = DateTime.UtcNow > t0 + TimeSpan.FromSeconds(timeout);
                }
            }
            // Reaching the target is not required. For example, with target 500, min 450 and max
            // 600, a timeout at 480 passes, because only the settled reading is checked against
            // the limits.
            while (pxPressure < targetPressure &&
                   !timedOut &&
                   !token.IsCancellationRequested);

            // The pump is stopped on every exit path, including cancel, before any result is
            // judged.
            err = stopPXPump(pump);

            // pxFillPump_switchOff_Delay is in seconds. The reading taken after this wait is the
            // one that is judged and returned.
            Thread.Sleep(TOL.pxFillPump_switchOff_Delay * 1000);
            builtUpPressure = pxPressure;

            // Cancel is checked first, so a cancelled run reports UserCancel even if the pressure
            // is also out of range.
            if (token.IsCancellationRequested)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_UserCancel);
                updateTestState(EInMotionTestState.cancelRequested, true);
                return err;
            }
            else if (builtUpPressure < minPressure)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_PXPressureLeakage,
                             EInMotionErrorSource.eInMotionErrorSource_PXPressureLeakage,
                             EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_BuildUp);
                err.addErrorDetailMeasValue(builtUpPressure, minPressure, maxPressure);
                return err;
            }
            else if (builtUpPressure > maxPressure)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_PXPressureSensor,
                             EInMotionErrorSource.eInMotionErrorSource_PXPressureSensor,
                             EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_PlausibilityCheck);
                err.addErrorDetailMeasValue(builtUpPressure, minPressure, maxPressure);
                return err;
            }

            return err;
        }

        private bool PXPLT_InMotionFW(EInMotionPXPLTConfig testConfig,
                                      ref InMotionPXPressureLeakageResults res,
                                      CancellationToken token)
        {
            // Starts the firmware leak test. If that command fails, the method returns false with
            // the channel's error and does not wait.
            res.error = setLeakTestState_InstrFW(true);
            if (res.error.isSet())
            {
                return false;
            }

            // The finished handle is reset here, after the start command has been sent and
            // acknowledged.
            waitHandlePXLeakTestFinishedNotifReceived.Reset();

            DateTime t0 = DateTime.UtcNow;
            bool timedOut = false;
            int pxLeakTestTimeout = 120; // 120 sec = 2 min



            // Waits in 500 ms slices so timeout and cancellation are rechecked about twice a
            // second, for up to pxLeakTestTimeout seconds.
            do
            {
                if (waitHandlePXLeakTestFinishedNotifReceived.WaitOne(500))
                {
                    // Results come from pxLeakTestResults_InstrFW. The final-pressure window is
                    // derived from the firmware's reached pressure before the final value is
                    // stored.
                    res.builtUpPressure.value = pxLeakTestResults_InstrFW.pressureReached_mbar;

                    loadTolerances_pxPLT_finalPressure(ref res);
                    res.finalPressure.value = pxLeakTestResults_InstrFW.pressureResult_mbar;

                    // Leakage is reached minus final pressure. For example, reaching 800 mbar and
                    // ending at 780 mbar gives 20.
                    res.pressureLeakage.value = res.builtUpPressure.value - res.finalPressure.value;

                    // A firmware result other than 1 is turned into a leakage error whose text
                    // strings are built from the firmware's result and state codes.
                    if (pxLeakTestResults_InstrFW.result != 1)
                    {
                        string errResult = "Result: " + InMotionError.convertLeakTestResultToString(pxLeakTestResults_InstrFW.result);
                        string errState = InMotionError.convertLeakTestStateToString(pxLeakTestResults_InstrFW.state);
                        res.error.setError(EInMotionErrorCode.eInMotionErrorCode_PXPressureLeakage, errResult, errState);
                    }

                    // restore pressure notifications
                    InMotionError tempErr = activatePressureNotifications();
                    // An error from turning notifications back on is kept only if the leak test
                    // itself reported none.
                    if (!res.error.isSet())
                    {
                        res.error = tempErr;
                    }

                    // Returns true whenever the firmware reported, even with a failed result; the
                    // outcome is carried in res.error.
                    return true;
                }
                else
                {
                    timedOut = DateTime.UtcNow > t0 + TimeSpan.FromSeconds(pxLeakTestTimeout);
                }
            }
            while (!timedOut && !token.IsCancellationRequested);

            // Cancel takes precedence over timeout when both hold at loop exit.
            if (token.IsCancellationRequested)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_UserCancel);
                updateTestState(EInMotionTestState.cancelRequested, true);
                return false;
            }
            if (timedOut)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_Timeout,
                                EInMotionErrorSource.eInMotionErrorSource_InMotion,
                                EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_LeakTestInstrFW_Timeout);
                return false;
            }

            return true;
        }

        private bool PXPLTHoldPressure(ref InMotionPXPressureLeakageResults res, CancellationToken token)
        {
            // The final pressure and leakage are copied into the result even when holding fails,
            // so the result shows the measured drop.
            float finalPressure = 0;
            float pressureLeakage = float.NaN;

            // Always uses the service leakage limits and hold time; this step runs only on the
            // local, non-firmware path.
            res.error = pxHoldPressure((float) res.builtUpPressure.value,
                                       TOL.pxPLT_minPressureLeakage,
                                       TOL.pxPLT_maxPressureLeakage,
                                       TOL.pxPLT_holdTime,
                                       ref finalPressure,
                                       ref pressureLeakage,
                                       token);

            res.finalPressure.value = finalPressure;
            res.pressureLeakage.value = pressureLeakage;

            return !res.error.isSet();
        }

        private InMotionError pxHoldPressure(float initialPressure,
                                             int minPressureLeakage,
                                             int maxPressureLeakage,
                                             int holdtime,
                                             ref float finalPressure,
                                             ref float pressureLeakage,
                                             CancellationToken token)
        {
            // Watches pxPressure for up to holdtime seconds and reports the drop from
            // initialPressure as the leakage. The loop leaves early once the drop exceeds
            // maxPressureLeakage.
            InMotionError err = new InMotionError();

            DateTime t0 = DateTime.UtcNow;
            bool timedOut = false;
            finalPressure = 0;
            pressureLeakage = 0;

            time.Sleepyhead snoozing = new time.Sleepyhead(50, 1000);

            do
            {
                if (!snoozing.snooze())
                {
                    pxPressure = pxPressure;
                    timedOut = DateTime.UtcNow >= t0 + TimeSpan.FromSeconds(holdtime);
                }
            }
            // For example, with initial 500 and max leakage 30, a reading below 470 ends the hold
            // at once instead of waiting out the full hold time.
            while (pxPressure >= initialPressure - maxPressureLeakage &&
                   !timedOut &&
                   !token.IsCancellationRequested);

            finalPressure = pxPressure;
            // Leakage is computed from the last reading, so an early exit at 465 gives 35.
            pressureLeakage = initialPressure - finalPressure;

            if (token.IsCancellationRequested)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_UserCancel);
                updateTestState(EInMotionTestState.cancelRequested, true);
                return err;
            }
            
            // A drop above the maximum is a leak. With the example above, 35 against a maximum of
            // 30 fails.
            if (pressureLeakage > maxPressureLeakage)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_PXPressureLeakage,
                             EInMotionErrorSource.eInMotionErrorSource_PXPressureLeakage,
                             EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_Hold);
                err.addErrorDetailMeasValue(pressureLeakage, minPressureLeakage, maxPressureLeakage);
                return err;
            }
            else if (pressureLeakage < minPressureLeakage)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_PXPressureLeakage,
                             EInMotionErrorSource.eInMotionErrorSource_PXPressureSensor,
                             EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_PlausibilityCheck);
                err.addErrorDetailMeasValue(pressureLeakage, minPressureLeakage, maxPressureLeakage);
                return err;
            }

            return err;
        }

        //#####################################################################################
        // step 5
        //#####################################################################################

        private InMotionError pxReleasePressure(bool conditionalRelease,
                                                bool useSampleValve2,
                                                int minLimit,
                                                int maxLimit,
                                                ref float releasedPressure,
                                                CancellationToken token)
        {
            // getReleasedPressure performs the release and measurement; the limits are checked
            // only when it reported no error.
            InMotionError err = getReleasedPressure(conditionalRelease, ref releasedPressure, token, useSampleValve2);

            if (!err.isSet())
            {
                // Below the window is reported as a plausibility failure, above it as a release
                // failure, each with the value and both limits attached.
                if (releasedPressure < minLimit)
                {
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_OutOfRange,
                                 EInMotionErrorSource.eInMotionErrorSource_PXPressureSensor,
                                 EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_PlausibilityCheck);
                    err.addErrorDetailMeasValue(releasedPressure, minLimit, maxLimit);
                }
                else if (releasedPressure > maxLimit)
                {
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_OutOfRange,
                                 EInMotionErrorSource.eInMotionErrorSource_PXPressureSensor,
                                 EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_Release);
                    err.addErrorDetailMeasValue(releasedPressure, minLimit, maxLimit);
                }
            }

            return err;
        }

        private void checkInitialPressure(ref InMotionPXPressureLeakageResults res, CancellationToken token)
        {
            // Measures with conditional release set to true, using linkedCts.Token. The value is
            // stored even when an error is returned.
            float initialPressure = float.NaN;
            res.error = getReleasedPressure(true, ref initialPressure, linkedCts.Token);

            res.initialPressure.value = initialPressure;

            // Range checking relies on the result object's success after the value is set. It adds
            // an error only when the measurement call itself succeeded.
            if (!res.initialPressure.success && !res.error.isSet())
            {
                // If neither bound check fails, the error detail stays Unknown.
                EInMotionErrorDetail errDetail = EInMotionErrorDetail.eInMotionErrorDetail_Unknown;

                if (!res.initialPressure.isAboveOrEqualToMin())
                {
                    errDetail = EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_PlausibilityCheck;
                }
                else if (!res.initialPressure.isBelowOrEqualToMax())
                {
                    errDetail = EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_Release;
                }

                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_OutOfRange,
                                   EInMotionErrorSource.eInMotionErrorSource_PXPressureSensor,
                                   errDetail);
                res.error.addErrorDetailMeasValue((float)res.initialPressure.value,
                                                  (float)res.initialPressure.minLimit,
                                                  (float) res.initialPressure.maxLimit);
            }
        }

        private InMotionError checkReleasedPressure(ref InMotionPXPressureLeakageResults res, CancellationToken token)
        {
            // Same flow as checkInitialPressure, but with conditional release false. The error is
            // returned to finishPXPLT instead of being written into res.error.
            float releasedPressure = float.NaN;
            InMotionError err = getReleasedPressure(false, ref releasedPressure, linkedCts.Token);

            res.releasedPressure.value = releasedPressure;

            if (!res.releasedPressure.success && !err.isSet())
            {
                EInMotionErrorDetail errDetail = EInMotionErrorDetail.eInMotionErrorDetail_Unknown;

                if (!res.releasedPressure.isAboveOrEqualToMin())
                {
                    errDetail = EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_PlausibilityCheck;
                }
                else if (!res.releasedPressure.isBelowOrEqualToMax())
                {
                    errDetail = EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_Release;
                }

                err.setError(EInMotionErrorCode.eInMotionErrorCode_OutOfRange,
                             EInMotionErrorSource.eInMotionErrorSource_PXPressureSensor,
                             errDetail);
                err.addErrorDetailMeasValue((float)res.releasedPressure.value,
                                            (float)res.releasedPressure.minLimit,
                                            (float)res.releasedPressure.maxLimit);
            }

            return err;
        }

        private InMotionError cancelableDelay(int delay_ms, CancellationToken token)
        {
            // Waits delay_ms while checking the token about every 50 ms, so the real delay can
            // overrun by up to one sleep slice. On cancel it returns UserCancel and marks the test
            // state as cancel requested.
            InMotionError err = new InMotionError();
               
            var sw = new Stopwatch();
            sw.Start();
            while (sw.ElapsedMilliseconds < delay_ms)
            {
                if (token.IsCancellationRequested)
                {                    
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_UserCancel);
                    updateTestState(EInMotionTestState.cancelRequested, true);
                    return err;
                }

                Thread.Sleep(50);
            }

            sw.Reset();

            return err;
        }

        //#####################################################################################
        // PX Pressure Leakage Test
        //#####################################################################################

        private async Task<InMotionPXPressureLeakageResults> smPXPLT(EInMotionPXPLTConfig pxPLTConfig = EInMotionPXPLTConfig.serviceConfig, 
                                                                     bool isMeasCellConnected = false)
        {
            // The state advances start, checkInitialPressure, buildPressure, then either finalize
            // for firmware mode or holdPressure and then finalize.
            EPXPLTState state = EPXPLTState.start;
            bool endUserConfig = (pxPLTConfig == EInMotionPXPLTConfig.userConfig);
            // Tolerances are loaded up front, so every result field already has limits before any
            // measurement is stored.
            InMotionPXPressureLeakageResults res = loadTolerances_pxPLT(endUserConfig);
            InMotionError tempErr = new InMotionError();

            while (isTestActive())
            {
                // Cancellation is checked at the top of every pass and sends the machine to
                // finalize, keeping any error already recorded.
                if (isCancellationRequested(linkedCts.Token, ref tempErr))
                {
                    state = EPXPLTState.finalize;

                    if (!res.error.isSet())
                    {
                        res.error = tempErr;
                    }
                }

                switch (state)
                {
                    //##############################################################
                    // preparation
                    //##############################################################

                    case EPXPLTState.start:

                        // The next state is set before init runs and is overwritten with finalize
                        // if init fails.
                        state = EPXPLTState.checkInitialPressure;

                        // initPXPLT runs on its own task so the device calls and waits in it block
                        // a worker thread.
                        res.error = await Task.Run(() =>
                        {
                            return initPXPLT(linkedCts.Token);
                        }, linkedCts.Token);


                        if (res.error.isSet())
                        {
                            state = EPXPLTState.finalize;
                        }

                        break;

                    //##############################################################
                    // check initial pressure
                    //##############################################################

                    case EPXPLTState.checkInitialPressure:

                        // The lambda writes into the captured res through ref. It is awaited
                        // before res is read, so the stored value and error are visible here.
                        await Task.Run(() =>
                        {
                            checkInitialPressure(ref res, linkedCts.Token);
                        }, linkedCts.Token);

                        if (res.error.isSet())
                        {
                            state = EPXPLTState.finalize;
                        }
                        else
                        {
                            state = EPXPLTState.buildPressure;
                        }

                        break;

                    //##############################################################
                    // build pressure
                    //##############################################################

                    case EPXPLTState.buildPressure:

                        // The firmware path finishes in one state, so the local holdPressure state
                        // is skipped and the result comes straight from the instrument.
                        if (endUserConfig)
                        {
                            // runs the leak test in the instrument firmware
                            await Task.Run(() =>
                            {
                                return PXPLT_InMotionFW(pxPLTConfig, ref res, linkedCts.Token);
                            }, linkedCts.Token);

                            state = EPXPLTState.finalize;
                        }
                        else
                        {
                            // runs the local InMotion version
                            if (!(await Task.Run(() =>
                            {
                                // A false return means build-up failed; the error is already in
                                // res.error, so the machine goes straight to finalize.
                                return PXPLTPressureBuilding(isMeasCellConnected, ref res, linkedCts.Token);
                            }, linkedCts.Token)))
                            {
                                state = EPXPLTState.finalize;
                            }
                            else
                            {
                                state = EPXPLTState.holdPressure;
                            }
                        }
                        break;

                    //##############################################################
                    // hold pressure
                    //##############################################################

                    case EPXPLTState.holdPressure:

                        // The bool result is not needed here, because the hold outcome is carried
                        // in res.error. Finalize follows either way.
                        await Task.Run(() =>
                        {
                            return PXPLTHoldPressure(ref res, linkedCts.Token);
                        }, linkedCts.Token);

                        state = EPXPLTState.finalize;

                        break;

                    //##############################################################
                    // Finish
                    //##############################################################

                    case EPXPLTState.finalize:

                        // finishPXPLT releases pressure and shuts the test down on every path that
                        // reaches finalize, including cancel and init failure.
                        finishPXPLT(ref res);

                        return res;
                }

                // As in the vial check, this sleep adds a fixed delay between state transitions on
                // the worker thread.
                Thread.Sleep(50);
            }

            // Reached only when isTestActive() turns false, in which case finishPXPLT does not
            // run.
            return res;
        }

        //#####################################################################################
        // dummy functions
        //#####################################################################################

        public InMotionError dummyFunction2(float targetTemp)
        {

            InMotionError err = new InMotionError();

            // Returns a NoConnection error when disconnected and an empty error otherwise.
            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            return err;

        }
    }

}
