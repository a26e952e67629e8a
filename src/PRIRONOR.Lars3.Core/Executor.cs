/*
 * Drives the application flow as a stack of executables, where the current activity of the
 * executable on top is the one that is live. Public calls (activate, back, cancel, shutdown) and
 * events from pushed executables move the volatile State through Switching or Canceling and back
 * to Idle, and most of them refuse to start unless State is Idle, so only one switch runs at a
 * time. Each switch deactivates the current activity, changes the stack, then runs
 * ActivateTopActivity, which initializes an activity once per executable and activates it,
 * retrying while a connection is required. Sticky executables resist ordinary cancellation, the
 * root executable is removed only by shutdown, and popping an executable disposes it together with
 * the activities initialized for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.DeviceInfo;

namespace PRIRONOR.Lars3.Core
{
    /// <summary>
    /// Executor core extension to rule over the application flow.
    /// </summary>
    public class Executor : ObservableObject, IExecutor
    {
        private static readonly ILogger Logger = LoggerLocator.GetLogger();
        private readonly ICoreManager _core;
        private readonly IEventNotifier _eventNotifier;
        /// <summary>
        /// Backing field of State; the State setter is its only writer, so dependent property
        /// notifications and ActivatedCaller are never skipped.
        /// </summary>
        private volatile ExecutorState _state;
        /// <summary>
        /// Backing field of CurrentActivity; it is null between DeactivateCurrentActivity and a
        /// successful ActivateTopActivity.
        /// </summary>
        private IActivity _currentActivity;
        /// <summary>
        /// The top element is the current executable; the bottom element is the root, which
        /// CancelAsync never removes.
        /// </summary>
        private readonly Stack<IExecutable> _runningExecutable = new Stack<IExecutable>();
        /// <summary>
        /// Executables started with ActivationFlags.StartSticky; CancelAsync leaves them alone
        /// unless CancelationMode.CancelSticky is given. Entries are removed when the executable
        /// fails initialization or is popped.
        /// </summary>
        private readonly IList<IExecutable> _stickyExecutables = new List<IExecutable>();
        /// <summary>
        /// Activities already initialized per executable, compared by reference, so InitializeAsync
        /// runs once per activity instance; the activities are disposed and the entry is removed on
        /// pop.
        /// </summary>
        private readonly Dictionary<IExecutable, IList<IActivity>> _initializedActivitiesByExecutable = new Dictionary<IExecutable, IList<IActivity>>();
        /// <summary>
        /// Most recently started ActivateTopActivity task, kept so CancelActiveExecutable can wait
        /// for an activation still in progress to unwind before popping; it is never reset, so it
        /// may already be finished.
        /// </summary>
        private Task _switchingTask;

        /// <summary>
        /// Creates a new <see cref="Executor"/> instance.
        /// </summary>
        /// <param name="core"></param>
        /// <param name="eventNotifier"></param>
        public Executor(ICoreManager core, IEventNotifier eventNotifier)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            if (eventNotifier == null)
            {
                throw new ArgumentNullException(nameof(eventNotifier));
            }

            _core = core;
            _eventNotifier = eventNotifier;
        }

        /// <summary>
        /// The current executor state.
        /// </summary>
        public ExecutorState State
        {
            get { return _state; }
            private set
            {
                // Computed before the field changes, because ActivatedCaller must run only on a
                // Switching to Idle transition; Canceling to Idle, for example after a refused
                // cancel of a sticky executable, does not notify the activity.
                var shouldCallActivated = _state == ExecutorState.Switching && value == ExecutorState.Idle;

                if (_state != value)
                {
                    Logger.Debug("Executor changes state from " + _state + " to " + value);

                    _state = value;
                    // CanCancel, CanBack and CurrentPath are derived from State, so they are
                    // announced together with it.
                    RaisePropertyChanged(nameof(State));
                    RaisePropertyChanged(nameof(CanCancel));
                    RaisePropertyChanged(nameof(CanBack));
                    RaisePropertyChanged(nameof(CurrentPath));

                    if (shouldCallActivated)
                    {
                        // Fire-and-forget: ActivatedCaller is async void, so the setter returns at
                        // its first await and whoever set State never sees its exceptions.
                        ActivatedCaller();
                    }
                }
            }
        }

        /// <summary>
        /// Tells the activity that just became current that the switch has finished. The activity
        /// is captured first because _currentActivity can change while ActivatedAsync runs; when
        /// none is set, for example after a cancel with suppressed activation, nothing is called.
        /// </summary>
        private async void ActivatedCaller()
        {
            var currentActivity = _currentActivity;
            if (currentActivity == null)
            {
                return;
            }

            try
            {
                await currentActivity.ActivatedAsync();
            }
            catch(OperationCanceledException)
            {
                // Ignore cancellation, proper handling is done downstream.
            }
            catch(Exception x)
            {
                Logger.Error("Activity " + currentActivity.GetType().FullName + " threw an exception after activation", x);

                var evt = new ErrorEvent { RelatedException = x };
                _eventNotifier.Publish(evt);

                // Any other failure is published as an ErrorEvent and the active executable is
                // canceled, which returns to its predecessor unless the executable is the root or
                // sticky.
                await CancelAsync();
            }
        }

        /// <summary>
        /// The current executable.
        /// </summary>
        public IExecutable CurrentExecutable
        {
            // Stack.Peek throws on an empty stack, hence the Any check and the null result.
            get { return _runningExecutable.Any() ? _runningExecutable.Peek() : null; }
        }

        /// <summary>
        /// The current activity.
        /// </summary>
        public IActivity CurrentActivity
        {
            get { return _currentActivity; }
            private set
            {
                if (!ReferenceEquals(_currentActivity, value))
                {
                    _currentActivity = value;
                    RaisePropertyChanged(nameof(CurrentActivity));
                }
            }
        }

        /// <summary>
        /// The path of the current activity.
        /// </summary>
        public string CurrentPath
        {
            // Empty string rather than null while switching or when no executable is running.
            get { return State == ExecutorState.Idle && CurrentExecutable != null ? CurrentExecutable.CurrentPath : ""; }
        }

        /// <summary>
        /// Shows if back operation is possible in current state.
        /// </summary>
        public bool CanBack
        {
            get { return CurrentExecutable?.CanBack == true && State == ExecutorState.Idle; }
        }

        /// <summary>
        /// Shows if cancellation is possible in current state.
        /// </summary>
        public bool CanCancel
        {
            // Also true during Switching so an activation in progress can be aborted; CancelAsync
            // then sets Canceling, which ActivateTopActivity checks after each of its awaits.
            get { return (State == ExecutorState.Idle || State == ExecutorState.Switching) && _runningExecutable.Any() && !IsActiveExecutableSticky(); }
        }

        /// <summary>
        /// Navigate one step back.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public async Task BackAsync()
        {
            // Back is allowed only from Idle, so a concurrent switch or cancel makes this throw
            // instead of interleaving with it.
            if (State != ExecutorState.Idle || CurrentExecutable == null)
            {
                throw new InvalidOperationException();
            }

            State = ExecutorState.Switching;

            try
            {
                // The old activity is deactivated before the executable steps back; afterwards the
                // executable's new current activity is initialized if needed and activated.
                DeactivateCurrentActivity();

                await CurrentExecutable.BackAsync();

                await ActivateTopActivity();
            }
            catch (Exception x)
            {
                Logger.Error("An exception was thrown during back in executable " + CurrentExecutable?.GetType().FullName, x);
                throw;
            }
            finally
            {
                // Only Switching is reset here, so a Canceling or ShuttingDown state set by a
                // concurrent call is kept. The Switching to Idle change also triggers
                // ActivatedCaller.
                if (State == ExecutorState.Switching)
                {
                    State = ExecutorState.Idle;
                }
            }
        }

        /// <summary>
        /// Activate Activity.
        /// </summary>
        /// <param name="item">The activity item that should be activated.</param>
        /// <param name="flags">Flags that are given to the activation process.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public Task<IActivity> ActivateActivityAsync(IItem item, ActivationFlags flags = ActivationFlags.None)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // item.Type is used as the instance name passed on to the core.
            return ActivateActivityAsync(item.Type, flags);
        }

        /// <summary>
        /// Activate Activity.
        /// </summary>
        /// <param name="activityName">Name of the Activity.</param>
        /// <param name="flags">Flags that are given to the activation process.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<IActivity> ActivateActivityAsync(string activityName, ActivationFlags flags = ActivationFlags.None)
        {
            if (string.IsNullOrEmpty(activityName))
            {
                throw new ArgumentNullException(nameof(activityName));
            }
            
            var activity = _core.RetrieveInstance<IActivity>(activityName);

            // The single activity is wrapped in an ActivityExecutable and pushed like any
            // executable, so it is canceled, backed out of and disposed the same way.
            await ActivateExecutableAsync(new ActivityExecutable(activity), flags);

            return activity;
        }

        /// <summary>
        /// Activate Executable.
        /// </summary>
        /// <param name="item">The executable item that should be activated.</param>
        /// <param name="flags">Flags that are given to the activation process.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public Task<IExecutable> ActivateExecutableAsync(IItem item, ActivationFlags flags = ActivationFlags.None)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            return ActivateExecutableAsync(item.Type, flags);
        }

        /// <summary>
        /// Activate Executable.
        /// </summary>
        /// <param name="executableName">Name of the <see cref="IExecutable"/> to be activated.</param>
        /// <param name="flags">Optional parameter: flags for called instance</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<IExecutable> ActivateExecutableAsync(string executableName, ActivationFlags flags = ActivationFlags.None)
        {
            if (string.IsNullOrEmpty(executableName))
            {
                throw new ArgumentNullException(nameof(executableName));
            }

            var executable = _core.RetrieveInstance<IExecutable>(executableName);

            await ActivateExecutableAsync(executable, flags);

            return executable;
        }

        /// <summary>
        /// Shared path of all public activation overloads.
        /// </summary>
        private async Task ActivateExecutableAsync(IExecutable executable, ActivationFlags flags)
        {
            if (executable == null)
            {
                throw new ArgumentNullException(nameof(executable));
            }

            // Only one switch at a time: activating during Switching, Canceling or ShuttingDown
            // throws rather than queueing.
            if (State != ExecutorState.Idle)
            {
                throw new InvalidOperationException("Activation requires Executor to be in state IDLE");
            }

            State = ExecutorState.Switching;

            // Deactivated before any predecessor is canceled, so the old activity is never live
            // while the stack changes.
            DeactivateCurrentActivity();

            if (flags.HasFlag(ActivationFlags.CancelPredecessor) && _runningExecutable.Any() && !IsActiveExecutableSticky())
            {
                // The stack should contain at least one element here.
                // Cancel current executable (also activates the predecessor executable).
                // Cancelation may be suppressed in case the current executable is sticky.
                await CancelActiveExecutable();
            }

            // Check for cancellation.
            if (State != ExecutorState.Switching)
            {
                // State leaves Switching only when CancelAsync or ShutdownAsync ran while the
                // predecessor was being canceled; the new executable is then dropped before
                // anything is pushed.
                throw new OperationCanceledException();
            }

            if (flags.HasFlag(ActivationFlags.StartSticky))
            {
                // Registered before the push so IsActiveExecutableSticky and CanCancel already see
                // it once it is on top; PushExecutable removes it again if initialization fails.
                _stickyExecutables.Add(executable);
            }

            try
            {
                // An executable whose InitializeAsync throws is not pushed; the failure path below
                // activates the predecessor again.
                await PushExecutable(executable);

                // Stored so that a concurrent cancel can await this activation in
                // CancelActiveExecutable.
                _switchingTask = ActivateTopActivity();
                await _switchingTask;
            }
            catch (OperationCanceledException)
            {
                // Don't log cancellation.
                throw;
            }
            catch (Exception x)
            {
                Logger.Error("An exception was thrown during activation of executable " + executable.GetType().FullName, x);

                // Push succeeded but activation failed, so the new executable is popped and
                // disposed and its predecessor is on top again. If initialization failed, nothing
                // was pushed and the stack is unchanged.
                if (CurrentExecutable == executable)
                {
                    PopExecutable();
                }

                // Reactivates the predecessor's current activity; if this throws too, its
                // exception propagates instead of the original one.
                _switchingTask = ActivateTopActivity();
                await _switchingTask;

                throw;
            }
            finally
            {
                // Same rule as in BackAsync: a state set by a concurrent cancel or shutdown is not
                // overwritten.
                if (State == ExecutorState.Switching)
                {
                    State = ExecutorState.Idle;
                }
            }
        }

        /// <summary>
        /// False on an empty stack; only the top executable is checked.
        /// </summary>
        private bool IsActiveExecutableSticky()
        {
            return _runningExecutable.Any() && _stickyExecutables.Contains(_runningExecutable.Peek());
        }

        /// <summary>
        /// Cancels and then pops the top executable. Does nothing on an empty stack.
        /// </summary>
        private async Task CancelActiveExecutable()
        {
            if (!_runningExecutable.Any())
            {
                return;
            }

            try
            {
                await _runningExecutable.Peek().CancelAsync();
            }
            catch (Exception x)
            {
                // We explicitly do not throw the exception because
                // the execution loop in CancelAsync would break.
                Logger.Error("An exception was thrown during cancellation of executable " + _runningExecutable.Peek().GetType().FullName, x);
            }

            // _switchingTask may be an activation still running for this executable; awaiting it
            // lets that activation unwind, usually with OperationCanceledException, before the
            // executable is popped and disposed. A finished task returns at once or rethrows its
            // stored exception, which is only logged.
            if (_switchingTask != null)
            {
                try
                {
                    await _switchingTask;
                }
                catch (OperationCanceledException)
                {
                    // Expected exception.
                }
                catch (Exception x)
                {
                    Logger.Error("An exception was thrown by switching task", x);
                }
            }

            // The pop happens even when the executable's own CancelAsync threw.
            PopExecutable();
        }

        /// <summary>
        /// Initializes first and pushes only on success, so a failing executable never reaches the
        /// stack or gets event handlers.
        /// </summary>
        private async Task PushExecutable(IExecutable executable)
        {
            try
            {
                await executable.InitializeAsync();
            }
            catch (Exception x)
            {
                Logger.Error("Executable " + executable.GetType().FullName + "threw an exception during initialization", x);

                var evt = new ErrorEvent { RelatedException = x };
                _eventNotifier.Publish(evt);

                _stickyExecutables.Remove(executable);
                throw;
            }

            // Both handlers stay subscribed while the executable is anywhere on the stack, not
            // only on top; PopExecutable removes them.
            executable.Completed += Executable_Completed;
            executable.PropertyChanged += Executable_PropertyChanged;
            _runningExecutable.Push(executable);
            RaisePropertyChanged(nameof(CurrentExecutable));
        }

        /// <summary>
        /// Reverse of PushExecutable: pops the top, unsubscribes, forgets stickiness, disposes
        /// every activity initialized for it and then the executable itself. Requires a non-empty
        /// stack.
        /// </summary>
        private void PopExecutable()
        {
            var executable = _runningExecutable.Pop();
            executable.PropertyChanged -= Executable_PropertyChanged;
            executable.Completed -= Executable_Completed;

            if (_stickyExecutables.Contains(executable))
            {
                _stickyExecutables.Remove(executable);
            }

            // Disposal exceptions are logged and not propagated, so the pop and the notifications
            // below always complete; disposal stops at the first object that throws.
            try
            {
                foreach (var activity in _initializedActivitiesByExecutable[executable])
                {
                    var d = activity as IDisposable;
                    d?.Dispose();
                }

                (executable as IDisposable)?.Dispose();
            }
            catch (Exception x)
            {
                Logger.Error("Disposal of an object threw an exception.", x);
            }
            // Property change event shall be the last because we act onto it somewhere else.

            RaisePropertyChanged(nameof(CurrentExecutable));
            // Every caller deactivates the current activity before popping, so listeners read
            // CurrentActivity as null here.
            RaisePropertyChanged(nameof(CurrentActivity));

            _initializedActivitiesByExecutable.Remove(executable);
        }

        /// <summary>
        /// Handles an executable moving to another activity on its own. The switch runs only from
        /// Idle, so such changes raised while this Executor is itself switching or canceling are
        /// ignored. The sender is not checked, and it is always the top executable's activity that
        /// gets activated.
        /// </summary>
        private async void Executable_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "CurrentActivity")
            {
                if (State != ExecutorState.Idle)
                {
                    return;
                }

                try
                {
                    State = ExecutorState.Switching;

                    DeactivateCurrentActivity();

                    _switchingTask = ActivateTopActivity();
                    await _switchingTask;
                }
                catch (Exception x)
                {
                    Logger.Error("Activity switching caused an exception", x);

                    // Restore old activity
                    try
                    {
                        // State is reset to Idle before the executable steps back, so a
                        // CurrentActivity change raised by that step passes the Idle check above
                        // and is handled as a new switch. With CurrentActivity still null, the
                        // ActivatedCaller this change triggers does nothing.
                        State = ExecutorState.Idle;
                        await CurrentExecutable.BackAsync();
                    }
                    catch(Exception y)
                    {
                        Logger.Error("Activity restore caused an exception", y);
                    }
                }
                finally
                {
                    if (State == ExecutorState.Switching)
                    {
                        State = ExecutorState.Idle;
                    }
                }
            }

            // This Executor's CanBack depends on the executable's CanBack, so that change is
            // forwarded.
            if (args.PropertyName == "CanBack")
            {
                RaisePropertyChanged(nameof(CanBack));
            }
        }

        /// <summary>
        /// Runs when a pushed executable signals completion and is ignored unless Idle. It pops the
        /// top executable, which need not be the sender, then activates the new top. As an async
        /// void handler it has no caller, so exceptions are logged and swallowed.
        /// </summary>
        private async void Executable_Completed(object sender, EventArgs args)
        {
            if (State != ExecutorState.Idle)
            {
                return;
            }

            try
            {
                State = ExecutorState.Switching;

                DeactivateCurrentActivity();
                PopExecutable();

                _switchingTask = ActivateTopActivity();
                await _switchingTask;
            }
            catch (Exception x)
            {
                Logger.Error("An exception was thrown while handling executable completion", x);
                return;
            }
            finally
            {
                if (State == ExecutorState.Switching)
                {
                    State = ExecutorState.Idle;
                }
            }
        }

        /// <summary>
        /// CurrentActivity is cleared before Deactivate is called, so it is null even when
        /// Deactivate throws; such exceptions are only logged.
        /// </summary>
        private void DeactivateCurrentActivity()
        {
            if (CurrentActivity != null)
            {
                var activity = CurrentActivity;
                CurrentActivity = null;

                try
                {
                    activity.Deactivate();
                }
                catch (Exception x)
                {
                    Logger.Error("Activity " + activity.GetType().FullName + " threw an exception during deactivation", x);
                }
            }
        }

        /// <summary>
        /// Brings the top executable's current activity live in two phases, first initialization
        /// (once per executable) and then ActivateAsync, and sets CurrentActivity only when both
        /// succeed. After each await it checks whether CancelAsync has set Canceling, and if so it
        /// aborts with OperationCanceledException.
        /// </summary>
        private async Task ActivateTopActivity()
        {
            if (CurrentExecutable == null)
            {
                return;
            }

            var activity = CurrentExecutable.CurrentActivity;

            while (true)
            {
                try
                {
                    await InitializeIfRequired(activity);

                    if (State == ExecutorState.Canceling)
                    {
                        throw new OperationCanceledException();
                    }
                }
                catch (OperationCanceledException)
                {
                    // During cancellation, there could be an exception thrown here.
                    // By re-throwing cancellation exception, it is not logged at a higher level.
                    throw;
                }
                catch (ConnectionRequiredException)
                {
                    // ConnectionRequiredEvent subscribers decide the outcome: if IsCanceled stays
                    // false, this phase is retried with the same activity, with no retry limit; if
                    // it is set, the exception is rethrown.
                    var evt = new ConnectionRequiredEvent();
                    _eventNotifier.Publish(evt);

                    if (evt.IsCanceled)
                    {
                        throw;
                    }

                    continue;
                }
                catch (Exception x)
                {
                    // Other failures are published as ErrorEvent and rethrown, so the caller's
                    // error path runs, such as popping the new executable in
                    // ActivateExecutableAsync.
                    var evt = new ErrorEvent { RelatedException = x };
                    _eventNotifier.Publish(evt);

                    Logger.Error("Activity " + activity.GetType().FullName + " threw an exception during initialization", x);

                    throw;
                }

                break;
            }

            while (true)
            {
                try
                {
                    // The activation phase repeats the same cancellation and connection handling;
                    // a retry here does not run initialization again.
                    await activity.ActivateAsync();

                    if (State == ExecutorState.Canceling)
                    {
                        throw new OperationCanceledException();
                    }
                }
                catch (OperationCanceledException)
                {
                    // During cancellation, there could be an exception thrown here.
                    // By re-throwing cancellation exception, it is not logged at a higher level.
                    throw;
                }
                catch (ConnectionRequiredException)
                {
                    var evt = new ConnectionRequiredEvent();
                    _eventNotifier.Publish(evt);

                    if (evt.IsCanceled)
                    {
                        throw;
                    }

                    continue;
                }
                catch (Exception x)
                {
                    var evt = new ErrorEvent { RelatedException = x };
                    _eventNotifier.Publish(evt);

                    Logger.Error("Activity " + activity.GetType().FullName + " threw an exception during activation", x);

                    throw;
                }

                break;
            }

            CurrentActivity = activity;
        }

        /// <summary>
        /// Requires a non-empty stack, which ActivateTopActivity ensures. The activity is recorded
        /// only after InitializeAsync succeeds, so a failed initialization is tried again on the
        /// next activation. Example: stepping back to an activity this executable has already shown
        /// skips InitializeAsync and only activates it.
        /// </summary>
        private async Task InitializeIfRequired(IActivity activity)
        {
            if (!_initializedActivitiesByExecutable.ContainsKey(_runningExecutable.Peek()))
            {
                _initializedActivitiesByExecutable.Add(_runningExecutable.Peek(), new List<IActivity>());
            }

            if (_initializedActivitiesByExecutable[_runningExecutable.Peek()].All(item => !ReferenceEquals(item, activity)))
            {
                await activity.InitializeAsync();

                _initializedActivitiesByExecutable[_runningExecutable.Peek()].Add(activity);
            }
        }

        public Task CancelAsync()
        {
            return CancelAsync(CancelationMode.Default);
        }

        public Task CancelAsync(CancelationMode mode)
        {
            return CancelAsync(mode, false);
        }

        /// <summary>
        /// Cancels the top executable and activates its predecessor. Returns without action while
        /// already canceling or shutting down, on an empty stack, or when only the root executable
        /// is left.
        /// </summary>
        public async Task CancelAsync(CancelationMode mode, bool suppressActivation)
        {
            if (State == ExecutorState.Canceling || State == ExecutorState.ShuttingDown)
            {
                return;
            }

            if (!_runningExecutable.Any())
            {
                return;
            }

            if (_runningExecutable.Count == 1)
            {
                // We never cancel the root executable.
                return;
            }

            State = ExecutorState.Canceling;

            try
            {
                // Without CancelSticky, a sticky top executable is left alone and its activity
                // stays live; State then goes from Canceling to Idle, which does not trigger
                // ActivatedCaller.
                if (!IsActiveExecutableSticky() || mode.HasFlag(CancelationMode.CancelSticky))
                {
                    DeactivateCurrentActivity();

                    // Pop sticky executables from stack.
                    if (mode.HasFlag(CancelationMode.CancelSticky))
                    {
                        // Cancels non-sticky executables until a sticky one is on top or two
                        // remain; the call after the loop then cancels that one too. Example:
                        // root, A (sticky), B, C with C on top loses C and B in the loop and A
                        // after it, leaving root; root, B, C with none sticky loses C in the loop
                        // and B after it.
                        while (!IsActiveExecutableSticky() && _runningExecutable.Count > 2)
                        {
                            // With the CancelSticky flag, the root activity, whenever it is not sticky, is not canceled.
                            await CancelActiveExecutable();
                        }
                    }

                    await CancelActiveExecutable();

                    // Activate the executable on top of the stack.
                    State = ExecutorState.Switching;

                    if (!suppressActivation)
                    {
                        // With suppressActivation set, the predecessor stays inactive and
                        // CurrentActivity stays null, so ActivatedCaller finds nothing to notify.
                        await ActivateTopActivity();
                    }
                }
            }
            catch (Exception x)
            {
                Logger.Error("An exception was thrown while canceling", x);
                throw;
            }
            finally
            {
                // Reset to Idle in every case, also after failures; coming from Switching, this
                // triggers ActivatedCaller for the reactivated activity.
                State = ExecutorState.Idle;
            }
        }

        /// <summary>
        /// Sets ShuttingDown first, so CancelAsync returns at once and the activation calls and
        /// executable event handlers, which need Idle, do nothing. Unlike CancelAsync, it also
        /// cancels and pops the root, looping until the stack is empty; State is not set back
        /// afterwards.
        /// </summary>
        public async Task ShutdownAsync()
        {
            State = ExecutorState.ShuttingDown;

            DeactivateCurrentActivity();

            while (_runningExecutable.Any())
            {
                try
                {
                    await CancelActiveExecutable();
                }
                catch (Exception x)
                {
                    Logger.Error("An exception was thrown during shutdown", x);
                }
            }
        }
    }
}
