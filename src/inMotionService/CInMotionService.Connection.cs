using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using DeviceAdapter;
using SimpleLogging;

namespace inMotionService
{
    /// <summary>
    /// Service layer of the InMotion autosampler: connection, instrument data, adjustments and tests.
    /// This part holds the connection, the message handling, the instrument data and the frame of
    /// the asynchronous tests.
    /// </summary>
    public partial class CInMotionService
    {
        #region constants

        private const int INVALID_VALUE_INT = -999;
        private const float INVALID_VALUE = -999.0f;

        /// <summary>
        /// A reply parameter given as IGNORE_PARAM is not compared.
        /// </summary>
        private const uint IGNORE_PARAM = 0xFFFFFFFF;

        /// <summary>
        /// Timeout of a move in [ms].
        /// </summary>
        private const int DEFAULT_TIMEOUT_XYZ = 30000;

        /// <summary>
        /// Timeout of the reply to a command in [ms].
        /// </summary>
        private const uint DEFAULT_TIMEOUT_REPLY = 1000;

        /// <summary>
        /// Rack positions of the rack drive tests in steps: the test position, its offset from the
        /// third beaker in the test with a rack, and one full turn past the zero position (standard
        /// and 250 size racks).
        /// </summary>
        private const int rackTestPos = 2000;
        private const int rackTestPosFI = 200;
        private const int rackFullturnPos = 12840 + RackParameters.RACK_ZERO;
        private const int rackFullturnPosKF = 5220 + RackParameters.RACK_ZERO_250;

        /// <summary>
        /// Steps of one manual adjustment step of the rack, the arm and the rinsing station.
        /// </summary>
        private const int ADJUSTMENT_STEP = 10;

        /// <summary>
        /// One wire position of the V-Mix / KF one way rack drive board (KF Pro).
        /// </summary>
        private const uint RACK_SENSOR_DRIVER_BOARD_ONE_WIRE = 50;

        /// <summary>
        /// Each field of the firmware version check file starts with this prefix.
        /// </summary>
        private const string fwVersionFilePrefix = "V";

        #endregion

        #region connection

        private class ConnectionState
        {
            public bool connected;
            public string port = "";
        }

        private readonly CDeviceAdapter device = new CDeviceAdapter();
        private readonly ConnectionState connectionstate = new ConnectionState();
        private ReceiverThread receiverThread;

        private static readonly object staticInitLock = new object();

        public CInMotionService()
        {
            lock (staticInitLock)
            {
                if (TOL == null)
                {
                    TOL = new InMotionTolerances();
                    loadDefaultTolerances();
                }
                if (POS == null)
                {
                    POS = new InMotionPositions();
                    readPositionsFromXml();
                }
            }
        }

        /// <summary>
        /// Opens the instrument on the port (e.g. COM5); a connection held before is closed first.
        /// </summary>
        /// <returns>True if the instrument answered.</returns>
        public bool connect(string comPort)
        {
            if (connectionstate.connected)
            {
                disconnect();
            }

            try
            {
                device.connect(comPort);
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return false;
            }

            connectionstate.connected = true;
            connectionstate.port = comPort;
            receiverThread = new ReceiverThread(device);
            registerReceiverThreadEvts();
            return true;
        }

        public void disconnect()
        {
            if (receiverThread != null)
            {
                receiverThread.evtNotificationReceived -= onNotificationReceived;
                receiverThread.stop();
                receiverThread = null;
            }

            device.disconnect();
            connectionstate.connected = false;
        }

        public bool isConnected()
        {
            return connectionstate.connected;
        }

        #endregion

        #region events and notifications

        /// <summary>
        /// A test waits for the user to do what the instruction says; the user confirms with
        /// evtContinueTest where the test asks for it.
        /// </summary>
        public event EventHandler<EInMotionUserInstruction> evtUserInputRequired;

