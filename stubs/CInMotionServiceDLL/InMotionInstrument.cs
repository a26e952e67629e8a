// Stand-in for the InMotion autosampler behind the maker's CInMotionServiceDLL / DeviceAdapter
// libraries: a simulated instrument (firmware side) that the DeviceAdapter stand-in talks to. Written
// from the InMotion service's calls; not the maker's firmware. Every answer is computed from the
// simulated state (motor positions, rack, beakers, channels, valves, pressure, oven, counters) and the
// inputs. Tests plug one in on a port name (Plug), act as the user on it (remove the safety cover,
// take out a vial, ...) and read its state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DeviceAdapter;

namespace CInMotionServiceDLL
{
    /// <summary>
    /// Model presets of the simulated instrument.
    /// </summary>
    public enum InMotionModel
    {
        Flex,
        Pro,
        Max,
        KF,
        KFPro,
        PXOne,
        PXPro,
        PXMax,
    }

    /// <summary>
    /// A simulated InMotion autosampler. Motor positions are in steps; the lift counts from 0 at the
    /// top downwards, the arm from 0 at home outwards, the rack from its home flag onwards. Moves
    /// complete at once; pressure, oven temperature and pump operating time follow the wall clock.
    /// </summary>
    public class InMotionInstrument
    {
        #region protocol numbers (the instrument interface)

        // message ids
        private const uint MsgLifeSign = 0x01, MsgResetMechanics = 0x02, MsgSetChannelSpeed = 0x10, MsgSetChannelState = 0x11,
            MsgSetChannelStateWithNotif = 0x12, MsgSetTargetTemperature = 0x20, MsgOvenTestCommand = 0x21,
            MsgMoveLift = 0x30, MsgLiftReached = 0x31, MsgMoveRack = 0x32, MsgRackReached = 0x33, MsgMoveArm = 0x34,
            MsgArmReached = 0x35, MsgMotorTestCommand = 0x40, MsgGetAbsPosition = 0x41, MsgSetBeakerHeight = 0x50,
            MsgSetMotorAdjustment = 0x51, MsgNotifOvenReached = 0x60, MsgNotifPressure = 0x61, MsgNotifLeakTest = 0x62,
            MsgNotifCoverRemoved = 0x63, MsgNotifCoverAttached = 0x64, MsgNotifFatalError = 0x6F,
            MsgGeneral = 0x70, MsgFirmware = 0x71, MsgGasFlow = 0x72, MsgSampleReader = 0x73;

        // command results
        private const uint Accepted = 0, RejParameterRange = 5, RejDeviceNotPresent = 7, RejWrongState = 9,
            RejInvalidFwImage = 10, RejRackNotReady = 14, RejLiftInWrongPosition = 17, RejChannelNotPresent = 28,
            RejBeakerHeight = 104;

        // fatal error reason, source and detail of a failed homing
        private const uint ReasonHomingFailed = 9, SourceRack = 1, DetailHomingMove = 15;

        // states
        private const int StateReady = 3, StateError = 4;

        // sensor ids
        private const uint SRotationA = 0, SRotationB = 1, SBeakerA = 2, SBeakerB = 3, SHomeX = 4, SHomeY1 = 5, SHomeZ1 = 6,
            SHomeY2 = 7, SHomeZ2 = 8, SAdcVoltage = 13, SAdcCurrent = 14, SBarcode1Det = 19, SBarcode2Det = 20, SNDetRfid1 = 21,
            SNDetRfid2 = 22, SL6470X = 28, SPCA9575X = 33, SMotorAdjX = 38, SSmartSensY1 = 43, SSmartSensY2 = 44,
            SLongtermResult = 45, SLongtermTime = 47, SOperatingHours = 48, SCoverUpEnEm1 = 54, SCoverUpEnHm1 = 58,
            SAdcPump1A = 91, SAdcStirrer1 = 103, SAdcCoverUp1 = 109, SKfOvenCycles = 132, SRfidRackManager = 201,
            SValveState = 203, SCoverSensor = 236, SVialSensor = 237, SBeakerSensor = 248, SPxBoardRevision = 250,
            SPxBoardType = 254, SLiftCycles = 260, SArmCycles = 261, SPumpOperatingTime = 262, SPumpStarts = 263,
            SRackMovements = 264, SValveStarts = 265, SAdcPressure = 266, SVialDetectionPosition = 276,
            SBeakerDetectionPosition = 277, SResetLiftCycles = 373, SResetArmCycles = 374, SResetPumpOperatingTime = 375,
            SResetPumpStarts = 376, SResetRackMovements = 377, SResetValveStarts = 378;

        // channels
        private const uint ChPump1 = 0, ChStirrer1 = 10, ChCoverUp1 = 20, ChRackSensorDriverOneWire = 50, ChOvenFan = 43,
            ChPressure = 66, ChValve1 = 70, ChFillPump = 128, ChRinsePump = 130, ChDryPump = 131,
            ChPressureNotif = 200, ChLeakTest = 201;

        // accessory types
        private const uint TypeNone = 0, TypeDC1 = 1, TypeSPR200 = 2, TypeStopValve = 3, TypeHeatingTube = 4, TypePump = 7;

        // lift position ids
        private const uint LiftHome = 0, LiftRotate = 1, LiftRotationCheck = 2, LiftDownTest = 3, LiftKFVial = 4, LiftPXVial = 5,
            LiftPXVialDetect = 6, LiftPXPressureRelease = 7, LiftDown = 8;

        // arm position ids
        private const uint ArmHome = 0, ArmPXHome = 1, ArmVial = 2, ArmMaxOut = 3, ArmRinsingStation = 4;

        // motor ids and adjustment ids
        private const uint MotorTowerA = 0, MotorTowerB = 1, MotorArmA = 2, MotorArmB = 3, MotorRack = 4, AdjArmRow2 = 210, AdjRinsingStation = 211;

        // motor test commands
        private const uint MotorActivate = 0, MotorGoto = 1, MotorStop = 2;

        // data option readers
        private const uint ReaderBarcode1 = 1, ReaderBarcode2 = 2, ReaderRfid1 = 3, ReaderRfid2 = 4, ReaderRack = 5, ReaderBarcodePX = 6;

        // sample reader results
        private const uint ReaderSuccess = 1, ReaderNoData = 2;

        #endregion

        #region geometry

        private const int LiftSafe = 350;
        private const int LiftHomeWindow = 50;
        private const int RotationWindowTop = 200, RotationWindowBottom = 600;
        private const int VialSensorTop = 350;
        private const int RackHomeFlagBefore = 150, RackHomeFlagAfter = 300;
        private const int LiftStepsPerDmm = 2;

        private static readonly Dictionary<uint, int[]> RackRows = new Dictionary<uint, int[]>()
        {
            { 1, new[] { 18 } }, { 2, new[] { 11 } }, { 3, new[] { 15 } }, { 4, new[] { 27 } }, { 5, new[] { 50 } },
            { 6, new[] { 17, 11, 6 } }, { 7, new[] { 14, 9 } }, { 8, new[] { 25, 20, 15, 9 } }, { 9, new[] { 50, 42, 38, 30, 22 } },
            { 10, new[] { 24, 19, 12 } }, { 11, new[] { 15, 9 } }, { 12, new[] { 25, 18 } }, { 13, new[] { 38, 32, 25, 18 } },
            { 14, new[] { 70, 62, 55, 48, 40, 28 } }, { 15, new[] { 16 } }, { 16, new[] { 18 } }, { 17, new[] { 17, 12 } },
            { 18, new[] { 27, 20, 14 } }, { 19, new[] { 26 } }, { 20, new[] { 24 } }, { 21, new[] { 20 } }, { 22, new[] { 6 } },
            { 23, new[] { 26, 20 } }, { 24, new[] { 20, 16 } }, { 25, new[] { 22 } }, { 26, new[] { 40, 32 } },
            { 27, new[] { 50, 42 } }, { 28, new[] { 1 } }, { 29, new[] { 34, 26 } }, { 30, new[] { 32 } }, { 31, new[] { 6 } },
        };

