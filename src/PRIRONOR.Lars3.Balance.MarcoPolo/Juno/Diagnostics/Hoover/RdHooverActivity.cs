/*
 * Wraps an IHooverCore run on a connected balance as a startable activity. OnInitializeAsync loads
 * saved settings from an INI file. OnActivateAsync subscribes to the core's property changes,
 * reads identity data and hoover parameters from the balance, and moves to Idle. RunAsync switches
 * the balance into physical calibration mode, syncs the beep volume, writes the current settings
 * back to the INI file, starts the core, and then blocks on a semaphore until Finish or Reset
 * releases it or the run is cancelled. State follows the core's own State through
 * _hooverCore_PropertyChanged, and only reaching CheckCompleted raises completion.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Diagnostics.Hoover;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.Diagnostics.Hoover
{
    public class RdHooverActivity : StartableActivity
    {
        private readonly ICompactBalance _balance;
        private readonly IBalanceModeManager _balanceModeManager;
        private readonly IHooverCore _hooverCore;
        /// <summary>
        /// Backing field for ErrorState; RunAsync sets it on a failed mode switch or on an
        /// InvalidOperationException during the run.
        /// </summary>
        private ErrorState _errorState;
        /// <summary>
        /// Created fresh in each RunAsync and linked to the caller's token, so cancelling the
        /// activity also cancels the core run and the semaphore wait.
        /// </summary>
        private CancellationTokenSource _subTaskCancellationToken;
        /// <summary>
        /// Exists only while RunAsync is inside its main block and is null otherwise, which is why
        /// Finish and Reset release it with ?.
        /// </summary>
        private SemaphoreSlim _semaphore;
        private readonly ICore _core;
        /// <summary>
        /// Static, so all instances share one file; it is assigned in OnInitializeAsync, and both
        /// settings accessors below depend on that having run first.
        /// </summary>
        private static IniFile _hooverIniFile;
        private HooverActivityState _state = HooverActivityState.Starting;
        private readonly IHooverSettings _settings = new HooverSettings();

        public override string Name
        {
            get
            {
                return Text.HooverActivityTitle;
            }
        }

        public ErrorState ErrorState
        {
            get => _errorState;
            // Raises PropertyChanged only when the value actually differs.
            set
            {
                if (value != _errorState)
                {
                    _errorState = value;
                    RaisePropertyChanged(nameof(ErrorState));
                }
            }
        }

        public IHooverSettings Settings
        {
            get
            {
                return _settings;
            }
        }

        public int ProgressPercent
        {
            get
            {
                return _hooverCore.ProgressPercent;
            }
        }

         public TimeSpan TimeLeft
        {
            get
            {
                return _hooverCore.TimeLeft;
            }
        }

        public ObservableCollection<HooverLog> HooverLogs
        {
            get
            {
                return _hooverCore.HooverLogs;
            }
        }

        public RdHooverActivity(ICompactBalance balance, IBalanceModeManager balanceModeManager, IHooverCore hooverCore, ICore core)
        {
            if(balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }
            if(balanceModeManager == null)
            {
                throw new ArgumentNullException(nameof(balanceModeManager));
            }
            if(hooverCore == null)
            {
                throw new ArgumentNullException(nameof(hooverCore));
            }
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            _balance = balance;
            _balanceModeManager = balanceModeManager;
            _hooverCore = hooverCore;
            // Every core handed to this activity is switched to RAndDHooverMode before any other
            // use.
            _hooverCore.RAndDHooverMode = true;
            _core = core;
        }

        public HooverActivityState State
        {
            get => _state;
            // Setting the current value again is a no-op, so repeated core notifications produce
            // no duplicate log lines or change events.
            private set
            {
                if(value == _state)
                {
                    return;
                }
                Logger.Debug("Changed State from " + _state + " to " + value);
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public override bool HasUnsavedData
        {
            get
            {
                // Once the check is completed, modified settings no longer count as unsaved.
                return State != HooverActivityState.CheckCompleted && Settings.HasModifications;
            }
        }

        public static void AddOrUpdateAppSettings(string key, string value) => _hooverIniFile.Write(key, value);

        public string GetAppSetting(string key) => _hooverIniFile.Read(key);

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The callback maps the mode manager's progress onto State: BalanceError becomes
                // Error, and any other state becomes Initializing.
                await _balanceModeManager.EnsureModeAsync(
                    BalanceMode.PhysicalCalibration,
                    state =>
                    {
                        State =
                            (state == BalanceModeManagerState.BalanceError)
                                ? HooverActivityState.Error
                                : HooverActivityState.Initializing;
                    },
                    cancellationToken);
            }
            catch (Exception e)
            {
                // Cancellation propagates without marking an error; any other failure is recorded
                // as GotoPhysicalCalibrationModeError before being rethrown.
                if (!(e is OperationCanceledException))
                {
                    ErrorState = ErrorState.GotoPhysicalCalibrationModeError;
                }

                throw;
            }


            try
            {
                // Writes the volume only when it differs from the setting; any exception from
                // reading or writing is ignored and the run continues.
                if (await _balance.GetBeepVolume(cancellationToken) != _settings.InfoSignalVolume)
                {
                    await _balance.SetBeepVolume(_settings.InfoSignalVolume, cancellationToken);
                }
            }
            catch (Exception)
            {
                
            }

            // Initial count 0, so the wait below cannot complete until Finish or Reset calls
            // Release.
            _semaphore = new SemaphoreSlim(0);
            try
            {
            // Registering Cancel on the outer token makes the outer cancellation flow into the
            // sub-token; both the source and the registration are disposed when the block ends.
            using (_subTaskCancellationToken = new CancellationTokenSource())
            using (cancellationToken.Register(_subTaskCancellationToken.Cancel))
            {
                // Persists the settings on a worker thread so the next OnInitializeAsync reloads
                // these values; numbers are written with ToString, the enum as its name.
                await Task.Run(
                    () =>
                    {
                        AddOrUpdateAppSettings("Room", _settings.Room);
                        AddOrUpdateAppSettings("Floor", _settings.Floor);
                        AddOrUpdateAppSettings("Building", _settings.Building);
                        AddOrUpdateAppSettings("City", _settings.City);
                        AddOrUpdateAppSettings("Country", _settings.Country);
                        AddOrUpdateAppSettings("Remark", _settings.Remark);
                        AddOrUpdateAppSettings("Comment", _settings.Comment);
                        AddOrUpdateAppSettings("Repetitions", _settings.Repetitions.ToString());
                        AddOrUpdateAppSettings("DraftShieldOpenDuration", _settings.DraftShieldOpenDuration.ToString());
                        AddOrUpdateAppSettings("DurationInMinutes", _settings.DurationInMinutes.ToString());
                        AddOrUpdateAppSettings("StartDelayInMinutes", _settings.StartDelayInMinutes.ToString());
                        AddOrUpdateAppSettings("WeightOffPanTime", _settings.WeightOffPanTime.ToString());
                        AddOrUpdateAppSettings("WeightOnPanTime", _settings.WeightOnPanTime.ToString());
                        AddOrUpdateAppSettings("HooverMode", _settings.HooverModeValue.ToString());
                        AddOrUpdateAppSettings("InfoSignalVolume", _settings.InfoSignalVolume.ToString());
                    },
                    cancellationToken);

                // Uses the linked sub-token, so an outer cancellation also stops the core.
                await _hooverCore.ExecuteAsync(Settings, _subTaskCancellationToken.Token);

                // Keeps the activity running after the core returns, until the user finishes or
                // resets; cancellation ends the wait with OperationCanceledException.
                await _semaphore.WaitAsync(_subTaskCancellationToken.Token);

                
            }
            }
            catch (InvalidOperationException)
            {
                // Only InvalidOperationException is mapped to BalanceError; other exceptions pass
                // through with ErrorState unchanged.
                ErrorState = ErrorState.BalanceError;
                throw;
            }
            finally
            {
                // Runs on every exit path, so a late Finish or Reset after the run sees null and
                // does nothing.
                _semaphore?.Dispose();
                _semaphore = null;
            }

            // After a Reset the state is not CheckCompleted, so RunAsync returns without raising
            // completion.
            if (State == HooverActivityState.CheckCompleted)
            {
                RaiseCompleted();
            }
        }

        public void Finish()
        {
            // Finish is only legal from UserInteractionRequiredActivityFinish, which OnDeactivate
            // sets just before calling it.
            if(State != HooverActivityState.UserInteractionRequiredActivityFinish)
            {
                throw new InvalidOperationException();
            }

            State = HooverActivityState.CheckCompleted;
            // Unblocks a RunAsync that is waiting; when no run is active, the semaphore is null
            // and nothing happens.
            _semaphore?.Release();

            // Assigning null drops every handler, including the one added in OnActivateAsync, so
            // later core changes no longer reach this activity.
            _hooverCore.PropertyChanged = null;
            RaiseCompleted();
        }

        public void Reset()
        {
            // Ends the run's wait without changing State, so no completion is raised.
            _semaphore?.Release();
        }

        private void _hooverCore_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IHooverCore.State):
                    NewStateHandler(_hooverCore.State);
                    break;
                case nameof(IHooverCore.ProgressPercent):
                    RaisePropertyChanged(nameof(IHooverCore.ProgressPercent));
                    break;
                case nameof(IHooverCore.TimeLeft):
                    RaisePropertyChanged(nameof(IHooverCore.TimeLeft));
                    // A TimeLeft change also re-raises State so bindings that depend on both
                    // refresh together.
                    RaisePropertyChanged(nameof(IHooverCore.State));
                    break;
                case nameof(IHooverCore.HooverLogs):
                    RaisePropertyChanged(nameof(IHooverCore.HooverLogs));
                    break;
                default:  //don't forward these events
                    break;
            }
        }

        private void NewStateHandler(HooverActivityState hooverActivityState)
        {
            State = hooverActivityState;
        }

		 private static readonly ILogger Logger = new Logger();

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Initialization requires an already connected core and throws
            // ConnectionRequiredException otherwise.
            if(_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            // A fixed path replaces the shared static file for every instance each time
            // initialization runs.
            _hooverIniFile = new IniFile(@"C:\LARS_III\Settings.ini"); 
            // A missing or unparsable value throws inside the lambda and is ignored here; keys
            // read before the failure keep their loaded values, and the rest keep their defaults.
            try
            {
                await Task.Run(
                    () =>
                    {
                        _settings.Room = GetAppSetting("Room");
                        _settings.City = GetAppSetting("City");
                        _settings.Building = GetAppSetting("Building");
                        _settings.Floor = GetAppSetting("Floor");
                        _settings.Country = GetAppSetting("Country");
                        _settings.Remark = GetAppSetting("Remark");
                        _settings.Comment = GetAppSetting("Comment");
                        // int.Parse uses the current culture, while the writes in RunAsync use
                        // plain ToString, so both sides share the same format.
                        _settings.Repetitions = int.Parse(GetAppSetting("Repetitions"));
                        _settings.DraftShieldOpenDuration = int.Parse(GetAppSetting("DraftShieldOpenDuration"));
                        _settings.DurationInMinutes = int.Parse(GetAppSetting("DurationInMinutes"));
                        _settings.StartDelayInMinutes = int.Parse(GetAppSetting("StartDelayInMinutes"));
                        _settings.WeightOffPanTime = int.Parse(GetAppSetting("WeightOffPanTime"));
                        _settings.WeightOnPanTime = int.Parse(GetAppSetting("WeightOnPanTime"));
                        _settings.InfoSignalVolume = int.Parse(GetAppSetting("InfoSignalVolume"));
                        _settings.HooverModeValue = (HooverMode)Enum.Parse(typeof(HooverMode), GetAppSetting("HooverMode"));
                    },
                    cancellationToken);
            }
            catch (Exception)
            {

            }
            // The base initialization runs even when loading the settings failed.
            await base.OnInitializeAsync(cancellationToken);

        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {

            // Subscribed on every activation; Finish clears it by assigning null.
            _hooverCore.PropertyChanged += _hooverCore_PropertyChanged;


            // Cleared before State changes to Starting so a name from a previous activation is not
            // shown.
            Settings.BalanceName = string.Empty;

            State = HooverActivityState.Starting;

            Settings.BalanceName = await _balance.GetModelNameAsync(cancellationToken);
            Settings.SerialNumber = await _balance.GetSerialNumberAsync(cancellationToken);
            // Concatenating with an empty string turns the returned value into its string form.
            Settings.Tdnr = "" + await _balance.GetTdnrAsync(cancellationToken);
            // These three modes are removed so they cannot be chosen in this activity.
            _settings.HooverModeList.Remove(HooverMode.Standard);
            _settings.HooverModeList.Remove(HooverMode.UnlimitedTime);
            _settings.HooverModeList.Remove(HooverMode.Monitor);

            // Too few parameters from the balance end the activation through OnDeactivate, which
            // finishes and completes the activity instead of reaching Idle.
            if (!(await GetHooverParamsFromBalanceAsync(cancellationToken)))
            {
                OnDeactivate();
                return;
            }


            State = HooverActivityState.Idle;
        }

        protected override void OnDeactivate()
        {
            // Moves to the one state Finish accepts, so the following call does not throw.
            State = HooverActivityState.UserInteractionRequiredActivityFinish;
          

            Finish();

        }


        private async Task<bool> GetHooverParamsFromBalanceAsync(CancellationToken cancellationToken)
        {
            var hooverParams = await _hooverCore.GetHooverParamsFromBalanceAsync(cancellationToken);

            // Index 0 is never read; indices 1 to 5 are required, and index 6 is optional.
            if (hooverParams.Count < 6) return false;

            Settings.Frequency = int.Parse(hooverParams[1]);
            Settings.RampLength = int.Parse(hooverParams[2]);
            Settings.RampsToSum = int.Parse(hooverParams[3]);
            Settings.ScaleFactor = int.Parse(hooverParams[4]);
            // Index 5 holds a period in seconds that is inverted into a rate, e.g. "0.1" gives 1.0
            // / 0.1 = 10 samples per second; invariant culture makes the decimal point parse on
            // any locale.
            Settings.SamplesPerSecond = 1.0 / double.Parse(hooverParams[5], CultureInfo.InvariantCulture);
            // With exactly six entries, Channels defaults to 7.
            if(hooverParams.Count < 7)
            {
                Settings.Channels = 7;
            }
            else
            {
                Settings.Channels = int.Parse(hooverParams[6]);
            }
            return true;           
        }

    }
}
