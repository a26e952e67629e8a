using System;
using System.Threading;
using DeviceAdapter;

namespace inMotionService
{
    /// <summary>
    /// Accessories on the function option boards: pumps, stirrers, cover ups and the barcode and RFID
    /// readers, with their output tests; and the KF accessories (air pump, heating tube, stop valve),
    /// oven fan and gas flow.
    /// </summary>
    public partial class CInMotionService
    {
        /// <summary>
        /// Time an output needs to settle before its voltage is measured, in [ms].
        /// </summary>
        private const int ACCESSORY_SETTLE_TIME = 200;

        #region presence

        private static uint pumpChannel(EInMotionPump pump)
        {
            return (uint)EModernTimes_Channel.Pump1 + (uint)pump - 1;
        }

        private static uint stirrerChannel(EInMotionStirrer stirrer)
        {
            return (uint)EModernTimes_Channel.Stirrer1 + (uint)stirrer - 1;
        }

        private static uint coverUpChannel(EInMotionCoverUp coverUp)
        {
            return (uint)EModernTimes_Channel.CoverUp1 + (uint)coverUp - (uint)EInMotionCoverUp.eInMotionCoverUp_coverUp1;
        }

        private bool isChannelPresent(uint channel)
        {
            try
            {
                return device.getChannelPresent(channel) == 1;
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return false;
            }
        }

        public bool isPumpPresent(EInMotionPump pump)
        {
            return isChannelPresent(pumpChannel(pump));
        }

        public bool isStirrerPresent(EInMotionStirrer stirrer)
        {
            return isChannelPresent(stirrerChannel(stirrer));
        }

        public bool isCoverUpPresent(EInMotionCoverUp coverUp)
        {
            if (coverUp <= EInMotionCoverUp.eInMotionCoverUp_None || coverUp >= EInMotionCoverUp.eInMotionCoverUp_MAX)
            {
                return false;
            }
            return isChannelPresent(coverUpChannel(coverUp));
        }

        /// <summary>
        /// Accessory on pump output index (0 to 5) and its type as the instrument identified it.
        /// </summary>
        public InMotionAccessoryInfo getAccessoryInfo(uint index)
        {
            InMotionAccessoryInfo info = new InMotionAccessoryInfo() { index = index };
            try
            {
                uint channel = (uint)EModernTimes_Channel.Pump1 + index;
                info.present = device.getChannelPresent(channel) == 1;
                info.type = info.present ? (EModernTimes_ChannelType)device.getChannelType(channel) : EModernTimes_ChannelType.EModernTimesChannelType_None;
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
            }
            return info;
        }

        /// <summary>
        /// True if an accessory of the type is on pump output index.
        /// </summary>
        public bool isAccessoryPresent(EModernTimes_ChannelType type, uint index)
        {
            InMotionAccessoryInfo info = getAccessoryInfo(index);
            return info.present && info.type == type;
        }

        public bool isDataReaderPresent(EInMotionDataOptionReader reader)
        {
            try
            {
                switch (reader)
                {
                    case EInMotionDataOptionReader.eInMotionDataOptionReader_Barcode1:
                        return device.getSensorValueTest((uint)EModernTimes_SensorStateTest.RS232_BRC1_DET) == 1;
                    case EInMotionDataOptionReader.eInMotionDataOptionReader_Barcode2:
                        return device.getSensorValueTest((uint)EModernTimes_SensorStateTest.RS232_BRC2_DET) == 1;
                    // the RFID readers report "not detected", so 0 means present
                    case EInMotionDataOptionReader.eInMotionDataOptionReader_Rfid1:
                        return device.getSensorValueTest((uint)EModernTimes_SensorStateTest.IOEXP_NDET_RFID1) == 0;
                    case EInMotionDataOptionReader.eInMotionDataOptionReader_Rfid2:
                        return device.getSensorValueTest((uint)EModernTimes_SensorStateTest.IOEXP_NDET_RFID2) == 0;
                    case EInMotionDataOptionReader.eInMotionDataOptionReader_Rack:
                        return isRFIDRackManagerAvailable() || isGTTypeDetected();
                    case EInMotionDataOptionReader.eInMotionDataOptionReader_BarcodePX:
                        return isPXTypeDetected() && device.getSensorValueTest((uint)EModernTimes_SensorStateTest.RS232_BRC1_DET) == 1;
                    default:
                        return false;
                }
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return false;
            }
        }

