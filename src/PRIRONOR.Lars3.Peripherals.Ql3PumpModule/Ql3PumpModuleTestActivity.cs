/*
 * Runs a guided pressure test of a pump module as a checklist activity. TestSequence steps the
 * pump through 0.3, 0.4, 0.5 and 0.6 bar with TestBlock: each block stops the pump, sets the
 * target, restarts it and holds for TimeToWait seconds on a StabilizationTimer. All parts share
 * the Ql3PumpModuleTestState property. Controller state events, timer events, user cancellation
 * and the sequence itself write it, and HasProblems reads it between steps to skip the rest. A
 * poller started on activation reads pressure and system status every 200 ms, and those readings
 * decide each row in PumpTestStepResults and then the checklist option.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.BaseClasses;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Peripherals.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Testing.TestingBalanceUserInterface;
using static System.Runtime.CompilerServices.RuntimeHelpers;

namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule
{
    /// <summary>
    /// Pump test
    /// </summary>
    public class Ql3PumpModuleTestActivity : ChecklistActivity
    {
        #region Fields

        /// <summary>
        /// Backing field of the state that drives the whole flow; it is written from controller
        /// events, timer events and the public methods, and read by HasProblems and WaitTimerEnd to
        /// decide whether to continue.
        /// </summary>
        private Ql3PumpModuleTestState _ql3PumpModuleTestState;
        private readonly Ql3PumpCtrl _ql3PumpCtrl;
        private readonly StabilizationTimer _stabilizationTimer;
        /// <summary>
        /// Target pressure of the block in progress, set by TestBlock and used by CreateResultStep
        /// to label a result row.
        /// </summary>
        private decimal _actTestPressure;
        private readonly ICore _core;
        private ChecklistItem[] _items;
        /// <summary>
        /// This field and the two below are refreshed only by the BackgroundWorker poll loop, so
        /// they may be up to one poll interval old.
        /// </summary>
        private bool isUnderPressure;
        private decimal actualPressure;
        private uint actualSystemState;
        /// <summary>
        /// Remaining seconds of the current hold, mirrored from the stabilization timer for the
        /// progress display.
        /// </summary>
        private int _actProgressValue;
        private int _timeToWait;
        private string _deviceMessage;
        #endregion

        #region Properties

        public override string Name => PeripheralsText.Ql3PumpTest;

        public ReadOnlyObservableCollection<IQl3PumpTestStepResult> PumpTestStepResults { get; }
        private readonly ObservableCollection<IQl3PumpTestStepResult> _pumpTestStepResults = new ObservableCollection<IQl3PumpTestStepResult>();
        private IList<FixPressures> _pressureSelectionList = Enum.GetValues(typeof(FixPressures)).Cast<FixPressures>().ToList();
        private FixPressures _selectedPressure = FixPressures.NullPointFive;
        #endregion

        /// <summary>
        /// LARS3 activity for the balance <see cref="Ql3PumpCtrl"/> test 
        /// </summary>
        /// <param name="recordService"></param>
        /// <param name="sicsClient"></param>
        /// <param name="core"></param>
        public Ql3PumpModuleTestActivity(IRecordService recordService, ISicsClient sicsClient, ICore core)
            : base(ChecklistActivityState.Started, recordService)
        {
            // The controller receives the activity's CancellationTokenSource, and its state
            // changes are mapped onto the activity's state in OnQl3PumpStateChanged.
            _ql3PumpCtrl = new Ql3PumpCtrl(sicsClient, CancellationTokenSource);
            _ql3PumpCtrl.Ql3PumpStateChanged += OnQl3PumpStateChanged;
            Ql3PumpModuleTestState = Ql3PumpModuleTestState.ReadyState;
            _stabilizationTimer = new StabilizationTimer();
            _core = core;
            
            PumpTestStepResults = new ReadOnlyObservableCollection<IQl3PumpTestStepResult>(_pumpTestStepResults);

            _stabilizationTimer.PropertyChanged += StabilizationTimer_PropertyChanged;
        }

        /// <summary>
        /// A finished timer is the only place TimeIsUpState is set, and that is what lets
        /// WaitTimerEnd's loop end and a hold complete.
        /// </summary>
        private void StabilizationTimer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(StabilizationTimer.Counter):
                    ActProgressValue = _stabilizationTimer.Counter;
                    break;

                case nameof(StabilizationTimer.IsFinished):
                    ActProgressValue = _stabilizationTimer.Counter;
                    Ql3PumpModuleTestState = Ql3PumpModuleTestState.TimeIsUpState;
                    break;
            }
        }

        /// <summary>
        /// Waiting as background task
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task WaitTimerEnd(CancellationToken token)
        {
            // The loop polls the shared state every 200 ms. It ends on TimeIsUp, Error,
            // LeakageError or Cancelled, or when the token is cancelled; in the last case
            // Task.Delay throws OperationCanceledException to the caller.
            await Task.Run(async () =>
            {
                while (!token.IsCancellationRequested && this.Ql3PumpModuleTestState != Ql3PumpModuleTestState.TimeIsUpState
                    && this.Ql3PumpModuleTestState != Ql3PumpModuleTestState.ErrorState
                    && this.Ql3PumpModuleTestState != Ql3PumpModuleTestState.LeakageErrorState
                    && this.Ql3PumpModuleTestState != Ql3PumpModuleTestState.CancelledState)
                {
                    await Task.Delay(200, token);
                }
            }, token);
        }

        /// <summary>
        /// Begin wait function
        /// </summary>
        /// <param name="timeInSeconds"></param>
        /// <returns></returns>
        private async Task DoWait(int timeInSeconds)
        {
            Ql3PumpModuleTestState = Ql3PumpModuleTestState.WaitTestTimeState;
            // The timer is stopped and re-initialised with a 1000 ms tick, and the progress is
            // primed with the full count, so a 60 s hold shows 60 at once instead of 0.
            _stabilizationTimer.Stop();
            _stabilizationTimer.Initialize(timeInSeconds, 1000);
            this.ActProgressValue = timeInSeconds;
            _stabilizationTimer.Start();
            await WaitTimerEnd(CancellationTokenSource.Token);
            // After the wait the timer is stopped again and the progress is cleared, whether the
            // hold ran out or a problem state ended it early.
            _stabilizationTimer.Stop();
            this.ActProgressValue = 0;
        }

        /// <summary>
        /// Background task to print act pressure
        /// </summary>
        /// <param name="milliseconds"></param>
        /// <param name="token"></param>
        private void BackgroundWorker(int milliseconds, CancellationToken token)
        {
            // This is a fire-and-forget poll loop. A failed read is swallowed, so the properties
            // keep their last values until the next cycle, and the loop stops once the token is
            // cancelled. Any reading of 0.008 bar or more counts as under pressure.
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        this.ActualSystemState = await _ql3PumpCtrl.GetActSystemStatus();
                        this.ActualPressure = await _ql3PumpCtrl.GetActPressure();
                        if (ActualPressure >= 0.008m) { IsUnderPressure = true; }
                        else { IsUnderPressure = false; }
                    }
                    catch (Exception) { }

                    await Task.Delay(TimeSpan.FromMilliseconds(milliseconds), token);
                }

            }, token);
        }

        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return CreateOptions(); }
        }

        /// <summary>
        /// New option instances are created on every call, so each ChecklistOptions read and each
        /// OnReset gets its own set of checkable objects.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = Text.ChecklistResultPass, RelatedResult = ExecutorResult.Passed },
                new ChecklistItemOption { Name = Text.ChecklistResultFail, RelatedResult = ExecutorResult.Failed },
                new ChecklistItemOption { Name = Text.NA, RelatedResult = ExecutorResult.NotAvailable },
            };
        }
        protected override void OnReset()
        {
            // A single checklist item is created, and its identifier must match the string
            // SetResult searches for. The item is built before base.OnReset runs.
            _items = new[] { new ChecklistItem(string.Empty, "PerformTheQl3PumpTest", "Peripherals:QL3PumpTestResults", CreateOptions(), true, null) };
            base.OnReset();
        }
        public override IEnumerable<IChecklistItem> Checklist => _items;

        public Ql3PumpModuleTestState Ql3PumpModuleTestState
        {
            get { return _ql3PumpModuleTestState; }
            set
            {
                _ql3PumpModuleTestState = value;
                RaisePropertyChanged(nameof(Ql3PumpModuleTestState));
            }
        }

        public bool IsUnderPressure { get => isUnderPressure; set { isUnderPressure = value; RaisePropertyChanged(nameof(IsUnderPressure)); } }

        public decimal ActualPressure { get => actualPressure; set { actualPressure = value; RaisePropertyChanged(nameof(ActualPressure)); } }


        public uint ActualSystemState { get => actualSystemState; set { actualSystemState = value; RaisePropertyChanged(nameof(ActualSystemState)); } }

        public int ActProgressValue
        {
            get { return _actProgressValue; }
            set { _actProgressValue = value; RaisePropertyChanged(nameof(ActProgressValue)); }
        }

        public int TimeToWait
        {
            get { return _timeToWait; }
            set
            {
                _timeToWait = value; RaisePropertyChanged(nameof(TimeToWait));
            }
        }
        public string DeviceMessage
        {
            get { return _deviceMessage; }
            set
            {
                _deviceMessage = value; RaisePropertyChanged(nameof(DeviceMessage));
            }
        }
        public IList<FixPressures> PressureSelectionList
        {
            get { return _pressureSelectionList; }
            set { _pressureSelectionList = value; RaisePropertyChanged(nameof(PressureSelectionList)); }
        }
        public FixPressures SelectedPressure { get => _selectedPressure; set { _selectedPressure = value; RaisePropertyChanged(nameof(SelectedPressure)); } }

        //Sets the result in the checklist
        private void SetResult(ExecutorResult result)
        {
            // Only options matching the result are checked, and nothing is unchecked here, which
            // is why ResetCheckList runs at the start of every pump action.
            foreach (var item in Checklist)
            {
                if (item.Identifier == "PerformTheQl3PumpTest")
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

        /// <summary>
        /// Reset checklist
        /// </summary>
        private void ResetCheckList()
        {
            foreach (var item in Checklist)
            {
                // Items that are null or have no options are skipped.
                if (item?.Options is not null)
                {
                    foreach (var option in item.Options)
                    {
                        option.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Set selected pressure
        /// </summary>
        /// <returns></returns>
        public async Task SetSelectedPressure()
        {
            // The pump is stopped, and the method waits until the polled pressure is 0.0005 bar or
            // less or a problem state appears. This relies on the BackgroundWorker loop updating
            // ActualPressure.
            ResetCheckList();
            await _ql3PumpCtrl.StopPump(false);
            
            while (ActualPressure > 0.0005m && !HasProblems())
            {
                await Task.Delay(200);
            }

            // The enum's integer value times 0.1 gives bar, so a member whose value is 5 requests
            // 0.5 bar.
            await _ql3PumpCtrl.SetPressure((int)SelectedPressure * 0.1m , true);
            await _ql3PumpCtrl.StartPump(false);
        }

        /// <summary>
        /// Release pressure
        /// </summary>
        /// <returns></returns>
        public async Task ReleasePressure()
        {
            ResetCheckList();
            await _ql3PumpCtrl.StopPump(false);
        }

        private void PrepareTestSteps()
        {
            // Four placeholder rows are created in a fixed order at indexes 0 to 3, which
            // CreateResultStep later replaces. Index 2 is the leakage test, judged after the 0.5
            // bar hold.
            _pumpTestStepResults.Clear();
            var stepResult = new Ql3PumpTestStepResult() { IdentifierText = PeripheralsText.Pressure + ": 0.3 " + PeripheralsText.Bar, Status = VerificationStatus.NotChecked };
            _pumpTestStepResults.Add(stepResult);
            stepResult = new Ql3PumpTestStepResult() { IdentifierText = PeripheralsText.Pressure + ": 0.4 " + PeripheralsText.Bar, Status = VerificationStatus.NotChecked };
            _pumpTestStepResults.Add(stepResult);
            stepResult = new Ql3PumpTestStepResult() { IdentifierText = PeripheralsText.LeakageTest, Status = VerificationStatus.NotChecked };
            _pumpTestStepResults.Add(stepResult);
            stepResult = new Ql3PumpTestStepResult() { IdentifierText = PeripheralsText.Pressure + ": 0.6 " + PeripheralsText.Bar, Status = VerificationStatus.NotChecked };
            _pumpTestStepResults.Add(stepResult);
        }

        /// <summary>
        /// Test
        /// </summary>
        /// <returns></returns>
        public async Task TestSequence()
        {
            try
            {
                Ql3PumpModuleTestState = Ql3PumpModuleTestState.TestInRunningState;
                ResetCheckList();
                // TestBlock reads TimeToWait when it is called, so each assignment sets the hold
                // of the next block: 5 s at 0.3 and 0.4 bar, 60 s at 0.5 bar and 5 s at 0.6 bar.
                TimeToWait = 5;
                PrepareTestSteps();

                await TestBlock(0.3m);

                if (!HasProblems())
                {
                    // A step's row is written only after its block's hold, from the last polled
                    // pressure, with a 0.01 bar margin: 0.295 passes the 0.3 bar step and 0.285
                    // fails. The row is recorded before the next block changes _actTestPressure.
                    CreateResultStep(0, PeripheralsText.Pressure, ActualPressure > 0.29m ? VerificationStatus.Passed : VerificationStatus.Failed);
                    await TestBlock(0.4m);
                }

                TimeToWait = 60;
                if (!HasProblems())
                {
                    CreateResultStep(1, PeripheralsText.Pressure, ActualPressure > 0.39m ? VerificationStatus.Passed : VerificationStatus.Failed);
                    await TestBlock(0.5m);
                }

                TimeToWait = 5;
                if (!HasProblems())
                {
                    // The leakage row passes only if the system status is 0 and the pressure is
                    // still above 0.4 bar after the 60 s hold at 0.5 bar. Its label is the plain
                    // leakage text without a pressure.
                    CreateResultStep(2, PeripheralsText.LeakageTest, ActualSystemState == 0 && ActualPressure > 0.4m ? VerificationStatus.Passed : VerificationStatus.Failed, true);
                    await TestBlock(0.6m);
                }

                if (!HasProblems())
                {
                    CreateResultStep(3, PeripheralsText.Pressure, ActualPressure > 0.59m ? VerificationStatus.Passed : VerificationStatus.Failed);
                    await _ql3PumpCtrl.StopPump(false);
                }
            }
            catch (Exception)
            {
                // Exceptions raised while CancelledState is set, such as a cancelled delay, keep
                // that state; any other exception turns into ErrorState. The return still lets the
                // finally block run.
                if (Ql3PumpModuleTestState != Ql3PumpModuleTestState.CancelledState)
                {
                    Ql3PumpModuleTestState = Ql3PumpModuleTestState.ErrorState;
                }
                return;
            }
            finally
            {
                // Unless the user cancelled, the run passes only with no problem state and no
                // Failed row. Any error therefore ends as a failed test and a failed checklist
                // option.
                if (Ql3PumpModuleTestState != Ql3PumpModuleTestState.CancelledState)
                {
                    if (!HasProblems() && TestWasSuccessful())
                    {
                        SetResult(ExecutorResult.Passed);
                        Ql3PumpModuleTestState = Ql3PumpModuleTestState.TestPassedState;
                    }
                    else
                    {
                        Ql3PumpModuleTestState = Ql3PumpModuleTestState.TestFailedState;
                        SetResult(ExecutorResult.Failed);
                    }
                }
            }
        }

        /// <summary>
        /// Stop test by user
        /// </summary>
        /// <returns></returns>
        public async Task StopTestSequence()
        {
            // The state is set before the pump is stopped, so HasProblems in the running sequence
            // sees the cancellation at once and WaitTimerEnd leaves within one 200 ms poll.
            Ql3PumpModuleTestState = Ql3PumpModuleTestState.CancelledState;
            try
            {
                await _ql3PumpCtrl.StopPump(false);
            }
            catch (Exception) { }
        }

        private bool TestWasSuccessful()
        {
            // Only rows marked Failed count against the run; rows still NotChecked do not.
            var areFine = true;
            foreach (var pumpTestStepResult in _pumpTestStepResults)
            {
                if (pumpTestStepResult.Status == VerificationStatus.Failed)
                {
                    areFine = false;
                }
            }
            return areFine;
        }

        /// <summary>
        /// The result is typed as int and assigned straight to Status. The index must be one of the
        /// four rows created by PrepareTestSteps.
        /// </summary>
        private void CreateResultStep(int index, string identifierText, int result, bool onlyText = false)
        {

            Ql3PumpTestStepResult stepResult;
            if (onlyText)
            {
                stepResult = new Ql3PumpTestStepResult()
                {
                    IdentifierText = identifierText,
                    Status = result,
                };
            }
            else
            {
                // The pressure is formatted with the invariant culture, so it prints as 0.4 rather
                // than with a locale's comma.
                stepResult = new Ql3PumpTestStepResult()
                {
                    IdentifierText = identifierText + ": " + _actTestPressure.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + PeripheralsText.Bar,
                    Status = result,
                };
            }
            // The row is replaced by a remove followed by an insert at the same index, so
            // observers of the collection see both changes and the row order stays the same.
            _pumpTestStepResults.RemoveAt(index);
            _pumpTestStepResults.Insert(index, stepResult);
        }

        private async Task TestBlock(decimal pressure)
        {
            // Every stage re-checks HasProblems, so a controller event that sets an error,
            // leakage, over-pressure or cancel state stops the block before its next pump command.
            ResetCheckList();
            _actTestPressure = pressure;
            await _ql3PumpCtrl.StopPump(false);

            if (!HasProblems())
            {
                // The delays use the activity's token. Cancelling it throws here and lands in
                // TestSequence's catch.
                await Task.Delay(2000, CancellationTokenSource.Token);
            }

            if (!HasProblems())
            {
                await _ql3PumpCtrl.SetPressure(pressure, false);
            }

            if (!HasProblems())
            {
                await _ql3PumpCtrl.StartPump(false);
            }

            if (!HasProblems())
            {
                await Task.Delay(1000, CancellationTokenSource.Token);
                // One second after the pump starts, the hold runs for the TimeToWait value the
                // sequence set before this block.
                await DoWait(TimeToWait);
            }

        }

        private bool HasProblems()
        {
            // TimeIsUp, Running, Ready and the other states are not problems, so the sequence
            // continues through them.
            return Ql3PumpModuleTestState == Ql3PumpModuleTestState.ErrorState
                   || Ql3PumpModuleTestState == Ql3PumpModuleTestState.LeakageErrorState
                   || Ql3PumpModuleTestState == Ql3PumpModuleTestState.CancelledState
                   || Ql3PumpModuleTestState == Ql3PumpModuleTestState.OverPressureState;
        }

        /// <summary>
        /// Start the pump
        /// </summary>
        /// <returns></returns>
        public async Task StartPressure()
        {
            ResetCheckList();
            await _ql3PumpCtrl.StartPump(true);
        }
        private void OnQl3PumpStateChanged(object sender, EventArgs e)
        {

            // Running, TestIsRunning and Ready clear the device message. Error and LeakageError
            // also mark the checklist as Failed at once. OverPressure sets only the state and the
            // message, and it stops further steps through HasProblems.
            switch (_ql3PumpCtrl.Ql3PumpCtrlState)
            {
                case Ql3PumpCtrlState.Running:
                    DeviceMessage = "";
                    Ql3PumpModuleTestState = Ql3PumpModuleTestState.RunningState;
                    break;

                case Ql3PumpCtrlState.TestIsRunning:
                    DeviceMessage = "";
                    Ql3PumpModuleTestState = Ql3PumpModuleTestState.TestInRunningState;
                    break;

                case Ql3PumpCtrlState.Ready:
                    DeviceMessage = "";
                    Ql3PumpModuleTestState = Ql3PumpModuleTestState.ReadyState;
                    break;

                case Ql3PumpCtrlState.Error:
                    Ql3PumpModuleTestState = Ql3PumpModuleTestState.ErrorState;
                    DeviceMessage = _ql3PumpCtrl.DeviceMessage;
                    SetResult(ExecutorResult.Failed);
                    break;

                case Ql3PumpCtrlState.LeakageErrorState:
                    Ql3PumpModuleTestState = Ql3PumpModuleTestState.LeakageErrorState;
                    DeviceMessage = _ql3PumpCtrl.DeviceMessage;
                    SetResult(ExecutorResult.Failed);
                    break;

                case Ql3PumpCtrlState.OverPressureState:
                    Ql3PumpModuleTestState = Ql3PumpModuleTestState.OverPressureState;
                    DeviceMessage = _ql3PumpCtrl.DeviceMessage;
                    break;

            }

        }

        protected override async Task OnCancelAsync()
        {
            // The handlers are detached before the emergency stop, so state events raised while
            // the pump stops no longer change this activity. The base cancellation then runs last.
            _stabilizationTimer.PropertyChanged -= StabilizationTimer_PropertyChanged;
            _stabilizationTimer?.Cleanup();
            _ql3PumpCtrl.Ql3PumpStateChanged -= OnQl3PumpStateChanged;
            await _ql3PumpCtrl.EmergencyStop();
            await base.OnCancelAsync();
        }

        public override async Task Finish()
        {
            try
            {
                // A failed stop is ignored so that finishing always completes.
                await _ql3PumpCtrl.StopPump(true);
            }
            catch (Exception) { }
            Ql3PumpModuleTestState = Ql3PumpModuleTestState.FinishState;
            // The activity result is set to Passed here whatever the rows show. The pump test
            // outcome is carried by the checklist option that SetResult checked.
            Result = ExecutorResult.Passed;
            await base.Finish();
        }
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Activation refuses to start without a connected core, before any pump command is
            // sent.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            try
            {
                await _ql3PumpCtrl.StopPump(true);
            }
            catch (Exception) { }
            await base.OnActivateAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // The view begins in the preparation state, and the poll loop starts only after the
            // base activation has finished. It uses the activation token, so it ends when that
            // token is cancelled.
            Ql3PumpModuleTestState = Ql3PumpModuleTestState.InPreparationState;
            await base.OnActivatedAsync(cancellationToken);
            BackgroundWorker(200, cancellationToken);
        }
        /// <summary>
        /// Proceed to the next step
        /// </summary>
        public void Proceed()
        {
            // This only has an effect from the preparation state; in every other state it does
            // nothing.
            if (Ql3PumpModuleTestState == Ql3PumpModuleTestState.InPreparationState)
            {
                Ql3PumpModuleTestState = Ql3PumpModuleTestState.ReadyState;
            }
        }

    }
}
