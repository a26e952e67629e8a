/*
 * Runs a checklist activity for the sample changer with a single motor-test item, driving the
 * lift, sample changer and head through a MotorDevicesCtrl. OnMotorStateChanged turns the
 * controller's state events into MovingState and DeviceMessage for the UI. The motor test result
 * ticks the Pass or Fail option automatically, and ElapsedMovingTime can also decide it. Each
 * manual action first clears the test flags and checklist ticks. Finishing or cancelling homes all
 * devices and releases the controller, and the record lists each item's ticked option with the
 * remark and I14 content.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    public class SampleChangerTestActivity : ChecklistActivity
    {
        private MotorDevicesCtrl? _motorDevicesCtrl;
        private readonly ISicsClient _sicsClient;
        private readonly IModularBalance _modularBalance;
        private readonly ICore _core;
        private bool _testIsRunning;
        private readonly IRecordService _recordService;
        private readonly DaVinciBalanceState _daVinciBalanceState;

        public override string Name => DaVinciText.Qs3FunctionTest;

        /// <summary>
        /// Starts in ChecklistActivityState.Started; the controller shares this activity's
        /// CancellationTokenSource, and its state events drive OnMotorStateChanged.
        /// </summary>
        public SampleChangerTestActivity(
            IRecordService recordService, IModularBalance modularBalance, ISicsClient sicsClient, ICore core, DaVinciBalanceState daVinciBalanceState) 
            : base(ChecklistActivityState.Started, recordService)
        {
            _sicsClient = sicsClient;
            _core = core;
            _modularBalance = modularBalance;
            _recordService = recordService;
            _daVinciBalanceState = daVinciBalanceState;
            _motorDevicesCtrl = new MotorDevicesCtrl(sicsClient, _modularBalance, CancellationTokenSource);
            _motorDevicesCtrl.MotorStateChanged += OnMotorStateChanged;
        }

        /// <summary>
        /// Builds a new option array on each read, so ticks on these options do not persist; the
        /// ticks that count live in the options created in OnReset.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = Text.ChecklistResultPass, RelatedResult = ExecutorResult.Passed },
                new ChecklistItemOption { Name = Text.ChecklistResultFail, RelatedResult = ExecutorResult.Failed },
                new ChecklistItemOption { Name = Text.NA, RelatedResult = ExecutorResult.NotAvailable }
            };
        }

        protected override void OnReset()
        {
            // Each reset replaces the item and its options, so any earlier ticks are discarded.
            _items = new ChecklistItem[]
            {
                new ChecklistItem("A", nameof(Text.PerformTheMotorTest), "DaVinci:" + nameof(Text.PerformTheMotorTest), CreateOptions())
            };
            base.OnReset();
        }

        private ChecklistItem[] _items;
        public override IEnumerable<IChecklistItem> Checklist => _items;

        private string _deviceMessage;

        public string DeviceMessage
        {
            get => _deviceMessage;
            set
            {
                _deviceMessage = value;
                RaisePropertyChanged(nameof(DeviceMessage));
            }
        }

        private int _newSampleChangerPos;
        /// <summary>
        /// Changes are ignored while a test is marked running.
        /// </summary>
        public int NewSampleChangerPos
        {
            get => _newSampleChangerPos; 
            set
            {
                if (!_testIsRunning) {
                    _newSampleChangerPos = value;
                    RaisePropertyChanged(nameof(NewSampleChangerPos));
                }
            } 
        }

        private int _elapsedMovingTime;
        private bool _motorTestIsStarted;

        /// <summary>
        /// Any change clears the running flag and grades the test against a limit of 18. With
        /// TestOkay, a value of 15 ticks Pass. Any value above 18, such as 20, or an existing
        /// TestError sets TestError and ticks Fail. Setting the same value does nothing.
        /// </summary>
        public int ElapsedMovingTime
        {
            get => _elapsedMovingTime;
            set
            {
                if (ElapsedMovingTime != value)
                {
                    _testIsRunning = false;
                    _elapsedMovingTime = value;
                    if (MovingState == MovingState.TestOkay && ElapsedMovingTime <= 18)
                    {
                        SetResult(ExecutorResult.Passed);
                    }

                    if (MovingState == MovingState.TestError ||
                        ElapsedMovingTime > 18)
                    {
                        MovingState = MovingState.TestError;
                        SetResult(ExecutorResult.Failed);
                    }
                }
            }
        }

        /// <summary>
        /// Any change, in either direction, marks the test running and resets MovingState to Ready
        /// before storing the flag.
        /// </summary>
        public bool MotorTestIsStarted
        {
            get => _motorTestIsStarted;
            // ReSharper disable once PropertyCanBeMadeInitOnly.Global
            set
            {
                if (MotorTestIsStarted != value)
                {
                    _testIsRunning = true;
                    MovingState = MovingState.Ready;
                    _motorTestIsStarted = value;
                    RaisePropertyChanged(nameof(MotorTestIsStarted));
                }
            }
        }

        private MovingState _movingState;
        public MovingState MovingState
        {
            get => _movingState;
            set
            {
                if (value != _movingState)
                {
                    _movingState = value;
                    RaisePropertyChanged(nameof(MovingState));
                }
            }
        }

        /// <summary>
        /// While the motor test is started, Running becomes TestRunning, the first Ready becomes
        /// TestOkay, and an Error ticks Fail. Outside the test the plain Running, Ready and Error
        /// states are shown.
        /// </summary>
        private void OnMotorStateChanged(object sender, EventArgs e)
        {
            switch (_motorDevicesCtrl.MotorDevicesCtrlState)
            {
                case MotorDevicesCtrlState.Running:
                    DeviceMessage = "";
                    if (MotorTestIsStarted)
                    {
                        MovingState = MovingState.TestRunning;
                    }
                    else
                    {
                        MovingState = MovingState.Running;
                    }

                    break;
                case MotorDevicesCtrlState.Ready:
                    DeviceMessage = "";
                    // A second Ready after TestOkay ends the test. Clearing MotorTestIsStarted
                    // here also sets Ready through its setter, so the branch below then chooses
                    // Ready.
                    if (MovingState == MovingState.TestOkay)
                    {
                        MotorTestIsStarted = false;
                        MovingState = MovingState.Ready;
                    }

                    if (MotorTestIsStarted)
                    {
                        MovingState = MovingState.TestOkay;
                    }
                    else
                    {
                        MovingState = MovingState.Ready;
                    }

                    break;
                case MotorDevicesCtrlState.VialRequested:
                    MovingState = MovingState.VialRequested;
                    break;
                case MotorDevicesCtrlState.Error:
                    // The controller's message is shown only for errors; Running and Ready clear
                    // it, and VialRequested leaves it unchanged.
                    DeviceMessage = _motorDevicesCtrl.DeviceMessage;
                    if (MotorTestIsStarted)
                    {
                        MotorTestIsStarted = false;
                        MovingState = MovingState.TestError;
                        SetResult(ExecutorResult.Failed);
                    }
                    else
                    {
                        MovingState = MovingState.Error;
                    }
                    break;
            }
        }

        /// <summary>
        /// Unticks every option of every item; null items and null option lists are skipped.
        /// </summary>
        private void ResetCheckList()
        {
            foreach (var checklistItem in Checklist)
            {
                if (checklistItem?.Options != null)
                {
                    foreach (var option in checklistItem.Options)
                    {
                        option.IsChecked = false;
                    }
                }
            }
        }

        public async Task MoveLiftToHomePos()
        {
            ResetAllStatus();
            await _motorDevicesCtrl.MoveLiftToHomePos();
        }

        public async Task MoveLiftToSafePos()
        {
            ResetAllStatus();
            await _motorDevicesCtrl.MoveLiftToSafePos();
        }

        /// <summary>
        /// Order matters here. The lift is homed and vial 0 fetched while MotorTestIsStarted is
        /// false, so those moves report plain Running and Ready. Only the final MotorTest call
        /// reports TestRunning and TestOkay.
        /// </summary>
        public async Task MotorTest()
        {
            MovingState = MovingState.Idle;
            ResetCheckList();
            MotorTestIsStarted = false;
            await MoveLiftToHomePos();
            await _motorDevicesCtrl.FetchVial(0);
            MotorTestIsStarted = true;
            await _motorDevicesCtrl.MotorTest();
        }

        /// <summary>
        /// Only ticks the option matching the result in the item whose identifier is
        /// PerformTheMotorTest. It never unticks other options; ResetCheckList does that.
        /// </summary>
        private void SetResult(ExecutorResult result)
        {
            foreach (var item in Checklist)
            {
                if (item.Identifier == "PerformTheMotorTest")
                {
                    foreach (var option in item.Options)
                    {
                        if (option.RelatedResult == result)
                        {
                            option.IsChecked = true;
                        }
                    }
                }
            }
        }

        public async Task MoveSampleChangerToPos(int newPos)
        {
            await _motorDevicesCtrl.MoveSampleChangerToPos(newPos);
        }

        public async Task FetchVial(int newPos)
        {
            ResetAllStatus();
            await _motorDevicesCtrl.FetchVial(newPos);
        }

        public async Task LockHead()
        {
            ResetAllStatus();
            await _motorDevicesCtrl.LockHead();
        }

        public async Task UnlockHead()
        {
            ResetAllStatus();
            await _motorDevicesCtrl.UnlockHead();
        }

        /// <summary>
        /// ElapsedMovingTime is reset first, because changing it to 0 while in TestOkay would tick
        /// Pass. ResetCheckList runs last and clears such a tick.
        /// </summary>
        private void ResetAllStatus()
        {
            ElapsedMovingTime = 0;
            MotorTestIsStarted = false;
            ResetCheckList();
        }

        /// <summary>
        /// Requires a connected core before the base activation runs.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            await base.OnActivateAsync(cancellationToken);
        }

        protected override void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);
            var record = new FormattedResult();
            record.AppendTitle(new Title()
            {
                Key = "Base:Results"
            });
            foreach (var checklistItem in Checklist)
            {
                // First throws InvalidOperationException if an item with options has none ticked,
                // so every item needs a result before the record is written.
                if (checklistItem.Options.Any() == true)
                {
                    record.AppendParameter(new Parameter()
                    {
                        Key = checklistItem.TextKey,
                        Value = checklistItem.Options.First(option => option.IsChecked).Name
                    });
                }
            }

            record.AppendParameter(new Parameter()
            {
                Key = "Base:RemarksTitle",
                Value = Remark
            });
            // Passed by ref, so the call may replace the record that is then appended.
            _daVinciBalanceState.AddI14ContentToRecord(ref record);
            _recordService.AppendPart(record);
            _recordService.FinishRecord();
        }

        /// <summary>
        /// Detaches the handler, then uses a fresh controller with no handler to home all devices,
        /// so those moves do not change MovingState or the checklist. That controller is dropped
        /// before the base cancel runs.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            Result = ExecutorResult.Canceled;
            if (_motorDevicesCtrl is not null)
            {
                _motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
                _motorDevicesCtrl = null;
            }

            _motorDevicesCtrl = new MotorDevicesCtrl(_sicsClient, _modularBalance, CancellationTokenSource);
            await _motorDevicesCtrl.MoveAllDevicesToHome();
            _motorDevicesCtrl = null;
            await base.OnCancelAsync();
        }

        /// <summary>
        /// Sets Finishing before homing all devices, then detaches the handler and releases the
        /// controller before the base finish runs.
        /// </summary>
        public override async Task Finish()
        {
            State = ChecklistActivityState.Finishing;
            await _motorDevicesCtrl.MoveAllDevicesToHome();
            _motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
            _motorDevicesCtrl = null;
            State = ChecklistActivityState.Finishing;
            await base.Finish();

        }
    }
}
