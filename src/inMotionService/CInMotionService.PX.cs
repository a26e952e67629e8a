using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DeviceAdapter;

namespace inMotionService
{
    /// <summary>
    /// PX pumps and valves, their statistics, and the PX fill pump test.
    /// </summary>
    public partial class CInMotionService
    {
        #region PX pumps and valves

        /// <summary>
        /// Starts a PX pump at speed [%] after setting the valve combination of its function.
        /// </summary>
        public InMotionError startPXPump(EInMotionPXPump pump, uint speed)
        {
            return switchPXPump(pump, true, speed, true, true);
        }

        /// <summary>
        /// Stops a PX pump and closes all PX valves.
        /// </summary>
        public InMotionError stopPXPump(EInMotionPXPump pump)
        {
            return switchPXPump(pump, false, 0, true, true);
        }

        public InMotionError openPXValve(EInMotionPXValve valve)
        {
            return switchPXValve(valve, true);
        }

        public InMotionError closePXValve(EInMotionPXValve valve)
        {
            return switchPXValve(valve, false);
        }

        private InMotionError switchPXValve(EInMotionPXValve valve, bool open)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            if (!isValid(valve))
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_InvalidParam, EInMotionErrorSource.eInMotionErrorSource_InMotion, EInMotionErrorDetail.eInMotionErrorDetail_InvalidValve);
                return err;
            }

            try
            {
                device.setChannelState((uint)valve, open);
                if (!waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdSetChannelState, DEFAULT_TIMEOUT_REPLY, new uint[] { (uint)valve, open ? 2u : 1u }, ref err))
                {
                    err.addErrorDetail(InMotionError.getInMotionErrorSource(valve), open ? EInMotionErrorDetail.eInMotionErrorDetail_OpenValve : EInMotionErrorDetail.eInMotionErrorDetail_CloseValve);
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
        /// Closes every PX valve that is fitted; with checkState the valve states are read back and
        /// one still open is an error.
        /// </summary>
        private InMotionError closeAllPXValves(bool checkState)
        {
            InMotionError res = new InMotionError();

            foreach (EInMotionPXValve valve in Enum.GetValues(typeof(EInMotionPXValve)))
            {
                if (!detectPXValve(valve))
                {
                    continue;
                }

                InMotionError err = closePXValve(valve);
                if (!res.isSet())
                {
                    res = err;
                }
            }

            if (!res.isSet() && checkState)
            {
                isEveryPXValveInExpectedState(false, ref res);
            }

            return res;
        }

        /// <summary>
        /// Opens the valves of the combination and closes all others: filling opens sample valve 1,
        /// rinse/dry the rinse/dry and first rinse valve, dry/waste the dry and the waste valve,
        /// measuring none.
        /// </summary>
        private InMotionPXValveState setPXValveCombination(EInMotionPXValveCombination combination)
        {
            InMotionPXValveState res = new InMotionPXValveState();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            if (!isValid(combination))
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_InvalidParam, EInMotionErrorSource.eInMotionErrorSource_InMotion, EInMotionErrorDetail.eInMotionErrorDetail_InvalidValveCombination);
                return res;
            }

            List<EInMotionPXValve> open = new List<EInMotionPXValve>();
            switch (combination)
            {
                case EInMotionPXValveCombination.eInMotionPXValveCombination_Filling:
                    open.Add(EInMotionPXValve.eInMotionPXValve_Sample1);
                    break;
                case EInMotionPXValveCombination.eInMotionPXValveCombination_RinseDry:
                    open.Add(EInMotionPXValve.eInMotionPXValve_RinseDry);
                    open.Add(EInMotionPXValve.eInMotionPXValve_Rinse1);
                    break;
                case EInMotionPXValveCombination.eInMotionPXValveCombination_DryWaste:
                    open.Add(EInMotionPXValve.eInMotionPXValve_Dry);
                    open.Add(EInMotionPXValve.eInMotionPXValve_Waste);
                    break;
            }

            foreach (EInMotionPXValve valve in Enum.GetValues(typeof(EInMotionPXValve)))
            {
                if (!detectPXValve(valve))
                {
                    continue;
                }

                InMotionError err = switchPXValve(valve, open.Contains(valve));
                if (!res.error.isSet())
                {
                    res.error = err;
                }
            }

            foreach (KeyValuePair<EInMotionPXValve, bool> valveState in getPXValveState())
            {
                res.state[valveState.Key] = valveState.Value;
            }

            return res;
        }

        /// <summary>
        /// Open (true) or closed state of every PX valve, read from the valve bit pattern.
        /// </summary>
        public Dictionary<EInMotionPXValve, bool> getPXValveState()
        {
            Dictionary<EInMotionPXValve, bool> state = new Dictionary<EInMotionPXValve, bool>();
            int bits = getPXValveBitPatternComplete();

            if (bits == INVALID_VALUE_INT)
            {
                return state;
            }

            foreach (EInMotionPXValve valve in Enum.GetValues(typeof(EInMotionPXValve)))
            {
                sbyte bit = getValveStateBit(valve);
                if (bit >= 0 && detectPXValve(valve))
                {
                    state[valve] = ((bits >> bit) & 1) == 1;
                }
            }

            return state;
        }

        /// <summary>
        /// Checks that every PX valve is fitted; the first missing one is reported.
        /// </summary>
        private bool detectAllPXValves(ref InMotionError err)
        {
            foreach (EInMotionPXValve valve in Enum.GetValues(typeof(EInMotionPXValve)))
            {
                if (!detectPXValve(valve))
                {
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, InMotionError.getInMotionErrorSource(valve), EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region PX statistics

        private Dictionary<EInMotionPXPump, InMotionPXPumpStats> getAllPXPumpStats()
        {
            Dictionary<EInMotionPXPump, InMotionPXPumpStats> stats = new Dictionary<EInMotionPXPump, InMotionPXPumpStats>();

            foreach (EInMotionPXPump pump in Enum.GetValues(typeof(EInMotionPXPump)))
            {
                stats.Add(pump, new InMotionPXPumpStats()
                {
                    nrOfPumpStarts = getNrOfPumpStarts(pump),
                    pumpOperatingTime = getPumpOperatingTime(pump)
                });
            }

            return stats;
        }

        private Dictionary<EInMotionPXValve, int> getAllPXValveStats()
        {
            Dictionary<EInMotionPXValve, int> stats = new Dictionary<EInMotionPXValve, int>();

            foreach (EInMotionPXValve valve in Enum.GetValues(typeof(EInMotionPXValve)))
            {
                int cycles;
                try
                {
                    cycles = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.GetValveNrOfStarts, pxValveToValveIndex(valve));
                }
                catch (CDeviceAdapterException e)
                {
                    e.finalize();
                    cycles = INVALID_VALUE_INT;
                }
                stats.Add(valve, cycles);
            }

            return stats;
        }

        private InMotionError resetPXPumpStats(EInMotionPXPump pump)
        {
            InMotionError err = resetNrOfPumpStarts(pump);
            InMotionError errTime = resetPumpOperatingTime(pump);
            return err.isSet() ? err : errTime;
        }

        private InMotionError resetPXValveStats(EInMotionPXValve valve)
        {
            return resetNrOfValveCycles(valve);
        }

        #endregion

        #region PX fill pump test

        /// <summary>
        /// PX fill pump test: initial pressure, pressure build up and hold, release through sample
        /// valve 1 and the waste valve, build up again and release through sample valve 2.
        /// </summary>
        /// <param name="token">Cancellation token for cancelling the test</param>
        public async Task<InMotionPXFillPumpResults> startPXFillPumpTest(CancellationToken token = default(CancellationToken))
        {
            InMotionPXFillPumpResults res = new InMotionPXFillPumpResults();

            res.error = prepareAsyncTest(token);
            if (res.error.isSet())
            {
                return res;
            }

            return await Task.Run(() => smPXFillPumpTest(linkedCts.Token), linkedCts.Token);
        }

        private InMotionPXFillPumpResults smPXFillPumpTest(CancellationToken token)
        {
            EPXFillPumpTestState state = EPXFillPumpTestState.start;
            InMotionPXFillPumpResults res = loadTolerances_pxFillPumpTest();
            InMotionError tempErr = new InMotionError();

            while (isTestActive())
            {
                // a cancel always ends in finalize, which releases the pressure; an earlier error
                // is kept
                if (state != EPXFillPumpTestState.finalize && isCancellationRequested(token, ref tempErr))
                {
                    if (!res.error.isSet())
                    {
                        res.error = tempErr;
                    }
                    state = EPXFillPumpTestState.finalize;
                }

                switch (state)
                {
                    case EPXFillPumpTestState.start:
                        res.error = initPXFillPumpTest(token);
                        state = res.error.isSet() ? EPXFillPumpTestState.finalize : EPXFillPumpTestState.checkInitialPressure;
                        break;

                    case EPXFillPumpTestState.checkInitialPressure:
                        checkInitialPressure(ref res, token);
                        state = res.error.isSet() ? EPXFillPumpTestState.finalize : EPXFillPumpTestState.buildPressure;
                        break;

                    case EPXFillPumpTestState.buildPressure:
                        pxFillPumpTest_pressureBuilding(ref res, token);
                        state = res.error.isSet() ? EPXFillPumpTestState.finalize : EPXFillPumpTestState.holdPressure;
                        break;

                    case EPXFillPumpTestState.holdPressure:
                        pxFillPumpTest_holdPressure(ref res, token);
                        state = res.error.isSet() ? EPXFillPumpTestState.finalize : EPXFillPumpTestState.releasePressure;
                        break;

                    case EPXFillPumpTestState.releasePressure:
                        pxFillPumpTest_releasePressure(false, false, ref res, token);
                        state = res.error.isSet() ? EPXFillPumpTestState.finalize : EPXFillPumpTestState.rebuildPressure;
                        break;

                    case EPXFillPumpTestState.rebuildPressure:
                        pxFillPumpTest_rebuildPressure(ref res, token);
                        state = res.error.isSet() ? EPXFillPumpTestState.finalize : EPXFillPumpTestState.releasePressureSampleValve2;
                        break;

                    case EPXFillPumpTestState.releasePressureSampleValve2:
                        pxFillPumpTest_releasePressure(false, true, ref res, token);
                        state = EPXFillPumpTestState.finalize;
                        break;

                    case EPXFillPumpTestState.finalize:
                        finishPXFillPumpTest(ref res);
                        return res;
                }

                Thread.Sleep(50);
            }

            return res;
        }

        #endregion
    }
}
