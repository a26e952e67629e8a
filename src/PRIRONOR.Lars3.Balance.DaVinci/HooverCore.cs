/*
 * Runs one hoover recording on a balance through IHooverSicsManager and streams the balance's
 * checksummed sample frames into a HooverWriter file. ExecuteAsync plans the run length in
 * InitializeHooverTask and writes the file header. It then calls RunStateMachine with a 200 ms
 * pause between calls until State is Finished: connect, read EAROM lines through XP0000 and the
 * commands it lists, optionally wait a start delay, start hoovering, move weights or the draft
 * shield at checkpoints from GetInternalWeightTask, then stop. OnHooverReplyReceived acts as the
 * reply listener and shares _frameSize and _unprocessedData with the rest. Stop detaches the
 * listener and reconnects the original interface.
 */
using PRIRONOR.Lars3.Balance.Diagnostics.Hoover;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Hoover;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;

namespace PRIRONOR.Lars3.Balance.DaVinci
{
    /// <summary>
    /// Implementation of the IHoover executor.
    /// </summary>
    public class HooverCore : IHooverCore, ISharedExtension, IHooverReplyListener
    {
        /// <summary>
        /// Exclusive bounds on the two-digit serial option read from each XP0000 reply line;
        /// together with the exclusion of 4 in ReadXp0000Response, only options 2, 3 and 5 queue an
        /// EAROM command.
        /// </summary>
        private const int MinValueSerialOption = 0x01;
        private const int MaxValueSerialOption = 0x06;
        /// <summary>
        /// Pause in milliseconds between two RunStateMachine steps, so about five steps run per
        /// second and every elapsed-time check is only as fine as this.
        /// </summary>
        private static readonly int CycleTime = 200;
        /// <summary>
        /// Static, so every HooverCore instance hands the same lock object to WPF for its
        /// HooverLogs.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Returned by ErrorType(). It is set to NoError only in the constructor and changed by an
        /// XP0000 "I" rejection or by a failed connect or reconnect.
        /// </summary>
        private EErrorType _typeOfError;
        private HooverActivityState _state;

        /// <summary>
        /// Filled by ReadXp0000Response while the XP0000 list is read, and drained one command per
        /// RunStateMachine step in NextEaromCommand.
        /// </summary>
        private Queue<string> _earomCommandsToSend;
        /// <summary>
        /// One line per answered EAROM command. It is cleared at the start of each ExecuteAsync and
        /// written as the encrypted EAROM block once the command queue is empty.
        /// </summary>
        private List<string> _earomReplyList;
        private readonly IHooverSicsManager _hooverSicsManager;
        private HooverWriter _hooverWriter;
        /// <summary>
        /// Kept so that GetResponseEaromCommand, which only receives the reply values, can prefix
        /// each stored line with the command that produced it.
        /// </summary>
        private string _lastCommandSent;
        private IHooverSettings _settings;
        private int _progressPercent;

        private TimeSpan _timeLeft;
        /// <summary>
        /// Tail bytes of the sample stream that did not yet form a complete, checked frame;
        /// OnHooverReplyReceived puts them in front of the next chunk.
        /// </summary>
        private byte[] _unprocessedData;
        /// <summary>
        /// Planned hoover run length in seconds from InitializeHooverTask. While WaitStartDelay
        /// runs it holds the delay instead, and the planned value is parked in
        /// _storedDurationInSeconds.
        /// </summary>
        private int _durationInSeconds;
        private int _storedDurationInSeconds;
        /// <summary>
        /// Elapsed hoover second at which GetInternalWeightTask next advances the task sequence. It
        /// only grows, by one step length each time the elapsed time reaches it.
        /// </summary>
        private int _durationCheckPoint;
        /// <summary>
        /// Elapsed second after which RunHoover closes an open draft shield: open time plus
        /// DraftShieldOpenDuration. For example, a shield opened at 150 s with a 20 s duration
        /// closes on the first step past 170 s.
        /// </summary>
        private int _closeDraftShieldTime;
        /// <summary>
        /// Seconds from hoover start to the first checkpoint of the drift and dial-weight modes,
        /// including the 30 s weighing allowance when RAndDHooverMode is off.
        /// </summary>
        private int _startDelayDurationInSeconds;
        /// <summary>
        /// Length in seconds of one ZeroLoadFullLoadCycles cycle (3630 with the defaults), compared
        /// against elapsed time to start the next cycle; UserDefined stores minutes here instead.
        /// </summary>
        private int _repetitionCycleDurationInSeconds;
        /// <summary>
        /// Position in the HooverTasks sequence, stepped by GetNextCheckpoint and reset to Initial
        /// by InitializeHooverTask.
        /// </summary>
        private HooverTasks _currentTask;
        /// <summary>
        /// Number of the zero/full-load cycle in progress, counted from 1 when the first cycle
        /// starts; it is also used in the cycle-started log text.
        /// </summary>
        private int _currentCycle;
        private bool _rAndDHooverMode;
        /// <summary>
        /// Read by InitializeHooverTask and the checkpoint logic, so it must be set before
        /// ExecuteAsync to change the planned durations. A change notification is raised only for a
        /// new value.
        /// </summary>
        public bool RAndDHooverMode
        { get => _rAndDHooverMode;
          set  {
                    if(value != _rAndDHooverMode)
                    {
                        _rAndDHooverMode = value; RaisePropertyChanged(nameof(RAndDHooverMode));
               }
                }
                    }
    /// <summary>
    /// True from an open command until RunHoover closes the shield once _closeDraftShieldTime has
    /// passed.
    /// </summary>
    private bool _draftShieldIsOpen;

        /// <summary>
        /// Scaled so that 1000 means the duration is over (see ProgressChangedAction); a
        /// notification is raised only when the value changes.
        /// </summary>
        public int ProgressPercent
        {
            get => _progressPercent;
            private set
            {
                if (value == _progressPercent) return;
                _progressPercent = value;
                RaisePropertyChanged(nameof(ProgressPercent));
            }
        }

        public TimeSpan TimeLeft
        {
            get => _timeLeft;
            private set
            {
                if (value == _timeLeft) return;
                _timeLeft = value;
                RaisePropertyChanged(nameof(TimeLeft));
            }
        }

        /// <summary>
        /// Invoked by RaisePropertyChanged for every notifying property and for HooverLogs; when
        /// null, no notification is sent.
        /// </summary>
        public Action<object, PropertyChangedEventArgs> PropertyChanged { get; set; }

        /// <summary>
        /// Cleared in the Initial state of each run, so the entries of a previous run stay visible
        /// until the next run starts.
        /// </summary>
        public ObservableCollection<HooverLog> HooverLogs { get; private set; } = new ObservableCollection<HooverLog>();

        /// <summary>
        /// Set by Stop or SetConnectionFailedStatus; an XP0000 "I" rejection in ExecuteAsync leaves
        /// it unchanged.
        /// </summary>
        public ExecutorResult Result { get; private set; }