        // KF racks 19..22 and 31 (the KF Six rack), PX racks 23..30 (the 250 size has no RFID tag: 19..25, 28 and 31)
        private static bool isKFRack(uint type) { return (type >= 19 && type <= 22) || type == 31; }
        private static bool isPXRack(uint type) { return type >= 23 && type <= 30; }
        private static bool isRackSize250(uint type) { return (type >= 19 && type <= 25) || type == 28 || type == 31; }

        #endregion

        #region registry

        private static readonly Dictionary<string, InMotionInstrument> plugged = new Dictionary<string, InMotionInstrument>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Plugs a new simulated instrument of the model in on the port; it replaces one plugged in
        /// there before.
        /// </summary>
        public static InMotionInstrument Plug(string port, InMotionModel model)
        {
            InMotionInstrument instrument = new InMotionInstrument(port, model);
            lock (plugged)
            {
                plugged[port] = instrument;
            }
            return instrument;
        }

        public static void Unplug(string port)
        {
            lock (plugged)
            {
                plugged.Remove(port);
            }
        }

        /// <summary>
        /// The instrument plugged in on the port, or null.
        /// </summary>
        public static InMotionInstrument Find(string port)
        {
            if (port == null)
            {
                return null;
            }
            lock (plugged)
            {
                InMotionInstrument instrument;
                return plugged.TryGetValue(port, out instrument) ? instrument : null;
            }
        }

        #endregion

        #region state

        private readonly object sync = new object();
        private readonly Queue<ModernTimesMessage> messages = new Queue<ModernTimesMessage>();
        private readonly DateTime powerOn = DateTime.UtcNow;
        private DateTime lastAdvance = DateTime.UtcNow;

        private class Channel
        {
            public uint Speed;
            public uint Direction;
            public bool On;
            public DateTime OnSince;
        }

        private readonly Dictionary<uint, Channel> channels = new Dictionary<uint, Channel>();
        private readonly Dictionary<uint, int> actors = new Dictionary<uint, int>();
        private readonly Dictionary<uint, int> adjustments = new Dictionary<uint, int>();
        private readonly Dictionary<uint, int> defaultAdjustments = new Dictionary<uint, int>();

        private readonly bool[] motorPresent = new bool[5];
        private readonly int[] lift = new int[2];
        private readonly int[] arm = new int[2];
        private readonly uint[] beakerHeightSetting = new uint[2];
        private int rackSteps;
        private uint beaker = 1;
        private int state = StateReady;
        private uint[] lastError = new uint[3];
        private uint[] lastStoredError = new uint[3];

        private readonly int[] pumpStarts = new int[3];
        private readonly double[] pumpSeconds = new double[3];
        private readonly int[] valveStarts = new int[8];
        private int liftCycles, armCycles, rackMovements;

        private double pressure;
        private readonly Queue<double> pressureHistory = new Queue<double>();
        private bool pressureNotif;
        private DateTime lastPressureNotif = DateTime.MinValue;
        private int leakTestPhase; // 0 none, 1 build, 2 hold
        private DateTime leakTestPhaseStart;
        private double leakTestReached;
        private uint vialDetectionPosition, beakerDetectionPosition;

        private double ovenTemperature = 25.0;
        private double ovenTarget = 25.0;
        private double ovenRate;
        private bool ovenHeating;
        private bool ovenReachedSent = true;
        private int ovenState = 1;

        private double gasFlow;
        private double gasFlowCalGain = 1.0, gasFlowCalOffset = 0.0;
        private readonly double[] gasFlowPointRaw = new double[3];
        private readonly double[] gasFlowPointTrue = new double[3];
        private readonly bool[] gasFlowPointSet = new bool[3];

        #endregion

        #region configuration the tests (the user and the workshop) change

        public string Port { get; private set; }
        public InMotionModel Model { get; private set; }
        public bool IsOpen { get; private set; }

        public uint DeviceType { get; set; }
        public uint DevicePlatform { get; set; } = 1;
        public string SerialNumber { get; set; } = "B123456789";
        public string HardwareVersion { get; set; } = "1.2";
        public string ProductionDate { get; set; } = "14.03.2019";
        /// <summary>Service dates of an instrument in service: serviced half a year ago, due in half a year.</summary>
        public string LastServiceDate { get; set; } = DateTime.Today.AddMonths(-6).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
        public string NextServiceDate { get; set; } = DateTime.Today.AddMonths(6).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
        public uint FirmwareMajor { get; set; } = 2;
        public uint FirmwareMinor { get; set; } = 15;
        public int TitrationHead { get; set; }
        public int OperatingHoursBefore { get; set; } = 1234;

        public bool KFBoard { get; set; }
        public bool OvenPowerBoard { get; set; }
        public bool PXBoard { get; set; }
        public bool RfidRackManager { get; set; }
        public bool RackSensorDriverBoard { get; set; }
        /// <summary>Option boards in slots 0 and 1 (0 none, 1 function board, 2 reflow data board, 3 parallel option board).</summary>
        public int BoardInSlot0 { get; set; }
        public int BoardInSlot1 { get; set; }

        /// <summary>Tower A and B fitted, with their type (1 Flex, 2 Pro/Max, 3 KF, 4 PX).</summary>
        public bool[] TowerAvailable { get; } = new bool[2];
        public int[] TowerType { get; } = new int[2];

        /// <summary>Steps the beaker sensor of each tower triggers below the beaker top (mechanical tolerance).</summary>
        public int[] MechanicalOffset { get; } = new int[] { 12, 17 };

        public bool RackPresent { get; set; } = true;
        public uint RackType { get; set; }

        /// <summary>Height of the beakers in the rack in tenths of a mm.</summary>
        public int PhysicalBeakerHeight { get; set; }

        /// <summary>Rack positions without a beaker; on a PX by default position 2, the empty position of the vial checks.</summary>
        public HashSet<uint> EmptyPositions { get; } = new HashSet<uint>();

        /// <summary>Accessory type on pump outputs 1 to 6 (0 none, 1 DC1 air pump of a KF, 2 SPR200 pump, 3 stop valve, 4 heating tube, 7 ordinary pump).</summary>
        public uint[] PumpOutputs { get; } = new uint[6];
        public bool[] Stirrers { get; } = new bool[6];
        public bool[] CoverUps { get; } = new bool[4];
        public bool[] BarcodeReaders { get; } = new bool[2];
        public bool[] RfidReaders { get; } = new bool[2];
        public bool[] SmartSensors { get; } = new bool[] { true, true };

        public bool SafetyCoverPresent { get; private set; } = true;

        /// <summary>Pressure loss of the PX sample path in mbar/s while no valve vents it.</summary>
        public double LeakRate { get; set; } = 0.2;

        /// <summary>Pressure rise of the fill pump at full speed in mbar/s.</summary>
        public double FillRate { get; set; } = 500.0;

        /// <summary>Heating rate of the KF oven in degrees per second when no slope is given.</summary>
        public double OvenHeatingRate { get; set; } = 20.0;

        /// <summary>Supply voltage in mV.</summary>
        public int SupplyVoltage { get; set; } = 24000;

        /// <summary>Gas flow in mL/min an external flow meter would show.</summary>
        public double TrueGasFlow { get { lock (sync) { return gasFlow; } } }

