/*
 * Drives the PX pumps, valves, pressure sensor and safety cover through the device adapter, and
 * provides the steps of the fill pump test and the safety cover check. Single device reads and
 * writes turn a CDeviceAdapterException into an InMotionError, false, NaN or INVALID_VALUE_INT,
 * and then finalize the exception. The fill pump steps share one InMotionPXFillPumpResults by ref.
 * Limits are loaded, pressure is built, the final-pressure limits are derived from the built
 * value, and then pressure is held and released, keeping the first error. Pressure values come
 * from pxPressure after a notification wait. The safety cover check is a polled state machine fed
 * by notification events and a one-shot timer.
 */
using SimpleLogging;
using DeviceAdapter;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Xml.Serialization;

namespace inMotionService
{
    public partial class CInMotionService
        {
        #region Control PX channels

        /// <summary>
        /// Switches PX pump on or off. A valve combination which fits to a specified pump function is set automatically.
        /// (Valve check before and after pump is not performed. Further the measurement is independant from the input
        /// speed instead the SM_PUMP_HIGH_SPEED is used while the pump test and the SM_PUMP_LOW_SPEED after the pump
        /// test is done.)
        /// </summary>
        /// <param name="pump">Pump.</param>
        /// <param name="state">Pump state, true: on ; false: off</param>
        /// <param name="speed">Speed in [%]</param>
        /// <param name="forward">Rotational direction of the pump</param>
        /// <returns></returns>
        private InMotionError switchPXPump(EInMotionPXPump pump, bool state, uint speed, bool forward, bool switchValves)
        {
            InMotionError res = new InMotionError();

            // A missing connection is reported before the pump is validated, so an invalid pump on
            // a disconnected device yields NoConnection.
            if (connectionstate.connected == false)
            {
                res.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            // isValid only checks that the value lies between the lowest and highest enum member;
            // it does not check that the pump is fitted, which detectPXPump does.
            if (isValid(pump) == false)
            {
                res.setError(EInMotionErrorCode.eInMotionErrorCode_InvalidParam, EInMotionErrorSource.eInMotionErrorSource_InMotion, EInMotionErrorDetail.eInMotionErrorDetail_InvalidPump);
                return res;
            }

            try
            {
                // Valves are switched only when switchValves is set. Starting with a non-zero
                // speed sets the pump's valve combination first, while switching off or running at
                // speed 0 closes all valves afterwards. Example: state true, speed 0 and
                // switchValves true give initValveCombo false and resetValveCombo true. So speed 0
                // is sent, the channel is switched on, and then closeAllPXValves runs.
                bool initValveCombo = (switchValves && state && speed != 0);
                bool resetValveCombo = (switchValves && (!state || speed == 0));

                if (state == true)
                {
                    if (initValveCombo)
                    {
                        // The valve combination is set before the pump turns, and any error here
                        // returns before speed or state is sent to the device.
                        res = preparePXPumpStart_setValveCombo(pump).error;

                        if (res.isSet())
                        {
                            return res;
                        }
                    }
                    // Direction code 0 is forward and 1 is reverse. The same three values are also
                    // handed to waitForDeviceMsg together with the SetChannelSpeed message id.
                    uint rotation_direction = forward ? (uint)0 : (uint)1;
                    this.device.setChannelSpeed((uint)pump, speed, rotation_direction);

                    // A false return ends the call with whatever waitForDeviceMsg wrote into res.
                    // Speed is only sent when switching on, so switching off sends no speed at
                    // all.
                    if (waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdSetChannelSpeed, rackTestPos,
                         new uint[] { (uint)pump, speed, rotation_direction }, ref res) == false)
                    {
                        return res;
                    }
                }

                // The channel state is sent for both on and off. The values handed to
                // waitForDeviceMsg encode on as 2 and off as 1, not as the bool itself.
                this.device.setChannelState((uint)pump, state);

                // The bool result is not checked here; the outcome is read from res on the next
                // line.
                waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdSetChannelState, rackTestPos, new uint[] { (uint)pump, state == true ? (uint)2 : (uint)1 }, ref res);

                if (res.isSet() == false)
                {
                    // Valves are closed only after the state change succeeded; if res is set,
                    // closeAllPXValves is skipped and the valve combination is left as it was.
                    if (resetValveCombo)
                    {
                        // This replaces res, so a successful switch returns the result of closing
                        // the valves.
                        res = closeAllPXValves(true);
                    }
                }
            }
            catch (CDeviceAdapterException e)
            {
                // Only adapter exceptions are turned into an error, and the exception is finalized
                // after its message is copied. Other exception types propagate to the caller.
                res.handleException(e.Message);
                e.finalize();

                return res;
            }

            return res;
        }

        /// <summary>
        /// Reads the pump voltage through the test sensor selected by getADC_PX. NaN signals that
        /// the read threw an adapter exception, so callers must test with double.IsNaN, since NaN
        /// compares unequal to everything.
        /// </summary>
        private double getPumpVoltage(EInMotionPXPump pump)
        {
            var result = Double.NaN;

            try
            {
                var adc = getADC_PX(pump);
                result = this.device.getSensorValueTest((uint)adc);
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
            }

            return result;
        }

        /// <summary>
        /// Only a presence value of exactly 1 counts as fitted; any other value, or an adapter
        /// exception, reports the valve as absent.
        /// </summary>
        private bool detectPXValve(EInMotionPXValve pxValve)
        {
            try
            {
                if (1 == this.device.getChannelPresent((uint)pxValve))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return false;
            }
        }

        /// <summary>
        /// Same rule as detectPXValve, applied to a pump channel: presence 1 means fitted, anything
        /// else or an exception means absent.
        /// </summary>
        private bool detectPXPump(EInMotionPXPump pxPump)
        {
            try
            {
                if (1 == this.device.getChannelPresent((uint)pxPump))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return false;
            }
        }

        /// <summary>
        /// Returns the raw valve bitmask sensor value, or INVALID_VALUE_INT when the adapter
        /// throws.
        /// </summary>
        private int getPXValveBitPatternComplete()
        {
            try
            {
                return this.device.getSensorValueTest((uint)EModernTimes_SensorStateTest.PX_ValveBitmask);
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return INVALID_VALUE_INT;
            }
        }

