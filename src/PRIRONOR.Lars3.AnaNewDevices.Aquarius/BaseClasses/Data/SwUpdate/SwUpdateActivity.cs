/*
 * Drives a software update as a state machine held in State, where each Proceed call advances at
 * most one step. Initialization requires a connected core and subscribes to core state changes, so
 * a reconnect calls Proceed just like a click. Activation sets AwaitingFileName; OpenFile moves to
 * FileIsOpen, Proceed then to AwaitingLoadFileConfirmation, and the next Proceed to
 * AwaitingFinishLoadFile while the method executor starts the update with FileName. A further
 * Proceed, such as the one from a reconnect, waits 20 seconds and sets ReadyToFinish, after which
 * Proceed marks the result Passed and raises completion.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.SwUpdate
{
    public class SwUpdateActivity : BaseActivity
    {
        #region variables

        /// <summary>
        /// Stays None until activation sets AwaitingFileName.
        /// </summary>
        private LoadSoftwareState _state = LoadSoftwareState.None;

        public readonly ICore _core;
        public readonly IMethodExecutor _methodExecutor;

        protected readonly ILogger Logger = new Logger();
        private string _fileName;
        private string _contentType;

        #endregion

        public SwUpdateActivity(ICore core, IMethodExecutor methodExecutor)
            : base()
        {
            if(null == core)
            {
                throw new ArgumentNullException(nameof(core));
            }

            if(methodExecutor == null)
            {
                throw new ArgumentNullException(nameof(methodExecutor));
            }

            _methodExecutor = methodExecutor;
            _core = core;
        }

        public override string Name
        {
            get { return Text.FirmwareUpdateTitle; }
        }

        /// <summary>
        /// Only this class and its subclasses can set it, and this class never does; a value above
        /// zero turns FileLoadedToDevice into LoadedWithWarnings.
        /// </summary>
        public int ErrorCounter { get; protected set; }

        public LoadSoftwareState State
        {
            get { return _state; }
            set
            {
                // Assigning the current value raises nothing, so listeners such as the view model
                // react only to real transitions.
                if(value != _state)
                {
                    _state = value;
                    RaisePropertyChanged("State");
                    RaisePropertyChanged("HasUnsavedData");
                }

            }
        }

        #region Protected methods

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // The exception comes before the subscription, so a start without a connection leaves
            // no handler attached.
            if(_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            // When the device comes back after the update (core Connected again), the flow
            // advances just as a click would.
            _core.CoreStateChanged += CoreOnCoreStateChanged;

            await base.OnInitializeAsync(cancellationToken);
        }

        private void CoreOnCoreStateChanged(object sender, EventArgs e)
        {
            // Other core states are ignored. Proceed runs for whatever State is current when the
            // connection returns.
            if(_core.CoreState == CoreState.Connected)
            {
                Proceed();
            }
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Completes synchronously; what matters is the State change, whose notification lets
            // listeners call Proceed.
            await Task.FromResult(0);
            State = LoadSoftwareState.AwaitingFileName;
        }

        /// <summary>
        /// Async void, so callers cannot await it; an exception of a step is logged here, and a
        /// cancelled wait ends the step quietly.
        /// </summary>
        public virtual async void Proceed()
        {
            try
            {
            await Task.FromResult(0);

            // States without a case here, such as None, AwaitingFileName or Finished, leave State
            // unchanged.
            switch(State)
            {
                case LoadSoftwareState.FileIsOpen:
                    State = LoadSoftwareState.AwaitingLoadFileConfirmation;
                    break;
                case LoadSoftwareState.AwaitingWrongFileTypeConfirmation:
                    State = LoadSoftwareState.AwaitingFileName;
                    break;
                case LoadSoftwareState.AwaitingLoadFileConfirmation:
                    // State is set before the update starts, so the UI shows the wait instruction
                    // while the transfer runs.
                    State = LoadSoftwareState.AwaitingFinishLoadFile;
                    // FileName is passed as it stands; an exception from the executor is logged
                    // below while State remains AwaitingFinishLoadFile.
                    await _methodExecutor.StartSoftwareUpdate(CancellationTokenSource.Token, FileName);
                    break;
                case LoadSoftwareState.AwaitingFinishLoadFile:
                    // The delay uses the activity's token, so cancelling ends the wait quietly and
                    // State stays AwaitingFinishLoadFile.
                    await Task.Delay(20000, CancellationTokenSource.Token);
                    State = LoadSoftwareState.ReadyToFinish;
                    break;
                case LoadSoftwareState.ReadyToFinish:
                case LoadSoftwareState.LoadedWithWarnings:
                    Result = ExecutorResult.Passed;
                    RaiseCompleted();
                    break;
                case LoadSoftwareState.FileLoadedToDevice:
                    // For example, an ErrorCounter of 2 gives LoadedWithWarnings and 0 gives
                    // ReadyToFinish; both pass on the next Proceed.
                    if(ErrorCounter > 0)
                    {
                        State = LoadSoftwareState.LoadedWithWarnings;
                    }
                    else
                    {
                        State = LoadSoftwareState.ReadyToFinish;
                    }
                    break;
            }
            }
            catch(OperationCanceledException)
            {
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public virtual void OpenFile(string fileName)
        {
            // ContentType is cleared before the check, so even a rejected empty name resets it.
            ContentType = "";

            if(string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException(Text.ArgumentExceptionCannotBeEmpty);
            }

            // Only State changes; the name argument is checked but not stored, so FileName must be
            // set separately for the update to use it.
            State = LoadSoftwareState.FileIsOpen;
        }
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                // The value is stored and announced before the empty check, so an empty value is
                // kept and listeners are notified even though the setter then throws
                // ArgumentException.
                _fileName = value;
                RaisePropertyChanged("FileName");
                if(string.IsNullOrEmpty(value))
                    throw new ArgumentException(Text.ArgumentExceptionCannotBeEmpty);
            }
        }

        public string ContentType
        {
            get
            {
                return _contentType;
            }
            set
            {
                if(_contentType != value)
                {
                    _contentType = value;
                    RaisePropertyChanged("ContentType");
                }
            }
        }
        #endregion
    }
}