        /// <summary>
        /// Pressure notification of the PX pressure sensor: pressure and average pressure in mbar.
        /// </summary>
        public event EventHandler<InMotionPXPressureEventArgs> evtInMotionPressureNotifReceived;

        /// <summary>
        /// Fatal error reported by the instrument.
        /// </summary>
        public event EventHandler<InMotionError> evtInMotionErrorNotifReceived;

        /// <summary>
        /// All notifications of the instrument.
        /// </summary>
        public event EventHandler<EInMotionNotif> evtInMotionNotifReceived;

        /// <summary>
        /// State changes of the running asynchronous test.
        /// </summary>
        public event EventHandler<EInMotionTestState> evtTestStateChanged;

        /// <summary>
        /// Set by the user to let a test that waits for the user go on.
        /// </summary>
        public ManualResetEvent evtContinueTest = new ManualResetEvent(false);

        private readonly AutoResetEvent waitHandlePressureNotifReceived = new AutoResetEvent(false);
        private readonly AutoResetEvent waitHandlePXLeakTestFinishedNotifReceived = new AutoResetEvent(false);
        private SimpleLogger pxPressureLogger;

        private void registerReceiverThreadEvts()
        {
            receiverThread.evtNotificationReceived += onNotificationReceived;
        }

        private void onNotificationReceived(object sender, ModernTimesMessage msg)
        {
            switch ((EModernTimes_MsgIdCode)msg.m_msgId)
            {
                case EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifPXPressure:
                    {
                        // the pressures come in tenths of a mbar
                        pxPressure = unchecked((int)msgParam(msg, 0)) / 10.0f;
                        pxPressureAvrg = unchecked((int)msgParam(msg, 1)) / 10.0f;

                        if (doPXPressureLogging && pxPressureLogger != null)
                        {
                            try
                            {
                                pxPressureLogger.logData(pxPressure.ToString(CultureInfo.InvariantCulture) + ";" + pxPressureAvrg.ToString(CultureInfo.InvariantCulture), true);
                            }
                            catch (Exception)
                            {
                                // a log that can no longer be written does not stop the test
                            }
                        }

                        waitHandlePressureNotifReceived.Set();
                        evtInMotionPressureNotifReceived?.Invoke(this, new InMotionPXPressureEventArgs(pxPressure, pxPressureAvrg));
                        break;
                    }

                case EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifPXLeakTestFinished:
                    pxLeakTestResults_InstrFW = new InMotionPXLeakTestFinishedEventArgs(msgParam(msg, 0), msgParam(msg, 1), msgParam(msg, 2), msgParam(msg, 3));
                    waitHandlePXLeakTestFinishedNotifReceived.Set();
                    evtInMotionNotifReceived?.Invoke(this, EInMotionNotif.notif_pxLeakTestFinished);
                    break;

                case EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifPXSafetyCoverRemoved:
                    evtInMotionNotifReceived?.Invoke(this, EInMotionNotif.notif_pxSafetyCoverRemoved);
                    break;

                case EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifPXSafetyCoverAttached:
                    evtInMotionNotifReceived?.Invoke(this, EInMotionNotif.notif_pxSafetyCoverAttached);
                    break;

                case EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifOvenTemperatureReached:
                    evtInMotionNotifReceived?.Invoke(this, EInMotionNotif.notif_kfOvenTempReached);
                    break;

                case EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifFatalError:
                    {
                        InMotionError err = new InMotionError();
                        err.setFatalError(new InMotionFatalError()
                        {
                            code = (EModernTimes_ErrorReason)msgParam(msg, 0),
                            source = (EModernTimes_ErrorSource)msgParam(msg, 1),
                            detail = (EModernTimes_ErrorDetail)msgParam(msg, 2)
                        });
                        evtInMotionErrorNotifReceived?.Invoke(this, err);
                        evtInMotionNotifReceived?.Invoke(this, EInMotionNotif.notif_fatalError);
                        break;
                    }
            }
        }