        /// <summary>
        /// Keeps only the low 8 bits, one per valve as numbered by getValveStateBit. Example: a raw
        /// value of 0x1A5 gives 0xA5, binary 10100101, so bits 0, 2, 5 and 7 are set, which are
        /// Sample1, Waste, Rinse3 and RinseDry. The mask is applied to whatever the read returns,
        /// including INVALID_VALUE_INT.
        /// </summary>
        private byte getPXValveStateBitPattern()
        {
            int bitPatternComplete = this.getPXValveBitPatternComplete();
            return (byte)(bitPatternComplete & 0xFF);
        }

        /// <summary>
        /// Reads through the ReadActValveState test selector, indexed by pxPumpToPumpIndex (fill 2,
        /// rinse 1, dry 0); INVALID_VALUE_INT marks a failed read.
        /// </summary>
        private int getNrOfPumpStarts(EInMotionPXPump pump)
        {
            try
            {
                return this.device.getSensorValueTest((uint)EModernTimes_SensorStateTest.ReadActValveState, this.pxPumpToPumpIndex(pump));
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return INVALID_VALUE_INT;
            }
        }

        /// <summary>
        /// Reads through the ReadActSwitchFreq selector with the same pump index mapping;
        /// INVALID_VALUE_INT marks a failed read.
        /// </summary>
        private int getPumpOperatingTime(EInMotionPXPump pump)
        {
            try
            {
                return this.device.getSensorValueTest((uint)EModernTimes_SensorStateTest.ReadActSwitchFreq, this.pxPumpToPumpIndex(pump));
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return INVALID_VALUE_INT;
            }
        }

        /// <summary>
        /// Writes the SetActValveState selector for the pump index. An adapter exception becomes
        /// the returned error; otherwise the error stays unset.
        /// </summary>
        private InMotionError resetNrOfPumpStarts(EInMotionPXPump pump)
        {
            InMotionError res = new InMotionError();

            try
            {
                this.device.setSensorValueTest((uint)EModernTimes_SensorStateTest.SetActValveState, this.pxPumpToPumpIndex(pump));
            }
            catch (CDeviceAdapterException e)
            {
                res.handleException(e.Message);
                e.finalize();
            }

            return res;
        }

        /// <summary>
        /// Counterpart of resetNrOfPumpStarts that uses the SetActSwitchFreq selector with the same
        /// pump index.
        /// </summary>
        private InMotionError resetPumpOperatingTime(EInMotionPXPump pump)
        {
            InMotionError res = new InMotionError();

            try
            {
                this.device.setSensorValueTest((uint)EModernTimes_SensorStateTest.SetActSwitchFreq, this.pxPumpToPumpIndex(pump));
            }
            catch (CDeviceAdapterException e)
            {
                res.handleException(e.Message);
                e.finalize();
            }

            return res;
        }

        /// <summary>
        /// Uses pxValveToValveIndex, whose numbering matches getValveStateBit. An unknown valve
        /// falls back to index 0, which is also Sample1's index.
        /// </summary>
        private InMotionError resetNrOfValveCycles(EInMotionPXValve valve)
        {
            InMotionError res = new InMotionError();

            try
            {
                this.device.setSensorValueTest((uint)EModernTimes_SensorStateTest.SetValveCounter, this.pxValveToValveIndex(valve));
            }
            catch (CDeviceAdapterException e)
            {
                res.handleException(e.Message);
                e.finalize();
            }

            return res;
        }

        #endregion

        #region PX Valve Test
        /// <summary>
        /// Once connected, both checks always run. An error from detecting the valves takes
        /// priority, and a valve-state error is reported only when detection found nothing wrong.
        /// </summary>
        private InMotionError checkPXValvePreReqs()
        {
            InMotionError error = new InMotionError();

            // check connection
            if (connectionstate.connected == false)
            {
                error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return error;
            }

            InMotionError tmpError = new InMotionError();

            this.detectAllPXValves(ref tmpError);
            error = tmpError;


            tmpError = new InMotionError();

            // Expects every valve to report false; the first valve that differs sets the error in
            // tmpError.
            this.isEveryPXValveInExpectedState(false, ref tmpError);

            if (!error.isSet())
            {
                error = tmpError;
            }

            return error;
        }
        #endregion

        #region PX Fill Pump Test
        /// <summary>
        /// Checks the connection, the fill pump, the pressure sensor and sample valve 1, in that
        /// order. It returns on the first failure, with the missing component as the error source.
        /// </summary>
        private InMotionError checkPXFillPumpTestPreReqs()
        {
            InMotionError error = new InMotionError();

            if (connectionstate.connected == false)
            {
                error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return error;
            }

            //check if the pump itself is present
            if (this.detectPXPump(EInMotionPXPump.eInMotionPXFillPump) == false)
            {
                error.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, EInMotionErrorSource.eInMotionErrorSource_PXFillPump, EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                return error;
            }
            // check if required components are present
            else if (this.isPXPressureSensorAvailable() == false)
            {
                error.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, EInMotionErrorSource.eInMotionErrorSource_PXPressureSensor, EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                return error;
            }


            // minimal requirements for the fill pump test:
            // - pressure sensor must be present (connected and configured correctly)
            // - valve 1 must be present

            else if (this.detectPXValve(EInMotionPXValve.eInMotionPXValve_Sample1) == false)
            {
                error.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, EInMotionErrorSource.eInMotionErrorSource_PXValve1, EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                return error;
            }
            return error;
        }
        #endregion