        #endregion

        #region outputs

        /// <summary>
        /// Switches an output; on sets speed and direction first. Each command waits for its reply.
        /// </summary>
        private bool setAccessoryOutput(uint channel, uint speed, uint direction, bool on, ref InMotionError err)
        {
            try
            {
                if (on)
                {
                    device.setChannelSpeed(channel, speed, direction);
                    if (!waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdSetChannelSpeed, DEFAULT_TIMEOUT_REPLY, new uint[] { channel, speed, direction }, ref err))
                    {
                        return false;
                    }
                }

                device.setChannelState(channel, on);
                return waitForDeviceMsg(EModernTimes_MsgIdCode.eModernTimes_MsgIdSetChannelState, DEFAULT_TIMEOUT_REPLY, new uint[] { channel, on ? 2u : 1u }, ref err);
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
                return false;
            }
        }

        /// <summary>
        /// Starts a pump at speed [%]; direction 0 is forward, 1 backward.
        /// </summary>
        public bool startPumpWithDirection(EInMotionPump pump, uint speed, uint direction)
        {
            if (!connectionstate.connected)
            {
                return false;
            }
            InMotionError err = new InMotionError();
            return setAccessoryOutput(pumpChannel(pump), speed, direction, true, ref err);
        }

        public bool stopPump(EInMotionPump pump)
        {
            if (!connectionstate.connected)
            {
                return false;
            }
            InMotionError err = new InMotionError();
            return setAccessoryOutput(pumpChannel(pump), 0, 0, false, ref err);
        }

        public bool startStirrer(EInMotionStirrer stirrer, uint speed)
        {
            if (!connectionstate.connected)
            {
                return false;
            }
            InMotionError err = new InMotionError();
            return setAccessoryOutput(stirrerChannel(stirrer), speed, 0, true, ref err);
        }

        public bool stopStirrer(EInMotionStirrer stirrer)
        {
            if (!connectionstate.connected)
            {
                return false;
            }
            InMotionError err = new InMotionError();
            return setAccessoryOutput(stirrerChannel(stirrer), 0, 0, false, ref err);
        }

        #endregion

        #region output tests

        /// <summary>
        /// Measures an output voltage after the output has settled.
        /// </summary>
        private int measureOutput(EModernTimes_SensorStateTest adc)
        {
            Thread.Sleep(ACCESSORY_SETTLE_TIME);
            return device.getSensorValueTest((uint)adc);
        }

