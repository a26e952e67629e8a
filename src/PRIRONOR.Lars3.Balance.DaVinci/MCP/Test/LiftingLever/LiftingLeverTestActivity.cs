/*
 * Runs the lifting lever check as a checklist activity. Proceed and ProceedBack move the user
 * through these steps: remove the cover, test the pipetting position, test the weighing position,
 * mount the cover. Both test steps move the device to position 0. The device controller's state
 * events overlay these steps: Running during a move, the saved step once the device is Ready, and
 * Error with the device's message. The activity hands its cancellation source to the controller,
 * and activation needs a connected core. Cancel and Finish return the device to position 0 and
 * stop listening to device events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using Prism.Events;
using Prism.Ioc;
using System.Windows.Threading;

namespace PRIRONOR.Lars3.Balance.DaVinci.MCP.Test.LiftingLever {
    public class LiftingLeverTestActivity : ChecklistActivity {
        #region Fields

        private readonly ICore _core;
        private readonly McpDeviceCtrl _mcpDeviceCtrl;
        /// <summary>
        /// Holds the one checklist item built by OnReset, so Checklist yields null until the first
        /// reset.
        /// </summary>
        private ChecklistItem[] _items;

        #endregion

        #region Methods

        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public override string Name => DaVinciText.PositioningTestTitle;

        /// <summary>
        /// Pass maps to ExecutorResult.Passed and Fail to Failed; each call builds new option
        /// objects, so each read of ChecklistOptions and each reset gets its own set.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions() => new IChecklistItemOption[] {
                                                                    new ChecklistItemOption { Name = Text.ChecklistResultPass, RelatedResult = ExecutorResult.Passed },
                                                                    new ChecklistItemOption { Name = Text.ChecklistResultFail, RelatedResult = ExecutorResult.Failed }
                                                                };

        public override IEnumerable<IChecklistItem> Checklist => _items;

        private string _deviceMessage;
        public string DeviceMessage {
            get { return _deviceMessage; }
            set {
                _deviceMessage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Step saved when the device starts moving and restored from it on Ready; Proceed and
        /// ProceedBack also overwrite it with the current step after their work.
        /// </summary>
        private LiftingLeverState _storedLiftingLeverState;

        public LiftingLeverState StoredLiftingLeverState {
            get { return _storedLiftingLeverState; }
            set {
                _storedLiftingLeverState = value;
                RaisePropertyChanged();
            }
        }

        private LiftingLeverState _liftingLeverState = LiftingLeverState.RemoveCover;

        public LiftingLeverState LiftingLeverState {
            get { return _liftingLeverState; }
            set {
                _liftingLeverState = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each case sets the next step before awaiting the move, so the Running handler saves that
        /// next step and Ready restores it rather than the old one. Example: from RemoveCover the
        /// step becomes TestLiftingLeverPipettingPos, the device goes Running, then Ready brings
        /// back TestLiftingLeverPipettingPos. Error completes the activity, and a Running step
        /// matches no case.
        /// </summary>
        public async Task Proceed() {
            switch (LiftingLeverState) {
                case LiftingLeverState.RemoveCover:
                    LiftingLeverState = LiftingLeverState.TestLiftingLeverPipettingPos;
                    await MoveToPosZero();
                    break;

                case LiftingLeverState.TestLiftingLeverPipettingPos:
                    LiftingLeverState = LiftingLeverState.TestLiftingLeverWeighingPos;
                    await MoveToPosZero();
                    break;

                case LiftingLeverState.TestLiftingLeverWeighingPos:
                    LiftingLeverState = LiftingLeverState.MountCover;
                    break;

                case LiftingLeverState.MountCover:
                    await Finish();
                    break;

                case LiftingLeverState.Error:
                    RaiseCompleted();
                    break;
            }
            StoredLiftingLeverState = LiftingLeverState;
        }


        /// <summary>
        /// Only the weighing step can go back, to the pipetting step with a move to position 0;
        /// Error completes the activity and every other step stays as it is.
        /// </summary>
        public async Task ProceedBack() {
            switch (LiftingLeverState) {
                case LiftingLeverState.TestLiftingLeverWeighingPos:
                    LiftingLeverState = LiftingLeverState.TestLiftingLeverPipettingPos;
                    await MoveToPosZero();
                    break;

                case LiftingLeverState.Error:
                    RaiseCompleted();
                    break;
            }
            StoredLiftingLeverState = LiftingLeverState;
        }

        protected override void OnReset() {
            // Replaces the checklist with one item and new pass/fail options before the base reset
            // runs.
            _items = new ChecklistItem[] {
                                                               new ChecklistItem("A", "PerformTheDosingliftTest", "DaVinci:LiftingLeverTestResultIs", CreateOptions(), true)
                                                           };
            base.OnReset();
        }

        public LiftingLeverTestActivity(IRecordService recordService,ICore core,  McpDeviceCtrl mcpDeviceCtrl) : base(ChecklistActivityState.Started, recordService) {
            _core = core;
            _mcpDeviceCtrl = mcpDeviceCtrl;
            // The controller gets the activity's cancellation source here and keeps it until
            // OnCancelAsync swaps in a new one.
            _mcpDeviceCtrl.McpDeviceCtrlCancellationTokenSource = CancellationTokenSource;
            _mcpDeviceCtrl.McpDeviceStateChanged += OnMcpDeviceStateChanged;
        }

        public async Task MoveToPosZero() {
            await _mcpDeviceCtrl.MoveToPos(0);
        }

        public async Task MoveToPosTwelve() {
            await _mcpDeviceCtrl.MoveToPos(12);
        }

        public async Task MoveToNextPos() {
            // Same target as MoveToPosZero, but with the controller's second argument set to true.
            await _mcpDeviceCtrl.MoveToPos(0, true);
        }

        public async Task CleanUpMcp() {
            await _mcpDeviceCtrl.MoveToPos(0);
        }

        #endregion
        #region State/Event Handling
        
        /// <summary>
        /// Running saves the current step and shows Running, Ready restores the saved step, and
        /// Error shows the controller's message; other controller states change nothing. The
        /// message is cleared on Running and Ready, so an earlier error text does not stay.
        /// </summary>
        private  void OnMcpDeviceStateChanged(object sender, EventArgs e) {
            switch (_mcpDeviceCtrl.McpDeviceCtrlState) {
                case McpDeviceCtrlState.Running:
                    DeviceMessage = "";
                    StoredLiftingLeverState = LiftingLeverState;
                    LiftingLeverState = LiftingLeverState.Running;
                    break;
                case McpDeviceCtrlState.Ready:
                    DeviceMessage = "";
                    LiftingLeverState = StoredLiftingLeverState;
                    break;
                case McpDeviceCtrlState.Error:
                    DeviceMessage = _mcpDeviceCtrl.DeviceMessage;
                    LiftingLeverState = LiftingLeverState.Error;
                    break;
            }
        }

        /// <summary>
        /// Unsubscribes before the cleanup move so that move cannot switch the step to Running or
        /// Ready, and gives the controller a fresh cancellation source in place of the activity's
        /// before moving.
        /// </summary>
        protected override async Task OnCancelAsync() {
            Result = ExecutorResult.Canceled;
            _mcpDeviceCtrl.McpDeviceStateChanged -= OnMcpDeviceStateChanged;
            _mcpDeviceCtrl.McpDeviceCtrlCancellationTokenSource = new CancellationTokenSource();
            await CleanUpMcp();
            await base.OnCancelAsync();
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken) {
            await CleanUpMcp();
            State = ChecklistActivityState.Started;
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken) {
            // Activation fails with ConnectionRequiredException unless the core is Connected.
            if (_core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Cleanup runs while still subscribed, so the final move still drives the Running and
        /// Ready steps; the handler is removed only afterwards.
        /// </summary>
        public override async Task Finish() {
            await CleanUpMcp();
            _mcpDeviceCtrl.McpDeviceStateChanged -= OnMcpDeviceStateChanged;
            await base.Finish();
        }

        #endregion

    }
}