        /// <summary>
        /// Walks the dictionary from getPXValveState and stops at the first valve whose state
        /// differs, so at most one valve is reported; an empty dictionary yields true. With
        /// expectedState true a mismatch is reported as NotClosed, and with false as NotOpen.
        /// </summary>
        private bool isEveryPXValveInExpectedState(bool expectedState, ref InMotionError err)
        {
            var valveStates = getPXValveState();
            foreach (EInMotionPXValve valve in valveStates.Keys)
            {
                if (valveStates[valve] != expectedState)
                {
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_PXValve, InMotionError.getInMotionErrorSource(valve), (expectedState) ? EInMotionErrorDetail.eInMotionErrorDetail_PXValve_NotClosed : EInMotionErrorDetail.eInMotionErrorDetail_PXValve_NotOpen);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the setup steps in order and stops at the first error: prerequisites, mechanics
        /// reset, optional pressure log file, then pressure notifications. Notifications are needed
        /// because later steps read pxPressure after waitForPXPressureNotification. Cancellation is
        /// checked last, after all setup is done.
        /// </summary>
        private InMotionError initPXFillPumpTest(CancellationToken token)
        {
            InMotionError err = new InMotionError();
            err = this.checkPXFillPumpTestPreReqs();

            if (err.isSet())
            {
                return err;
            }

            // set both valves to a known state
            err = resetMechanics();

            if (err.isSet())
            {
                return err;
            }

            // open pressure log file
            if (pxPressureLoggingActive_global == true)
            {
                // The log file name is built inside createPXPressureLogFile from this fixed test
                // name and the device id.
                err = createPXPressureLogFile(pxPressureLogFilePath, "pxFillPumpTest");
                if (err.isSet())
                    return err;
            }

            err = activatePressureNotifications();
            if (err.isSet())
                return err;

            // The bool result is ignored; a cancellation shows up only as the UserCancel error
            // written into err.
            this.isCancellationRequested(token, ref err);

            return err;
        }

        /// <summary>
        /// Every teardown step runs even if an earlier one failed. The returned error is chosen by
        /// priority: a mechanics reset error first, then a notification deactivation error, then a
        /// log file close error.
        /// </summary>
        private InMotionError deinitPXFillPumpTest()
        {
            InMotionError err = new InMotionError();
            InMotionError errNotif;

            // close pressure log file
            if (pxPressureLoggingActive_global == true)
            {
                err = closePXPressureLogFile();
            }

            errNotif = deactivatePressureNotifications();
            // If deactivation succeeded, errNotif takes over the log-close result, so the
            // lower-priority error survives to the final choice.
            if (!errNotif.isSet())
                errNotif = err;

            err = resetMechanics();
            if (!err.isSet())
                err = errNotif;

            return err;
        }

        /// <summary>
        /// Releases pressure through sample valve 1 and the waste valve, tears down, and computes
        /// the overall result. Each step's error is stored only if res.error is still unset, so the
        /// first failure in the whole test is the one reported. The release uses linkedCts.Token.
        /// </summary>
        private bool finishPXFillPumpTest(ref InMotionPXFillPumpResults res)
        {
            float releasedPressureAfterSuction = Single.NaN;

            InMotionError err = pxReleasePressure(true, false, TOL.pxFillPump_releasedPressure_min, TOL.pxFillPump_releasedPressure_max, ref releasedPressureAfterSuction, linkedCts.Token);
            if (!res.error.isSet())
                res.error = err;

            err = deinitPXFillPumpTest();
            if (!res.error.isSet())
                res.error = err;

            // res.success, returned below, is read only after checkOverallResult has seen all
            // collected errors.
            res.checkOverallResult();

            finalizeAsyncTest();
            return res.success;
        }

        /// <summary>
        /// Creates the result record with min and max limits for each measured pressure. The
        /// built-up and rebuilt pressures share the target limits, and both release steps share the
        /// release limits. Final-pressure limits are set later, because they depend on the measured
        /// built-up pressure.
        /// </summary>
        private InMotionPXFillPumpResults loadTolerances_pxFillPumpTest()
        {
            InMotionPXFillPumpResults res = new InMotionPXFillPumpResults()
            {
                initialPressure = new SingleTestResult(TOL.pxFillPump_initialPressure_min, TOL.pxFillPump_initialPressure_max),
                builtUpPressure = new SingleTestResult(TOL.pxFillPump_targetPressure_min, TOL.pxFillPump_targetPressure_max),
                pressureLeakage = new SingleTestResult(TOL.pxFillPump_minPressureLeakage, TOL.pxFillPump_maxPressureLeakage),
                releasedPressure_sampleValve1 = new SingleTestResult(TOL.pxFillPump_releasedPressure_min, TOL.pxFillPump_releasedPressure_max),
                rebuiltPressure = new SingleTestResult(TOL.pxFillPump_targetPressure_min, TOL.pxFillPump_targetPressure_max),
                releasedPressure_sampleValve2 = new SingleTestResult(TOL.pxFillPump_releasedPressure_min, TOL.pxFillPump_releasedPressure_max)
            };

            return res;
        }

        private void loadTolerances_pxFillPumpTest_finalPressure(ref InMotionPXFillPumpResults res)
        {
            // The allowed final pressure is the built-up value minus the allowed leakage range, so
            // the larger leakage bound gives the lower final limit. Example: built up 1000 mbar
            // with leakage limits 5 to 50 gives final limits 950 to 995 mbar.
            res.finalPressure.minLimit = res.builtUpPressure.value - res.pressureLeakage.maxLimit;
            res.finalPressure.maxLimit = res.builtUpPressure.value - res.pressureLeakage.minLimit;
        }

        /// <summary>
        /// Reads the starting pressure, first releasing it through sample valve 1 and the waste
        /// valve if it is positive. An out-of-limit value becomes an OutOfRange error with the
        /// measured value and limits attached. A read error takes precedence and suppresses the
        /// range error.
        /// </summary>
        private void checkInitialPressure(ref InMotionPXFillPumpResults res, CancellationToken token)
        {
            float initialPressure = float.NaN;
            res.error = getReleasedPressure(true, ref initialPressure, linkedCts.Token);

            res.initialPressure.value = initialPressure;

            if (!res.initialPressure.success && !res.error.isSet())
            {
                EInMotionErrorDetail errDetail = EInMotionErrorDetail.eInMotionErrorDetail_Unknown;

                // A reading below the minimum points to a sensor plausibility problem, and one
                // above the maximum to a failed release. If neither bound check fails, the detail
                // stays Unknown.
                if (!res.initialPressure.isAboveOrEqualToMin())
                {
                    errDetail = EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_PlausibilityCheck;
                }
                else if (!res.initialPressure.isBelowOrEqualToMax())
                {
                    errDetail = EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_Release;
                }

                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_OutOfRange, EInMotionErrorSource.eInMotionErrorSource_PXPressureSensor, errDetail);
                res.error.addErrorDetailMeasValue((float)res.initialPressure.value, (float)res.initialPressure.minLimit, (float)res.initialPressure.maxLimit, "mbar");
            }
        }

        /// <summary>
        /// With conditionalRelease the current pressure is read first, and the valves are opened
        /// only if it is above zero. For example, a reading of -3 returns -3 at once, while 40
        /// opens the valves for 2 s and then returns the new reading. Without conditionalRelease
        /// the release always happens. Every value is pxPressure read after
        /// waitForPXPressureNotification returns.
        /// </summary>
        private InMotionError getReleasedPressure(bool conditionalRelease, ref float releasedPressure, CancellationToken token, bool useSampleValve2 = false)
        {
            InMotionError err = new InMotionError();

            if (conditionalRelease)
            {
                err = waitForPXPressureNotification();
                if (err.isSet())
                    return err;

                releasedPressure = this.pxPressure;

                //do release pressure only when positive pressure is present
                if (releasedPressure <= 0)
                    return err;
            }


            if (useSampleValve2)
            {
                err = releasePressure_sampleValve2();
            }
            else
            {
                err = releasePressure_sampleValve1_wasteValve();
            }

            if (err.isSet())
                return err;


            // The release methods have commanded their valves closed by the time they return, so
            // this reading is taken after the release.
            err = waitForPXPressureNotification();
            if (err.isSet())
                return err;

            releasedPressure = this.pxPressure;

            return err;
        }

        /// <summary>
        /// Opens sample valve 1 and the waste valve, waits 2 s, then closes them in the same order.
        /// Each close is attempted even when an open failed, and the first error in sequence is the
        /// one returned.
        /// </summary>
        private InMotionError releasePressure_sampleValve1_wasteValve()
        {
            InMotionError errRes = this.openPXValve(EInMotionPXValve.eInMotionPXValve_Sample1);
            InMotionError err = this.openPXValve(EInMotionPXValve.eInMotionPXValve_Waste);

            if (!errRes.isSet())
                errRes = err;

            // wait 2 s before closing the valve (instead of looping and calling Thread.Sleep(...) > 256 ms requires context switches)
            System.Threading.Thread.Sleep(2000);

            err = this.closePXValve(EInMotionPXValve.eInMotionPXValve_Sample1);
            if (!errRes.isSet())
                errRes = err;


            err = closePXValve(EInMotionPXValve.eInMotionPXValve_Waste);
            if (!errRes.isSet())
                errRes = err;

            return errRes;
        }

        /// <summary>
        /// Same pattern for sample valve 2 alone: open, wait 2 s, close. An error from opening is
        /// kept over one from closing.
        /// </summary>
        private InMotionError releasePressure_sampleValve2()
        {
            InMotionError errRes = this.openPXValve(EInMotionPXValve.eInMotionPXValve_Sample2);

            System.Threading.Thread.Sleep(2000);

            InMotionError errW = this.closePXValve(EInMotionPXValve.eInMotionPXValve_Sample2);
            if (!errRes.isSet())
                errRes = errW;


            return errRes;
        }

        /// <summary>
        /// Builds pressure with the fill pump towards the target and stores the reading. It then
        /// derives the final-pressure limits from that reading, so it must run before
        /// pxFillPumpTest_holdPressure. res.error is overwritten by this step.
        /// </summary>
        private void pxFillPumpTest_pressureBuilding(ref InMotionPXFillPumpResults res, CancellationToken token)
        {
            float builtUpPressure = 0;
            res.error = pxPressureBuilding(EInMotionPXPump.eInMotionPXFillPump, TOL.pxFillPump_targetPressure, TOL.pxFillPump_targetPressure_min, TOL.pxFillPump_targetPressure_max, TOL.pxFillPump_buildPressureTimeout, ref builtUpPressure, token);

            res.builtUpPressure.value = builtUpPressure;

            loadTolerances_pxFillPumpTest_finalPressure(ref res);
        }

        /// <summary>
        /// Repeats the pressure build with the same target, limits and timeout. The final-pressure
        /// limits are not recalculated from the rebuilt value.
        /// </summary>
        private void pxFillPumpTest_rebuildPressure(ref InMotionPXFillPumpResults res, CancellationToken token)
        {
            float rebuiltPressure = 0;
            res.error = pxPressureBuilding(EInMotionPXPump.eInMotionPXFillPump, TOL.pxFillPump_targetPressure, TOL.pxFillPump_targetPressure_min, TOL.pxFillPump_targetPressure_max, TOL.pxFillPump_buildPressureTimeout, ref rebuiltPressure, token);
            res.rebuiltPressure.value = rebuiltPressure;
        }

        /// <summary>
        /// Holds starting from the built-up pressure, not the rebuilt one. It stores the pressure
        /// at the end of the hold time and the leakage returned by pxHoldPressure.
        /// </summary>
        private void pxFillPumpTest_holdPressure(ref InMotionPXFillPumpResults res, CancellationToken token)
        {
            float finalPressure = 0;
            float pressureLeakage = Single.NaN;
            res.error = pxHoldPressure((float)res.builtUpPressure.value, TOL.pxFillPump_minPressureLeakage, TOL.pxFillPump_maxPressureLeakage, TOL.pxFillPump_holdTime, ref finalPressure, ref pressureLeakage, token);

            res.finalPressure.value = finalPressure;
            res.pressureLeakage.value = pressureLeakage;
        }

        /// <summary>
        /// Stores the released pressure in the field for whichever valve was used, so the same step
        /// serves both release phases.
        /// </summary>
        private void pxFillPumpTest_releasePressure(bool conditionalRelease, bool useSampleValve2, ref InMotionPXFillPumpResults res, CancellationToken token)
        {
            float releasedPressure = Single.NaN;
            res.error = pxReleasePressure(conditionalRelease, useSampleValve2, TOL.pxFillPump_releasedPressure_min, TOL.pxFillPump_releasedPressure_max, ref releasedPressure, token);

            if (useSampleValve2)
            {
                res.releasedPressure_sampleValve2.value = releasedPressure;
            }
            else
            {
                res.releasedPressure_sampleValve1.value = releasedPressure;
            }
        }


        /// <summary>
        /// Creates the logger, switches pressure logging on and writes a header line with
        /// semicolon-separated columns. Example: logFileName pxFillPumpTest on a device whose id is
        /// X gives the name pxFillPumpTest_X. Any exception, including one from getInstrumentInfo,
        /// becomes the returned error.
        /// </summary>
        private InMotionError createPXPressureLogFile(string logFilePath, string logFileName)
        {
            InMotionError err = new InMotionError();

            try
            {
                pxPressureLogger = new SimpleLogger(logFilePath, logFileName + "_" + this.getInstrumentInfo().deviceId, true);
                doPXPressureLogging = true;

                pxPressureLogger.logData("Timestamp;Pressure [mbar];Pressure Avrg. [mbar]", false);
            }
            catch (Exception e)
            {
                err.handleException(e.Message);
            }

            return err;
        }

        private InMotionError closePXPressureLogFile()
        {
            InMotionError err = new InMotionError();

            try
            {
                // The flag is cleared before closing, so logging is marked off even if closeFile
                // throws.
                doPXPressureLogging = false;
                pxPressureLogger.closeFile();
            }
            catch (Exception e)
            {
                err.handleException(e.Message);
            }

            return err;
        }

        /// <summary>
        /// Returns true and records UserCancel plus the cancelRequested test state when
        /// cancellation was requested; otherwise error is left untouched.
        /// </summary>
        private bool isCancellationRequested(CancellationToken token, ref InMotionError error)
        {
            if (token.IsCancellationRequested)
            {
                error.setError(EInMotionErrorCode.eInMotionErrorCode_UserCancel);
                updateTestState(EInMotionTestState.cancelRequested, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Enum.GetValues returns the members sorted by value, so its first and last entries are
        /// the bounds. Any integer inside that range passes, including values between members that
        /// no member has.
        /// </summary>
        private bool isValid(EInMotionPXPump pump)
        {
            return !((int)pump < (int)((EInMotionPXPump[])Enum.GetValues(typeof(EInMotionPXPump)))[0] || (int)pump > (int)((EInMotionPXPump[])Enum.GetValues(typeof(EInMotionPXPump)))[Enum.GetValues(typeof(EInMotionPXPump)).Length - 1]);
        }

        /// <summary>
        /// Same bound check as for pumps, applied to the valve enum.
        /// </summary>
        private bool isValid(EInMotionPXValve valve)
        {
            return !((int)valve < (int)((EInMotionPXValve[])Enum.GetValues(typeof(EInMotionPXValve)))[0] || (int)valve > (int)((EInMotionPXValve[])Enum.GetValues(typeof(EInMotionPXValve)))[Enum.GetValues(typeof(EInMotionPXValve)).Length - 1]);
        }

        /// <summary>
        /// Same bound check again, applied to the valve combination enum.
        /// </summary>
        private bool isValid(EInMotionPXValveCombination valveCombination)
        {
            return !((int)valveCombination < (int)((EInMotionPXValveCombination[])Enum.GetValues(typeof(EInMotionPXValveCombination)))[0] || (int)valveCombination > (int)((EInMotionPXValveCombination[])Enum.GetValues(typeof(EInMotionPXValveCombination)))[Enum.GetValues(typeof(EInMotionPXValveCombination)).Length - 1]);
        }

        /// <summary>
        /// Maps each pump to its test sensor selector; unknown values fall back to the fill pump's
        /// selector.
        /// </summary>
        private EModernTimes_SensorStateTest getADC_PX(EInMotionPXPump pump)
        {
            switch (pump)
            {
                case EInMotionPXPump.eInMotionPXFillPump: return EModernTimes_SensorStateTest.ADCDET_PUMP_1A;
                case EInMotionPXPump.eInMotionPXRinsePump: return EModernTimes_SensorStateTest.ADC_Voltage;
                case EInMotionPXPump.eInMotionPXDryPump: return EModernTimes_SensorStateTest.ADCDET_PUMP_1B;
                default: return EModernTimes_SensorStateTest.ADCDET_PUMP_1A;
            }
        }

        /// <summary>
        /// Every valve, and any unknown value, maps to the same GetValveState selector.
        /// </summary>
        private EModernTimes_SensorStateTest getADC_PX(EInMotionPXValve valve)
        {
            switch (valve)
            {
                case EInMotionPXValve.eInMotionPXValve_Sample1: return EModernTimes_SensorStateTest.GetValveState;
                case EInMotionPXValve.eInMotionPXValve_RinseDry: return EModernTimes_SensorStateTest.GetValveState;
                case EInMotionPXValve.eInMotionPXValve_Sample2: return EModernTimes_SensorStateTest.GetValveState;
                case EInMotionPXValve.eInMotionPXValve_Waste: return EModernTimes_SensorStateTest.GetValveState;
                case EInMotionPXValve.eInMotionPXValve_Rinse1: return EModernTimes_SensorStateTest.GetValveState;
                case EInMotionPXValve.eInMotionPXValve_Rinse2: return EModernTimes_SensorStateTest.GetValveState;
                case EInMotionPXValve.eInMotionPXValve_Rinse3: return EModernTimes_SensorStateTest.GetValveState;
                case EInMotionPXValve.eInMotionPXValve_Dry: return EModernTimes_SensorStateTest.GetValveState;
                default: return EModernTimes_SensorStateTest.GetValveState;
            }
        }

        /// <summary>
        /// Speeds in percent, ascending from 0 to 100. Unknown pumps get an empty list, so a loop
        /// over it does nothing.
        /// </summary>
        private static List<int> getPXPumpTestSpeedList(EInMotionPXPump pump)
        {
            switch (pump)
            {
                case EInMotionPXPump.eInMotionPXFillPump: return new List<int>() { 0, 50, 100 };
                case EInMotionPXPump.eInMotionPXRinsePump: return new List<int>() { 0, 50, 100 };
                case EInMotionPXPump.eInMotionPXDryPump: return new List<int>() { 0, 50, 100 };
                default: return new List<int>();
            }
        }

        /// <summary>
        /// Gives the bit position of each valve in the byte from getPXValveStateBitPattern. -1
        /// marks a value with no bit, so callers must check for it before shifting.
        /// </summary>
        private sbyte getValveStateBit(EInMotionPXValve valve)
        {
            switch (valve)
            {
                case EInMotionPXValve.eInMotionPXValve_Sample1: return 0;
                case EInMotionPXValve.eInMotionPXValve_RinseDry: return 7;
                case EInMotionPXValve.eInMotionPXValve_Sample2: return 1;
                case EInMotionPXValve.eInMotionPXValve_Waste: return 2;
                case EInMotionPXValve.eInMotionPXValve_Rinse1: return 3;
                case EInMotionPXValve.eInMotionPXValve_Rinse2: return 4;
                case EInMotionPXValve.eInMotionPXValve_Rinse3: return 5;
                case EInMotionPXValve.eInMotionPXValve_Dry: return 6;
                default: return -1;
            }
        }

        /// <summary>
        /// Each pump has its own valve combination, and an unrecognised pump gets the Measuring
        /// combination. switchPXPump uses only the error part of the returned state.
        /// </summary>
        private InMotionPXValveState preparePXPumpStart_setValveCombo(EInMotionPXPump pump)
        {
            EInMotionPXValveCombination valveCombo;

            switch (pump)
            {
                case EInMotionPXPump.eInMotionPXFillPump: valveCombo = EInMotionPXValveCombination.eInMotionPXValveCombination_Filling; break;
                case EInMotionPXPump.eInMotionPXRinsePump: valveCombo = EInMotionPXValveCombination.eInMotionPXValveCombination_RinseDry; break;
                case EInMotionPXPump.eInMotionPXDryPump: valveCombo = EInMotionPXValveCombination.eInMotionPXValveCombination_DryWaste; break;
                default: valveCombo = EInMotionPXValveCombination.eInMotionPXValveCombination_Measuring; break;
            }

            return this.setPXValveCombination(valveCombo);
        }

        /// <summary>
        /// Device-side pump indices count down from the fill pump; the default 0 coincides with the
        /// dry pump.
        /// </summary>
        private int pxPumpToPumpIndex(EInMotionPXPump pump)
        {
            switch (pump)
            {
                case EInMotionPXPump.eInMotionPXFillPump: return 2;
                case EInMotionPXPump.eInMotionPXRinsePump: return 1;
                case EInMotionPXPump.eInMotionPXDryPump: return 0;
                default: return 0;
            }
        }

        /// <summary>
        /// Same numbering as getValveStateBit, except that an unknown valve maps to 0, which is
        /// Sample1, instead of -1.
        /// </summary>
        private int pxValveToValveIndex(EInMotionPXValve valve)
        {
            switch (valve)
            {
                case EInMotionPXValve.eInMotionPXValve_Sample1: return 0;
                case EInMotionPXValve.eInMotionPXValve_Sample2: return 1;
                case EInMotionPXValve.eInMotionPXValve_Waste: return 2;
                case EInMotionPXValve.eInMotionPXValve_Rinse1: return 3;
                case EInMotionPXValve.eInMotionPXValve_Rinse2: return 4;
                case EInMotionPXValve.eInMotionPXValve_Rinse3: return 5;
                case EInMotionPXValve.eInMotionPXValve_Dry: return 6;
                case EInMotionPXValve.eInMotionPXValve_RinseDry: return 7;
                default: return 0;
            }
        }

        /// <summary>
        /// Same speeds as getPXPumpTestSpeedList but in descending order, starting at full speed.
        /// </summary>
        private List<int> getPumpTestSpeedList(EInMotionPXPump pump)
        {
            switch (pump)
            {
                case EInMotionPXPump.eInMotionPXFillPump: return new List<int>() { 100, 50, 0 };
                case EInMotionPXPump.eInMotionPXRinsePump: return new List<int>() { 100, 50, 0 };
                case EInMotionPXPump.eInMotionPXDryPump: return new List<int>() { 100, 50, 0 };
                default: return new List<int>();
            }
        }

        /// <summary>
        /// One-shot timeout for the safety cover check; each initPXSafetyCoverCheck replaces it
        /// with a new timer.
        /// </summary>
        private System.Timers.Timer timerSafetyCoverTimeout { get; set; }
        /// <summary>
        /// Set from the timer's Elapsed callback, which System.Timers.Timer raises on a thread-pool
        /// thread, and polled by the state machine.
        /// </summary>
        private bool safetyCoverTimerElapsed { get; set; }
        /// <summary>
        /// Both events stay null until initPXSafetyCoverCheck creates them, and the notification
        /// handler is registered only after that.
        /// </summary>
        private System.Threading.AutoResetEvent evtSafetyCoverRemoved { get; set; } = null;
        private System.Threading.AutoResetEvent evtSafetyCoverAttached { get; set; } = null;


        #region EVENT INTERFACE

        /// <summary>
        /// Register to the global event that receives all inMotion notifications
        /// </summary>
        private void registerInMotionEvents_pxSafetyCover()
        {
            evtInMotionNotifReceived += this.eventHandlerPXSafetyCover_InMotionNotifReceived;
        }

        /// <summary>
        /// UnRegister from the global event that receives all inMotion notifications
        /// </summary>
        private void unregisterInMotionEvents_pxSafetyCover()
        {
            evtInMotionNotifReceived -= this.eventHandlerPXSafetyCover_InMotionNotifReceived;
        }

        /// <summary>
        /// Turns the two cover notifications into event signals and ignores all others. An
        /// AutoResetEvent holds one signal until a wait consumes it, so a notification arriving
        /// between polls is kept.
        /// </summary>
        private void eventHandlerPXSafetyCover_InMotionNotifReceived(object sender, EInMotionNotif notif)
        {
            switch (notif)
            {
                case EInMotionNotif.notif_pxSafetyCoverRemoved: evtSafetyCoverRemoved.Set(); break;
                case EInMotionNotif.notif_pxSafetyCoverAttached: evtSafetyCoverAttached.Set(); break;
            }
        }
        #endregion

        /// <summary>
        /// Only raises the flag; the state machine turns it into an error on its next pass.
        /// </summary>
        private void onSafetyCoverTimeoutElapsed(Object sender, ElapsedEventArgs e)
        {
            safetyCoverTimerElapsed = true;
        }

        /// <summary>
        /// Runs the check as a state machine. start checks prerequisites and asks the user to
        /// remove the cover, waitForNotif polls the events, and finalize tears down and returns.
        /// Each pass ends by sleeping to the next whole second. If isTestActive turns false, the
        /// loop ends and res is returned without the finalize step.
        /// </summary>
        private InMotionPXSafetyCoverResults smPXSafetyCoverCheck(uint timeout_ms = 30000u, CancellationToken token = default(CancellationToken))
        {
            InMotionPXSafetyCoverResults res = new InMotionPXSafetyCoverResults();
            EPXSafetyCoverCheckState state = EPXSafetyCoverCheckState.start;

            while (isTestActive())
            {
                switch (state)
                {
                    case EPXSafetyCoverCheckState.start:
                        {
                            // The next state is set first, so a failing prerequisite must redirect
                            // it to finalize explicitly.
                            state = EPXSafetyCoverCheckState.waitForNotif;

                            res.error = checkPXSafetyCoverPreReqs();
                            if (res.error.isSet())
                            {
                                state = EPXSafetyCoverCheckState.finalize;
                                break;
                            }

                            this.initPXSafetyCoverCheck(timeout_ms);
                            onEvtUserInputRequired(EInMotionUserInstruction.removeSafetyCover);
                            updateTestState(EInMotionTestState.waitingForUser, true);
                            break;
                        }

                    case EPXSafetyCoverCheckState.waitForNotif:
                        {
                            // Each event is waited on for up to 50 ms, and a successful wait
                            // resets it, so the result flags latch what was seen. The order in
                            // which the two notifications arrive is not checked.
                            if (evtSafetyCoverRemoved.WaitOne(50))
                            {
                                res.safetyCoverRemoved = true;
                            }

                            if (evtSafetyCoverAttached.WaitOne(50))
                            {
                                res.safetyCoverAttached = true;
                            }

                            // Success is tested before the timeout, so a pair completed in the
                            // same pass as the timer firing still passes. Cancellation is checked
                            // only while the timer has not elapsed.
                            if (res.safetyCoverRemoved && res.safetyCoverAttached)
                            {
                                updateTestState(EInMotionTestState.running, true);
                                state = EPXSafetyCoverCheckState.finalize;
                            }
                            else if (safetyCoverTimerElapsed)
                            {
                                EInMotionErrorDetail errorDetail;

                                // A missing removal is reported ahead of a missing attachment.
                                // Unknown is left for both flags set, a case the success branch
                                // above takes first.
                                if (res.safetyCoverRemoved == false)
                                {
                                    errorDetail = EInMotionErrorDetail.eInMotionErrorDetail_PXSafetyCover_NoRemovedNotif;
                                }
                                else if (res.safetyCoverAttached == false)
                                {
                                    errorDetail = EInMotionErrorDetail.eInMotionErrorDetail_PXSafetyCover_NoAttachedNotif;
                                }
                                else
                                {
                                    errorDetail = EInMotionErrorDetail.eInMotionErrorDetail_Unknown;
                                }
                                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_PXSafetyCover, EInMotionErrorSource.eInMotionErrorSource_PXSafetyCover, errorDetail);
                                state = EPXSafetyCoverCheckState.finalize;
                            }
                            else if (token.IsCancellationRequested)
                            {
                                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_UserCancel);
                                updateTestState(EInMotionTestState.cancelRequested, true);
                                state = EPXSafetyCoverCheckState.finalize;
                            }

                            break;
                        }

                    case EPXSafetyCoverCheckState.finalize:
                        {
                            finishPXSafetyCoverCheck(ref res);
                            return res;
                        }
                }

                // Sleeps for the rest of the current UTC second; Millisecond is 0 to 999, so the
                // sleep is 1 to 1000 ms. Example: 300 ms past the second gives a 700 ms sleep, so
                // with the two 50 ms waits each pass lasts about a second.
                System.Threading.Thread.Sleep(1000 - System.DateTime.UtcNow.Millisecond);
            }

            return res;
        }

        /// <summary>
        /// Checks the pre requirements to actually start the PX safety cover check. This runs
        /// immediately and synchronously.
        /// </summary>
        /// <returns>Error if the pre requirements are not met.</returns>
        private InMotionError checkPXSafetyCoverPreReqs()
        {
            // A removed cover fails the check at once. With the cover present, a device in Error
            // or UnrecoverableError is reset, and the reset's error becomes the result.
            InMotionError err = new InMotionError();

            if (!isPXSafetyCoverPresent())
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_PXSafetyCover, EInMotionErrorSource.eInMotionErrorSource_PXSafetyCover, EInMotionErrorDetail.eInMotionErrorDetail_PXSafetyCoverPrereq_CoverRemoved);
            }
            else
            {
                EModernTimes_State devstate = this.getDeviceState();
                if (devstate == EModernTimes_State.UnrecoverableError || devstate == EModernTimes_State.Error)
                {
                    err = resetMechanics();
                }
            }

            return err;
        }