        private static uint msgParam(ModernTimesMessage msg, int index)
        {
            return msg.m_params != null && msg.m_params.Length > index ? msg.m_params[index] : 0;
        }

        #endregion

        #region device messages

        /// <summary>
        /// Waits for the message with the expected parameters and checks it; a message with other
        /// parameters is a stale reply to an earlier command and does not count. A missing message is
        /// a timeout (or the fatal error the instrument reported meanwhile), a rejected command a
        /// command rejection error. Parameters given as IGNORE_PARAM are not compared.
        /// </summary>
        /// <returns>The message, or null with err set.</returns>
        private ModernTimesMessage receiveDeviceMsg(EModernTimes_MsgIdCode msgId, uint timeout_ms, uint[] param, ref InMotionError err)
        {
            if (receiverThread == null)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return null;
            }

            ModernTimesMessage rx = receiverThread.waitForMessage(msgId, (int)timeout_ms, m => paramsMatch(m, param));

            if (rx == null)
            {
                if (receiverThread.isFatalError())
                {
                    err.setFatalError(receiverThread.getFatalError());
                }
                else
                {
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_Timeout, msgId);
                }
                return null;
            }

            if (rx.m_result > (uint)EModernTimes_CmdResult.eModernTimes_CmdAcceptedAndExecuted)
            {
                err.setCmdRejectionError(new InMotionCmdRejectionError() { code = rx.m_result, source = (uint)msgId, detail = rx.m_result });
                return null;
            }