        public double Pressure { get { lock (sync) { advance(); return pressure; } } }
        public double OvenTemperature { get { lock (sync) { advance(); return ovenTemperature; } } }
        public int State { get { lock (sync) { return state; } } }

        public int GetLiftPosition(int tower) { lock (sync) { return lift[tower]; } }
        public int GetArmPosition(int armIndex) { lock (sync) { return arm[armIndex]; } }
        public int RackSteps { get { lock (sync) { return rackSteps; } } }
        public uint ActualBeaker { get { lock (sync) { return beaker; } } }
        public int GetAdjustment(uint id) { lock (sync) { return adjustmentOf(id); } }
        public bool IsValveOpen(int valveIndex) { lock (sync) { return channelOn(ChValve1 + (uint)valveIndex); } }
        public bool IsChannelOn(uint channel) { lock (sync) { return channelOn(channel); } }
        public int GetActor(uint sensorId) { lock (sync) { int v; return actors.TryGetValue(sensorId, out v) ? v : 0; } }

        #endregion

        private InMotionInstrument(string port, InMotionModel model)
        {
            Port = port;
            Model = model;
            TowerAvailable[0] = true;
            motorPresent[MotorTowerA] = true;
            motorPresent[MotorRack] = true;

            switch (model)
            {
                case InMotionModel.Flex:
                    DeviceType = 2; TowerType[0] = 1; RackType = 1; BoardInSlot0 = 1;
                    PumpOutputs[0] = TypePump; PumpOutputs[1] = TypePump; Stirrers[0] = true; Stirrers[1] = true;
                    break;
                case InMotionModel.Pro:
                case InMotionModel.Max:
                    DeviceType = model == InMotionModel.Pro ? 3u : 4u; TowerType[0] = 2; RackType = model == InMotionModel.Pro ? 6u : 10u;
                    motorPresent[MotorArmA] = true; BoardInSlot0 = 1; BoardInSlot1 = 3;
                    PumpOutputs[0] = TypePump; PumpOutputs[1] = TypeSPR200; Stirrers[0] = true; Stirrers[1] = true;
                    CoverUps[0] = true; CoverUps[1] = true; BarcodeReaders[0] = true; RfidReaders[0] = true;
                    if (model == InMotionModel.Max)
                    {
                        TowerAvailable[1] = true; TowerType[1] = 2; motorPresent[MotorTowerB] = true; motorPresent[MotorArmB] = true;
                    }
                    break;
                case InMotionModel.KF:
                case InMotionModel.KFPro:
                    DeviceType = model == InMotionModel.KF ? 5u : 6u; TowerType[0] = 3; RackType = 20; KFBoard = true; OvenPowerBoard = true;
                    RackSensorDriverBoard = model == InMotionModel.KFPro; BoardInSlot0 = 1;
                    PumpOutputs[0] = TypeDC1; PumpOutputs[1] = TypeHeatingTube;
                    break;
                default:
                    DeviceType = model == InMotionModel.PXOne ? 9u : (model == InMotionModel.PXPro ? 10u : 12u);
                    TowerType[0] = 4; PXBoard = true; motorPresent[MotorArmA] = true; BoardInSlot0 = 1; BarcodeReaders[0] = true;
                    RackType = model == InMotionModel.PXOne ? 28u : (model == InMotionModel.PXPro ? 23u : 26u);
                    motorPresent[MotorRack] = model != InMotionModel.PXOne;
                    EmptyPositions.Add(2);
                    RfidRackManager = model == InMotionModel.PXMax;
                    break;
            }

            PhysicalBeakerHeight = isPXRack(RackType) ? 375 : (isKFRack(RackType) ? 400 : 1000);
            beakerHeightSetting[0] = (uint)PhysicalBeakerHeight;
            beakerHeightSetting[1] = (uint)PhysicalBeakerHeight;
            rackSteps = rackZero();
            lift[0] = restLift();
            lift[1] = restLift();
        }

        #region connection and messages

        public void open()
        {
            lock (sync)
            {
                IsOpen = true;
                messages.Clear();
            }
        }

        public void close()
        {
            lock (sync)
            {
                IsOpen = false;
                pressureNotif = false;
                messages.Clear();
                Monitor.PulseAll(sync);
            }
        }

        public ModernTimesMessage receiveMessage(int timeoutMs)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (sync)
            {
                while (true)
                {
                    advance();
                    if (messages.Count > 0)
                    {
                        return messages.Dequeue();
                    }
                    int remaining = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (remaining <= 0 || !IsOpen)
                    {
                        return null;
                    }
                    Monitor.Wait(sync, Math.Min(remaining, 50));
                }
            }
        }

        private void send(uint msgId, uint result, params uint[] parameters)
        {
            messages.Enqueue(new ModernTimesMessage(msgId, result, parameters));
            Monitor.PulseAll(sync);
        }

        private static CDeviceAdapterException denied(uint msgId, uint code)
        {
            return CDeviceAdapterException.CommandDenied(msgId, code);
        }

        #endregion

        #region user actions

        /// <summary>The user takes off the PX safety cover; the instrument notifies it.</summary>
        public void RemoveSafetyCover()
        {
            lock (sync)
            {
                SafetyCoverPresent = false;
                send(MsgNotifCoverRemoved, Accepted);
            }
        }

        /// <summary>The user puts the PX safety cover back; the instrument notifies it.</summary>
        public void AttachSafetyCover()
        {
            lock (sync)
            {
                SafetyCoverPresent = true;
                send(MsgNotifCoverAttached, Accepted);
            }
        }

        /// <summary>A fatal error occurs (for example a blocked motor): the instrument stops, stores and notifies it.</summary>
        public void RaiseFatalError(uint reason, uint source, uint detail)
        {
            lock (sync)
            {
                raiseFatalError(reason, source, detail);
            }
        }

        private void raiseFatalError(uint reason, uint source, uint detail)
        {
            state = StateError;
            lastError = new uint[] { reason, source, detail };
            lastStoredError = new uint[] { reason, source, detail };
            send(MsgNotifFatalError, Accepted, reason, source, detail);
        }

        #endregion

        #region identification

        public int getState()
        {
            lock (sync) { return state; }
        }

        public ModernTimesFatalError getLastError(bool stored)
        {
            lock (sync)
            {
                uint[] e = stored ? lastStoredError : lastError;
                return new ModernTimesFatalError() { m_reason = e[0], m_source = e[1], m_details = e[2] };
            }
        }

        public ModernTimesInstrumentInfo getInstrumentInfo()
        {
            lock (sync)
            {
                return new ModernTimesInstrumentInfo()
                {
                    m_deviceId = "IM" + SerialNumber,
                    m_serialNumber = SerialNumber,
                    m_deviceType = DeviceType,
                    m_devicePlatform = DevicePlatform,
                    m_hardwareVersion = HardwareVersion,
                    m_productionDate = ProductionDate
                };
            }
        }

        public void setSerialNumber(string serialNumber)
        {
            lock (sync)
            {
                if (string.IsNullOrEmpty(serialNumber) || serialNumber.Length > 16)
                {
                    throw denied(MsgGeneral, RejParameterRange);
                }
                SerialNumber = serialNumber;
            }
        }

        public void setDeviceType(uint deviceType)
        {
            lock (sync)
            {
                if (deviceType >= 13)
                {
                    throw denied(MsgGeneral, RejParameterRange);
                }
                DeviceType = deviceType;
                if (DevicePlatform == 0 && deviceType != 0)
                {
                    DevicePlatform = 1;
                }
            }
        }

        public string getServiceDate(bool next)
        {
            lock (sync) { return next ? NextServiceDate : LastServiceDate; }
        }