        /// <summary>
        /// Initializes all class variables that are necessary for the test.
        /// </summary>
        private void initPXSafetyCoverCheck(uint timeout_ms = 30000u)
        {
            // Fresh unsignalled events drop any signal left from an earlier check. They are
            // created before the handler is registered, so the handler has events to set.
            evtSafetyCoverRemoved = new AutoResetEvent(false);
            evtSafetyCoverAttached = new AutoResetEvent(false);

            registerInMotionEvents_pxSafetyCover();

            safetyCoverTimerElapsed = false;

            // The interval is timeout_ms, and AutoReset false makes the timer fire once. Stop
            // followed by Start begins the timeout from this moment.
            timerSafetyCoverTimeout = new System.Timers.Timer(timeout_ms);
            timerSafetyCoverTimeout.Elapsed += onSafetyCoverTimeoutElapsed;
            timerSafetyCoverTimeout.AutoReset = false;
            timerSafetyCoverTimeout.Stop();
            timerSafetyCoverTimeout.Start();
        }

        /// <summary>
        /// Finishes the PXSafetyCoverCheck
        /// </summary>
        /// <returns></returns>
        private bool finishPXSafetyCoverCheck(ref InMotionPXSafetyCoverResults res)
        {
            // Waits 500 ms before stopping the timer and resetting the mechanics.
            System.Threading.Thread.Sleep(500);

            // The null-conditional call is needed because finalize is also reached when the
            // prerequisites fail, before any timer was created by initPXSafetyCoverCheck.
            timerSafetyCoverTimeout?.Stop();

            // The reset runs in every finish, but its error is kept only if the check itself had
            // none.
            InMotionError err = resetMechanics();
            if (!res.error.isSet())
                res.error = err;

            res.checkOverallResult();

            finalizeAsyncTest();
            // If initPXSafetyCoverCheck never ran, this removal has no effect, because removing a
            // delegate that is not in the event's list does nothing.
            unregisterInMotionEvents_pxSafetyCover();
            return !res.error.isSet();
        }