            return rx;
        }

        private bool waitForDeviceMsg(EModernTimes_MsgIdCode msgId, uint timeout_ms, uint[] param, ref InMotionError err)
        {
            return receiveDeviceMsg(msgId, timeout_ms, param, ref err) != null;
        }

        /// <summary>
        /// True if the message arrived, was accepted (its result is neither a rejection nor the
        /// command's own error code) and carries the expected parameters.
        /// </summary>
        private bool checkReceivedMsg(ModernTimesMessage rx, uint cmdErrorCode, uint[] param)
        {
            if (rx == null)
            {
                return false;
            }

            if (rx.m_result == cmdErrorCode || rx.m_result > (uint)EModernTimes_CmdResult.eModernTimes_CmdAcceptedAndExecuted)
            {
                return false;
            }

            return paramsMatch(rx, param);
        }

        private static bool paramsMatch(ModernTimesMessage rx, uint[] param)
        {
            if (param == null)
            {
                return true;
            }

            for (int i = 0; i < param.Length; i++)
            {
                if (param[i] == IGNORE_PARAM)
                {
                    continue;
                }
                if (rx.m_params == null || rx.m_params.Length <= i || rx.m_params[i] != param[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sets err to the fatal error the instrument reported, if there is one.
        /// </summary>
        private bool deviceErrorOccurred(ref InMotionError err)
        {
            if (receiverThread != null && receiverThread.isFatalError())
            {
                err.setFatalError(receiverThread.getFatalError());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Drops the messages received so far.
        /// </summary>
        private void clearBuffer()
        {
            if (receiverThread != null)
            {
                receiverThread.clear();
            }
        }

        #endregion

        #region instrument data

        public InMotionInstrumentInfo getInstrumentInfo()
        {
            InMotionInstrumentInfo info = new InMotionInstrumentInfo();

            if (!connectionstate.connected)
            {
                info.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return info;
            }

            try
            {
                ModernTimesInstrumentInfo instrument = device.getInstrumentInfo();
                info.deviceId = instrument.m_deviceId;
                info.devicePlatform = (EModernTimes_DevicePlatform)instrument.m_devicePlatform;
                info.deviceType = (EModernTimes_DeviceType)instrument.m_deviceType;
                info.serialNumber = instrument.m_serialNumber;
                info.hardwareVersion = instrument.m_hardwareVersion;
                info.softwareVersion = getSoftwareVersion();
            }
            catch (CDeviceAdapterException e)
            {
                info.error.handleException(e.Message);
                e.finalize();
            }

            return info;
        }

        public InMotionProductionInfo getProductionInfo()
        {
            InMotionProductionInfo info = new InMotionProductionInfo();

            if (!connectionstate.connected)
            {
                info.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return info;
            }

            try
            {
                ModernTimesInstrumentInfo instrument = device.getInstrumentInfo();
                info.serialNumber = instrument.m_serialNumber;
                info.productionDate = instrument.m_productionDate;
                info.devicePlatform = (EModernTimes_DevicePlatform)instrument.m_devicePlatform;
                info.deviceType = (EModernTimes_DeviceType)instrument.m_deviceType;
                info.hardwareVersion = instrument.m_hardwareVersion;
            }
            catch (CDeviceAdapterException e)
            {
                info.error.handleException(e.Message);
                e.finalize();
            }

            return info;
        }

        /// <summary>
        /// Firmware version as "major.minor" with two minor digits, e.g. "2.15"; empty if it
        /// cannot be read.
        /// </summary>
        public string getSoftwareVersion()
        {
            try
            {
                FirmwareInformation fw = device.getFirmwareVersion();
                return fw.majorVersion.ToString() + "." + fw.minorVersion.ToString("D2");
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return "";
            }
        }

        public EModernTimes_TitrationHead getTitrationHead()
        {
            try
            {
                return (EModernTimes_TitrationHead)device.getTitrationHead();
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return EModernTimes_TitrationHead.eModernTimesTitrationHead_Standard;
            }
        }

        public InMotionError setSerialNumber(string serialNumber)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            if (string.IsNullOrEmpty(serialNumber))
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_InvalidParam, "Serial Number", "The serial number is empty.");
                return err;
            }

            try
            {
                device.setSerialNumber(serialNumber);
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        /// <summary>
        /// Typifies the instrument; the instrument restarts with the new type, so the connection has
        /// to be opened again afterwards.
        /// </summary>
        public InMotionError setDeviceType(EModernTimes_DeviceType deviceType)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            if (deviceType == EModernTimes_DeviceType.NOF_TYPES)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_InvalidParam, "Device Type", deviceType.ToString());
                return err;
            }

            try
            {
                device.setDeviceType((uint)deviceType);
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        /// <summary>
        /// Service dates are kept as "dd.MM.yyyy"; an unset date reads "00.00.0000".
        /// </summary>
        public string getLastServiceDate()
        {
            return getServiceDate(false);
        }

        public string getNextServiceDate()
        {
            return getServiceDate(true);
        }

        public InMotionError setLastServiceDate(string lastServiceDate)
        {
            return setServiceDate(false, lastServiceDate);
        }

        public InMotionError setNextServiceDate(string nextServiceDate)
        {
            return setServiceDate(true, nextServiceDate);
        }

        private string getServiceDate(bool next)
        {
            if (!connectionstate.connected)
            {
                return "";
            }

            try
            {
                return device.getServiceDate(next);
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return "";
            }
        }

        private InMotionError setServiceDate(bool next, string date)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            DateTime parsed;
            if (date == null || !DateTime.TryParseExact(date, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_InvalidParam, next ? "Next Service Date" : "Last Service Date", "Date expected as dd.MM.yyyy: " + date);
                return err;
            }

            try
            {
                device.setServiceDate(next, date);
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        /// <summary>
        /// Updates the firmware from the file. Without force, a file of the installed version is not
        /// loaded again.
        /// </summary>
        public InMotionError updateFirmware(string fileName, bool force)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            string fileVersion = getFwFileVersion(fileName);
            if (fileVersion == "")
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_FwUpdateError, "Firmware File", "Could not read the firmware file " + fileName + ".");
                return err;
            }

            if (!force && fileVersion == getSoftwareVersion())
            {
                return err;
            }

            try
            {
                device.updateFirmware(fileName);
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        #endregion

        #region rack

        /// <summary>
        /// Type of the mounted rack; None without a valid rack.
        /// </summary>
        public EModernTimes_RackType getRackType()
        {
            return getRackTypeAndInfo().type;
        }

        public InMotionRackType getRackTypeAndInfo()
        {
            InMotionRackType info = new InMotionRackType();

            if (!connectionstate.connected)
            {
                return info;
            }

            try
            {
                ModernTimesRackInfo rackInfo = device.getRackInfo(0);
                info.valid = (EModernTimes_RackValid)rackInfo.m_rackValid;
                if (info.valid == EModernTimes_RackValid.eModernTimesRackValid_Ok)
                {
                    info.type = (EModernTimes_RackType)rackInfo.m_rackType;
                }
                info.family = getRackFamilyFromRackType(info.type);
                info.nrOfRows = (int)rackInfo.m_nofRows;
                info.nrOfReachableBeakers = (int)rackInfo.m_nofReachableBeakers;
                info.beakerHeight = rackInfo.m_beakerHeight;
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
            }

            return info;
        }

        /// <summary>
        /// Programs the rack type; writeRfid stores it on the rack tag where the rack has one.
        /// </summary>
        public InMotionError setRackType(EModernTimes_RackType rackType, bool writeRfid)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            if (rackType == EModernTimes_RackType.eModernTimes_RackType_None)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_InvalidParam, "Rack Type", rackType.ToString());
                return err;
            }

            try
            {
                device.setRackType((uint)rackType, writeRfid && rackType.HasRfid());
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        /// <summary>
        /// Tag read by the RFID reader (0: the batch rack); empty if none could be read.
        /// </summary>
        public string readRfidInventory(uint index)
        {
            try
            {
                return device.readRfidInventory(index);
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return "";
            }
        }

        /// <summary>
        /// Reads whether the one wire position of the rack sensor driver board is empty; the board
        /// is there on a KF Pro.
        /// </summary>
        private InMotionError checkRackSensorDriverBoardOneWireEmpty(ref bool empty)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            try
            {
                empty = device.getChannelOneWireUid(RACK_SENSOR_DRIVER_BOARD_ONE_WIRE) == 0;
            }
            catch (CDeviceAdapterException e)
            {
                err.handleException(e.Message);
                e.finalize();
            }

            return err;
        }

        #endregion

        #region diagnostics

        public InMotionDiagnosticsResults runDiagnostics()
        {
            InMotionDiagnosticsResults res = new InMotionDiagnosticsResults();

            if (!connectionstate.connected)
            {
                res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return res;
            }

            try
            {
                int yes = (int)EInMotionSensorValue_TestMotorL6470.yes;
                res.L6470_X_available = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.IsAvailable_L6470_X) == yes;
                res.L6470_Y1_available = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.IsAvailable_L6470_Y1) == yes;
                res.L6470_Z1_available = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.IsAvailable_L6470_Z1) == yes;
                res.L6470_Y2_available = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.IsAvailable_L6470_Y2) == yes;
                res.L6470_Z2_available = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.IsAvailable_L6470_Z2) == yes;

                yes = (int)EInMotionSensorValue_TestMotorPCA9575.yes;
                res.PCA9575_X_available = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.IsAvailable_PCA9575_X) == yes;
                res.PCA9575_Y1_available = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.IsAvailable_PCA9575_Y1) == yes;
                res.PCA9575_Z1_available = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.IsAvailable_PCA9575_Z1) == yes;
                res.PCA9575_Y2_available = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.IsAvailable_PCA9575_Y2) == yes;
                res.PCA9575_Z2_available = device.getSensorValueTest((uint)EModernTimes_SensorStateTest.IsAvailable_PCA9575_Z2) == yes;

                InMotionOptions options = getOptions();
                res.kfBoard_available = options.kfBoard_available;
                res.ovenPowerBoard_available = options.ovenPowerBoard_available;
                res.pxFunctionBoard_available = options.pxFunctionBoard_available;
                res.rfidRackManager_available = isRFIDRackManagerAvailable();

                res.towerAType = readTowerType(EInMotionTower.eInMotionTower_TowerA);
                res.towerBType = readTowerType(EInMotionTower.eInMotionTower_TowerB);
            }
            catch (CDeviceAdapterException e)
            {
                res.error.handleException(e.Message);
                e.finalize();
            }

            return res;
        }

        private InMotionTowerType readTowerType(EInMotionTower tower)
        {
            ModernTimesTowerTypeInfo ti = device.getTowerType((uint)tower);
            return new InMotionTowerType()
            {
                towerAvailable = ti.m_bTowerAvailable,
                towerType = (EModernTimes_TowerType)ti.m_towerType,
                towerOrientation = (EModernTimes_TowerOrientation)ti.m_towerOrientation
            };
        }

        /// <summary>
        /// Lists the components of the diagnostics with their status for the device type: a
        /// component the type needs is required, any other optional. A missing required component
        /// sets a NotPresent error naming the first one.
        /// </summary>
        public InMotionHWDetectionResults hwDetectionCheck(InMotionDiagnosticsResults diag, EModernTimes_DeviceType deviceType)
        {
            InMotionHWDetectionResults res = new InMotionHWDetectionResults();

            if (diag.error.isSet())
            {
                res.error = diag.error;
                return res;
            }

            EInMotionDeviceFamily family = convertDeviceTypeToFamily(deviceType);
            bool withArm = deviceType == EModernTimes_DeviceType.Pro || deviceType == EModernTimes_DeviceType.Max || family == EInMotionDeviceFamily.PX;
            bool withRackDrive = deviceType != EModernTimes_DeviceType.PX_Single;

            addComponent(res, EInMotionErrorSource.eInMotionErrorSource_Rack, withRackDrive, parseDiagnostics_isRackDriveAvailable(diag));
            addComponent(res, EInMotionErrorSource.eInMotionErrorSource_TowerA, true, parseDiagnostics_isTowerAvailable(diag, EInMotionTower.eInMotionTower_TowerA));
            addComponent(res, EInMotionErrorSource.eInMotionErrorSource_TowerB, deviceType == EModernTimes_DeviceType.Max, parseDiagnostics_isTowerAvailable(diag, EInMotionTower.eInMotionTower_TowerB));
            addComponent(res, EInMotionErrorSource.eInMotionErrorSource_ArmA, withArm, parseDiagnostics_isArmAvailable(diag, EInMotionTower.eInMotionTower_TowerA));
            addComponent(res, EInMotionErrorSource.eInMotionErrorSource_ArmB, deviceType == EModernTimes_DeviceType.Max, parseDiagnostics_isArmAvailable(diag, EInMotionTower.eInMotionTower_TowerB));
            addComponent(res, EInMotionErrorSource.eInMotionErrorSource_KFFunctionBoard, family == EInMotionDeviceFamily.KF, diag.kfBoard_available);
            addComponent(res, EInMotionErrorSource.eInMotionErrorSource_KFOvenPowerBoard, family == EInMotionDeviceFamily.KF, diag.ovenPowerBoard_available);
            addComponent(res, EInMotionErrorSource.eInMotionErrorSource_PXFunctionBoard, family == EInMotionDeviceFamily.PX, diag.pxFunctionBoard_available);
            addComponent(res, EInMotionErrorSource.eInMotionErrorSource_RFID_Rack_Manager, deviceType == EModernTimes_DeviceType.PX_420, diag.rfidRackManager_available);

            foreach (KeyValuePair<EInMotionErrorSource, EInMotionComponentStatus> component in res.componentList)
            {
                if (component.Value == EInMotionComponentStatus.requiredMissing)
                {
                    res.error.setError(EInMotionErrorCode.eInMotionErrorCode_NotPresent, component.Key, EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected);
                    break;
                }
            }

            res.success = !res.error.isSet();
            return res;
        }

        private static void addComponent(InMotionHWDetectionResults res, EInMotionErrorSource component, bool required, bool detected)
        {
            EInMotionComponentStatus status;
            if (required)
            {
                status = detected ? EInMotionComponentStatus.requiredDetected : EInMotionComponentStatus.requiredMissing;
            }
            else
            {
                status = detected ? EInMotionComponentStatus.optionalDetected : EInMotionComponentStatus.optionalMissing;
            }
            res.componentList[component] = status;
        }

        /// <summary>
        /// Value of a sensor; throws CDeviceAdapterException when it cannot be read.
        /// </summary>
        private int getSensorValue(EModernTimes_SensorStateTest sensor)
        {
            return device.getSensorValueTest((uint)sensor);
        }

        /// <summary>
        /// True if the beaker detection sensor of the tower detects a beaker.
        /// </summary>
        private bool getBeakerDetectionSensorDirect(EInMotionTower tower)
        {
            try
            {
                ESensor sensor = tower == EInMotionTower.eInMotionTower_TowerB ? ESensor.eSensor_TowerBBeakerDetection : ESensor.eSensor_TowerABeakerDetection;
                return device.getSensorValueTest((uint)sensor) == 1;
            }
            catch (CDeviceAdapterException e)
            {
                e.finalize();
                return false;
            }
        }

        #endregion

        #region asynchronous tests

        private readonly object testLock = new object();
        private bool testActive;
        private EInMotionTestState testState = EInMotionTestState.idle;
        private CancellationTokenSource stopCts;
        private CancellationTokenSource linkedCts;

        /// <summary>
        /// Starts the frame of an asynchronous test: linkedCts ends it on the caller's token or on
        /// stopTest. Only one test runs at a time.
        /// </summary>
        private InMotionError prepareAsyncTest(CancellationToken token)
        {
            InMotionError err = new InMotionError();

            if (!connectionstate.connected)
            {
                err.setError(EInMotionErrorCode.eInMotionErrorCode_NoConnection);
                return err;
            }

            lock (testLock)
            {
                if (testActive)
                {
                    err.setError(EInMotionErrorCode.eInMotionErrorCode_UnableToStart, EInMotionErrorSource.eInMotionErrorSource_InMotion, EInMotionErrorDetail.eInMotionErrorDetail_TestRunning);
                    return err;
                }

                stopCts?.Dispose();
                linkedCts?.Dispose();
                stopCts = new CancellationTokenSource();
                linkedCts = CancellationTokenSource.CreateLinkedTokenSource(token, stopCts.Token);
                evtContinueTest.Reset();
                testActive = true;
            }

            updateTestState(EInMotionTestState.running, true);
            return err;
        }

        private void finalizeAsyncTest()
        {
            lock (testLock)
            {
                testActive = false;
            }

            updateTestState(EInMotionTestState.idle, true);
        }

        private bool isTestActive()
        {
            lock (testLock)
            {
                return testActive;
            }
        }

        /// <summary>
        /// Records the state of the running test; notify reports it through evtTestStateChanged.
        /// </summary>
        private void updateTestState(EInMotionTestState state, bool notify)
        {
            testState = state;
            if (notify)
            {
                evtTestStateChanged?.Invoke(this, state);
            }
        }

        public EInMotionTestState getTestState()
        {
            return testState;
        }

        private void onEvtUserInputRequired(EInMotionUserInstruction instruction)
        {
            evtUserInputRequired?.Invoke(this, instruction);
        }

        /// <summary>
        /// Cancels the running asynchronous test; a test waiting for the user goes on to its end.
        /// </summary>
        public void stopTest()
        {
            lock (testLock)
            {
                if (testActive && stopCts != null)
                {
                    stopCts.Cancel();
                }
            }

            evtContinueTest.Set();
        }

        #endregion
    }
}
