/*
 * Drives the transport preparation of a dosing lift as a small state machine. A MotorDevicesCtrl
 * performs the moves and reports its state through MotorStateChanged, which is mapped onto
 * DosingLiftState and DeviceMessage for the view model. Activation requires a connected core and
 * records the balance status at start, and once activated all devices move home. Proceed advances
 * Ready to ReadyToFinish by moving the lift to its transport position, then to Finished by writing
 * a record and closing the connection; an error state ends the activity as cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{

    public class TransportPreparationActivity : BaseActivity
    {
        /// <summary>
        /// Not readonly because cancelling replaces it with a fresh controller that has no
        /// MotorStateChanged subscription.
        /// </summary>
        private MotorDevicesCtrl _motorDevicesCtrl;
        private readonly ISicsClient _sicsClient;
        private readonly IModularBalance _modularBalance;
        private readonly ICore _core;
        private string _deviceMessage;
        private readonly IRecordService _recordService;
        /// <summary>
        /// Captured during activation and appended as the first status part when the record is
        /// written.
        /// </summary>
        private NamedRecordPart _balanceStartStatus;
        private readonly DaVinciBalanceState _daVinciBalanceState;
        private DosingLiftState _dosingLiftState;
        
        public string DeviceMessage
        {
            get => _deviceMessage;
            set
            {
                _deviceMessage = value;
                RaisePropertyChanged(nameof(DeviceMessage));
            }
        }

        public DosingLiftState DosingLiftState
        {
            get => _dosingLiftState;
            set
            {
                _dosingLiftState = value;
                RaisePropertyChanged(nameof(DosingLiftState));
            }
        }
        

        public override string Name => DaVinciText.TransportPreparation;

        public TransportPreparationActivity(IRecordService recordService, IModularBalance modularBalance, ISicsClient sicsClient, ICore core, DaVinciBalanceState daVinciBalanceState)
        {
            _core = core;
            _sicsClient = sicsClient;
            _modularBalance = modularBalance;
            _recordService = recordService;
            _daVinciBalanceState = daVinciBalanceState;
            _motorDevicesCtrl = new MotorDevicesCtrl(sicsClient, _modularBalance, CancellationTokenSource);
            _motorDevicesCtrl.MotorStateChanged += OnMotorStateChanged;
        }

        /// <summary>
        /// Running and Ready clear the device message; Error copies the controller's message;
        /// VialNotAllowed and VialRequested set ErrorState but keep whatever message was there.
        /// Initialized and the test and parameter states change nothing.
        /// </summary>
        private void OnMotorStateChanged(object sender, EventArgs e)
        {
            switch (_motorDevicesCtrl.MotorDevicesCtrlState)
            {
                case MotorDevicesCtrlState.Initialized:
                    break;
                case MotorDevicesCtrlState.Running:
                    DeviceMessage = "";
                    DosingLiftState = DosingLiftState.RunningState;
                    break;
                case MotorDevicesCtrlState.Ready:
                    DeviceMessage = "";
                    DosingLiftState = DosingLiftState.ReadyState;
                    break;
                case MotorDevicesCtrlState.Error:
                    DeviceMessage = _motorDevicesCtrl.DeviceMessage;
                    DosingLiftState = DosingLiftState.ErrorState;
                    break;
                case MotorDevicesCtrlState.VialNotAllowed:
                    DosingLiftState = DosingLiftState.ErrorState;
                    break;
                case MotorDevicesCtrlState.VialRequested:
                    DosingLiftState = DosingLiftState.ErrorState;
                    break;
                case MotorDevicesCtrlState.TestRunning:
                    break;
                case MotorDevicesCtrlState.TestPassed:
                    break;
                case MotorDevicesCtrlState.TestFailed:
                    break;
                case MotorDevicesCtrlState.WrongParameter:
                    break;
            }
        }

        /// <summary>
        /// The head is locked before the relative lift move, and the move starts only after the
        /// lock call completes; the offset is passed to the controller as the string "18".
        /// </summary>
        public async Task MoveLiftTransportPos()
        {
            await _motorDevicesCtrl.LockHead();
            await _motorDevicesCtrl.MoveDosingLiftToRelativePosition("18");
        }

        /// <summary>
        /// The old controller is unsubscribed and replaced before homing, so the homing run's state
        /// changes no longer update DosingLiftState or DeviceMessage.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            Result = ExecutorResult.Canceled;
            _motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
            _motorDevicesCtrl = new MotorDevicesCtrl(_sicsClient, _modularBalance, CancellationTokenSource);
            await _motorDevicesCtrl.MoveAllDevicesToHome();
            await base.OnCancelAsync();
        }

        /// <summary>
        /// Homes all devices before the base activation finishes; the controller's Ready or Error
        /// report then sets the lift state that Proceed acts on.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await _motorDevicesCtrl.MoveAllDevicesToHome();
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Fails before anything is read from the balance when the core is not connected.
            if (_core.CoreState != CoreState.Connected)
                throw new ConnectionRequiredException();

            _balanceStartStatus = await RecordHelper.GetBalanceStatusAtStartAsync(_modularBalance, cancellationToken);

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// ReadyState and ReadyToFinishState proceed, ErrorState ends the activity as cancelled;
        /// any other lift state throws.
        /// </summary>
        public async Task Proceed()
        {
            switch (DosingLiftState)
            {
                case DosingLiftState.ReadyState:
                    await MoveLiftTransportPos();
                    // Set only after the transport move has been awaited; if the move throws, the
                    // state stays Ready and the exception reaches the caller.
                    DosingLiftState = DosingLiftState.ReadyToFinishState;
                    break;

                case DosingLiftState.ReadyToFinishState:
                    // Set before Finish so the view shows the finished state while the record is
                    // written.
                    DosingLiftState = DosingLiftState.FinishedState;
                    await Finish();
                    break;
                case DosingLiftState.ErrorState:
                    Result = ExecutorResult.Canceled;
                    _motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
                    RaiseCompleted();
                    break;
                // RunningState and FinishedState land here, so a second Proceed after finishing
                // throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private async Task CreateRecord(CancellationToken cancellationToken)
        {
            // Any exception while gathering parts is swallowed, leaving the record with the parts
            // appended so far; FinishRecord and closing the connection still run afterwards.
            try
            {
                _recordService.StartRecord(GetType().FullName);
                _recordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
                _recordService.AppendPart(_balanceStartStatus);
                _recordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(_modularBalance, cancellationToken));

                FormattedResult fr = new FormattedResult();
                // The test result written is always the passed text; no branch records a failure.
                fr.AppendParameter(new TranslatableParameter { Key = "Balance:TestResult", Value = Text.TestResultPassed });
                // Passed by reference so the balance state can add its content to, or replace, the
                // same FormattedResult before it is appended.
                _daVinciBalanceState.AddI14ContentToRecord(ref fr);
                _recordService.AppendPart(fr);
            }
            catch
            {
            }

            _recordService.FinishRecord();

            // The connection is closed on every Finish, after the record is finished.
            await _core.Connection.CloseAsync(cancellationToken);
        }

        public async Task Finish()
        {
            await CreateRecord(CancellationTokenSource.Token);
            _motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
            RaiseCompleted();
        }

        protected override void OnDeactivate()
        {
            _motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
            base.OnDeactivate();
        }
    }
}