        /// <summary>
        /// Checks if the PX safety cover is properly mounted.
        /// This method is blocking until a cover change is triggered or the timeout has elapsed.
        /// 
        /// REQUIRES USER INPUT!
        /// </summary>
        /// <param name="timeout_ms">Timeout in [ms]</param>
        /// <param name="token">Cancellation token to cancel the asynchronous PX safety cover check</param>
        /// <returns></returns>
        public async Task<InMotionPXSafetyCoverResults> startPXSafetyCoverCheck(uint timeout_ms = 30000u, CancellationToken token = default(CancellationToken))
        {
            InMotionPXSafetyCoverResults res = new InMotionPXSafetyCoverResults();
            // prepareAsyncTest can refuse to start, and its error is then returned without running
            // the state machine.
            res.error = prepareAsyncTest(token);
            if (res.error.isSet())
                return res;

            // The worker gets linkedCts.Token, not token. If that token is already cancelled,
            // Task.Run never starts the delegate, and the await throws a TaskCanceledException.
            return await Task.Run(() => smPXSafetyCoverCheck(timeout_ms, linkedCts.Token), linkedCts.Token);
        }

        /// <summary>
        /// Checks if the PX safety cover is attached to the system.
        /// </summary>
        /// <returns>True if cover is attached, false if the cover is removed</returns>
        public bool isPXSafetyCoverPresent()
        {
            try
            {
                var val = this.device.getSensorValueTest((uint)EModernTimes_SensorStateTest.ADCDET_SCOVER);
                return val == 1; // 0: no cover detected; 1: cover is mounted
            }
            catch (CDeviceAdapterException e)
            {
                // A failed read counts as no cover, which makes checkPXSafetyCoverPreReqs fail
                // with CoverRemoved.
                e.finalize();
                return false;
            }
        }

