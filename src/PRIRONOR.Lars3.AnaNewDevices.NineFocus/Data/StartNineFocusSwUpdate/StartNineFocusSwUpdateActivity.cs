/*
 * Drives a firmware update for a connected device as a state machine that advances one step per
 * Proceed call. OnInitializeAsync requires a connected core and then watches for a disconnect.
 * OnActivatedAsync starts in AwaitingFileName. OpenFile moves to FileIsOpen, and a confirmation
 * step follows before the method executor is given FileName. Both ending states, ReadyToFinish and
 * LoadedWithWarnings, finish with Result Passed and raise completion. A disconnect at any point
 * jumps the state to ReadyToFinish.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.StartNineFocusSwUpdate
{
    public class StartNineFocusSwUpdateActivity : BaseActivity
    {
        public readonly ICore _core;
        public readonly IMethodExecutor _methodExecutor;

        #region public properties

        public override string Name => Text.FirmwareUpdateTitle;
        public int ErrorCounter { get; protected set; }

        private LoadSoftwareState _state = LoadSoftwareState.None;

        /// <summary>
        /// The setter notifies only on a real change. It also raises HasUnsavedData, so anything
        /// bound to that value is refreshed on every state step.
        /// </summary>
        public LoadSoftwareState State
        {
            get => _state;
            set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(() => State);
                    RaisePropertyChanged(() => HasUnsavedData);
                }
            }
        }


        private string _fileName;
        /// <summary>
        /// OpenFile does not assign this property. The path arrives here separately, and the
        /// AwaitingLoadFileConfirmation step of Proceed later hands it to StartSoftwareUpdate.
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                RaisePropertyChanged(() => FileName);
                if (String.IsNullOrEmpty(value))
                {
                    throw new System.ArgumentException(Text.ArgumentExceptionCannotBeEmpty);
                }
            }
        }

        private string _contentType;

        public string ContentType
        {
            get => _contentType;
            set
            {
                if (_contentType != value)
                {
                    _contentType = value;
                    RaisePropertyChanged(() => ContentType);
                }
            }
        }
        #endregion

        #region private variables
        protected readonly ILogger Logger = new Logger();
        #endregion

        #region Constructor
        public StartNineFocusSwUpdateActivity(ICore core, IMethodExecutor methodExecutor)
        {
            if(core == null){
                throw new System.ArgumentNullException(nameof(core));
            }
            if (methodExecutor == null)
            {
                throw new System.ArgumentNullException(nameof(methodExecutor));
            }

            _methodExecutor = methodExecutor;
            _core = core;
        }
        #endregion

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // The check runs before subscribing. When the core is not connected, no handler is
            // attached and the base initialization is skipped.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            _core.CoreStateChanged += CoreOnCoreStateChanged;

            await base.OnInitializeAsync(cancellationToken);
        }

        private void CoreOnCoreStateChanged(object sender, EventArgs e)
        {
            // Only a Disconnected state reacts here, and every other state change is ignored.
            // After a disconnect, the next Proceed call completes the activity.
            if (_core.CoreState == CoreState.Disconnected)
            {
                State = LoadSoftwareState.ReadyToFinish;
            }
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await Task.FromResult(0);

            // This is the entry state of the flow, which waits for a file to be chosen.
            State = LoadSoftwareState.AwaitingFileName;
        }

        #region public methods

        /// <summary>
        /// async void: exceptions from StartSoftwareUpdate are not observable by the caller. States not
        /// listed are ignored.
        /// </summary>
        public async virtual void Proceed()
        {
            await Task.FromResult(0);
            switch (State)
            {
                // A normal path runs FileIsOpen to AwaitingLoadFileConfirmation, then after a
                // successful start to AwaitingFinishLoadFile.
                case LoadSoftwareState.FileIsOpen:
                    State = LoadSoftwareState.AwaitingLoadFileConfirmation;
                    break;
                case LoadSoftwareState.AwaitingWrongFileTypeConfirmation:
                    State = LoadSoftwareState.AwaitingFileName;
                    break;
                case LoadSoftwareState.AwaitingLoadFileConfirmation:
                    try
                    {
                        // The token comes from the activity's own CancellationTokenSource, not
                        // from any caller.
                        await _methodExecutor.StartSoftwareUpdate(CancellationTokenSource.Token, FileName);
                        State = LoadSoftwareState.AwaitingFinishLoadFile;
                    }
                    catch (Exception)
                    {
                        // A failed start is counted and jumps straight to ReadyToFinish, so the
                        // next Proceed call completes the activity.
                        ErrorCounter++;
                        State = LoadSoftwareState.ReadyToFinish;
                    }
                    break;
                // This step sets Result but neither changes State nor raises completion, so the
                // activity stays open.
                case LoadSoftwareState.AwaitingFinishLoadFile:
                    Result = ExecutorResult.Passed;
                    break;
                case LoadSoftwareState.ReadyToFinish:
                case LoadSoftwareState.LoadedWithWarnings:
                    Result = ExecutorResult.Passed;
                    RaiseCompleted();
                    break;
                case LoadSoftwareState.FileLoadedToDevice:
                    // If one start attempt failed earlier (ErrorCounter 1), the state becomes
                    // LoadedWithWarnings. With 0 failures it becomes ReadyToFinish. Either way,
                    // the next Proceed call completes.
                    State = ErrorCounter > 0 ? LoadSoftwareState.LoadedWithWarnings : LoadSoftwareState.ReadyToFinish;
                    break;
            }
        }

        public virtual void OpenFile(string fileName)
        {
            // ContentType is cleared before validation, so even a rejected empty name resets it.
            ContentType = "";
            // An empty or null name throws and leaves State unchanged.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new System.ArgumentException(Text.ArgumentExceptionCannotBeEmpty);
            }
            State = LoadSoftwareState.FileIsOpen;
        }

      

        #endregion
    }
}
