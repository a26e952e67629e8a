/*
 * Drives a device firmware update as a state machine held in State. Activation waits for a file
 * name, OpenFile moves to FileIsOpen, and each Proceed call advances one step; the confirmation
 * step hands FileName to the method executor's StartSoftwareUpdate. Initialization requires a
 * connected core and then listens for its state changes, so a later disconnect jumps straight to
 * ReadyToFinish. The ready and warning states set a passed result and complete the activity on the
 * next Proceed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses.Executor;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Data.StartG5SwUpdate
{
    public class StartG5SwUpdateActivity : BaseActivity
    {
        public readonly ICore _core;

        /// <summary>
        /// Starts at None and becomes AwaitingFileName only once OnActivatedAsync runs.
        /// </summary>
        private LoadSoftwareState _state = LoadSoftwareState.None;

        protected readonly ILogger Logger = new Logger();

        public readonly IMethodExecutor _methodExecutor;
        private string _fileName;
        private string _contentType;

        public override string Name => Text.FirmwareUpdateTitle;

        /// <summary>
        /// Only read here, where a count above zero sends FileLoadedToDevice to LoadedWithWarnings
        /// instead of ReadyToFinish.
        /// </summary>
        public int ErrorCounter { get; protected set; }

        public LoadSoftwareState State
        {
            get { return _state; }
            set
            {
                // Notifications fire only on a real change, and HasUnsavedData listeners are told
                // to re-read it on every state change.
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(() => State);
                    RaisePropertyChanged(() => HasUnsavedData);
                }
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                // The value is stored and announced before the empty check, so an empty or null
                // name still lands in _fileName and reaches listeners before the ArgumentException
                // is thrown.
                _fileName = value;
                RaisePropertyChanged(() => FileName);
                if(string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(Text.ArgumentExceptionCannotBeEmpty);
                }
            }
        }

        public string ContentType
        {
            get { return _contentType; }
            set
            {
                if (_contentType != value)
                {
                    _contentType = value;
                    RaisePropertyChanged(() => ContentType);
                }
            }
        }
        public StartG5SwUpdateActivity(ICore core, IMethodExecutor methodExecutor)
        {
            // Both dependencies are checked up front so later calls can use them without null
            // tests.
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }
            if (methodExecutor == null)
            {
                throw new ArgumentNullException(nameof(methodExecutor));
            }

            _methodExecutor = methodExecutor;
            _core = core;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Refuses to start without a connection; the event handler is attached only after this
            // check passes.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            _core.CoreStateChanged += CoreOnCoreStateChanged;
            await base.OnInitializeAsync(cancellationToken);
        }

        private void CoreOnCoreStateChanged(object sender, EventArgs eventArgs)
        {
            // Only Disconnected matters, and other state changes leave the update state untouched;
            // the jump to ReadyToFinish lets the next Proceed finish with a passed result.
            if (_core.CoreState == CoreState.Disconnected)
            {
                State = LoadSoftwareState.ReadyToFinish;
            }
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // An already-completed task, so the method does no asynchronous work before entering
            // AwaitingFileName.
            await Task.FromResult(0);
            State = LoadSoftwareState.AwaitingFileName;
        }

        /// <summary>
        /// async void: callers cannot await it; an exception from the backup call is logged here.
        /// </summary>
        public virtual async void Proceed()
        {
            try
            {
            await Task.FromResult(0);
            // Each call moves at most one step; states not listed, such as None or
            // AwaitingFileName, fall through and leave State unchanged.
            switch (State)
            {
                case LoadSoftwareState.FileIsOpen:
                    State = LoadSoftwareState.AwaitingLoadFileConfirmation;
                    break;
                case LoadSoftwareState.AwaitingWrongFileTypeConfirmation:
                    State = LoadSoftwareState.AwaitingFileName;
                    break;
                case LoadSoftwareState.AwaitingLoadFileConfirmation:
                    // The state moves on only after the executor's task finishes; if it throws,
                    // State stays at AwaitingLoadFileConfirmation and the error is logged below,
                    // while cancellation through the activity's token is swallowed.
                    await _methodExecutor.StartSoftwareUpdate(CancellationTokenSource.Token, FileName);
                    State = LoadSoftwareState.AwaitingFinishLoadFile;
                    break;
                case LoadSoftwareState.AwaitingFinishLoadFile:
                    // Sets the result without raising Completed; completion comes only from the
                    // ReadyToFinish or LoadedWithWarnings branch.
                    Result = ExecutorResult.Passed;
                    break;
                case LoadSoftwareState.ReadyToFinish:
                case LoadSoftwareState.LoadedWithWarnings:
                    Result = ExecutorResult.Passed;
                    RaiseCompleted();
                    break;
                case LoadSoftwareState.FileLoadedToDevice:
                    // Example: ErrorCounter 2 gives LoadedWithWarnings and 0 gives ReadyToFinish;
                    // either way the next Proceed completes.
                    if (ErrorCounter > 0)
                        State = LoadSoftwareState.LoadedWithWarnings;
                    else
                    {
                        
                        State = LoadSoftwareState.ReadyToFinish;
                    }
                    break;
            }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public virtual void OpenFile(string fileName)
        {
            // ContentType is cleared even when the name is rejected, and on an empty name State
            // stays where it was; the name itself is not stored here.
            ContentType = "";
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException(Text.ArgumentExceptionCannotBeEmpty);
            }
            State = LoadSoftwareState.FileIsOpen;
        }

    }
}
