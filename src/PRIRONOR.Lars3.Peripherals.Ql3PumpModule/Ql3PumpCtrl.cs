/*
 * Drives a pump over a SICS client. Start, stop and emergency stop go out as XM0046, a pressure
 * setpoint as XM0045, and status and pressure are read back with XM0049 and XM0047. Every
 * assignment to Ql3PumpCtrlState raises Ql3PumpStateChanged, so a command with setReadyStatus true
 * reports Running and then Ready or Error. Failures never reach callers: each method catches the
 * exception, all but EmergencyStop then set Error, and the start, stop and pressure commands also
 * copy the message into DeviceMessage. All calls except EmergencyStop observe the token of the
 * CancellationTokenSource given at construction.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sics = PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics;


namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule
{
    internal class Ql3PumpCtrl : ObservableObject
    {
        private readonly Sics.ISicsClient _sicsClient;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private Ql3PumpCtrlState _ql3PumpCtrlState;

        /// <summary>
        /// Raised on every write of Ql3PumpCtrlState, even when the value is unchanged, with this
        /// controller as sender.
        /// </summary>
        public event EventHandler Ql3PumpStateChanged;

        public Ql3PumpCtrlState Ql3PumpCtrlState
        {
            get
            {
                return this._ql3PumpCtrlState;
            }
            set
            {
                this._ql3PumpCtrlState = value;
                this.OnQl3PumpStateChanged(this, EventArgs.Empty);
            }
        }
        public Ql3PumpCtrl(Sics.ISicsClient sicsClient, CancellationTokenSource cancellationTokenSource)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

            if (cancellationTokenSource == null) throw new ArgumentNullException(nameof(cancellationTokenSource));
            _cancellationTokenSource = cancellationTokenSource;

            _sicsClient = sicsClient;
        }

        public async Task StartPump(bool setReadyStatus = true)
        {
            await this.StartStopPump(StartStop.Start, setReadyStatus);
        }

        public async Task StopPump(bool setReadyStatus = true)
        {
            await this.StartStopPump(StartStop.Stop, setReadyStatus);
        }

        /// <summary>
        /// CancellationToken.None lets the stop go out even after the shared token source is
        /// cancelled. The second argument is a fixed 0 rather than a StartStop value, and any
        /// exception is swallowed without touching the state or DeviceMessage.
        /// </summary>
        public async Task EmergencyStop()
        {
            try
            {
                Sics.SicsCommand cmd = new Sics.StatusCommand(_sicsClient, "XM0046");
                cmd.TimeoutMs = 30000;
                await cmd.AddArgument(0).AddArgument(0).ExecuteAsync(CancellationToken.None);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Holds the message of the last caught command failure or the leakage and overpressure
        /// text; nothing here clears it, so it can still show an old message after a later success.
        /// </summary>
        public string DeviceMessage = "";

        /// <summary>
        /// With setReadyStatus false the Running and Ready transitions are skipped, but a failure
        /// still sets Error.
        /// </summary>
        private async Task StartStopPump(StartStop startStopParameter, bool setReadyStatus = true)
        {
            if (setReadyStatus == true) { this.Ql3PumpCtrlState = Ql3PumpCtrlState.Running; }

            try
            {
                Sics.SicsCommand cmd = new Sics.StatusCommand(_sicsClient, "XM0046");
                cmd.TimeoutMs = 30000;
                // The first argument is always 0 here, and the StartStop member goes out as its
                // integer value in the second.
                await cmd.AddArgument(0).AddArgument((int)startStopParameter).ExecuteAsync(_cancellationTokenSource.Token);
                if (setReadyStatus == true) 
                {
                    this.Ql3PumpCtrlState = Ql3PumpCtrlState.Ready;
                }
            }
            catch (Exception ex)
            { 
                DeviceMessage = ex.Message;
                this.Ql3PumpCtrlState = Ql3PumpCtrlState.Error;
            }
        }

        public async Task SetPressure(decimal pressure, bool setReadyStatus = true)
        {
            if (setReadyStatus == true) { this.Ql3PumpCtrlState = Ql3PumpCtrlState.Running; }

            try
            {
                Sics.SicsCommand cmd = new Sics.StatusCommand(_sicsClient, "XM0045");
                cmd.TimeoutMs = 30000;
                // Arguments are 0, then the unquoted text " 0.2 ", then the pressure; invariant
                // culture keeps a decimal point, so 1.5m is sent as 1.5 even under a comma-decimal
                // locale.
                await cmd.AddArgument(0).AddArgumentNoQuotes(" 0.2 ").AddArgumentNoQuotes(pressure.ToString(CultureInfo.InvariantCulture)).ExecuteAsync(_cancellationTokenSource.Token);
                if (setReadyStatus == true)
                {
                    this.Ql3PumpCtrlState = Ql3PumpCtrlState.Ready;
                }
            }
            catch (Exception ex)
            {
                DeviceMessage = ex.Message;
                this.Ql3PumpCtrlState = Ql3PumpCtrlState.Error;
            }
        }

        /// <summary>
        /// Returns the raw status code. A code of 2 or 4 switches the state to LeakageErrorState
        /// and 3 to OverPressureState; any other code leaves the state as it was.
        /// </summary>
        public async Task<uint> GetActSystemStatus()
        {
            uint systemStatus = 0;

            try
            {
                await new Sics.ListReadCommand(_sicsClient, data =>
                {
                    // The reply must have exactly three fields, with the status in the third; any
                    // other count throws, and the catch below turns that into Error and a return
                    // of 0.
                    if (data.Count != 3) throw new Sics.ResponseParsingException();

                    // An unparsable field leaves systemStatus at 0, because TryParse writes 0 on
                    // failure, so it looks like a normal status of 0.
                    uint.TryParse(data[2], out systemStatus);
                }, "XM0049")
                .AddArgument(0)
                .ExecuteAsync(_cancellationTokenSource.Token);

                if (systemStatus == 2 || systemStatus == 4) //Leakage
                {
                    DeviceMessage = Peripherals.Properties.PeripheralsText.Bar;
                    this.Ql3PumpCtrlState = Ql3PumpCtrlState.LeakageErrorState;
                }

                if (systemStatus == 3) //Overpressure
                {
                    DeviceMessage = Peripherals.Properties.PeripheralsText.Bar;
                    this.Ql3PumpCtrlState = Ql3PumpCtrlState.OverPressureState;
                }
                return systemStatus;
            }               
            catch (Exception)
            {
                this.Ql3PumpCtrlState = Ql3PumpCtrlState.Error;
                return 0;
            }
        }

        /// <summary>
        /// Returns 0 both when the read fails and when the value cannot be parsed; only a failed
        /// read sets Error, so callers must check the state to tell a real 0 from a failure.
        /// </summary>
        public async Task<decimal> GetActPressure()
        {
            decimal pressure = 0.0M;

            try
            {
                await new Sics.ListReadCommand(_sicsClient, data =>
                {
                    if (data.Count != 3) throw new Sics.ResponseParsingException();

                    // NumberStyles.Any with invariant culture accepts thousands separators and
                    // exponents, so "1,234.5" gives 1234.5 and "1.2E3" gives 1200.
                    decimal.TryParse(data[2], NumberStyles.Any, CultureInfo.InvariantCulture, out pressure);
                }, "XM0047")
                .AddArgument(0)
                .ExecuteAsync(_cancellationTokenSource.Token);
                return pressure;
            }
            catch (Exception)
            {
                this.Ql3PumpCtrlState = Ql3PumpCtrlState.Error;
                return 0.0M;
            }
        }

        private void OnQl3PumpStateChanged(object sender, EventArgs e)
        {
            // The null check keeps a state change with no subscribers from throwing.
            if (this.Ql3PumpStateChanged != null)
                this.Ql3PumpStateChanged(sender, e);
        }
    }
}