        /// <summary>
        /// Simulates the PX safety cover removal by setting the fill pump to starup. This method does NOT
        /// wait for a safety cover notification!
        /// </summary>
        /// <returns></returns>
        public InMotionError simulateSafetyCoverRemoval()
        {
            // With start fixed at 1, the direction computed below is always 0, which is forward.
            const int start = 1;

            InMotionError res = new InMotionError();

            EInMotionPXPump pump = EInMotionPXPump.eInMotionPXFillPump;
            // Only the fill pump channel speed is sent, with no channel state change and no valve
            // switching. The result is the outcome of waiting for the SetChannelSpeed reply.
            uint speed = 13;
            uint rotation_direction = start == 1 ? (uint)0 : (uint)1;

            try
            {
                this.device.setChannelSpeed((uint)pump, speed, rotation_direction);

                waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdSetChannelSpeed, rackTestPos,
                     new uint[] { (uint)pump, speed, rotation_direction }, ref res);
            }
            catch (CDeviceAdapterException e)
            {
                res.handleException(e.Message);
                e.finalize();

                return res;
            }

            return res;
        }
        #region PX Pressure
        /// <summary>
        /// Latest pressure and averaged pressure in mbar. getReleasedPressure reads pxPressure
        /// after waitForPXPressureNotification returns.
        /// </summary>
        private float pxPressure { get; set; }
        private float pxPressureAvrg { get; set; }

        private InMotionPXLeakTestFinishedEventArgs pxLeakTestResults_InstrFW { get; set; }

        /// <summary>
        /// Check if the PX pressure sensor is available on the device.
        /// </summary>
        /// <returns>True is pressure sensor is available, false otherwise.</returns>
        public bool isPXPressureSensorAvailable()
        {
            try
            {
                // A presence value of 1 means available; any other value, or an adapter exception,
                // means not available.
                return this.device.getChannelPresent((uint)EModernTimes_Channel.Pressure) == 1;
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return false;
            }
        }

        /// <summary>
        /// Activates the periodic notifications that are received by the embedded service. On a CADance instrument this is
        /// the only way to read the PX pressure sensor.
        /// </summary>
        /// <returns>Error if the notification could not be activated.</returns>
        public InMotionError activatePressureNotifications()
        {
            // Both wrappers pass a flag to setPressureNotifications. The fill pump test activates
            // notifications in initPXFillPumpTest and deactivates them in deinitPXFillPumpTest.
            return setPressureNotifications(true);
        }

        /// <summary>
        /// Deactivates the periodic notifications that are received by the embedded service. On a CADance instrument this is
        /// the only way to read the PX pressure sensor.
        /// </summary>
        /// <returns>Error if the notification could not be deactivated.</returns>
        public InMotionError deactivatePressureNotifications()
        {
            return setPressureNotifications(false);
        }

        #endregion
        #region PXPressureLeakage

        /// <summary>
        /// Performs the PX pressure leakage test according to validation specification 9015-0305-01 assuming, that the CS-10
        /// measurement cell is not connected to the system
        /// </summary>
        /// <param name="token">Cancellation token for cancelling the test</param>
        /// <returns></returns>
        public async Task<InMotionPXPressureLeakageResults> startPXPressureLeakageTest(CancellationToken token = default(CancellationToken))
        {
            // Forwards to the three-argument overload with EInMotionPXPLTConfig.serviceConfig and
            // false for the measurement cell flag.
            return await this.startPXPressureLeakageTest(EInMotionPXPLTConfig.serviceConfig, false, token);
        }

        /// <summary>
        /// Performs the PX pressure leakage test according to validation specification 9015-0305-01
        /// </summary>
        /// <param name="isMeasCellConnected">Flag indicating if the measurement cell CS-10 is connected to the system</param>
        /// <param name="token">Cancellation token for cancelling the test</param>
        /// <returns></returns>
        public async Task<InMotionPXPressureLeakageResults> startPXPressureLeakageTest(bool isMeasCellConnected, CancellationToken token = default(CancellationToken))
        {
            // Forwards to the three-argument overload with the service configuration and the
            // caller's measurement cell flag.
            return await this.startPXPressureLeakageTest(EInMotionPXPLTConfig.serviceConfig, isMeasCellConnected, token);
        }
        #endregion
    }
}