        /// <summary>
        /// Checks a measured voltage; the first voltage out of range becomes the error of the test.
        /// </summary>
        private bool checkOutputVoltage(int voltage, int min, int max, EInMotionErrorSource source, InMotionError err)
        {
            if (voltage >= min && voltage <= max)
            {
                return true;
            }

            if (!err.isSet())
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_OutOfRange, source, EInMotionErrorDetail.eInMotionErrorDetail_OutputVoltage_Accessory);
                err.addErrorDetailMeasValue(voltage, min, max, "mV", 0);
            }
            return false;
        }

        /// <summary>
        /// Output test of an accessory pump: the forward output at 0, 50 and 100 % (an SPR200 pump
        /// against its own limits), in SpeedTestNGripper mode the reverse output at 0 and 100 % as
        /// well. The pump is stopped at the end.
        /// </summary>
        public InMotionPumpResults pumpTestSingle(EInMotionPumpTestMode mode, EInMotionPump pump)
        {
            InMotionPumpResults res = new InMotionPumpResults();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            InMotionAccessoryInfo info = getAccessoryInfo((uint)pump - 1);
            if (!info.present)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, EInMotionErrorSource.eInMotionErrorSource_Pump, EInMotionErrorDetail.eInMotionErrorDetail_DetectPump);
                return res;
            }

            uint channel = pumpChannel(pump);
            EModernTimes_SensorStateTest adcA = (EModernTimes_SensorStateTest)((int)EModernTimes_SensorStateTest.ADCDET_PUMP_1A + 2 * ((int)pump - 1));
            EModernTimes_SensorStateTest adcB = adcA + 1;
            EInMotionErrorSource source = EInMotionErrorSource.eInMotionErrorSource_Pump;

            try
            {
                bool spr = info.type == EModernTimes_ChannelType.EModernTimesChannelType_PeristalticConstSpeed_SPR200;
                int v0, v50, v100;

                if (!setAccessoryOutput(channel, 0, 0, true, ref res.error)) return res;
                v0 = measureOutput(adcA);
                if (!setAccessoryOutput(channel, 50, 0, true, ref res.error)) return res;
                v50 = measureOutput(adcA);
                if (!setAccessoryOutput(channel, 100, 0, true, ref res.error)) return res;
                v100 = measureOutput(adcA);

                if (spr)
                {
                    res.voltageSPR0 = v0;
                    res.voltageSPR50 = v50;
                    res.voltageSPR100 = v100;
                    res.voltageSPR0_success = checkOutputVoltage(v0, TOL.pumpspr0_min, TOL.pumpspr0_max, source, res.error);
                    res.voltageSPR50_success = checkOutputVoltage(v50, TOL.pumpspr50_min, TOL.pumpspr50_max, source, res.error);
                    res.voltageSPR100_success = checkOutputVoltage(v100, TOL.pumpspr100_min, TOL.pumpspr100_max, source, res.error);
                }
                else
                {
                    res.voltageA0 = v0;
                    res.voltageA50 = v50;
                    res.voltageA100 = v100;
                    res.voltageA0_success = checkOutputVoltage(v0, TOL.pumpa0_min, TOL.pumpa0_max, source, res.error);
                    res.voltageA50_success = checkOutputVoltage(v50, TOL.pumpa50_min, TOL.pumpa50_max, source, res.error);
                    res.voltageA100_success = checkOutputVoltage(v100, TOL.pumpa100_min, TOL.pumpa100_max, source, res.error);

                    if (mode == EInMotionPumpTestMode.EInMotionPumpTestModeSpeedTestNGripper)
                    {
                        InMotionError err = new InMotionError();
                        if (!setAccessoryOutput(channel, 0, 1, true, ref err)) { res.error = err; return res; }
                        res.voltageB0 = measureOutput(adcB);
                        if (!setAccessoryOutput(channel, 100, 1, true, ref err)) { res.error = err; return res; }
                        res.voltageB100 = measureOutput(adcB);
                        res.voltageB0_success = checkOutputVoltage(res.voltageB0, TOL.pumpb0_min, TOL.pumpb0_max, source, res.error);
                        res.voltageB100_success = checkOutputVoltage(res.voltageB100, TOL.pumpb100_min, TOL.pumpb100_max, source, res.error);
                    }
                }
            }
            catch (CDeviceAdapterException e)
            {
                res.error.handleException(e.Message);
                e.finalize();
            }
            finally
            {
                InMotionError stopErr = new InMotionError();
                setAccessoryOutput(channel, 0, 0, false, ref stopErr);
            }

            res.success = !res.error.isSet();
            return res;
        }

        /// <summary>
        /// Output test of a stirrer at 0, 50 and 100 %; the stirrer is stopped at the end.
        /// </summary>
        public InMotionStirrerResults stirrerTestSingle(EInMotionStirrer stirrer)
        {
            InMotionStirrerResults res = new InMotionStirrerResults();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            if (!isStirrerPresent(stirrer))
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, EInMotionErrorSource.eInMotionErrorSource_Stirrer, EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                return res;
            }

            uint channel = stirrerChannel(stirrer);
            EModernTimes_SensorStateTest adc = (EModernTimes_SensorStateTest)((int)EModernTimes_SensorStateTest.ADCDET_STIRRER_1 + (int)stirrer - 1);
            EInMotionErrorSource source = EInMotionErrorSource.eInMotionErrorSource_Stirrer;

            try
            {
                if (!setAccessoryOutput(channel, 0, 0, true, ref res.error)) return res;
                res.voltage0 = measureOutput(adc);
                if (!setAccessoryOutput(channel, 50, 0, true, ref res.error)) return res;
                res.voltage50 = measureOutput(adc);
                if (!setAccessoryOutput(channel, 100, 0, true, ref res.error)) return res;
                res.voltage100 = measureOutput(adc);

                res.voltage0_success = checkOutputVoltage(res.voltage0, TOL.stirrer0_min, TOL.stirrer0_max, source, res.error);
                res.voltage50_success = checkOutputVoltage(res.voltage50, TOL.stirrer50_min, TOL.stirrer50_max, source, res.error);
                res.voltage100_success = checkOutputVoltage(res.voltage100, TOL.stirrer100_min, TOL.stirrer100_max, source, res.error);
            }
            catch (CDeviceAdapterException e)
            {
                res.error.handleException(e.Message);
                e.finalize();
            }
            finally
            {
                InMotionError stopErr = new InMotionError();
                setAccessoryOutput(channel, 0, 0, false, ref stopErr);
            }

            res.success = !res.error.isSet();
            return res;
        }

        /// <summary>
        /// Output test of a cover up: holding magnet on and off, electro magnet on and off.
        /// </summary>
        public InMotionCoverUpResults runCoverUpTest(EInMotionCoverUp coverUp)
        {
            InMotionCoverUpResults res = new InMotionCoverUpResults();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            if (!isCoverUpPresent(coverUp))
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, EInMotionErrorSource.eInMotionErrorSource_CoverUp, EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                return res;
            }

            int n = (int)coverUp - (int)EInMotionCoverUp.eInMotionCoverUp_coverUp1;
            uint enableEM = (uint)EModernTimes_SensorStateTest.CoverUp_EN_EM1 + (uint)n;
            uint enableHM = (uint)EModernTimes_SensorStateTest.CoverUp_EN_HM1 + (uint)n;
            EModernTimes_SensorStateTest adc = (EModernTimes_SensorStateTest)((int)EModernTimes_SensorStateTest.ADCDET_COVERUP_1 + n);
            EInMotionErrorSource source = EInMotionErrorSource.eInMotionErrorSource_CoverUp;

            try
            {
                device.setSensorValueTest(enableHM, 1);
                res.voltageHMon = measureOutput(adc);
                device.setSensorValueTest(enableHM, 0);
                res.voltageHMoff = measureOutput(adc);
                device.setSensorValueTest(enableEM, 1);
                res.voltageEMon = measureOutput(adc);
                device.setSensorValueTest(enableEM, 0);
                res.voltageEMoff = measureOutput(adc);

                res.voltageHMon_success = checkOutputVoltage(res.voltageHMon, TOL.coverUpHm_min, TOL.coverUpHm_max, source, res.error);
                res.voltageHMoff_success = checkOutputVoltage(res.voltageHMoff, TOL.coverUpOff_min, TOL.coverUpOff_max, source, res.error);
                res.voltageEMon_success = checkOutputVoltage(res.voltageEMon, TOL.coverUpEm_min, TOL.coverUpEm_max, source, res.error);
                res.voltageEMoff_success = checkOutputVoltage(res.voltageEMoff, TOL.coverUpOff_min, TOL.coverUpOff_max, source, res.error);
            }
            catch (CDeviceAdapterException e)
            {
                res.error.handleException(e.Message);
                e.finalize();
            }

            res.success = !res.error.isSet();
            return res;
        }

        #endregion

        #region data option readers

        public InMotionDataOptionResults runBarcodeTest(EInMotionDataOptionReader reader)
        {
            return runDataReaderTest(reader);
        }

        public InMotionDataOptionResults runRfidTest(EInMotionDataOptionReader reader)
        {
            return runDataReaderTest(reader);
        }

        /// <summary>
        /// Reads the barcode or RFID tag at the actual rack position; a reader that finds nothing or
        /// fails is an error with the reader result as detail.
        /// </summary>
        private InMotionDataOptionResults runDataReaderTest(EInMotionDataOptionReader reader)
        {
            InMotionDataOptionResults res = new InMotionDataOptionResults();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            EInMotionErrorSource source = reader == EInMotionDataOptionReader.eInMotionDataOptionReader_BarcodePX
                ? EInMotionErrorSource.eInMotionErrorSource_PXBarcode
                : (reader == EInMotionDataOptionReader.eInMotionDataOptionReader_Rack ? EInMotionErrorSource.eInMotionErrorSource_RFID_Rack : EInMotionErrorSource.eInMotionErrorSource_OptionBoardSlot1);
            EInMotionErrorCode code = reader == EInMotionDataOptionReader.eInMotionDataOptionReader_BarcodePX ? EInMotionErrorCode.eInMotionErrorCode_PXBarcode : EInMotionErrorCode.eInMotionErrorCode_DataMismatch;

            if (!isDataReaderPresent(reader))
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, source, EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_Detect);
                return res;
            }

            try
            {
                ModernTimesSampleReaderData data = device.readSampleReader((uint)reader);
                res.readerResult = (EModernTimes_SampleReaderResult)data.m_result;
                res.data = data.m_data;

                if (res.readerResult != EModernTimes_SampleReaderResult.eModernTimesSampleReader_Success)
                {
                    res.error.setError(code, source, InMotionError.convertSRRToErrorDetail(res.readerResult));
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

        #endregion

        #region KF accessories and gas flow

        /// <summary>
        /// Pump output (0 or 1) that carries the KF accessory of the type, or -1.
        /// </summary>
        private int findKFAccessory(EModernTimes_ChannelType type)
        {
            for (uint i = 0; i < 2; i++)
            {
                if (isAccessoryPresent(type, i))
                {
                    return (int)i;
                }
            }
            return -1;
        }

        private InMotionError switchKFAccessory(EModernTimes_ChannelType type, string name, uint speed, bool on)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            int output = findKFAccessory(type);
            if (output < 0)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, name, "");
                return err;
            }

            setAccessoryOutput((uint)EModernTimes_Channel.Pump1 + (uint)output, speed, 0, on, ref err);
            return err;
        }

        public InMotionError startAirPump()
        {
            return switchKFAccessory(EModernTimes_ChannelType.EModernTimesChannelType_PeristalticConstSpeed_DC1, "KF Air Pump", 100, true);
        }

        public InMotionError stopAirPump()
        {
            return switchKFAccessory(EModernTimes_ChannelType.EModernTimesChannelType_PeristalticConstSpeed_DC1, "KF Air Pump", 0, false);
        }

        public InMotionError startHeatingTube()
        {
            return switchKFAccessory(EModernTimes_ChannelType.EModernTimesChannelType_HeatingTubeDC1, "KF Heating Tube", 100, true);
        }

        public InMotionError stopHeatingTube()
        {
            return switchKFAccessory(EModernTimes_ChannelType.EModernTimesChannelType_HeatingTubeDC1, "KF Heating Tube", 0, false);
        }

        public InMotionError openStopValve()
        {
            return switchKFAccessory(EModernTimes_ChannelType.EModernTimesChannelType_StopValveAC1, "KF Stop Valve", 100, true);
        }

        public InMotionError closeStopValve()
        {
            return switchKFAccessory(EModernTimes_ChannelType.EModernTimesChannelType_StopValveAC1, "KF Stop Valve", 0, false);
        }

        /// <summary>
        /// Runs the KF gas flow at the rate [mL/min].
        /// </summary>
        public InMotionError setGasFlowRate(float rate)
        {
            return gasFlowCall(() => device.setGasFlowRate(rate));
        }

        public InMotionError stopGasFlow()
        {
            return gasFlowCall(() => device.setGasFlowRate(0));
        }

        /// <summary>
        /// Gas flow [mL/min] the instrument measures.
        /// </summary>
        public InMotionError getGasFlowRate(ref float rate)
        {
            float measured = 0;
            InMotionError err = gasFlowCall(() => measured = device.getGasFlowRate());
            rate = measured;
            return err;
        }

        /// <summary>
        /// Step 0 starts the two point gas flow adjustment; steps 1 and 2 run the flow at the low and
        /// the high adjustment point.
        /// </summary>
        public InMotionError startGasFlowAdjustment(uint step)
        {
            return gasFlowCall(() => device.gasFlowAdjustment(step, 0));
        }

        /// <summary>
        /// Stores the flow [mL/min] measured with an external flow meter at adjustment point step (1
        /// or 2).
        /// </summary>
        public InMotionError performGasFlowAdjustment(int step, float value)
        {
            if (step < 1 || step > 2 || value <= 0)
            {
                InMotionError err = new InMotionError();
                err.setError(EInMotionErrorCode.eInMotionErrorCode_InvalidParam, "Gas Flow Adjustment", "Step " + step.ToString() + ", value " + value.ToString());
                return err;
            }
            return gasFlowCall(() => device.gasFlowAdjustment((uint)step, value));
        }

        /// <summary>
        /// Computes and stores the gas flow adjustment from both points and stops the flow.
        /// </summary>
        public InMotionError saveGasFlowAdjustment()
        {
            InMotionError err = gasFlowCall(() => device.saveGasFlowAdjustment());
            InMotionError stopErr = stopGasFlow();
            return err.isSet() ? err : stopErr;
        }

        private InMotionError gasFlowCall(Action call)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            try
            {
                call();
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        #endregion
    }
}
