using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Sics.FirmwareUpdater
{
    /// <summary>
    /// Firmware update of a SICS balance: reads the hardware identification, switches the balance
    /// to its boot monitor (XP3100, after unlocking the XP command set) and sends the firmware file
    /// line by line (XP3102 "line"), then starts the new firmware (XP3103). With an
    /// <see cref="InterfaceName"/> the boot monitor is reached on that serial port (115200 baud,
    /// XON/XOFF, as the DropLet updater reconnects); derived updaters that reach it over another
    /// link set <see cref="InternalSicsProcessor"/> themselves. The transfer goes over that link.
    /// </summary>
    public class FirmwareUpdaterBase : ObservableObject, IFirmwareUpdater, IUniqueExtension
    {
        public const string BootMonitorCommandCode = "XP3100";
        public const string WriteLineCommandCode = "XP3102";
        public const string StartFirmwareCommandCode = "XP3103";

        protected static readonly ILogger Logger = new Logger();

        private FirmwareUpdaterState _state = FirmwareUpdaterState.NotStarted;
        private int _progress;

        public FirmwareUpdaterBase(ISicsClient sicsClient, ICore core)
        {
            if (sicsClient == null)
            {
                throw new ArgumentNullException(nameof(sicsClient));
            }

            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            SicsClient = sicsClient;
            Core = core;
        }

        #region Properties

        protected ISicsClient SicsClient { get; }

        protected ICore Core { get; }

        /// <summary>
        /// Serial port of a boot monitor link, where a derived updater opens one.
        /// </summary>
        protected ComPortInterface ComPortInterface { get; set; }

        /// <summary>
        /// SICS link to the boot monitor, where it is not the connection of the core.
        /// </summary>
        protected SicsProcessor InternalSicsProcessor { get; set; }

        public FirmwareUpdaterState State
        {
            get { return _state; }
            protected set
            {
                if (_state != value)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        public string Identification { get; protected set; }

        public IFirmware Firmware { get; set; }

        public string InterfaceName { get; set; }

        public virtual IEnumerable<string> AvailableInterfaceNames => SerialPort.GetPortNames();

        public bool UpdateModeEntered { get; protected set; }

        public int Progress
        {
            get { return _progress; }
            protected set
            {
                if (_progress != value)
                {
                    _progress = value;
                    RaisePropertyChanged(nameof(Progress));
                }
            }
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// NotStarted reads the identification; the identification states enter the update mode
        /// (once) and update when a firmware is set; in the boot monitor states only the update
        /// runs. A finished or failed update needs <see cref="Reset"/>.
        /// </summary>
        public virtual async Task ProceedAsync(CancellationToken cancellationToken)
        {
            switch (State)
            {
                case FirmwareUpdaterState.NotStarted:
                {
                    State = FirmwareUpdaterState.IdentificationRequested;
                    var hardwareIdentificationCommand = new HardwareIdentificationCommand(SicsClient);
                    await hardwareIdentificationCommand.ExecuteAsync(cancellationToken);
                    Identification = hardwareIdentificationCommand.HardwareId;
                    State = FirmwareUpdaterState.IdentificationFinished;
                    break;
                }
                case FirmwareUpdaterState.IdentificationRequested:
                case FirmwareUpdaterState.IdentificationFinished:
                {
                    if (!UpdateModeEntered)
                    {
                        await EnterUpdateModeAsync(cancellationToken);
                        UpdateModeEntered = true;
                    }

                    if (Firmware != null)
                    {
                        await UpdateAsync(cancellationToken);
                    }
                    break;
                }
                case FirmwareUpdaterState.ConnectedInBootMonitorMode:
                case FirmwareUpdaterState.InBootMonitorMode:
                {
                    if (Firmware != null)
                    {
                        await UpdateAsync(cancellationToken);
                    }
                    break;
                }
                default:
                    throw new InvalidOperationException();
            }
        }

        public virtual Task Reset(CancellationToken cancellationToken)
        {
            State = FirmwareUpdaterState.NotStarted;
            UpdateModeEntered = false;
            Progress = 0;

            return Task.FromResult(0);
        }

        /// <summary>
        /// Switches the balance on the connection of the core to its boot monitor, then connects to
        /// it on the serial port of <see cref="InterfaceName"/>, if one is chosen.
        /// </summary>
        public virtual async Task EnterUpdateModeAsync(CancellationToken cancellationToken)
        {
            try
            {
                State = FirmwareUpdaterState.BootMonitorModeRequested;
                await ((ISicsProcessor)SicsClient).UnlockCommandSet(cancellationToken, CommandSet.Xp);
                await new StatusCommand(SicsClient, BootMonitorCommandCode).ExecuteAsync(cancellationToken);
                if (!string.IsNullOrEmpty(InterfaceName))
                {
                    State = FirmwareUpdaterState.ConnectingInBootMonitorMode;
                    ComPortInterface = new ComPortInterface(InterfaceName, Handshake.XOnXOff) { Baudrate = 115200 };
                    InternalSicsProcessor = new SicsProcessor(ComPortInterface, SicsProcessor.Mode.SirabLight);
                    await InternalSicsProcessor.Connect(cancellationToken);
                }

                State = FirmwareUpdaterState.InBootMonitorMode;
            }
            catch (Exception e)
            {
                Logger.Debug("Entering the boot monitor failed", e);
                State = FirmwareUpdaterState.UpdateFailed;
                throw;
            }
        }

        /// <summary>
        /// Sends every non-empty line of the firmware file, then starts the new firmware. A boot
        /// monitor link of its own is closed afterwards.
        /// </summary>
        public virtual async Task UpdateAsync(CancellationToken cancellationToken)
        {
            if (Firmware == null)
            {
                throw new InvalidOperationException("No firmware selected.");
            }

            ISicsClient client = (ISicsClient)InternalSicsProcessor ?? SicsClient;
            try
            {
                State = FirmwareUpdaterState.Updating;
                Progress = 0;

                List<string> lines = File.ReadAllLines(Firmware.File).Where(line => line.Trim().Length > 0).ToList();
                for (int i = 0; i < lines.Count; i++)
                {
                    await new StatusCommand(client, WriteLineCommandCode).AddArgument(lines[i].Trim()).ExecuteAsync(cancellationToken);
                    Progress = (i + 1) * 100 / lines.Count;
                }

                await new StatusCommand(client, StartFirmwareCommandCode).ExecuteAsync(cancellationToken);
                State = FirmwareUpdaterState.UpdateFinished;
            }
            catch (Exception e)
            {
                Logger.Debug("Update failed", e);
                State = FirmwareUpdaterState.UpdateFailed;
                throw;
            }
            finally
            {
                if (InternalSicsProcessor != null)
                {
                    await InternalSicsProcessor.Disconnect();
                }
            }
        }

        #endregion Public methods
    }
}
