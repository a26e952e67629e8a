/*
 * Checks whether the heating unit is closed by watching its temperature rise. Activation closes
 * the automated draft-shield doors, or, if there are none, sets an instruction state for manual
 * closing, and then takes a first reading. Each reading re-arms a one-shot timer, so readings
 * repeat every 500 ms; the timer callback posts to the synchronization context captured in the
 * constructor. Proceed either completes the activity or starts the heater and begins monitoring.
 * After 7000 ms of readings, the rise over the baseline decides the ErrorState, and the heater is
 * stopped. HeaterTemperature and its slider share one validated backing field that the public
 * SetHeaterTemperature sends to the balance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.HeaterDiagnose
{
    public class HeaterDiagnoseActivity : BaseActivity
    {
        private readonly MoistureAnalyzer.Balance _balance;
        private readonly IDraftShieldDoors _draftShieldDoors;
        private readonly IEventNotifier _eventNotifier;
        private readonly SynchronizationContext _context;
        /// <summary>
        /// Created with no due time, so it fires only after UpdateCurrentTemperature arms it
        /// through Change.
        /// </summary>
        private readonly Timer _timer;
        /// <summary>
        /// Compared with ==, so it must stay a multiple of UpdateInterval: 14 steps of 500 reach
        /// 7000 exactly.
        /// </summary>
        const int HeaterTimeout = 7000;
        const int StopHeaterFactor = 1;
        private decimal _heaterStartTemp;
        /// <summary>
        /// Holds the milliseconds counted since monitoring captured its baseline, advanced by
        /// UpdateInterval on each successful reading.
        /// </summary>
        private int _heaterStartTimeElapsed;
        private const int UpdateInterval = 500;
        /// <summary>
        /// Limits publishing to one ConnectionRequiredEvent per run of connector failures; a
        /// successful reading clears it.
        /// </summary>
        private bool _disconnectPublished;
        const int MaxDecimals = 1;
        /// <summary>
        /// Serves both as the initial heater temperature and as MinHeaterTemperature.
        /// </summary>
        const int DefaultValue = 40;
        private decimal _heaterTemperature = DefaultValue;
        private ErrorState _errorState = ErrorState.NoError;
        private ClosedManualDoorDetection _manualDoorMonitoring;

        /// <summary>
        /// Raises PropertyChanged only on an actual change, and the view model derives its commands
        /// and labels from this state.
        /// </summary>
        public ErrorState ErrorState
        {
            get { return this._errorState; }
            private set
            {
                if (value != this._errorState)
                {
                    this._errorState = value;
                    this.RaisePropertyChanged("ErrorState");
                }
            }
        }

        public ClosedManualDoorDetection ManualDoorMonitoring
        {
            get { return this._manualDoorMonitoring; }
            set
            {
                if (value != this._manualDoorMonitoring)
                {
                    this._manualDoorMonitoring = value;
                    this.RaisePropertyChanged("ManualDoorMonitoring");
                }
            }
        }

        public int MinHeaterTemperature
        {
            get { return DefaultValue; }
        }

        public int MaxHeaterTemperature
        {
            get { return 230; }
        }

        public decimal? CurrentTemperature { get; set; }

        /// <summary>
        /// Rejects values with more than one decimal (52.34 throws, 52.3 passes) and values outside
        /// 40 to 230. It updates the slider only on change but always raises its own notification.
        /// </summary>
        public decimal HeaterTemperature
        {
            get { return this._heaterTemperature; }
            set
            {
                if (decimal.Round(value, MaxDecimals) != value)
                    throw new ArgumentException(string.Format(MoistureAnalyzerText.MaxDecimalPlacesAllowed, MaxDecimals));

                if (value < this.MinHeaterTemperature || value > this.MaxHeaterTemperature)
                    throw new ArgumentException(string.Format(MoistureAnalyzerText.ValueMustBeBetween, this.MinHeaterTemperature, this.MaxHeaterTemperature));

                if (value != this._heaterTemperature)
                {
                    this._heaterTemperature = value;
                    this.HeaterTemperatureSlider = value;
                }

                this.RaisePropertyChanged(nameof(this.HeaterTemperature));
            }
        }

        /// <summary>
        /// A new value goes through the HeaterTemperature setter, so slider input gets the same
        /// validation and may throw. By the time the field is assigned again, it already holds the
        /// value.
        /// </summary>
        public decimal HeaterTemperatureSlider
        {
            get { return this._heaterTemperature; }
            set
            {
                if (value != this._heaterTemperature)
                {
                    this.HeaterTemperature = value;
                    this._heaterTemperature = value;
                }

                this.RaisePropertyChanged(nameof(this.HeaterTemperatureSlider));
            }
        }

        public override string Name
        {
            get { return MoistureAnalyzerText.HeaterDiagnoseActivityTitle; }
        }

        public HeaterDiagnoseActivity(IBalance balance, IDraftShieldDoors draftShieldDoors, IEventNotifier eventNotifier)
        {
            if (balance == null)
                throw new ArgumentNullException("balance");
            if (draftShieldDoors == null)
                throw new ArgumentNullException("draftShieldDoors");
            if (eventNotifier == null)
                throw new ArgumentNullException("eventNotifier");

            this._balance = (MoistureAnalyzer.Balance) balance;
            this._draftShieldDoors = draftShieldDoors;
            this._eventNotifier = eventNotifier;
            // Captured on the constructing thread; if it is null, Callback posts nothing and
            // periodic readings stop.
            this._context = SynchronizationContext.Current;
            this._timer = new Timer(this.Callback);
        }

        /// <summary>
        /// Runs the reading on the captured context. A ConnectorException is published once per
        /// outage. Other exceptions are dropped, and because UpdateCurrentTemperature does not
        /// re-arm the timer in that case, polling stops.
        /// </summary>
        private void Callback(object state)
        {
            this._context?.Post(async o =>
            {
                try
                {
                    await this.UpdateCurrentTemperature();
                }
                catch (ConnectorException)
                {
                    if (!this._disconnectPublished)
                    {
                        this._eventNotifier.Publish(new ConnectionRequiredEvent());
                        this._disconnectPublished = true;
                    }
                }
                catch (Exception)
                {
                }
            }, null);
        }

        private async Task UpdateCurrentTemperature()
        {
            // Sets the minimum rise in degrees that counts as the heater warming with the unit
            // closed.
            const int Celsius = 1;

            try
            {
                this.CurrentTemperature = await this._balance.GetHeatingUnitTemperature(this.CancellationTokenSource.Token);

                // A Started state takes this reading as the baseline. The block below then counts
                // it as the first 500 ms, so the decision falls on the 14th reading, about 6500 ms
                // after the baseline.
                if (this.ManualDoorMonitoring == ClosedManualDoorDetection.Started)
                {
                    this._heaterStartTimeElapsed = 0;
                    this._heaterStartTemp = this.CurrentTemperature.Value;
                    this.ManualDoorMonitoring = ClosedManualDoorDetection.Awaiting;
                }

                this._disconnectPublished = false;
                // Re-arms as one-shot (period -1) before any decision, so readings continue after
                // the outcome is set.
                this._timer.Change(UpdateInterval, -1);

                if (this.ManualDoorMonitoring == ClosedManualDoorDetection.Awaiting)
                {
                    this._heaterStartTimeElapsed += UpdateInterval;
                    if (this._heaterStartTimeElapsed == HeaterTimeout)
                    {
                        // Example: a baseline of 45.0 and a reading of 45.8 give 0.8, which is
                        // HeaterUnitNotClosed and Stopped; a reading of 46.2 gives 1.2, which is
                        // NoError and Deactivated.
                        var difference = this.CurrentTemperature - this._heaterStartTemp;

                        if (difference < Celsius)
                        {
                            this.ErrorState = ErrorState.HeaterUnitNotClosed;
                            this.ManualDoorMonitoring = ClosedManualDoorDetection.Stopped;
                        }
                        else
                        {
                            this.ErrorState = ErrorState.NoError;
                            this.ManualDoorMonitoring = ClosedManualDoorDetection.Deactivated;
                        }

                        this.TurnOffHeater();
                    }
                }
            }
            catch (ConnectorException)
            {
                // Keeps polling during connection loss so a reconnect resumes readings; the
                // rethrow lets Callback publish the event.
                this._timer.Change(UpdateInterval, -1);
                throw;
            }
            catch (Exception)
            {
                // Clears the reading so the view shows no value; the timer is not re-armed on this
                // path.
                this.CurrentTemperature = null;
                throw;
            }
            finally
            {
                // Notifies on success and on failure alike, so the view picks up a cleared reading
                // too.
                this.RaisePropertyChanged(nameof(this.CurrentTemperature));
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                var hasAutomaticDoor = await this._balance.HasAutomatedDoor(cancellationToken);
                if (!hasAutomaticDoor)
                {this.ErrorState = ErrorState.NoErrorWithInstruction;}
                else
                {await this._draftShieldDoors.Close(DraftShieldDoor.All, cancellationToken);}

                // Also arms the timer, so periodic readings begin with activation.
                await this.UpdateCurrentTemperature();
            }
            catch (ConnectorException)
            {throw new ConnectionRequiredException();}
            catch (Exception exception)
            {throw new Exception(Text.InstrumentBusyInstruction, exception);}


            await base.OnActivateAsync(cancellationToken);
        }

        protected override void OnDeactivate()
        {
            // Stops the timer before turning the heater off, so no reading can restart monitoring
            // during deactivation.
            this._timer.Change(Timeout.Infinite, Timeout.Infinite);
            this.TurnOffHeater();
            base.OnDeactivate();
        }

        /// <summary>
        /// As async void, it cannot be awaited by callers. NoError completes the activity. The
        /// other two states need a reading and set Started, so the next timer reading records the
        /// baseline. Any other ErrorState throws.
        /// </summary>
        public async void Proceed()
        {
            switch (this.ErrorState)
            {
                case ErrorState.NoError:
                    this.RaiseCompleted();
                    break;
                case ErrorState.NoErrorWithInstruction:
                case ErrorState.HeaterUnitNotClosed:
                    if (this.CurrentTemperature == null)
                        break;
                    this.ManualDoorMonitoring = ClosedManualDoorDetection.Started;
                    // Target is 45 when the reading is below 40, otherwise the reading + 10 (for
                    // example, 52.34 gives 62.3). A null reading leaves the switch before this
                    // point.
                    if (this.CurrentTemperature < this.MinHeaterTemperature)
                        await this.SetHeaterTemperature(this.MinHeaterTemperature + 5);
                    else
                        await this.SetHeaterTemperature(decimal.Round(this.CurrentTemperature.Value, MaxDecimals) + 10);

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the timer only on explicit disposal, not from a finalizer.
            if (disposing)
                this._timer.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sends the validated HeaterTemperature property, which is the value the user entered or
        /// chose with the slider.
        /// </summary>
        public Task SetHeaterTemperature()
        {
            this.CurrentTask = this._balance.StartHeaterTemperature(this.HeaterTemperature, this.CancellationTokenSource.Token);
            return this.CurrentTask;
        }

        private Task SetHeaterTemperature(decimal temperature)
        {
            this.CurrentTask = this._balance.StartHeaterTemperature(temperature, this.CancellationTokenSource.Token);
            return this.CurrentTask;
        }

        /// <summary>
        /// Starts the stop command without returning it; callers cannot await its completion.
        /// </summary>
        private void TurnOffHeater()
        {
            this.CurrentTask = this._balance.StopHeaterTemperature(this.CancellationTokenSource.Token);
        }
    }
}
