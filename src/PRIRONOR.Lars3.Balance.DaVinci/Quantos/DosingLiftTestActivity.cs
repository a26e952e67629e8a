/*
 * Runs a dosing-lift test as a single-item checklist, where the user picks pass, fail or N/A,
 * while a MotorDevicesCtrl moves the lift and locks or unlocks the head. Motor state changes
 * arrive through MotorStateChanged and are mirrored into DosingLiftMovingState and DeviceMessage,
 * which raise PropertyChanged for the UI. Activation requires a connected core and then homes all
 * devices; finishing and cancelling also home them. Deactivation, finishing and cancelling each
 * detach the state handler, and OnActivatedAsync attaches it again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    public class DosingLiftTestActivity : ChecklistActivity
    {
        /// <summary>
        /// Not readonly because OnCancelAsync replaces it with a new instance.
        /// </summary>
        private MotorDevicesCtrl _motorDevicesCtrl;
        private readonly ISicsClient _sicsClient;
        private readonly IModularBalance _modularBalance;
        private readonly ICore _core;

        private ChecklistItem[] _items;

        /// <summary>
        /// Calls CreateOptions on every access, so each read gets a new array of new option
        /// objects.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        /// <summary>
        /// The N/A option maps to ExecutorResult.Canceled rather than to a result of its own.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions() => new IChecklistItemOption[]
        {
            new ChecklistItemOption()
            {
                Name = Text.ChecklistResultPass,
                RelatedResult = ExecutorResult.Passed
            },
            new ChecklistItemOption()
            {
                Name = Text.ChecklistResultFail,
                RelatedResult = ExecutorResult.Failed
            },
            new ChecklistItemOption()
            {
                Name = Text.NA,
                RelatedResult = ExecutorResult.Canceled
            }
        };

        /// <summary>
        /// Returns _items, which OnReset fills; before the first reset it is null.
        /// </summary>
        public override IEnumerable<IChecklistItem> Checklist => _items;
        
        private string _deviceMessage;
        public string DeviceMessage
        {
            get { return _deviceMessage; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged, so
            // every motor event that sets it notifies listeners.
            set
            {
                _deviceMessage = value; 
                RaisePropertyChanged();
            }
        }

        private DosingLiftMovingState _dosingLiftMovingState;
        public DosingLiftMovingState DosingLiftMovingState
        {
            get { return _dosingLiftMovingState; }
            set
            {
                _dosingLiftMovingState = value; 
                RaisePropertyChanged();
            }
        }

        protected override void OnReset()
        {
            // Builds a new single item with a new option set before the base reset runs, so each
            // reset starts from a new item instance.
            _items = new[]
            {
               new ChecklistItem("A", "PerformTheDosingliftTest", "DaVinci:DosingLiftTestResultIs", CreateOptions())
            };

            base.OnReset();
        }

        public override string Name => DaVinciText.DosingLiftTest;

        public DosingLiftTestActivity(IRecordService recordService,IModularBalance modularBalance, ISicsClient sicsClient, ICore core) : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _sicsClient = sicsClient;
            _modularBalance = modularBalance;
            // The controller receives the activity's CancellationTokenSource and is subscribed at
            // once, before any activation.
            _motorDevicesCtrl = new MotorDevicesCtrl(sicsClient,_modularBalance, CancellationTokenSource);
            _motorDevicesCtrl.MotorStateChanged += OnMotorStateChanged;
        }

        private void OnMotorStateChanged(object sender, EventArgs e)
        {
            // Running and Ready clear the message and Error copies the controller's message; the
            // two vial states update only the moving state and keep any earlier message. Idle, the
            // test states and WrongParameter change nothing here.
            switch (_motorDevicesCtrl.MotorDevicesCtrlState)
            {
                case MotorDevicesCtrlState.Idle: break;
                case MotorDevicesCtrlState.Running:
                    DeviceMessage = "";
                    DosingLiftMovingState = DosingLiftMovingState.Running;
                    break;
                case MotorDevicesCtrlState.Ready:
                    DeviceMessage = "";
                    DosingLiftMovingState = DosingLiftMovingState.Ready;
                    break;
                case MotorDevicesCtrlState.Error:
                    DeviceMessage = _motorDevicesCtrl.DeviceMessage;
                    DosingLiftMovingState = DosingLiftMovingState.Error;
                    break;
                case MotorDevicesCtrlState.VialNotAllowed:
                    DosingLiftMovingState = DosingLiftMovingState.VialNotAllowed;
                    break;
                case MotorDevicesCtrlState.VialRequested:
                    DosingLiftMovingState = DosingLiftMovingState.VialRequested;
                    break;
                case MotorDevicesCtrlState.TestRunning: break;
                case MotorDevicesCtrlState.TestPassed: break;
                case MotorDevicesCtrlState.TestFailed: break;
                case MotorDevicesCtrlState.WrongParameter: break;
                default: break;
            }
        }
        public async Task MoveLiftToHomePos()
        {
            await _motorDevicesCtrl.MoveLiftToHomePos();
        }

        public async Task MoveLiftToDosePos()
        {
            await _motorDevicesCtrl.MoveLiftToDosePos();
        }

        public async Task MoveLiftToLowestPos()
        {
            await _motorDevicesCtrl.MoveLiftToLowestPos();
        }

        public async Task MoveLiftToSafePos()
        {
            await _motorDevicesCtrl.MoveLiftToSafePos();
        }

        public async Task LockHead()
        {
            await _motorDevicesCtrl.LockHead();
        }

        public async Task UnlockHead()
        {
            await _motorDevicesCtrl.UnlockHead();
        }

        protected override async Task OnCancelAsync()
        {
            // The result is set to Canceled first. The handler is then detached and a new
            // controller without a handler is swapped in, so the homing moves done during
            // cancellation do not update DosingLiftMovingState or DeviceMessage.
            Result = ExecutorResult.Canceled;

            _motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
            _motorDevicesCtrl = new MotorDevicesCtrl(_sicsClient,_modularBalance, CancellationTokenSource);

            await _motorDevicesCtrl.MoveAllDevicesToHome();

            await base.OnCancelAsync();
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Removing before adding keeps a single subscription when the handler is still
            // attached from the constructor, and restores it after OnDeactivate or Finish removed
            // it.
            _motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
            _motorDevicesCtrl.MotorStateChanged += OnMotorStateChanged;
            await _motorDevicesCtrl.MoveAllDevicesToHome();
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Throws ConnectionRequiredException before the base activation runs whenever the core
            // is not connected.
            if (_core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();

            await base.OnActivateAsync(cancellationToken);
        }

        public override async Task Finish()
        {
            // Homing runs before the handler is detached, so state changes during homing still
            // update DosingLiftMovingState. If homing throws, the handler stays attached and
            // base.Finish is not reached.
            await _motorDevicesCtrl.MoveAllDevicesToHome();

            _motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
            
            await base.Finish();
        }

        protected override void OnDeactivate()
        {
            // Only detaches the handler; no device is moved here.
            _motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
            base.OnDeactivate();
        }
    }
}