        public void setServiceDate(bool next, string date)
        {
            lock (sync)
            {
                DateTime parsed;
                if (date == null || !DateTime.TryParseExact(date, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                {
                    throw denied(MsgGeneral, RejParameterRange);
                }
                if (next) NextServiceDate = date; else LastServiceDate = date;
            }
        }

        public int getTitrationHead()
        {
            lock (sync) { return TitrationHead; }
        }

        public void getOptions(ModernTimesOptions options)
        {
            lock (sync)
            {
                options.m_availableOptions = (byte)((KFBoard ? 0x01 : 0) | (OvenPowerBoard ? 0x02 : 0) | (PXBoard ? 0x04 : 0));
                options.m_boardInSlot0 = BoardInSlot0;
                options.m_boardInSlot1 = BoardInSlot1;
                options.m_boardRevisionInSlot0 = BoardInSlot0 != 0 ? 2 : 0;
                options.m_boardRevisionInSlot1 = BoardInSlot1 != 0 ? 1 : 0;
                options.m_nofCoverUps = CoverUps.Count(c => c);
                options.m_nofPumps = 2 * PumpOutputs.Count(p => p != TypeNone);
                options.m_nofStirrers = Stirrers.Count(s => s);
            }
        }

        public FirmwareInformation getFirmwareVersion()
        {
            lock (sync) { return new FirmwareInformation() { majorVersion = FirmwareMajor, minorVersion = FirmwareMinor }; }
        }

        /// <summary>
        /// Version of a firmware image: its first line reads "IMFW major.minor".
        /// </summary>
        public FirmwareInformation getFirmwareFileVersion(string file)
        {
            string line = null;
            try
            {
                using (StreamReader reader = new StreamReader(file))
                {
                    line = reader.ReadLine();
                }
            }
            catch (Exception)
            {
                throw denied(MsgFirmware, RejInvalidFwImage);
            }

            uint major, minor;
            string[] parts = line == null ? new string[0] : line.Trim().Split(' ');
            string[] version = parts.Length == 2 && parts[0] == "IMFW" ? parts[1].Split('.') : new string[0];
            if (version.Length != 2 || !uint.TryParse(version[0], out major) || !uint.TryParse(version[1], out minor))
            {
                throw denied(MsgFirmware, RejInvalidFwImage);
            }
            return new FirmwareInformation() { majorVersion = major, minorVersion = minor };
        }

        public void updateFirmware(string file)
        {
            FirmwareInformation version = getFirmwareFileVersion(file);
            lock (sync)
            {
                FirmwareMajor = version.majorVersion;
                FirmwareMinor = version.minorVersion;
                state = StateReady;
            }
        }

        public void sendLifeSign(uint counter)
        {
            lock (sync) { send(MsgLifeSign, Accepted, counter); }
        }

        #endregion

        #region sensors and channels

        public int getSensorValueTest(uint id, int index)
        {
            lock (sync)
            {
                advance();
                switch (id)
                {
                    case SRotationA: return rotationSensor(0);
                    case SRotationB: return rotationSensor(1);
                    case SBeakerA:
                    case SBeakerSensor: return beakerDetected(0) ? 1 : 0;
                    case SBeakerB: return beakerDetected(1) ? 1 : 0;
                    case SHomeX: return rackAtHomeFlag() ? 0 : 1;
                    case SHomeY1: return arm[0] < LiftHomeWindow ? 0 : 1;
                    case SHomeZ1: return lift[0] < LiftHomeWindow ? 0 : 1;
                    case SHomeY2: return arm[1] < LiftHomeWindow ? 0 : 1;
                    case SHomeZ2: return lift[1] < LiftHomeWindow ? 0 : 1;
                    case SAdcVoltage: return SupplyVoltage;
                    case SAdcCurrent: return 350 + 60 * channels.Values.Count(c => c.On);
                    case SBarcode1Det: return BarcodeReaders[0] ? 1 : 0;
                    case SBarcode2Det: return BarcodeReaders[1] ? 1 : 0;
                    case SNDetRfid1: return RfidReaders[0] ? 0 : 1;
                    case SNDetRfid2: return RfidReaders[1] ? 0 : 1;
                    case SSmartSensY1: return SmartSensors[0] && TowerAvailable[0] ? 1 : 0;
                    case SSmartSensY2: return SmartSensors[1] && TowerAvailable[1] ? 1 : 0;
                    case SLongtermResult:
                    case SLongtermResult + 1:
                    case SLongtermTime:
                    case SKfOvenCycles: return 0;
                    case SOperatingHours: return OperatingHoursBefore + (int)(DateTime.UtcNow - powerOn).TotalHours;
                    case SRfidRackManager: return RfidRackManager ? 1 : 0;
                    case SValveState: return valveBits();
                    case SCoverSensor: return PXBoard && SafetyCoverPresent ? 1 : 0;
                    case SVialSensor: return vialSensor() ? 1 : 0;
                    case SPxBoardRevision: return PXBoard ? 3 : 0;
                    case SPxBoardType: return PXBoard ? 1 : 0;
                    case SLiftCycles: return liftCycles;
                    case SArmCycles: return armCycles;
                    case SRackMovements: return rackMovements;
                    case SPumpOperatingTime: return index >= 0 && index < 3 ? (int)pumpSeconds[index] : 0;
                    case SPumpStarts: return index >= 0 && index < 3 ? pumpStarts[index] : 0;
                    case SValveStarts: return index >= 0 && index < 8 ? valveStarts[index] : 0;
                    case SAdcPressure: return (int)Math.Round(pressure);
                    case SVialDetectionPosition: return (int)vialDetectionPosition;
                    case SBeakerDetectionPosition: return (int)beakerDetectionPosition;
                }

                if (id >= SL6470X && id < SL6470X + 5)
                {
                    return motorPresent[axisOfChip(id - SL6470X)] ? 1 : 0;
                }
                if (id >= SPCA9575X && id < SPCA9575X + 5)
                {
                    return motorPresent[axisOfChip(id - SPCA9575X)] ? 1 : 0;
                }
                if (id >= SMotorAdjX && id < SMotorAdjX + 5)
                {
                    return adjustmentOf(axisOfChip(id - SMotorAdjX));
                }
                if (id >= SAdcPump1A && id < SAdcPump1A + 12)
                {
                    return pumpOutputVoltage((id - SAdcPump1A) / 2, (id - SAdcPump1A) % 2 == 1);
                }
                if (id >= SAdcStirrer1 && id < SAdcStirrer1 + 6)
                {
                    Channel c = channel(ChStirrer1 + id - SAdcStirrer1);
                    return c.On ? (int)(18400 * c.Speed / 100) : 0;
                }
                if (id >= SAdcCoverUp1 && id < SAdcCoverUp1 + 4)
                {
                    uint n = id - SAdcCoverUp1;
                    if (!CoverUps[n]) return 0;
                    if (actorOf(SCoverUpEnEm1 + n) != 0) return 23500;
                    if (actorOf(SCoverUpEnHm1 + n) != 0) return 12000;
                    return 300;
                }

                int value;
                return actors.TryGetValue(id, out value) ? value : 0;
            }
        }

        public void setSensorValueTest(uint id, int value)
        {
            lock (sync)
            {
                advance();
                switch (id)
                {
                    case SResetLiftCycles: liftCycles = 0; return;
                    case SResetArmCycles: armCycles = 0; return;
                    case SResetRackMovements: rackMovements = 0; return;
                    case SResetPumpOperatingTime: if (value >= 0 && value < 3) pumpSeconds[value] = 0; return;
                    case SResetPumpStarts: if (value >= 0 && value < 3) pumpStarts[value] = 0; return;
                    case SResetValveStarts: if (value >= 0 && value < 8) valveStarts[value] = 0; return;
                }
                actors[id] = value;
            }
        }

        public int getChannelPresent(uint ch)
        {
            lock (sync) { return channelPresent(ch) ? 1 : 0; }
        }

        public uint getChannelType(uint ch)
        {
            lock (sync) { return ch >= ChPump1 && ch < ChPump1 + 6 ? PumpOutputs[ch - ChPump1] : TypeNone; }
        }

        public ulong getChannelOneWireUid(uint ch)
        {
            lock (sync)
            {
                if (ch == ChValve1 && PXBoard) return 0x28A1B2C3D4E5F601UL;
                if (ch == ChRackSensorDriverOneWire && RackSensorDriverBoard) return 0x1D00000000A0B0C1UL;
                if (ch >= ChPump1 && ch < ChPump1 + 6 && PumpOutputs[ch - ChPump1] != TypeNone) return 0x0100000000000000UL + ch;
                return 0;
            }
        }

        public void setChannelSpeed(uint ch, uint speed, uint direction)
        {
            lock (sync)
            {
                advance();
                if (!channelPresent(ch))
                {
                    send(MsgSetChannelSpeed, RejChannelNotPresent, ch, speed, direction);
                    return;
                }
                if (speed > 100 || direction > 1)
                {
                    send(MsgSetChannelSpeed, RejParameterRange, ch, speed, direction);
                    return;
                }
                Channel c = channel(ch);
                c.Speed = speed;
                c.Direction = direction;
                send(MsgSetChannelSpeed, Accepted, ch, speed, direction);
            }
        }

        public void setChannelState(uint ch, bool on)
        {
            lock (sync)
            {
                advance();
                if (!channelPresent(ch))
                {
                    send(MsgSetChannelState, RejChannelNotPresent, ch, on ? 2u : 1u);
                    return;
                }
                Channel c = channel(ch);
                if (on && !c.On)
                {
                    c.OnSince = DateTime.UtcNow;
                    int pump = pxPumpIndex(ch);
                    if (pump >= 0) pumpStarts[pump]++;
                    if (ch >= ChValve1 && ch < ChValve1 + 8) valveStarts[ch - ChValve1]++;
                }
                c.On = on;
                send(MsgSetChannelState, Accepted, ch, on ? 2u : 1u);
            }
        }

        public void setChannelStateWithNotif(uint ch, bool on)
        {
            lock (sync)
            {
                advance();
                if (!PXBoard || (ch != ChPressureNotif && ch != ChLeakTest))
                {
                    send(MsgSetChannelStateWithNotif, RejChannelNotPresent, ch, on ? 1u : 0u);
                    return;
                }
                if (ch == ChPressureNotif)
                {
                    pressureNotif = on;
                }
                else if (on)
                {
                    // the firmware leak test closes the sample path, builds up pressure with the fill
                    // pump and holds it; the pressure notifications pause meanwhile
                    for (uint v = 0; v < 8; v++) channel(ChValve1 + v).On = false;
                    pressureNotif = false;
                    leakTestPhase = 1;
                    leakTestPhaseStart = DateTime.UtcNow;
                }
                else
                {
                    leakTestPhase = 0;
                }
                send(MsgSetChannelStateWithNotif, Accepted, ch, on ? 1u : 0u);
            }
        }

        private bool channelPresent(uint ch)
        {
            if (ch >= ChPump1 && ch < ChPump1 + 6) return PumpOutputs[ch - ChPump1] != TypeNone;
            if (ch >= ChStirrer1 && ch < ChStirrer1 + 6) return Stirrers[ch - ChStirrer1];
            if (ch >= ChCoverUp1 && ch < ChCoverUp1 + 4) return CoverUps[ch - ChCoverUp1];
            if (ch == ChOvenFan) return KFBoard;
            if (ch == ChPressure || (ch >= ChValve1 && ch < ChValve1 + 8) || pxPumpIndex(ch) >= 0) return PXBoard;
            return false;
        }

        private Channel channel(uint ch)
        {
            Channel c;
            if (!channels.TryGetValue(ch, out c))
            {
                c = new Channel();
                channels[ch] = c;
            }
            return c;
        }

        private bool channelOn(uint ch)
        {
            Channel c;
            return channels.TryGetValue(ch, out c) && c.On;
        }

        private int actorOf(uint id)
        {
            int v;
            return actors.TryGetValue(id, out v) ? v : 0;
        }

        // pump index of the PX statistics: dry 0, rinse 1, fill 2
        private static int pxPumpIndex(uint ch)
        {
            switch (ch)
            {
                case ChFillPump: return 2;
                case ChRinsePump: return 1;
                case ChDryPump: return 0;
                default: return -1;
            }
        }

        private int valveBits()
        {
            int bits = 0;
            for (uint v = 0; v < 8; v++)
            {
                if (channelOn(ChValve1 + v)) bits |= 1 << (int)v;
            }
            return bits;
        }

        // forward output A, reverse output B of a pump output in mV
        private int pumpOutputVoltage(uint output, bool reverse)
        {
            if (PumpOutputs[output] == TypeNone) return 0;
            Channel c = channel(ChPump1 + output);
            bool driven = c.On && c.Speed > 0 && (c.Direction == 1) == reverse;
            double s = driven ? c.Speed / 100.0 : 0.0;
            if (PumpOutputs[output] == TypeSPR200 && !reverse)
            {
                return (int)Math.Round(1515 + 7085 * Math.Pow(s, 0.88));
            }
            return driven ? (int)Math.Round(23300 * Math.Pow(s, 0.75)) : 150;
        }

        private static uint axisOfChip(uint chip)
        {
            // chip order X, Y1, Z1, Y2, Z2
            switch (chip)
            {
                case 0: return MotorRack;
                case 1: return MotorArmA;
                case 2: return MotorTowerA;
                case 3: return MotorArmB;
                default: return MotorTowerB;
            }
        }

        #endregion

        #region rack, beakers and sensors

        public ModernTimesRackInfo getRackInfo()
        {
            lock (sync)
            {
                int[] rows;
                bool known = RackRows.TryGetValue(RackType, out rows);
                return new ModernTimesRackInfo()
                {
                    m_rackPresent = RackPresent,
                    m_rackType = RackPresent ? RackType : 0,
                    m_rackValid = !RackPresent ? 1u : (known ? 0u : 2u),
                    m_nofRows = RackPresent && known ? (uint)rows.Length : 0,
                    m_nofReachableBeakers = RackPresent && known ? (uint)rows.Sum() : 0,
                    m_beakerHeight = beakerHeightSetting[0]
                };
            }
        }

        public int getRackPresent()
        {
            lock (sync) { return RackPresent ? 1 : 0; }
        }

        public void setRackType(uint rackType, bool writeRfid)
        {
            lock (sync)
            {
                if (!RackPresent)
                {
                    throw denied(MsgGeneral, RejRackNotReady);
                }
                if (!RackRows.ContainsKey(rackType))
                {
                    throw denied(MsgGeneral, RejParameterRange);
                }
                RackType = rackType;
            }
        }

        public string readRfidInventory(uint index)
        {
            lock (sync)
            {
                if (!RackPresent) return "";
                if (isKFRack(RackType)) return "KF00000000000000";
                if (isRackSize250(RackType)) return "";
                return "RK" + RackType.ToString("D14", CultureInfo.InvariantCulture);
            }
        }

        public ModernTimesSampleReaderData readSampleReader(uint reader)
        {
            lock (sync)
            {
                bool present;
                switch (reader)
                {
                    case ReaderBarcode1: present = BarcodeReaders[0]; break;
                    case ReaderBarcode2: present = BarcodeReaders[1]; break;
                    case ReaderRfid1: present = RfidReaders[0]; break;
                    case ReaderRfid2: present = RfidReaders[1]; break;
                    case ReaderRack: present = true; break;
                    case ReaderBarcodePX: present = PXBoard && BarcodeReaders[0]; break;
                    default: present = false; break;
                }
                if (!present)
                {
                    throw denied(MsgSampleReader, RejDeviceNotPresent);
                }

                string data = "";
                if (reader == ReaderRack)
                {
                    data = readRfidInventory(0);
                }
                else if (beakerLoaded(beaker))
                {
                    data = (reader == ReaderRfid1 || reader == ReaderRfid2 ? "RF" : "BC") + beaker.ToString("D4", CultureInfo.InvariantCulture);
                }
                return new ModernTimesSampleReaderData() { m_result = data.Length > 0 ? ReaderSuccess : ReaderNoData, m_data = data };
            }
        }

        public ModernTimesTowerTypeInfo getTowerType(uint tower)
        {
            lock (sync)
            {
                if (tower > 1) throw denied(MsgGeneral, RejParameterRange);
                return new ModernTimesTowerTypeInfo()
                {
                    m_bTowerAvailable = TowerAvailable[tower],
                    m_towerType = TowerAvailable[tower] ? TowerType[tower] : 0,
                    m_towerOrientation = TowerAvailable[tower] ? (tower == 0 ? 2 : 1) : 0
                };
            }
        }

        private int[] rackRows()
        {
            int[] rows;
            return RackRows.TryGetValue(RackType, out rows) ? rows : new[] { 1 };
        }

        private int stepsPerTurn() { return isRackSize250(RackType) ? 5220 : 12840; }

        private int rackZero() { return isRackSize250(RackType) ? 72 : 178; }

        private bool rackAtHomeFlag()
        {
            // the home flag covers the positions from 150 steps before to 300 steps after 0 of each turn
            int turn = stepsPerTurn();
            int position = (rackSteps % turn + turn) % turn;
            return position < RackHomeFlagAfter || position >= turn - RackHomeFlagBefore;
        }

        // row (0 outer) and place in the row of a beaker number
        private void beakerPlace(uint number, out int row, out int place)
        {
            int[] rows = rackRows();
            int n = (int)number - 1;
            row = 0;
            while (row < rows.Length - 1 && n >= rows[row])
            {
                n -= rows[row];
                row++;
            }
            place = n;
        }

        private bool beakerLoaded(uint number)
        {
            return RackPresent && number >= 1 && number <= rackRows().Sum() && !EmptyPositions.Contains(number);
        }

        // beaker under a tower: tower A at the actual beaker, tower B opposite in the outer row
        private uint beakerUnder(int tower)
        {
            if (tower == 0) return beaker;
            int outer = rackRows()[0];
            return (uint)((beaker - 1 + outer / 2) % outer + 1);
        }

        private int liftBottom() { return isPXRack(RackType) || isKFRack(RackType) || KFBoard || PXBoard ? 1600 : 6000; }

        private int vialTop() { return liftBottom() - PhysicalBeakerHeight * LiftStepsPerDmm; }

        private int beakerTop(int tower) { return vialTop() + MechanicalOffset[tower]; }

        private bool beakerDetected(int tower)
        {
            return TowerAvailable[tower] && beakerLoaded(beakerUnder(tower)) && lift[tower] >= beakerTop(tower);
        }

        private bool vialSensor()
        {
            return PXBoard && beakerLoaded(beaker) && lift[0] >= VialSensorTop;
        }

        private int rotationSensor(int tower)
        {
            return lift[tower] >= RotationWindowTop && lift[tower] < RotationWindowBottom ? 0 : 1;
        }

        #endregion

        #region motion

        private int restLift() { return KFBoard ? 300 : 0; }

        private bool liftsUp()
        {
            return lift[0] <= LiftSafe && lift[1] <= LiftSafe;
        }

        public int getAbsPosition(uint motorId)
        {
            lock (sync)
            {
                if (motorId > MotorRack || !motorPresent[motorId]) throw denied(MsgGetAbsPosition, RejDeviceNotPresent);
                switch (motorId)
                {
                    case MotorTowerA: return lift[0];
                    case MotorTowerB: return lift[1];
                    case MotorArmA: return arm[0];
                    case MotorArmB: return arm[1];
                    default: return rackSteps;
                }
            }
        }

        public uint getActualBeaker()
        {
            lock (sync) { return beaker; }
        }

        public int getMotorAdjustment(uint id, bool defaultValue)
        {
            lock (sync)
            {
                if (defaultValue)
                {
                    int d;
                    return defaultAdjustments.TryGetValue(id, out d) ? d : 0;
                }
                return adjustmentOf(id);
            }
        }

        private int adjustmentOf(uint id)
        {
            int v;
            if (adjustments.TryGetValue(id, out v)) return v;
            return defaultAdjustments.TryGetValue(id, out v) ? v : 0;
        }

        public void setMotorAdjustment(uint id, int value)
        {
            lock (sync)
            {
                if (Math.Abs(value) > 20000)
                {
                    send(MsgSetMotorAdjustment, RejParameterRange, id, unchecked((uint)value));
                    return;
                }
                adjustments[id] = value;
                send(MsgSetMotorAdjustment, Accepted, id, unchecked((uint)value));
            }
        }

        /// <summary>
        /// Homing: lifts to their rest position, arms home (the arm of a Pro or Max over the outer
        /// row), the rack to its home flag plus the rack adjustment. A rack adjustment that leaves the
        /// home flag fails the homing with a fatal homing error.
        /// </summary>
        public void resetMechanics()
        {
            lock (sync)
            {
                advance();
                lift[0] = TowerAvailable[0] ? restLift() : 0;
                lift[1] = TowerAvailable[1] ? restLift() : 0;
                beaker = 1;
                arm[0] = armRest(MotorArmA);
                arm[1] = armRest(MotorArmB);
                if (motorPresent[MotorRack])
                {
                    rackSteps = rackZero() + adjustmentOf(MotorRack);
                    if (!rackAtHomeFlag())
                    {
                        uint code = 400 + ReasonHomingFailed;
                        raiseFatalError(ReasonHomingFailed, SourceRack, DetailHomingMove);
                        send(MsgResetMechanics, code);
                        return;
                    }
                }
                state = StateReady;
                send(MsgResetMechanics, Accepted);
            }
        }

        public void moveLiftToPosition(uint tower, uint positionId, uint offset)
        {
            lock (sync)
            {
                advance();
                uint result = Accepted;
                if (tower > 1 || !TowerAvailable[tower]) result = RejDeviceNotPresent;
                else if (state == StateError) result = RejWrongState;
                else if (positionId > LiftDown) result = RejParameterRange;
                if (result != Accepted)
                {
                    send(MsgMoveLift, result, tower, positionId, 0);
                    return;
                }

                int t = (int)tower;
                int target;
                switch (positionId)
                {
                    case LiftHome: target = 0; break;
                    case LiftRotate:
                    case LiftRotationCheck: target = 300; break;
                    case LiftDownTest: target = KFBoard || PXBoard ? 1200 : 2000; break;
                    case LiftKFVial:
                    case LiftPXVial: target = 900; break;
                    case LiftPXVialDetect: target = 400; break;
                    case LiftPXPressureRelease: target = 450; break;
                    default:
                        // down until the beaker sensor triggers or the lift reaches the bottom
                        target = liftBottom();
                        if (beakerLoaded(beakerUnder(t)) && beakerTop(t) < target)
                        {
                            target = beakerTop(t);
                            if (t == 0)
                            {
                                beakerDetectionPosition = (uint)target;
                                vialDetectionPosition = (uint)vialTop();
                            }
                        }
                        break;
                }
                if (positionId != LiftDown)
                {
                    target += (int)offset;
                }
                if (target > RotationWindowBottom && lift[t] <= RotationWindowBottom) liftCycles++;
                lift[t] = Math.Max(0, Math.Min(liftBottom(), target));
                send(MsgMoveLift, Accepted, tower, positionId, 0);
                send(MsgLiftReached, Accepted, tower, positionId, (uint)lift[t]);
            }
        }

        public void moveRackToPosition(uint number, uint direction)
        {
            lock (sync)
            {
                advance();
                uint result = Accepted;
                if (!motorPresent[MotorRack]) result = RejDeviceNotPresent;
                else if (state == StateError) result = RejWrongState;
                else if (!RackPresent) result = RejRackNotReady;
                else if (number < 1 || number > rackRows().Sum() || direction > 5) result = RejParameterRange;
                else if (!liftsUp()) result = RejLiftInWrongPosition;
                if (result != Accepted)
                {
                    send(MsgMoveRack, result, number, direction);
                    return;
                }

                int row, place;
                beakerPlace(number, out row, out place);
                int target = rackZero() + adjustmentOf(MotorRack) + place * stepsPerTurn() / rackRows()[row];
                rackSteps = target;
                beaker = number;
                rackMovements++;
                send(MsgMoveRack, Accepted, number, direction);
                send(MsgRackReached, Accepted, number, (uint)target);
            }
        }

        public void moveArmToPosition(uint armIndex, uint positionId)
        {
            lock (sync)
            {
                advance();
                uint motor = armIndex == 0 ? MotorArmA : MotorArmB;
                uint result = Accepted;
                if (armIndex > 1 || !motorPresent[motor]) result = RejDeviceNotPresent;
                else if (state == StateError) result = RejWrongState;
                else if (positionId > ArmRinsingStation) result = RejParameterRange;
                else if (!liftsUp()) result = RejLiftInWrongPosition;
                if (result != Accepted)
                {
                    send(MsgMoveArm, result, armIndex, positionId);
                    return;
                }

                int target;
                switch (positionId)
                {
                    case ArmHome:
                    case ArmPXHome: target = 0; break;
                    case ArmMaxOut: target = armMax(); break;
                    case ArmRinsingStation: target = rinsingStation(); break;
                    default:
                        int row, place;
                        beakerPlace(beaker, out row, out place);
                        if (PXBoard)
                        {
                            target = (DeviceType == 12 ? 400 : 500) + (row > 0 ? 300 + adjustmentOf(AdjArmRow2) : adjustmentOf(motor));
                        }
                        else
                        {
                            target = (DeviceType == 4 ? 2400 : 2000) + row * 1500 + adjustmentOf(motor);
                        }
                        break;
                }
                if (target > arm[armIndex]) armCycles++;
                arm[armIndex] = Math.Max(0, Math.Min(armMax(), target));
                send(MsgMoveArm, Accepted, armIndex, positionId);
                send(MsgArmReached, Accepted, armIndex, positionId, (uint)arm[armIndex]);
            }
        }

        // the arm of a Pro or Max parks over the outer row, a PX arm at the rinsing station
        private int armRest(uint motor)
        {
            if (!motorPresent[motor]) return 0;
            if (PXBoard) return rinsingStation();
            return (DeviceType == 4 ? 2400 : 2000) + adjustmentOf(motor);
        }

        private int rinsingStation() { return 150 + adjustmentOf(AdjRinsingStation); }

        private int armMax() { return PXBoard ? (DeviceType == 12 ? 800 : 660) : 10500; }

        /// <summary>
        /// Motor test interface: Activate sets a speed parameter, Goto moves to an absolute position
        /// (the reply carries the position reached), Stop halts the motor.
        /// </summary>
        public void sendMotorTestCommand(uint motorId, uint command, uint parameter, uint value)
        {
            lock (sync)
            {
                advance();
                if (motorId > MotorRack || !motorPresent[motorId])
                {
                    send(MsgMotorTestCommand, RejDeviceNotPresent, motorId, command, parameter, value);
                    return;
                }
                if (command == MotorGoto)
                {
                    if (state == StateError)
                    {
                        send(MsgMotorTestCommand, RejWrongState, motorId, command, parameter, value);
                        return;
                    }
                    int target = unchecked((int)value);
                    int reached;
                    switch (motorId)
                    {
                        case MotorTowerA:
                        case MotorTowerB:
                            reached = Math.Max(0, Math.Min(liftBottom(), target));
                            if (reached > RotationWindowBottom && lift[motorId] <= RotationWindowBottom) liftCycles++;
                            lift[motorId] = reached;
                            break;
                        case MotorArmA:
                        case MotorArmB:
                            reached = Math.Max(0, Math.Min(armMax(), target));
                            if (reached > arm[motorId - MotorArmA]) armCycles++;
                            arm[motorId - MotorArmA] = reached;
                            break;
                        default:
                            if (target != rackSteps) rackMovements++;
                            reached = rackSteps = target;
                            break;
                    }
                    send(MsgMotorTestCommand, Accepted, motorId, command, parameter, unchecked((uint)reached));
                    return;
                }
                if (command > MotorStop)
                {
                    send(MsgMotorTestCommand, RejParameterRange, motorId, command, parameter, value);
                    return;
                }
                if (command == MotorActivate)
                {
                    actors[1000 + motorId] = (int)value;
                }
                send(MsgMotorTestCommand, Accepted, motorId, command, parameter, value);
            }
        }

        public void setBeakerHeight(uint tower, uint height)
        {
            lock (sync)
            {
                if (tower > 1 || !TowerAvailable[tower])
                {
                    send(MsgSetBeakerHeight, RejDeviceNotPresent, tower, height);
                    return;
                }
                if (height < 100)
                {
                    send(MsgSetBeakerHeight, RejBeakerHeight, tower, height);
                    return;
                }
                beakerHeightSetting[tower] = height;
                send(MsgSetBeakerHeight, Accepted, tower, height);
            }
        }

        public void setMaxLiftSpeed(uint tower, uint slow)
        {
            lock (sync)
            {
                if (tower > 1 || !TowerAvailable[tower]) throw denied(MsgMoveLift, RejDeviceNotPresent);
                actors[2000 + tower] = (int)slow;
            }
        }

        #endregion

        #region KF oven and gas flow

        public void setTargetTemperatureAndSlope(float temperature, float slope)
        {
            lock (sync)
            {
                advance();
                uint[] echo = new uint[] { (uint)(temperature * 10.0f), (uint)(slope * 10.0f) };
                if (!KFBoard || !OvenPowerBoard)
                {
                    send(MsgSetTargetTemperature, RejDeviceNotPresent, echo);
                    return;
                }
                if (temperature < 25.0f || temperature > 300.0f)
                {
                    send(MsgSetTargetTemperature, RejParameterRange, echo);
                    return;
                }
                ovenTarget = temperature;
                ovenRate = slope > 0 ? slope / 60.0 : OvenHeatingRate;
                ovenHeating = true;
                ovenReachedSent = false;
                ovenState = 2;
                send(MsgSetTargetTemperature, Accepted, echo);
            }
        }

        public void stopOven()
        {
            lock (sync)
            {
                advance();
                ovenHeating = false;
                ovenReachedSent = true;
                ovenState = 1;
            }
        }

        public float getTemperature()
        {
            lock (sync)
            {
                if (!KFBoard) throw denied(MsgSetTargetTemperature, RejDeviceNotPresent);
                advance();
                return (float)ovenTemperature;
            }
        }

        public int getOvenState()
        {
            lock (sync)
            {
                if (!KFBoard) throw denied(MsgSetTargetTemperature, RejDeviceNotPresent);
                advance();
                return ovenState;
            }
        }

        public int getOvenTestCommand(uint command)
        {
            lock (sync)
            {
                if (!KFBoard) throw denied(MsgOvenTestCommand, RejDeviceNotPresent);
                advance();
                if (command == 1) return (int)Math.Round(ovenTemperature * 1000.0);
                throw denied(MsgOvenTestCommand, RejParameterRange);
            }
        }

        public void setOvenTestCommand(uint command, uint value)
        {
            lock (sync)
            {
                advance();
                if (!KFBoard)
                {
                    send(MsgOvenTestCommand, RejDeviceNotPresent, command, 0);
                    return;
                }
                if (command == 29)
                {
                    ovenHeating = false;
                    ovenReachedSent = true;
                    ovenState = 1;
                }
                send(MsgOvenTestCommand, Accepted, command, 0);
            }
        }

        private int airPumpOutput()
        {
            for (int i = 0; i < 2; i++)
            {
                if (PumpOutputs[i] == TypeDC1) return i;
            }
            return -1;
        }

        public void setGasFlowRate(float rate)
        {
            lock (sync)
            {
                int output = airPumpOutput();
                if (!KFBoard || output < 0) throw denied(MsgGasFlow, RejDeviceNotPresent);
                if (rate < 0 || rate > 300) throw denied(MsgGasFlow, RejParameterRange);
                gasFlow = rate;
                Channel c = channel(ChPump1 + (uint)output);
                c.Speed = (uint)Math.Min(100, Math.Round(rate / 3.0));
                c.On = rate > 0;
            }
        }

        /// <summary>
        /// Flow the instrument's sensor reports: the raw sensor reading (5 % high plus 1 mL/min)
        /// corrected by the gas flow adjustment.
        /// </summary>
        public float getGasFlowRate()
        {
            lock (sync)
            {
                if (!KFBoard || airPumpOutput() < 0) throw denied(MsgGasFlow, RejDeviceNotPresent);
                return (float)((rawGasFlow() - gasFlowCalOffset) / gasFlowCalGain);
            }
        }

        private double rawGasFlow() { return gasFlow > 0 ? gasFlow * 1.05 + 1.0 : 0.0; }

        /// <summary>
        /// Two point gas flow adjustment: step 0 starts it, steps 1 and 2 run the flow at 50 and 200
        /// mL/min or, with a value, store the flow measured externally at that point.
        /// </summary>
        public void gasFlowAdjustment(uint step, float value)
        {
            lock (sync)
            {
                if (!KFBoard || airPumpOutput() < 0) throw denied(MsgGasFlow, RejDeviceNotPresent);
                if (step > 2) throw denied(MsgGasFlow, RejParameterRange);
                if (step == 0)
                {
                    gasFlowPointSet[1] = false;
                    gasFlowPointSet[2] = false;
                    gasFlow = 0;
                    return;
                }
                if (value <= 0)
                {
                    gasFlow = step == 1 ? 50.0 : 200.0;
                    Channel c = channel(ChPump1 + (uint)airPumpOutput());
                    c.Speed = (uint)Math.Round(gasFlow / 3.0);
                    c.On = true;
                    return;
                }
                if (gasFlow <= 0) throw denied(MsgGasFlow, RejWrongState);
                gasFlowPointRaw[step] = rawGasFlow();
                gasFlowPointTrue[step] = value;
                gasFlowPointSet[step] = true;
            }
        }

        public void saveGasFlowAdjustment()
        {
            lock (sync)
            {
                if (!gasFlowPointSet[1] || !gasFlowPointSet[2] || Math.Abs(gasFlowPointTrue[2] - gasFlowPointTrue[1]) < 1.0)
                {
                    throw denied(MsgGasFlow, RejWrongState);
                }
                gasFlowCalGain = (gasFlowPointRaw[2] - gasFlowPointRaw[1]) / (gasFlowPointTrue[2] - gasFlowPointTrue[1]);
                gasFlowCalOffset = gasFlowPointRaw[1] - gasFlowCalGain * gasFlowPointTrue[1];
            }
        }

        #endregion

        #region time

        /// <summary>
        /// Brings pressure, oven, pump operating times and the firmware leak test up to now and
        /// queues the notifications that are due.
        /// </summary>
        private void advance()
        {
            DateTime now = DateTime.UtcNow;
            double dt = (now - lastAdvance).TotalSeconds;
            lastAdvance = now;
            if (dt <= 0)
            {
                return;
            }

            for (uint ch = ChFillPump; ch <= ChDryPump; ch++)
            {
                int pump = pxPumpIndex(ch);
                if (pump >= 0 && channelOn(ch) && channel(ch).Speed > 0) pumpSeconds[pump] += dt;
            }

            advancePressure(dt, now);
            advanceOven(dt);

            if (pressureNotif && (now - lastPressureNotif).TotalMilliseconds >= 200)
            {
                lastPressureNotif = now;
                pressureHistory.Enqueue(pressure);
                while (pressureHistory.Count > 5) pressureHistory.Dequeue();
                double average = pressureHistory.Average();
                send(MsgNotifPressure, Accepted, unchecked((uint)(int)Math.Round(pressure * 10.0)), unchecked((uint)(int)Math.Round(average * 10.0)));
            }
        }

        private void advancePressure(double dt, DateTime now)
        {
            bool vent = channelOn(ChValve1 + 1) || channelOn(ChValve1 + 2);
            Channel fill = channel(ChFillPump);
            double fillSpeed = leakTestPhase == 1 ? 1.0 : (fill.On ? fill.Speed / 100.0 : 0.0);

            if (vent)
            {
                pressure *= Math.Exp(-dt / 0.2);
            }
            else if (fillSpeed > 0)
            {
                pressure = Math.Min(6000.0, pressure + FillRate * fillSpeed * dt);
            }
            else if (pressure > 0)
            {
                pressure = Math.Max(0.0, pressure - LeakRate * dt);
            }

            if (leakTestPhase == 1)
            {
                if (pressure >= 1000.0)
                {
                    leakTestPhase = 2;
                    leakTestPhaseStart = now;
                    leakTestReached = pressure;
                }
                else if ((now - leakTestPhaseStart).TotalSeconds > 30)
                {
                    leakTestPhase = 0;
                    send(MsgNotifLeakTest, Accepted, 2, 1, (uint)Math.Max(0, pressure), (uint)Math.Max(0, pressure));
                }
            }
            else if (leakTestPhase == 2 && (now - leakTestPhaseStart).TotalSeconds >= 5)
            {
                leakTestPhase = 0;
                uint reached = (uint)Math.Round(leakTestReached);
                uint final = (uint)Math.Round(Math.Max(0, pressure));
                bool ok = reached >= final && reached - final <= 10;
                send(MsgNotifLeakTest, Accepted, ok ? 1u : 2u, ok ? 0u : 2u, reached, final);
            }
        }

        private void advanceOven(double dt)
        {
            if (ovenHeating)
            {
                double step = ovenRate * dt;
                ovenTemperature = Math.Abs(ovenTarget - ovenTemperature) <= step ? ovenTarget : ovenTemperature + Math.Sign(ovenTarget - ovenTemperature) * step;
                if (!ovenReachedSent && Math.Abs(ovenTarget - ovenTemperature) < 0.5)
                {
                    ovenReachedSent = true;
                    ovenState = 3;
                    send(MsgNotifOvenReached, Accepted, (uint)(ovenTemperature * 10.0));
                }
            }
            else if (ovenTemperature > 25.0)
            {
                ovenTemperature = Math.Max(25.0, ovenTemperature - 2.0 * dt);
            }
        }

        #endregion
    }
}