        /// <summary>
        /// Unlike the other notifying properties, this setter raises a notification even when the
        /// same state is assigned again.
        /// </summary>
        public HooverActivityState State
        {
            get => _state;
            set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public string ResultString { get; set; } = string.Empty;

        private int _internalWeightWeighingDuration = 30; //30 seconds to let bear connect, do a measurement with internal weights and disconnect

        private int _internalRepeatabilityCount = 20; //number of measurements with internal weights

        /// <summary>
        /// Toggles between 0 and 1 to pick which internal weight goes down next in the alternating
        /// modes; reset to 0 when hoovering starts.
        /// </summary>
        private int _weightCount = 0;

        //Those variable are used while waiting to calculate the end of zero and full sequence
        private int _zeroLoadDurationInSeconds = 1200; //depends on number of repetitions and number of objects
        private int _fullLoadDurationInSeconds = 1200; //depends on number of repetitions and number of objects

        /// <summary>
        /// Class logger.
        /// </summary>
        private Logger Logger = new Logger();

        public void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public EErrorType ErrorType()
        {
            return _typeOfError;
        }

        /// <summary>
        /// Requires a non-null manager. The instance starts in Initial with no error and, on
        /// Windows only, registers HooverLogs for cross-thread access by bindings.
        /// </summary>
        public HooverCore(IHooverSicsManager hooverSicsManager)
        {
            if (hooverSicsManager == null)
            {
                throw new ArgumentNullException(nameof(hooverSicsManager));
            }

            this._hooverSicsManager = hooverSicsManager;
            this._earomCommandsToSend = new Queue<string>();
            this._earomReplyList = new List<string>();

            this.State = HooverActivityState.Initial;
            this._typeOfError = EErrorType.NoError;
            if (OperatingSystem.IsWindows())
            {
                EnableCollectionSynchronization();
            }
        }

        /// <summary>
        /// Kept in a method of its own so that the WPF assembly is loaded only where WPF runs
        /// (the headless tests run without it).
        /// </summary>
        private void EnableCollectionSynchronization()
        {
            // WPF bindings that read HooverLogs take _lock, which lets them follow a collection
            // that is changed from threads other than the UI thread.
            BindingOperations.EnableCollectionSynchronization(HooverLogs, _lock);
        }

        /// <summary>
        /// Each call resets the state, the reply list and the progress, recomputes the durations
        /// and creates a new writer, so the same instance can run again.
        /// </summary>
        public async Task ExecuteAsync(IHooverSettings settings, CancellationToken cancellationToken)
        {
            this.State = HooverActivityState.Initial;
            this._settings = settings;
            this._earomReplyList.Clear();
            // Reads _settings, so it must run after the assignment above.
            InitializeHooverTask();

            // The plain-text header lines go into the file first; the EAROM block and the sample
            // data follow later from the state machine and the listener.
            InitializeWriter();

            this._unprocessedData = null;
            ProgressPercent = 0;

            try
            {
                // Each pass runs one state step and then waits 200 ms. A cancelled token makes the
                // step or Task.Delay throw OperationCanceledException, which is handled below.
                while (this.State != HooverActivityState.Finished)
                {
                    await RunStateMachine(cancellationToken);
                    await Task.Delay(CycleTime, cancellationToken);
                }

            }
            catch (CommandFailedException e)
            {
                // An XP0000 rejection with the single data value "I" is reported as
                // InvalidSerialOption. Any other command failure is passed on to the caller.
                if (e.Response.ResponseCode == "XP0000" && e.Response.Data.Count == 1 && e.Response.Data[0] == "I")
                {
                    this._typeOfError = EErrorType.InvalidSerialOption;
                }
                else
                {
                    throw;
                }
            }
            catch (OperationCanceledException)
            {
                // Stop sees the cancelled token, so Result becomes Canceled and the stopping texts
                // are logged; its own device calls use CancellationToken.None, so they still run.
                await Stop(cancellationToken);
            }
            finally
            {
                // Runs on every exit path, including a failed connect or a rethrown command
                // failure, so the output file is always closed.
                await Task.Run(() => this._hooverWriter.Close());
            }
        }

        /// <summary>
        /// Runs a single step for the current State. Most cases move State themselves, but
        /// ReadEarom leaves that to the XP0000 reply callback, and NextEaromCommand stays put until
        /// its queue is empty.
        /// </summary>
        private async Task RunStateMachine(CancellationToken cancellationToken)
        {
            switch (this.State)
            {
                case HooverActivityState.Initial:
                    TimeLeft = TimeSpan.Zero;
                    HooverLogs.Clear();
                    UpdateHooverLog(Text.HooverMessageStarting);

                    // Outside these four modes the draft shield is never opened, because forcing
                    // DraftShieldOpenDuration to 0 on the settings object makes every later open
                    // check fail.
                    if (this._settings.HooverModeValue != HooverMode.WeightDriftOnPan &&
                        this._settings.HooverModeValue != HooverMode.WeightDriftAndLoadConditionsOnPan &&
                        this._settings.HooverModeValue != HooverMode.TemperatureDriftAndLoadConditionsOnPan &&
                        this._settings.HooverModeValue != HooverMode.DialWeights)
                    {
                        this._settings.DraftShieldOpenDuration = 0;
                    }


                    // A failed connect marks the run Finished and Failed, then throws.
                    // ExecuteAsync does not catch that exception, so it reaches the caller after
                    // the writer is closed.
                    if (!await this._hooverSicsManager.ConnectAsync(cancellationToken))
                    {
                        SetConnectionFailedStatus();
                        throw new InvalidOperationException();
                    }

                    // In this mode the dial weights are loaded once, before EAROM reading starts.
                    if (this._settings.HooverModeValue == HooverMode.DialWeightsWithHoover)
                    {
                        await PrepareDialWeights(" 11", cancellationToken);
                    }

                    this.State = HooverActivityState.ReadEarom;
                    // The listener is attached only after a successful connect, and Stop detaches
                    // it again.
                    this._hooverSicsManager.AttachReplyListener(this);
                    break;

                case HooverActivityState.ReadEarom:
                    {
                        try
                        {
                            UpdateHooverLog(Text.HooverMessageReadEaromStart);

                            // Sets the starting weight position before the read. The second
                            // internal weight is lowered only for TemperatureDriftHooverRunning
                            // that starts with the second weight; every other case lifts the
                            // internal weight.
                            if (this._settings.HooverModeValue == HooverMode.TemperatureDriftHooverRunning && this._settings.HooverStartWeightValue == HooverStartWeight.SecondInternalWeight)
                            {
                                await this._hooverSicsManager.MoveInternalSecondWeighDownAsync(cancellationToken);
                            }
                            else
                            {
                                await this._hooverSicsManager.MoveInternalWeightUpAsync(cancellationToken);
                            }

                            // ReadXp0000Response handles each reply line of the list, queues the
                            // EAROM commands and switches State. The timeout allows up to 100 s.
                            // If no line starts with "A", State stays ReadEarom and this case runs
                            // again on the next step.
                            var command = new ListReadCommand(this._hooverSicsManager.InternalSicsProcessor, this.ReadXp0000Response, "XP0000", null)
                            {
                                TimeoutMs = 100000
                            };

                            await command.ExecuteAsync(cancellationToken);
                        }
                        catch (ConnectorException)
                        {
                            // Connection errors become ConnectionRequiredException, which
                            // ExecuteAsync does not catch, so the run ends with that exception
                            // after the writer is closed.
                            throw new ConnectionRequiredException();
                        }
                    }
                    break;

                case HooverActivityState.NextEaromCommand:
                    // Sends one queued command per step, so n commands take about n × 200 ms plus
                    // their reply times before the EAROM block is written.
                    if (this._earomCommandsToSend.Count > 0)
                    {
                        try
                        {
                            this._lastCommandSent = this._earomCommandsToSend.Dequeue();
                            var command = new ListReadCommand(this._hooverSicsManager.InternalSicsProcessor, this.GetResponseEaromCommand, this._lastCommandSent, null);
                            await command.ExecuteAsync(cancellationToken);
                        }
                        catch (ConnectorException)
                        {
                            throw new ConnectionRequiredException();
                        }
                    }
                    else
                    {
                        // Writing the EAROM block also sets _frameSize, which the frame parser in
                        // OnHooverReplyReceived needs, and this happens before hoovering is
                        // started.
                        WriteEaromData(this._earomReplyList);
                        UpdateHooverLog(Text.HooverMessageReadEaromFinish);
                        // WaitTime is in minutes (multiplied by 60 in PrepareStartDelay); a value
                        // of zero or less skips the delay.
                        if (this._settings.WaitTime > 0)
                        {
                            this.State = HooverActivityState.PrepareStartDelay;
                        }
                        else
                        {
                            this.State = HooverActivityState.StartHoover;
                        }
                    }
                    break;

                case HooverActivityState.PrepareStartDelay:
                    UpdateHooverLog(Text.WaitStartDelayInstruction);
                    // The delay has its own time base. _startTime is set again in StartHoover, so
                    // the hoover's elapsed time does not include the delay.
                    this._startTime = DateTime.Now;
                    // The planned run length is parked and replaced by the delay, so
                    // ProgressChangedAction and TimeLeft show the delay's progress; WaitTime 5
                    // gives 300 s. WaitStartDelay restores the planned value.
                    this._storedDurationInSeconds = this._durationInSeconds;
                    this._durationInSeconds = this._settings.WaitTime * 60;
                    this.State = HooverActivityState.WaitStartDelay;
                    break;

                case HooverActivityState.WaitStartDelay:
                    ProgressChangedAction();
                    if (GetTimeElapsedInSeconds() >= this._durationInSeconds)
                    {
                        this._durationInSeconds = this._storedDurationInSeconds;
                        this.State = HooverActivityState.StartHoover;
                    }
                    break;

                case HooverActivityState.StartHoover:
                    await this._hooverSicsManager.StartHooveringAsync(this._settings.Channels, cancellationToken);
                    UpdateHooverLog(Text.HooverMessageStarted);
                    this._startTime = DateTime.Now;

                    //Initialize to start with external weights
                    GetInternalWeightTask(GetTimeElapsedInSeconds());

                    // The call above, at elapsed 0, already moves the task sequence past Initial
                    // and sets the first checkpoint, but its result is dropped, so nothing moves
                    // at start. For ZeroLoadFullLoadCycles it sets checkpoint 1200 and logs cycle
                    // 1.
                    this.State = HooverActivityState.RunHoover;
                    // Starting at 0 makes the alternating modes lower the second internal weight
                    // first.
                    this._weightCount = 0;
                    break;

                case HooverActivityState.RunHoover:
                    // Progress is updated before the end check, so on the final step TimeLeft can
                    // show zero or a negative value.
                    ProgressChangedAction();

                    // The run ends on the first step whose rounded elapsed seconds reach the
                    // planned duration.
                    if (GetTimeElapsedInSeconds() >= this._durationInSeconds)
                    {
                        this.State = HooverActivityState.StopHoover;
                    }
                    else
                    {
                        // TemperatureDriftAndLoadConditionsOnPan only opens the shield, beeps and
                        // logs at each checkpoint, while the other listed modes move weights. A
                        // mode in no branch, such as UserDefined, just waits for the duration to
                        // end.
                        if (this._settings.HooverModeValue == HooverMode.TemperatureDriftAndLoadConditionsOnPan)
                        {
                            // The shield is closed before the checkpoint action, so an open issued
                            // by that action in the same step starts a new close time.
                            if (this._settings.DraftShieldOpenDuration > 0 && this._draftShieldIsOpen && GetTimeElapsedInSeconds() > this._closeDraftShieldTime)
                            {
                                await this._hooverSicsManager.CloseWindshieldAsync(cancellationToken);
                                this._draftShieldIsOpen = false;
                            }
                            await MoveWindshield(GetInternalWeightTask(GetTimeElapsedInSeconds()), cancellationToken);
                        }
                        else if (this._settings.HooverModeValue == HooverMode.WeightDriftOnPan || this._settings.HooverModeValue == HooverMode.DialWeights ||
                                this._settings.HooverModeValue == HooverMode.DialWeightsWithHoover || this._settings.HooverModeValue == HooverMode.ZeroLoadFullLoadCycles ||
                                 this._settings.HooverModeValue == HooverMode.WeightDriftAndLoadConditionsOnPan)
                        {
                            if (this._settings.DraftShieldOpenDuration > 0 && this._draftShieldIsOpen && GetTimeElapsedInSeconds() > this._closeDraftShieldTime)
                            {
                                await this._hooverSicsManager.CloseWindshieldAsync(cancellationToken);
                                this._draftShieldIsOpen = false;
                            }
                            await MoveInternalWeight(GetInternalWeightTask(GetTimeElapsedInSeconds()), cancellationToken);
                        }
                        else if (this._settings.HooverModeValue == HooverMode.TemperatureDriftHooverRunning)
                        {
                            if (this._settings.DraftShieldOpenDuration > 0 && this._draftShieldIsOpen && GetTimeElapsedInSeconds() > this._closeDraftShieldTime)
                            {
                                await this._hooverSicsManager.CloseWindshieldAsync(cancellationToken);
                                this._draftShieldIsOpen = false;
                            }
                            await MoveInternalWeight(GetInternalWeightTask(GetTimeElapsedInSeconds()), cancellationToken);
                        }
                    }
                    break;

                case HooverActivityState.StopHoover:
                    // Dial weights placed without the weight holder are removed from device " 11";
                    // every other case lifts the internal weight before stopping.
                    if (this._settings.HooverModeValue == HooverMode.DialWeightsWithHoover && this._settings.DialWeightsValue != DialWeights.DialWeightsAndWeightHolder)
                    {
                        await RemoveDialWeights(" 11", cancellationToken);
                    }
                    else
                    {
                        await this._hooverSicsManager.MoveInternalWeightUpAsync(cancellationToken);
                    }
                    
                    // Stop already sets Finished, or throws on a failed reconnect, so the loop in
                    // ExecuteAsync ends after this step.
                    await Stop(cancellationToken);
                    this.State = HooverActivityState.Finished;
                    break;
            }
        }

        /// <summary>
        /// Carries out the weight step chosen by GetInternalWeightTask; None does nothing. Every Up
        /// and Down step first opens the draft shield through MoveWindshieldFixPos when
        /// DraftShieldOpenDuration is above 0.
        /// </summary>
        private async Task MoveInternalWeight(InternalWeightTask internalWeightTask, CancellationToken cancellationToken)
        {
            switch (internalWeightTask)
            {
                case InternalWeightTask.InternalWeightUp:

                    await MoveWindshieldFixPos(cancellationToken);
                    // In DialWeightsWithHoover an Up step puts the dial weights on: all at once
                    // with the weight holder, otherwise by routing to the board, lowering its
                    // weight and routing back to " -1".
                    if(this._settings.HooverModeValue == HooverMode.DialWeightsWithHoover)
                    {
                        if(this._settings.DialWeightsValue == DialWeights.DialWeightsAndWeightHolder)
                        {
                            await LoadAllDialWeights(cancellationToken);
                        }
                        else
                        {
                            await RouteBoard(cancellationToken);
                            await this._hooverSicsManager.MoveInternalWeighDownAsync(cancellationToken);
                            await this._hooverSicsManager.RouteAsync(" -1", cancellationToken);
                        }                        
                    }
                    else
                    {
                        await this._hooverSicsManager.MoveInternalWeightUpAsync(cancellationToken);
                    }
                    Logger.Debug("Done");
                    break;
                case InternalWeightTask.InternalWeightDown:
                    // These two modes lower the internal weights in turn: count 0 lowers the
                    // second weight and count 1 the first, and the count wraps to 0 after reaching
                    // 2. Successive Down steps therefore go second, first, second, and so on.
                    if (this._settings.HooverModeValue == HooverMode.WeightDriftAndLoadConditionsOnPan || this._settings.HooverModeValue == HooverMode.TemperatureDriftHooverRunning)
                    {
                        if (this._weightCount == 0)
                        {
                            await MoveWindshieldFixPos(cancellationToken);
                            await this._hooverSicsManager.MoveInternalSecondWeighDownAsync(cancellationToken);
                            UpdateHooverLog(Text.HooverMessageInternalFirstWeightDown);
                        }

                        if (this._weightCount == 1)
                        {
                            await MoveWindshieldFixPos(cancellationToken);
                            await this._hooverSicsManager.MoveInternalFirstWeighDownAsync(cancellationToken);
                            UpdateHooverLog(Text.HooverMessageInternalSecondWeightDown);
                        }
                        this._weightCount++;
                        if(this._weightCount > 1)
                        {
                            this._weightCount = 0;
                        }
                    }
                    else if (this._settings.HooverModeValue == HooverMode.DialWeights)
                    {
                        await MoveWindshieldFixPos(cancellationToken); 
                        await this._hooverSicsManager.MoveInternalSecondWeighDownAsync(cancellationToken);
                    }
                    else
                    {
                        await MoveWindshieldFixPos(cancellationToken);
                        // DialWeightsWithHoover takes the dial weights off on a Down step, the
                        // reverse of its Up step: all at once with the holder, otherwise through
                        // the board route.
                        if (this._settings.HooverModeValue == HooverMode.DialWeightsWithHoover)
                        {
                            if(this._settings.DialWeightsValue == DialWeights.DialWeightsAndWeightHolder)
                            {
                                await RemoveAllDialWeights(cancellationToken);
                            }
                            else
                            {
                                await RouteBoard(cancellationToken);
                                if (_settings.DialWeightsValue == DialWeights.DialWeights)
                                {
                                    await this._hooverSicsManager.MoveInternalWeightUpAsync(cancellationToken);
                                }
                                else
                                {
                                    await this._hooverSicsManager.MoveInternalWeightUpAsync(cancellationToken);
                                }
                                await this._hooverSicsManager.RouteAsync(" -1", cancellationToken);
                            }
                        }
                        else
                        {
                            // Every remaining mode lowers the internal weight.
                            await this._hooverSicsManager.MoveInternalWeighDownAsync(cancellationToken);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Each of the six listed DialWeights values routes to device " 11"; any other value sends
        /// no route command.
        /// </summary>
        private async Task RouteBoard(CancellationToken cancellationToken)
        {
            if (_settings.DialWeightsValue == DialWeights.NumBoard1_18_Weights_10_Weights || _settings.DialWeightsValue == DialWeights.DialWeights)
            {
                await this._hooverSicsManager.RouteAsync(" 11", cancellationToken);
            }
            if (_settings.DialWeightsValue == DialWeights.NumBoard1_18_10_Weights || _settings.DialWeightsValue == DialWeights.NumBoard2_18_01_Weights)
            {
                await this._hooverSicsManager.RouteAsync(" 11", cancellationToken);
            }

            if (_settings.DialWeightsValue == DialWeights.NumBoard2_10_18_Weights || _settings.DialWeightsValue == DialWeights.NumBoard2_01_18_Weights)
            {
                await this._hooverSicsManager.RouteAsync(" 11", cancellationToken);

            }
        }

        /// <summary>
        /// Routes to DeviceId, lowers its weight and routes back to " -1", then pauses 1000 ms for
        /// " 11" without the weight holder and 400 ms otherwise. Every caller passes " 11", so the
        /// short pause only occurs with DialWeightsAndWeightHolder.
        /// </summary>
        private async Task PrepareDialWeights(string DeviceId, CancellationToken cancellationToken)
        {
            await this._hooverSicsManager.RouteAsync(DeviceId, cancellationToken);
            await this._hooverSicsManager.MoveInternalWeighDownAsync(cancellationToken);
            await this._hooverSicsManager.RouteAsync(" -1", cancellationToken);
            if(DeviceId == " 11" && _settings.DialWeightsValue != DialWeights.DialWeightsAndWeightHolder)
            {
                await Task.Delay(1000, cancellationToken);
            }
            else
            {
                await Task.Delay(400, cancellationToken);
            }                
        }

        /// <summary>
        /// Reverse of PrepareDialWeights, without the pause: route, lift the weight, then route
        /// back to " -1".
        /// </summary>
        private async Task RemoveDialWeights(string DeviceId, CancellationToken cancellationToken)
        {
            await this._hooverSicsManager.RouteAsync(DeviceId, cancellationToken);
            await this._hooverSicsManager.MoveInternalWeightUpAsync(cancellationToken);
            await this._hooverSicsManager.RouteAsync(" -1", cancellationToken);
        }

        private async Task RemoveAllDialWeights(CancellationToken cancellationToken)
        {
            await RemoveDialWeights(" 11", cancellationToken);
        }

        private async Task LoadAllDialWeights(CancellationToken cancellationToken)
        {
            await PrepareDialWeights(" 11", cancellationToken);
        }
        
        /// <summary>
        /// Used instead of weight moves in TemperatureDriftAndLoadConditionsOnPan. Both Up and Down
        /// open the draft shield when DraftShieldOpenDuration is above 0, then call Beep(2) for Up
        /// or Beep(1) for Down and log the external-weight message; None does nothing.
        /// </summary>
        private async Task MoveWindshield(InternalWeightTask internalWeightTask, CancellationToken cancellationToken)
        {
            switch (internalWeightTask)
            {
                case InternalWeightTask.InternalWeightUp:
                    if (this._settings.DraftShieldOpenDuration > 0)
                    {
                        // DoorMode is turned into the numeric value that is passed only when
                        // RAndDHooverMode is on; any mode outside the three listed sends 0.
                        int doorModeValue = 0;
                        switch (this._settings.DoorModeValue)
                        {
                            case DoorMode.OpenClose:
                                doorModeValue = 0x5;
                                break;
                            case DoorMode.OpenClosePartially:
                                doorModeValue = 0x2;
                                break;
                            case DoorMode.OpenPartially:
                                doorModeValue = 0x1;
                                break;
                            default:
                                break;
                        }

                        if (this.RAndDHooverMode)
                        {
                            await this._hooverSicsManager.OpenWindshieldRAndDModeAsync(doorModeValue, cancellationToken);
                        }
                        else
                        {
                            await this._hooverSicsManager.OpenWindshieldAsync(cancellationToken);
                        }

                        // Sets when RunHoover will close the shield, counted in hoover elapsed
                        // seconds.
                        this._closeDraftShieldTime = GetTimeElapsedInSeconds() + this._settings.DraftShieldOpenDuration;
                        this._draftShieldIsOpen = true;
                    }

                    // Any exception from the beep is swallowed, so the beep cannot end the run.
                    try
                    {
                        await this._hooverSicsManager.Beep(2, cancellationToken);
                    }

                    catch (Exception) { }

                    UpdateHooverLog(Text.HooverMessageExternalWeightsUp);
                    break;
                case InternalWeightTask.InternalWeightDown:
                    if (this._settings.DraftShieldOpenDuration > 0)
                    {
                        {
                            int doorModeValue = 0;
                            switch (this._settings.DoorModeValue)
                            {
                                case DoorMode.OpenClose:
                                    doorModeValue = 0x5;
                                    break;
                                case DoorMode.OpenClosePartially:
                                    doorModeValue = 0x2;
                                    break;
                                case DoorMode.OpenPartially:
                                    doorModeValue = 0x1;
                                    break;
                                default:
                                    break;
                            }

                            if (this.RAndDHooverMode)
                            {
                                await this._hooverSicsManager.OpenWindshieldRAndDModeAsync(doorModeValue, cancellationToken);
                            }
                            else
                            {
                                await this._hooverSicsManager.OpenWindshieldAsync(cancellationToken);
                            }

                            this._closeDraftShieldTime = GetTimeElapsedInSeconds() + this._settings.DraftShieldOpenDuration;
                            this._draftShieldIsOpen = true;
                        }
                    }

                    try
                    {
                        await this._hooverSicsManager.Beep(1, cancellationToken);
                    }
                    catch (Exception) { }
                    UpdateHooverLog(Text.HooverMessageExternalWeightsDown);
                    break;
            }
        }

        /// <summary>
        /// Opens the draft shield the same way as MoveWindshield, but without beep or log;
        /// MoveInternalWeight calls it before each weight move.
        /// </summary>
        private async Task MoveWindshieldFixPos(CancellationToken cancellationToken)
        {
            if (this._settings.DraftShieldOpenDuration > 0)
            {
                int doorModeValue = 0;
                switch (this._settings.DoorModeValue)
                {
                    case DoorMode.OpenClose:
                        doorModeValue = 0x5;
                        break;
                    case DoorMode.OpenClosePartially:
                        doorModeValue = 0x2;
                        break;
                    case DoorMode.OpenPartially:
                        doorModeValue = 0x1;
                        break;
                    default:
                        break;
                }

                if (this.RAndDHooverMode)
                {
                    await this._hooverSicsManager.OpenWindshieldRAndDModeAsync(doorModeValue, cancellationToken);
                }
                else
                {
                    await this._hooverSicsManager.OpenWindshieldAsync(cancellationToken);
                }

                this._closeDraftShieldTime = GetTimeElapsedInSeconds() + this._settings.DraftShieldOpenDuration;
                this._draftShieldIsOpen = true;
            }
        }

        /// <summary>
        /// Result is Canceled when the token is cancelled and Passed otherwise; a failed reconnect
        /// later overwrites it with Failed. Device calls use CancellationToken.None, so stopping
        /// and reconnecting still happen after cancellation.
        /// </summary>
        private async Task Stop(CancellationToken cancellationToken)
        {
            this.Result = cancellationToken.IsCancellationRequested ? ExecutorResult.Canceled : ExecutorResult.Passed;

            this._hooverSicsManager.DetachListener(this);

            // Hoovering is stopped on the device only when it was started; a cancel during EAROM
            // reading or the start delay skips this step.
            if (this.State == HooverActivityState.RunHoover || this.State == HooverActivityState.StopHoover)
            {
                UpdateHooverLog(cancellationToken.IsCancellationRequested ? Text.HooverMessageStopping : Text.HooverMessageFinishing);
                await this._hooverSicsManager.StopHooveringAsync(CancellationToken.None);
            }

            // On failure the run is marked Failed with ConnectionFailed and the exception leaves
            // Stop, so the final log line is not written.
            if (!await this._hooverSicsManager.ReconnectToOriginalInterfaceAsync(CancellationToken.None))
            {
                SetConnectionFailedStatus();
                throw new InvalidOperationException();
            }

            UpdateHooverLog(cancellationToken.IsCancellationRequested ? Text.HooverMessageStopped : Text.HooverMessageFinished);
            this.State = HooverActivityState.Finished;
        }

        /// <summary>
        /// Creates and opens a new file for each run and writes the plain-text header lines before
        /// anything else.
        /// </summary>
        private void InitializeWriter()
        {
            this._hooverWriter = new HooverWriter(this._settings);
            this._hooverWriter.Open();
            WriteInitialHooverInfo();
        }

        /// <summary>
        /// Expects exactly three values per reply line. Characters 2 and 3 of the third value are
        /// parsed as a decimal number; 2, 3 and 5 queue that value, with quotes removed, as an
        /// EAROM command. A shorter value or non-digits there throw. A first value of "A" moves on
        /// to sending the queued commands.
        /// </summary>
        private void ReadXp0000Response(IReadOnlyList<string> data)
        {
            if (data.Count != 3)
            {
                throw new ResponseParsingException();
            }

            var serial = Convert.ToInt16(data[2].Substring(2, 2));
            if (serial > MinValueSerialOption && serial != 4 && serial < MaxValueSerialOption)
            {
                this._earomCommandsToSend.Enqueue(data[2].Replace("\"", string.Empty));
            }

            if (data[0] == "A")
            {
                State = HooverActivityState.NextEaromCommand;
            }
        }

        /// <summary>
        /// Stores the command followed by the reply values, separated by single spaces; for
        /// example, values "1" and "2" after command C give "C 1 2".
        /// </summary>
        private void GetResponseEaromCommand(IReadOnlyList<string> data)
        {
            this._earomReplyList.Add(_lastCommandSent + " " + string.Join(" ", data));
        }

        /// <summary>
        /// ProgressPercent is elapsed divided by duration, times 1000, rounded by Convert.ToInt32,
        /// so 150 s of 600 s gives 250. TimeLeft is the remaining whole seconds and goes negative
        /// if a step runs after the duration.
        /// </summary>
        private void ProgressChangedAction()
        {
            ProgressPercent = Convert.ToInt32(Convert.ToDouble(GetTimeElapsedInSeconds()) / Convert.ToDouble(this._durationInSeconds) * 1000.0);
            TimeLeft = TimeSpan.FromSeconds(this._durationInSeconds - GetTimeElapsedInSeconds());
        }

        /// <summary>
        /// Each entry is stamped with local time and added as Active, and the collection change is
        /// also announced through PropertyChanged.
        /// </summary>
        private void UpdateHooverLog(string message)
        {
            var log = new HooverLog(message, HooverLog.EnumHooverLogState.Active, DateTime.Now);
            HooverLogs.Add(log);
            RaisePropertyChanged(nameof(HooverLogs));
        }

        /// <summary>
        /// Splits the incoming byte stream into frames of _frameSize bytes, where the last byte is
        /// a checksum. The leftover from the previous call goes in front of the new chunk. A valid
        /// frame at the start is written; otherwise the bytes before the next valid frame start are
        /// dropped, or one frame's length if none is found.
        /// </summary>
        public void OnHooverReplyReceived(byte[] data)
        {
            byte[] newData;
            if (this._unprocessedData != null)
            {
                newData = new byte[this._unprocessedData.Length + data.Length];
                this._unprocessedData.CopyTo(newData, 0);
                data.CopyTo(newData, this._unprocessedData.Length);
                this._unprocessedData = null;

            }
            else
            {
                newData = data;
            }

            // Parsing continues only while at least _frameSize + 2 bytes are present; with 11-byte
            // frames, a 12-byte buffer waits for more data even though it holds a full frame.
            while (newData.Length > this._frameSize + 1)
            {
                if (CheckChecksum(newData))
                {
                    // Only the frame bytes, checksum included, are written; the rest is copied
                    // into a new array and checked on the next pass.
                    this._hooverWriter.Write(newData, 0, this._frameSize);
                    var tempArr = new byte[newData.Length - this._frameSize];
                    Array.Copy(newData, this._frameSize, tempArr, 0, tempArr.Length);
                    newData = tempArr;
                    continue;
                }

                // A return of 0 means no offset from 1 to _frameSize − 1 starts a valid frame.
                var indexOfInvalidChecksum = TryToFindFrame(newData);
                if (indexOfInvalidChecksum > 0)
                {
                    // The log text gets the number of bytes skipped to regain frame alignment.
                    UpdateHooverLog(string.Format(Text.HooverMessageWarningRecoverSuccess, indexOfInvalidChecksum));
                    var tempArr = new byte[newData.Length - indexOfInvalidChecksum];
                    Array.Copy(newData, indexOfInvalidChecksum, tempArr, 0, tempArr.Length);
                    newData = tempArr;
                }
                else
                {
                    // Without a valid offset, one frame's length is discarded and the search goes
                    // on behind it.
                    UpdateHooverLog(Text.HooverMessageWarningRecoverFail);
                    var tempArr = new byte[newData.Length - this._frameSize];
                    Array.Copy(newData, this._frameSize, tempArr, 0, tempArr.Length);
                    newData = tempArr;
                }
            }

            // An empty remainder leaves _unprocessedData null, so the next call uses its chunk as
            // it is.
            if (newData.Length != 0)
            {
                this._unprocessedData = newData;
            }
        }

        /// <summary>
        /// Sends XM0001 and returns the reply values when there are at least six; fewer throw
        /// ResponseParsingException. The command runs with CancellationToken.None rather than the
        /// given token.
        /// </summary>
        public async Task<IReadOnlyList<string>> GetHooverParamsFromBalanceAsync(CancellationToken cancellationToken)
        {
            var getParamsCommand = new SingleReadCommand<IReadOnlyList<string>>(
                this._hooverSicsManager.InternalSicsProcessor,
                (data) =>
                {
                    if (data.Count < 6)
                    {
                        throw new ResponseParsingException();
                    }

                    return data;
                }, "XM0001", null);

            return await getParamsCommand.ExecuteAsync(CancellationToken.None, true);
        }

        /// <summary>
        /// Writes the plain-text header: local time, a tool name from the assembly version
        /// (revision 0 counts as a developer build), then the balance identity and location fields
        /// from the settings, one line each.
        /// </summary>
        private void WriteInitialHooverInfo()
        {
            this._hooverWriter.StoreTextlines("DateTime: " + DateTime.Now + Environment.NewLine);

            string toolName;
            if (Assembly.GetExecutingAssembly().GetName().Version.Revision == 0)
            {
                toolName = "LARS III - Developer Build";
            }
            else
            {
                toolName = "LARS III - " + Assembly.GetExecutingAssembly().GetName().Version;
            }

            this._hooverWriter.StoreTextlines("ToolName: " + toolName);
            this._hooverWriter.StoreTextlines("Balance: " + this._settings.BalanceName);
            this._hooverWriter.StoreTextlines("SerialNo: " + this._settings.SerialNumber);
            this._hooverWriter.StoreTextlines("TDNR: " + this._settings.Tdnr);
            this._hooverWriter.StoreTextlines("Room: " + this._settings.Room);
            this._hooverWriter.StoreTextlines("Floor: " + this._settings.Floor);
            this._hooverWriter.StoreTextlines("Building: " + this._settings.Building);
            this._hooverWriter.StoreTextlines("City: " + this._settings.City);
            this._hooverWriter.StoreTextlines("Country: " + this._settings.Country);
            this._hooverWriter.StoreTextlines("Remarks: " + this._settings.Remark);
        }

        /// <summary>
        /// Writes the EAROM lines encrypted with TEA in big-endian mode and pads the encrypted part
        /// to whole 8-byte blocks. It then turns encryption off and writes the plain-text block
        /// that describes the samples. It also sets _frameSize, which stream parsing depends on.
        /// </summary>
        private void WriteEaromData(List<string> inEaromData)
        {
            TEA.TEA.SetEndianess(TEA.TEA.Endianess.BigEndian);

            this._hooverWriter.EncryptionOnOff(true);
            int numberOfBytesWriteInFile = this._hooverWriter.StoreTextlines("EAROM:");

            numberOfBytesWriteInFile += this._hooverWriter.StoreTextlines(inEaromData);

            numberOfBytesWriteInFile += this._hooverWriter.StoreTextlines("EndEAROM");

            // Padding plus the 8-byte "EndData:" makes the encrypted length a multiple of the
            // 8-byte TEA block. The pad is 8 − n mod 8, 2 to 8 bytes, so it always holds CR LF; at
            // n mod 8 = 7 that would be 1 byte, so 9 are used. For example, 45 bytes get 3 more
            // and 47 get 9.
            if (numberOfBytesWriteInFile % 8 > 6)
            {
                this._hooverWriter.StoreTextRaw("\r\n          ".Substring(0, 16 - (numberOfBytesWriteInFile % 8)));
            }
            else
            {
                this._hooverWriter.StoreTextRaw("\r\n          ".Substring(0, 8 - (numberOfBytesWriteInFile % 8)));
            }

            this._hooverWriter.StoreTextRaw("EndData:");

            this._hooverWriter.EncryptionOnOff(false);

            // Each set channel bit adds three bytes per frame, plus two more bytes, the last of
            // which is the checksum; Channels 0x07 has three set bits and gives 3 × 3 + 2 = 11.
            this._frameSize = (int)GetNumberOfSetBits(this._settings.Channels) * 3 + 2;

            string labelLine = string.Empty;
            for (int i = 0; i < GetNumberOfSetBits(this._settings.Channels); i++)
            {
                labelLine += " 3";
            }

            // Holds one " 3" per set channel, for example " 3 3 3" for three channels.
            this._hooverWriter.StoreTextlines("NumberFormat:" + labelLine);
            this._hooverWriter.StoreTextlines("SamplesPerSecond: " + this._settings.SamplesPerSecond.ToString());
            this._hooverWriter.StoreTextlines("ScaleFactor: " + this._settings.ScaleFactor.ToString());
            this._hooverWriter.StoreTextlines("RampLength: " + this._settings.RampLength.ToString());
            this._hooverWriter.StoreTextlines("RampsToSum: " + this._settings.RampsToSum.ToString());
            // Channel count minus 3, for example 0 for three channels.
            this._hooverWriter.StoreTextlines("MultiPart: " + (GetNumberOfSetBits(this._settings.Channels) - 3).ToString());

            // Frames of 11 bytes or more, that is three or more channels, also get the Temp2
            // label.
            if (this._frameSize >= 0x0B)
            {
                labelLine = "\"Weight\"\t\"Temp1\" \"Temp2\"";
            }
            else
            {
                labelLine = "\"Weight\"\t\"Temp1\"";
            }

            for (int a = (int)GetNumberOfSetBits(this._settings.Channels); a < (int)(GetNumberOfSetBits(this._settings.Channels) - 3); a++)
            {
                labelLine = labelLine + labelLine + "\t NA";
            }

            this._hooverWriter.StoreTextlines("Labels: " + labelLine);
            this._hooverWriter.StoreTextRaw("DataV7:");
            this._hooverWriter.StoreTextlines(string.Empty);
        }

        /// <summary>
        /// Counts set bits among the lowest eight only; 0x0B gives 3, and bits above 0x80 are
        /// ignored.
        /// </summary>
        private uint GetNumberOfSetBits(int inChannels)
        {
            uint ChannelCount = 0;

            //number of channels is variable -> look for channel set bits in int value
            for (int i = 0; i < 8; i++)
            {
                if ((inChannels & (1 << i)) == (1 << i))
                {
                    ChannelCount++;
                }
            }

            return ChannelCount;
        }

        /// <summary>
        /// Whole seconds since _startTime, rounded to the nearest value by Convert.ToInt32, so 2.6
        /// s gives 3; _startTime is set in PrepareStartDelay and StartHoover.
        /// </summary>
        private int GetTimeElapsedInSeconds()
        {
            return Convert.ToInt32((DateTime.Now - this._startTime).TotalSeconds);
        }

        /// <summary>
        /// 0 until WriteEaromData sets it from the channel count.
        /// </summary>
        private int _frameSize = 0;
        private DateTime _startTime;

        /// <summary>
        /// Returns the first offset between 1 and _frameSize − 1 at which a whole frame with a
        /// valid checksum lies, or 0 if there is none. Offsets whose frame would run past the array
        /// end fail the check.
        /// </summary>
        private int TryToFindFrame(byte[] arr)
        {
            for (int i = 1; i < this._frameSize; i++)
            {
                if (CheckChecksum(arr, i))
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Checks only the frame at the start of the array.
        /// </summary>
        public bool CheckChecksum(byte[] arr)
        {
            return CheckChecksum(arr, 0);
        }

        /// <summary>
        /// The first _frameSize − 1 bytes from offset are summed in a byte, so the sum wraps at
        /// 256, and the last byte must equal its two's complement. Bytes 0x10 and 0x20 sum to 0x30
        /// and need checksum 0xD0, so the whole frame sums to 0 modulo 256. Too few bytes return
        /// false.
        /// </summary>
        private bool CheckChecksum(byte[] arr, int offset)
        {
            byte checksum = 0;
            if (arr.Length >= this._frameSize + offset)
            {
                for (int i = 0; i < this._frameSize - 1; i++)
                {
                    checksum += arr[i + offset];
                }

                if (((0x100 - checksum) % 0x100) == arr[this._frameSize - 1 + offset])
                {
                    return true;
                }
            }

            return false;
        }

        #region HooverCalculateEndOfSequence

        /// <summary>
        /// Reset variables, count total time of hoover execution regarding several waiting periods and working 
        /// periods depending on the settings
        /// </summary>
        public void InitializeHooverTask()
        {
            // With the checkpoint reset to 0, the first GetInternalWeightTask call at StartHoover
            // advances the sequence from Initial.
            this._currentTask = HooverTasks.Initial;
            this._durationCheckPoint = 0;

            switch (this._settings.HooverModeValue)
            {
                case HooverMode.ZeroLoadFullLoadCycles:
                    
                    // With the defaults, 30 × 2 × 20 = 1200 s of alternating 30 s weighings.
                    int weighingTotalTime = (this._internalWeightWeighingDuration * 2) * this._internalRepeatabilityCount;
                    
                    // Total calculated from several parameters
                    this._repetitionCycleDurationInSeconds = this._zeroLoadDurationInSeconds + this._fullLoadDurationInSeconds + weighingTotalTime;
                    this._repetitionCycleDurationInSeconds += this._internalWeightWeighingDuration; // dial 000000 and get weight

                    // With the defaults, a cycle is 1200 + 1200 + 1200 + 30 = 3630 s, so 2
                    // repetitions plan 7260 s; this mode has no start delay.
                    this._durationInSeconds = this._repetitionCycleDurationInSeconds * this._settings.Repetitions;
                    this._startDelayDurationInSeconds = 0;
                    this._currentCycle = 0;
                    break;
                case HooverMode.UserDefined:
                    // Here the cycle length is stored in minutes; the start delay and
                    // _durationInSeconds are converted to seconds.
                    this._startDelayDurationInSeconds = this._settings.StartDelayInMinutes * 60;
                    this._repetitionCycleDurationInSeconds = this._settings.DurationInMinutes;
                    this._durationInSeconds = this._settings.DurationInMinutes * 60;
                    this._currentCycle = 0;
                    break;
                case HooverMode.WeightDriftOnPan:
                case HooverMode.WeightDriftAndLoadConditionsOnPan:
                case HooverMode.TemperatureDriftAndLoadConditionsOnPan:
                case HooverMode.DialWeightsWithHoover:
                case HooverMode.DialWeights:
                    // When RAndDHooverMode is off, the run lasts DurationInMinutes and the delay
                    // gets the 30 s allowance, so a 2 min delay becomes 150 s. When it is on, the
                    // length comes from the pan times and Repetitions, and the delay stays as set.
                    this._startDelayDurationInSeconds = this._settings.StartDelayInMinutes * 60;
                    if (!this.RAndDHooverMode) {
                        this._durationInSeconds = this._settings.DurationInMinutes * 60;
                        this._startDelayDurationInSeconds += this._internalWeightWeighingDuration;
                    }
                    else
                    {
                        if (this._settings.HooverModeValue == HooverMode.WeightDriftAndLoadConditionsOnPan)
                        {
                            // Each repetition spans two on-pan and two off-pan periods, plus one
                            // extra pair when there is more than one repetition. Off 60, on 120
                            // and 2 repetitions give 720 + 180 = 900 s before the line below adds
                            // 60.
                            this._durationInSeconds = (this._settings.WeightOffPanTime * 2 + this._settings.WeightOnPanTime * 2) * this._settings.Repetitions;
                            if (this._settings.Repetitions > 1)
                            {
                                this._durationInSeconds += this._settings.WeightOnPanTime + this._settings.WeightOffPanTime;
                            }
                        }
                        else
                        {
                            // For example, off 60, on 120 and 3 repetitions give 540 s, and 600 s
                            // once the off time is added below.
                            this._durationInSeconds = (this._settings.WeightOffPanTime + this._settings.WeightOnPanTime) * this._settings.Repetitions;
                        }
                    }
                    // Every mode in this group, whether RAndDHooverMode is on or off, gets one
                    // more off-pan period at the end.
                    this._durationInSeconds += this._settings.WeightOffPanTime;
                    break;
                case HooverMode.TemperatureDriftHooverRunning:
                    this._startDelayDurationInSeconds = this._settings.StartDelayInMinutes * 60;
                    if (!this.RAndDHooverMode)
                    {
                        this._durationInSeconds = this._settings.DurationInMinutes * 60;
                        this._startDelayDurationInSeconds += this._internalWeightWeighingDuration;
                    }
                    else
                    {
                        // Two on-pan periods per repetition: 120 s and 3 repetitions give 720 s,
                        // plus the start delay below.
                        this._durationInSeconds = this._settings.WeightOnPanTime * 2 * this._settings.Repetitions;
                    }
                    // Example in normal mode: a 10 min run with 2 min delay gives 600 + (120 + 30) =
                    // 750 s.
                    this._durationInSeconds += this._startDelayDurationInSeconds;
                    this._currentCycle = 0;
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Advances _currentTask one step and adds that step's length to _durationCheckPoint. Drift
        /// modes go from Initial through the start delay, then alternate between wait and last
        /// instruction, with 30 s steps when RAndDHooverMode is off. ZeroLoadFullLoadCycles goes
        /// zero load 1200 s, full load 1200 s, 30 s, then alternates 30 s steps until the next
        /// cycle boundary.
        /// </summary>
        private void GetNextCheckpoint(int timeElapsed)
        {
            switch (this._currentTask)
            {
                case HooverTasks.Initial:
                    if (this._settings.HooverModeValue == HooverMode.ZeroLoadFullLoadCycles)
                    {
                        this._durationCheckPoint += this._zeroLoadDurationInSeconds;
                        this._currentTask = HooverTasks.ZeroLoad;
                        this._currentCycle++;
                        UpdateHooverLog(string.Format(Text.HooverMessageCycleStarted, this._currentCycle));
                    }
                    else if (this._settings.HooverModeValue == HooverMode.WeightDriftOnPan || this._settings.HooverModeValue == HooverMode.TemperatureDriftHooverRunning ||
                             this._settings.HooverModeValue == HooverMode.DialWeights ||
                             this._settings.HooverModeValue == HooverMode.DialWeightsWithHoover || this._settings.HooverModeValue == HooverMode.WeightDriftAndLoadConditionsOnPan)
                    {
                        // The first step after start lasts the start delay. UserDefined matches no
                        // branch, so its sequence never leaves Initial.
                        this._durationCheckPoint += this._startDelayDurationInSeconds;
                        this._currentTask = HooverTasks.UserDefinedWidgetInstruction;
                    }
                    else if (this._settings.HooverModeValue == HooverMode.TemperatureDriftAndLoadConditionsOnPan)
                    {
                        this._durationCheckPoint += this._startDelayDurationInSeconds;
                        this._currentTask = HooverTasks.UserDefinedWidgetInstruction;
                    }
                    break;
                case HooverTasks.ZeroLoad:
                    this._durationCheckPoint += this._fullLoadDurationInSeconds;
                    this._currentTask = HooverTasks.FullLoad;
                    break;
                case HooverTasks.FullLoad:
                    this._durationCheckPoint += this._internalWeightWeighingDuration;
                    this._currentTask = HooverTasks.ZeroLoadFullLoadCyclesLastInstruction;
                    break;
                case HooverTasks.UserDefinedWidgetInstruction:
                    if (this._settings.HooverModeValue == HooverMode.WeightDriftOnPan || this._settings.HooverModeValue == HooverMode.DialWeights ||
                        this._settings.HooverModeValue == HooverMode.DialWeightsWithHoover || this._settings.HooverModeValue == HooverMode.TemperatureDriftAndLoadConditionsOnPan ||
                        this._settings.HooverModeValue == HooverMode.WeightDriftAndLoadConditionsOnPan || this._settings.HooverModeValue == HooverMode.TemperatureDriftHooverRunning)
                    {
                        // When RAndDHooverMode is on, this step lasts the on-pan time, for example
                        // 120 s; otherwise it lasts 30 s.
                        if (this.RAndDHooverMode)
                        {
                            this._durationCheckPoint += this._settings.WeightOnPanTime;
                        }
                        else
                        {
                            this._durationCheckPoint += this._internalWeightWeighingDuration;
                        }
                    }
                    else
                    {
                        this._durationCheckPoint += this._internalWeightWeighingDuration;
                    }
                    this._currentTask = HooverTasks.UserDefinedWidgetWait;
                    break;
                case HooverTasks.UserDefinedWidgetWait:
                    // The wait step lasts 30 s when RAndDHooverMode is off. When it is on, it
                    // lasts the off-pan time, except in TemperatureDriftHooverRunning, which uses
                    // the on-pan time.
                    if (!this.RAndDHooverMode)
                    {
                        this._durationCheckPoint += this._internalWeightWeighingDuration;

                    }
                    else
                    {
                        if (this._settings.HooverModeValue == HooverMode.TemperatureDriftHooverRunning)
                        {
                            this._durationCheckPoint += this._settings.WeightOnPanTime;
                        }
                        else
                        {
                            this._durationCheckPoint += this._settings.WeightOffPanTime;
                        }

                    }
                    this._currentTask = HooverTasks.ZeroLoadFullLoadCyclesLastInstruction;
                    break;
                case HooverTasks.ZeroLoadFullLoadCyclesLastInstruction:
                    // A new cycle starts only once elapsed time reaches cycle × cycle length. With
                    // the defaults, last-instruction steps end at 2430, 2490 and so on; the one at
                    // 3630 = 1 × 3630 starts cycle 2, after exactly 20 down/up pairs.
                    if (this._settings.HooverModeValue == HooverMode.ZeroLoadFullLoadCycles
                        && timeElapsed >= this._currentCycle * this._repetitionCycleDurationInSeconds)
                    {
                        this._durationCheckPoint += this._zeroLoadDurationInSeconds;
                        this._currentTask = HooverTasks.ZeroLoad;
                        this._currentCycle++;
                        UpdateHooverLog(string.Format(Text.HooverMessageCycleStarted, this._currentCycle));
                    }
                    else
                    {
                        if (!this.RAndDHooverMode)
                        {
                            this._durationCheckPoint += this._internalWeightWeighingDuration;

                        }
                        else
                        {
                            this._durationCheckPoint += this._settings.WeightOnPanTime;
                        }
                        this._currentTask = HooverTasks.UserDefinedWidgetWait;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns None until the elapsed time reaches the checkpoint, then takes one step and maps
        /// the new task. Zero load and last instruction give Up (Down in
        /// TemperatureDriftHooverRunning); wait and full load give Down. Each new checkpoint grows
        /// from the planned value, so a late step does not shift later ones.
        /// </summary>
        public InternalWeightTask GetInternalWeightTask(int timeElapsed)
        {
            InternalWeightTask internalWeightTask = InternalWeightTask.None;

            // With a 150 s start delay and RAndDHooverMode off, this gives Down at 150 s, Up at
            // 180 s, Down at 210 s, and so on every 30 s.
            if (timeElapsed >= this._durationCheckPoint)
            {
                GetNextCheckpoint(timeElapsed);
                switch (this._currentTask)
                {
                    case HooverTasks.ZeroLoad:
                    case HooverTasks.ZeroLoadFullLoadCyclesLastInstruction:
                        if (this._settings.HooverModeValue == HooverMode.TemperatureDriftHooverRunning)
                        {
                            internalWeightTask = InternalWeightTask.InternalWeightDown;
                        }
                        else
                        {
                            internalWeightTask = InternalWeightTask.InternalWeightUp;
                        }
                        break;
                    case HooverTasks.UserDefinedWidgetWait:
                    case HooverTasks.FullLoad:
                        internalWeightTask = InternalWeightTask.InternalWeightDown;
                        break;
                    default:
                        break;
                }
            }

            return internalWeightTask;
        }
        #endregion HooverCalculateEndOfSequence

        /// <summary>
        /// Marks the run finished with result Failed and a connection error, so the polling loop exits.
        /// </summary>
        private void SetConnectionFailedStatus()
        {
            this.Result = ExecutorResult.Failed;
            this.State = HooverActivityState.Finished;
            // ErrorType() then reports ConnectionFailed to the caller.
            this._typeOfError = EErrorType.ConnectionFailed;
        }
    }
}
