using System.Linq;
using System.Globalization;
using System.Threading.Tasks;
using System.Threading;
using System;
using CInMotionServiceDLL;
using inMotionService;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.InMotionServiceUsbConnector;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.ArmRack;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.GasFlow;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.RinsingStation;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.RotationPosition;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.Tower;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.BarcodeRfId;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Mechanics;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.CoverUps;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Pumps;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Stirrers;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Sensors;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Cleaning;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Preparation;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.VisualInspection;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.DeviceTypeRackType;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.ResetPxStatistics;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.ServiceDate;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.SetSerialNumber;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Diagnostics;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.KfManTests;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManValveTest;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxPressureLeakageTests;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Report.CreateReport;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Workflow.Maintenance;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Tests.Harness;
using static PRIRONOR.Lars3.Tests.Harness.ProgramHarness;
using PRIRONOR.Lars3.WorkflowBase.CreateRecord;
using PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps;
using PRIRONOR.Lars3.Workflow;
using Usb;
using Xunit;
using BaseTest = PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseTestActivity.BaseTestActivity;
using BaseTestState = PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseTestActivity.BaseTestState;
using BaseTestViewModel = PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseTestActivity.BaseTestActivityViewModel;
using Home = PRIRONOR.Lars3.AnaNewDevices.InMotion.HomeActivity.HomeActivity;
using ManualMechanics = PRIRONOR.Lars3.AnaNewDevices.InMotion.MechanicsTestActivity.MechanicsTestActivity;
using ManualMechanicsViewModel = PRIRONOR.Lars3.AnaNewDevices.InMotion.MechanicsTestActivity.MechanicsTestActivityViewModel;
using MechanicsTestState = PRIRONOR.Lars3.AnaNewDevices.InMotion.MechanicsTestActivity.MechanicsTestState;
using ManualPumps = PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Pumps.PumpsTestManualActivity;
using ManualPumpsViewModel = PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Pumps.PumpsTestManualActivityViewModel;
using ManualStirrers = PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Stirrers.StirrersTestManualActivity;
using PxPumps = PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManPumpTest.PumpsTestManualActivity;

namespace PRIRONOR.Lars3.Tests.InMotion
{
    /// <summary>
    /// The InMotion jobs run through the program: the core connects over the USB connector to a
    /// simulated autosampler plugged in on the VID/PID of the InMotion device info, each activity is
    /// started by name through the executor and driven as its view would.
    /// </summary>
    [Collection("InMotion instrument")]
    public class InMotionTests : IAsyncLifetime, IDisposable
    {
        private const string Port = "SIM-IM";
        private const string Ns = "PRIRONOR.Lars3.AnaNewDevices.InMotion.";
        private readonly ProgramHarness _program = new ProgramHarness();
        private readonly DeviceProperties _usb = new DeviceProperties { Vid = 0x1209, Pid = 0x0023, ComPort = Port };
        private InMotionInstrument _sim;

        public Task InitializeAsync() => Task.CompletedTask;

        private async Task ConnectAsync(InMotionModel model, string modelName, uint rackType = 0)
        {
            _sim = InMotionInstrument.Plug(Port, model);
            if (rackType != 0)
                _sim.RackType = rackType;
            global::Usb.Usb.Attach(_usb);
            _program.AddDevice(modelName, _sim.SerialNumber);
            await _program.StartAsync();
            await _program.Core.ConnectAsync(CancellationToken.None, _program.Core.Connectors.OfType<InMotionServiceUsbConnector>().Single());
            await _program.WaitIdleAsync();
            Assert.Equal(CoreState.Connected, _program.Core.CoreState);
        }

        public async Task DisposeAsync()
        {
            await _program.Core.Shutdown();
            _program.Dispose();
            global::Usb.Usb.Detach(_usb);
            InMotionInstrument.Unplug(Port);
        }

        /// <summary>Run also when InitializeAsync threw (then xUnit skips DisposeAsync): the program leaves the others' way.</summary>
        public void Dispose() => _program.Dispose();

        private async Task<T> RunAsync<T>(string name)
        {
            return (T)await _program.RunActivityAsync(Ns + name);
        }

        /// <summary>The view model of the activity, found and built as the shell does.</summary>
        private T ViewModelOf<T>(IModel activity)
        {
            return Assert.IsAssignableFrom<T>(new ViewModelLocator(_program.Core).ResolveViewModel(activity));
        }

        /// <summary>Clicks the command's button: it must be enabled.</summary>
        private static void Press(Prism.Commands.DelegateCommand command)
        {
            Assert.True(command.CanExecute());
            command.Execute();
        }

        /// <summary>The result of the checklist item: the related result of its checked option.</summary>
        private static ExecutorResult ResultOf(ChecklistActivity activity, string identifier)
        {
            return activity.Checklist.Single(i => i.Identifier == identifier).Options.Single(o => o.IsChecked).RelatedResult;
        }

        /// <summary>
        /// The supply is measured twice, then the USB, LED and buzzer (judged by the technician) and
        /// PX barcode tests run from their buttons and Next.
        /// </summary>
        [Fact]
        public async Task BasicTestsMeasureThePowerSupplyAndRunTheUsbLedAndBarcodeTests()
        {
            await ConnectAsync(InMotionModel.PXPro, "InMotion PX Pro");
            _sim.SupplyVoltage = 23456;
            var test = await RunAsync<BaseTest>("BaseTestActivity.BaseTestActivity");
            var viewModel = ViewModelOf<BaseTestViewModel>(test);
            foreach (var command in new[] { viewModel.RunPowerTestCommand, viewModel.RunPowerTestCommand, viewModel.RunUsbTestAsyncCommand, viewModel.RunStatusTestAsyncCommand, viewModel.RunBarcodeTestCommand })
            {
                Press(command);
                if (command != viewModel.RunPowerTestCommand)
                    Press(viewModel.ProceedCommand);
                await Until(() => command.CanExecute() || test.ActBaseTestState == BaseTestState.LedBuzzerTestSelectResultState);
                if (!command.CanExecute())
                    test.Checklist.Single(i => i.Identifier == "StatusTest").Options.First().IsChecked = true;
            }
            Assert.Equal(2, test.PowerSupplyTestResults.Count);
            Assert.StartsWith((23.456).ToString("0.0"), test.PowerSupplyTestResults[0].ValueString);
            Assert.All(test.Checklist, item => Assert.Equal(ExecutorResult.Passed, ResultOf(test, item.Identifier)));
            await FinishAsync(test, viewModel, ExecutorResult.Passed);
            Assert.Contains((23.456).ToString("0.0"), _program.LastRecord);
        }

        [Fact]
        public async Task AutoMechanicsTestMovesTowerArmAndRack()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<AutoMechanicsTestActivity>("AutoTests.Mechanics.AutoMechanicsTestActivity");
            await test.AutoOpTowerAAsync();
            Assert.Equal(AutoMechanicsTestState.RemoveRackState, test.ActAutoMechanicsTestState);
            _sim.RackPresent = false;
            await test.AutoOpTowerAAsync();
            await test.AutoOpArmAAsync();
            await test.AutoOpRackAsync();
            Assert.Equal(ExecutorResult.Passed, ResultOf(test, "TowerATest"));
            Assert.Equal(ExecutorResult.Passed, ResultOf(test, "ArmATest"));
            Assert.Equal(ExecutorResult.Passed, ResultOf(test, "RackTest"));
        }

        /// <summary>The Pro has the outer barcode and smart sample readers only.</summary>
        [Fact]
        public async Task OptionsTestReadsTheBarcodeAndSmartSampleReaders()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<BarcodeRfIdTestActivity>("AutoTests.BarcodeRfId.BarcodeRfIdTestActivity");
            var viewModel = ViewModelOf<BarcodeRfIdTestActivityViewModel>(test);
            await RunTestsAsync(viewModel, viewModel.RunBarcodeTestOuterAsyncCommand, viewModel.RunBarcodeTestInnerAsyncCommand,
                viewModel.RunSmartSampleTestOuterAsyncCommand, viewModel.RunSmartSampleTestInnerAsyncCommand);
            Assert.Equal(new[] { ExecutorResult.Passed, ExecutorResult.Failed, ExecutorResult.Passed, ExecutorResult.Failed },
                test.Checklist.Select(i => ResultOf(test, i.Identifier)));
            await FinishAsync(test, viewModel, ExecutorResult.Failed);
        }

        /// <summary>
        /// The inner barcode reader the Pro lacks fails; after Repeat only the outer reader is
        /// tested and passes, so the new record has no device errors.
        /// </summary>
        [Fact]
        public async Task OptionsTestRepeatedRecordsOnlyTheErrorsOfTheNewRun()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<BarcodeRfIdTestActivity>("AutoTests.BarcodeRfId.BarcodeRfIdTestActivity");
            var viewModel = ViewModelOf<BarcodeRfIdTestActivityViewModel>(test);
            await RunTestsAsync(viewModel, viewModel.RunBarcodeTestInnerAsyncCommand);
            Assert.Equal(ExecutorResult.Failed, ResultOf(test, "BarcodeInnerTest"));
            Press(viewModel.RepeatCommand);
            await RunTestsAsync(viewModel, viewModel.RunBarcodeTestOuterAsyncCommand);
            Assert.Equal(ExecutorResult.Passed, ResultOf(test, "BarcodeOuterTest"));
            await FinishAsync(test, viewModel, ExecutorResult.Passed);
            Assert.DoesNotContain("InMotion:DeviceErrorStatus", _program.LastRecord);
        }

        /// <summary>The Pro has cover-ups 1 and 2 only.</summary>
        [Fact]
        public async Task CoverUpTestMeasuresTheMagnetVoltages()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<CoverUpsTestActivity>("AutoTests.Peripherals.CoverUps.CoverUpsTestActivity");
            var viewModel = ViewModelOf<CoverUpsTestActivityViewModel>(test);
            await RunTestsAsync(viewModel, viewModel.StartCoverUp1TestAsyncCommand, viewModel.StartCoverUp2TestAsyncCommand,
                viewModel.StartCoverUp3TestAsyncCommand, viewModel.StartCoverUp4TestAsyncCommand);
            Assert.Equal(new[] { ExecutorResult.Passed, ExecutorResult.Passed, ExecutorResult.Failed, ExecutorResult.Failed },
                test.Checklist.Select(i => ResultOf(test, i.Identifier)));
            Assert.Equal(4, test.CoverUpTestResults.Count);
            await FinishAsync(test, viewModel, ExecutorResult.Failed);
        }

        /// <summary>
        /// The Pro's function board lists outputs 3 and 4, which have no pump; output 2 has the SPR200.
        /// </summary>
        [Fact]
        public async Task PumpTestMeasuresThePumpOutputs()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<PumpsTestActivity>("AutoTests.Peripherals.Pumps.PumpsTestActivity");
            var viewModel = ViewModelOf<PumpsTestActivityViewModel>(test);
            await RunTestsAsync(viewModel, viewModel.StartPump1TestAsyncCommand, viewModel.StartPump2TestAsyncCommand);
            Assert.Contains(test.PumpTestResults, r => r.PastFailedStatus && r.ParameterDescription.Contains(InMotionText.Reversible));
            await RunTestsAsync(viewModel, viewModel.StartPump3TestAsyncCommand, viewModel.StartPump4TestAsyncCommand);
            Assert.Equal(new[] { ExecutorResult.Passed, ExecutorResult.Passed, ExecutorResult.Failed, ExecutorResult.Failed },
                test.Checklist.Select(i => ResultOf(test, i.Identifier)));
            await FinishAsync(test, viewModel, ExecutorResult.Failed);
        }

        /// <summary>Runs each test as its screen does: its button, then Next, until the buttons are enabled again.</summary>
        private static async Task RunTestsAsync(ChecklistActivityViewModel viewModel, params Prism.Commands.DelegateCommand[] tests)
        {
            foreach (var command in tests)
            {
                Press(command);
                Assert.Equal(global::PRIRONOR.Lars3.Properties.Text.Next, viewModel.ProceedLabel);
                Press(viewModel.ProceedCommand);
                await Until(() => command.CanExecute());
            }
        }

        /// <summary>Finishes the checklist with its screen's Finish; the record holds each item's result.</summary>
        private async Task FinishAsync(ChecklistActivity test, ChecklistActivityViewModel viewModel, ExecutorResult result)
        {
            Assert.Equal(global::PRIRONOR.Lars3.Properties.Text.Finish, viewModel.ProceedLabel);
            Press(viewModel.ProceedCommand);
            await Until(() => test.State == ChecklistActivityState.Finished);
            Assert.Equal(result, test.Result);
            Assert.Contains(test.GetType().FullName, _program.LastRecord);
            foreach (var item in test.Checklist)
                Assert.Contains($"Key=\"{item.TextKey}\" Value=\"{item.Options.Single(o => o.IsChecked).NameKey}\"", _program.LastRecord);
        }

        [Fact]
        public async Task StirrerTestMeasuresTheStirrerVoltages()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<StirrersTestActivity>("AutoTests.Peripherals.Stirrers.StirrersTestActivity");
            await test.StartStirrer1TestAsync();
            await test.Proceed();
            Assert.Equal(ExecutorResult.Passed, ResultOf(test, "Stirrer1Test"));
            Assert.Equal(3, test.StirrerTestResults.Count);
        }

        [Fact]
        public async Task SensorsTestDetectsTheRack()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<AutoSensorsTestActivity>("AutoTests.Sensors.AutoSensorsTestActivity");
            await test.RackDetectionTestAsync();
            Assert.Equal(ExecutorResult.Passed, ResultOf(test, "RackDetectionTest"));
        }

        /// <summary>The technician judges the rack's turns after stopping them.</summary>
        [Fact]
        public async Task ManualMechanicsTestMovesTheTowerAndArmAndTurnsTheRack()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            _sim.RackPresent = false;
            var test = await RunAsync<ManualMechanics>("MechanicsTestActivity.MechanicsTestActivity");
            var viewModel = ViewModelOf<ManualMechanicsViewModel>(test);
            foreach (var command in new[] { viewModel.RunTowerTestAAsyncCommand, viewModel.RunArmTestAAsyncCommand })
            {
                Press(command);
                await Until(() => command.CanExecute());
            }
            Press(viewModel.ManOpRackCcwAsyncCommand);
            await Until(() => test.ActMechanicsTestState == MechanicsTestState.RackCcwFailedTestState);
            Assert.True(viewModel.StopRackAsyncCommand.CanExecute() && viewModel.ProceedCommand.CanExecute());
            _sim.RackPresent = true;
            Press(viewModel.ResetMechanicsAsyncCommand);
            await Until(() => test.ActMechanicsTestState == MechanicsTestState.ReadyState);
            var beaker = _sim.ActualBeaker;
            foreach (var (command, item, position) in new[] { (viewModel.ManOpRackCwAsyncCommand, "RackCwTest", beaker + 1), (viewModel.ManOpRackCcwAsyncCommand, "RackCcwTest", beaker) })
            {
                Press(command);
                await Until(() => !command.CanExecute());
                Assert.Equal(position, _sim.ActualBeaker);
                Press(viewModel.StopRackAsyncCommand);
                test.Checklist.Single(i => i.Identifier == item).Options.First().IsChecked = true;
            }
            Assert.All(test.Checklist, item => Assert.Equal(ExecutorResult.Passed, ResultOf(test, item.Identifier)));
            await FinishAsync(test, viewModel, ExecutorResult.Passed);
            Assert.Contains("Rack Type invalid", _program.LastRecord);
        }

        /// <summary>
        /// The ordinary pump on output 1 and the SPR200 pump on output 2 of a Max are both listed.
        /// </summary>
        [Fact]
        public async Task ManualPumpTestListsTheOrdinaryPumpAndRunsAndStopsIt()
        {
            await ConnectAsync(InMotionModel.Max, "InMotion Max");
            var test = await RunAsync<ManualPumps>("PumpStirrerManTest.Pumps.PumpsTestManualActivity");
            var viewModel = ViewModelOf<ManualPumpsViewModel>(test);
            Assert.Equal(new[] { "Pump1Test", "Pump2Test" }, test.Checklist.Select(i => i.Identifier));
            Assert.True(test.HasSpr200Pump2);
            viewModel.StartPump1CwTestAsyncCommand.Execute();
            await Until(() => _sim.IsChannelOn(0));
            viewModel.StopPump1AsyncCommand.Execute();
            await Until(() => !_sim.IsChannelOn(0));
        }

        [Fact]
        public async Task ManualStirrerTestRunsAndStopsAStirrer()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<ManualStirrers>("PumpStirrerManTest.Stirrers.StirrersTestManualActivity");
            await test.StartStirrer1TestAsync();
            Assert.True(_sim.IsChannelOn(10));
            await test.StopStirrer1Async();
            Assert.False(_sim.IsChannelOn(10));
        }

        [Fact]
        public async Task KfManualTestsSwitchTheOvenFanAndSetTheGasFlow()
        {
            await ConnectAsync(InMotionModel.KFPro, "InMotion KF Pro");
            var test = await RunAsync<KfManTestsActivity>("KfManTests.KfManTestsActivity");
            await test.StartKfOvenFanAsync();
            Assert.Equal(KfManTestsState.OvenFanRunningState, test.ActKfManTestsState);
            await test.StopKfOvenFanAsync();
            Assert.Equal(KfManTestsState.OvenFanDoneState, test.ActKfManTestsState);
            test.TargetFlowRate = 120;
            await test.RunGasFlowTestAsync();
            Assert.Equal(KfManTestsState.GasFlowTestRunningState, test.ActKfManTestsState);
            Assert.Equal(120, _sim.TrueGasFlow, 0);
        }

        /// <summary>A target the view rejects is not kept: after a reset the test runs with the last valid one.</summary>
        [Fact]
        public async Task KfManualTestsRunWithTheLastValidTargetsAfterARejectedEntry()
        {
            await ConnectAsync(InMotionModel.KFPro, "InMotion KF Pro");
            var test = await RunAsync<KfManTestsActivity>("KfManTests.KfManTestsActivity");
            var viewModel = ViewModelOf<KfManTestsActivityViewModel>(test);
            _program.Answer(viewModel.CancelConfirmationRequest);
            viewModel.TargetOvenTemperature = "290";
            viewModel.TargetFlowRate = "250";
            Assert.True(viewModel.HasErrors);
            Press(viewModel.ResetCommand);
            Press(viewModel.StartGasFlowTestAsyncCommand);
            await Until(() => _sim.TrueGasFlow > 0);
            Assert.Equal(80, _sim.TrueGasFlow, 0);
            Press(viewModel.StopGasFlowTestAsyncCommand);
            await Until(() => test.ActKfManTestsState == KfManTestsState.GasFlowTestDoneState);
            test.Checklist.Single(i => i.Identifier == "GasFlowTestTest").Options.First(o => o.RelatedResult == ExecutorResult.Passed).IsChecked = true;
            Press(viewModel.RunOvenTemperatureTestAsyncCommand);
            await Until(() => _sim.getOvenState() == 3);
            Assert.Equal(50, _sim.OvenTemperature, 0);
        }

        [Fact]
        public async Task TowerAdjustmentMeasuresTheBeakersAndSavesTheZAdjustment()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<TowerAdjustmentActivity>("Adjustments.Tower.TowerAdjustmentActivity");
            var before = _sim.GetAdjustment(0);
            await test.Proceed();
            Assert.Equal(TowerAdjustmentState.ReadyToFinishState, test.ActTowerAdjustmentState);
            Assert.Equal(ExecutorResult.Passed, ResultOf(test, "RackTest"));
            Assert.NotEqual(before, _sim.GetAdjustment(0));
        }

        /// <summary>
        /// The instrument refuses to start with its stored beaker height of 600 mm (limit 500 mm):
        /// no beaker is measured and no Z adjustment is saved.
        /// </summary>
        [Fact]
        public async Task TowerAdjustmentThatFailsToStartSavesNothing()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            _sim.setBeakerHeight(0, 6000);
            var test = await RunAsync<TowerAdjustmentActivity>("Adjustments.Tower.TowerAdjustmentActivity");
            var before = _sim.GetAdjustment(0);
            await test.Proceed();
            Assert.Equal(TowerAdjustmentState.StartZAdjustmentFailedState, test.ActTowerAdjustmentState);
            Assert.Equal(ExecutorResult.Failed, ResultOf(test, "RackTest"));
            Assert.Equal(before, _sim.GetAdjustment(0));
        }

        /// <summary>
        /// Tower A meets the beakers of the Pro 350 steps above their nominal height: each beaker is
        /// within its limit (400), the average is not (300), so nothing is saved to the instrument.
        /// </summary>
        [Fact]
        public async Task TowerAdjustmentDoesNotSaveAnAverageBeyondTheLimitAboveTheBeakers()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            _sim.MechanicalOffset[0] = -350;
            var test = await RunAsync<TowerAdjustmentActivity>("Adjustments.Tower.TowerAdjustmentActivity");
            var before = _sim.GetAdjustment(0);
            await test.Proceed();
            Assert.Equal(before, _sim.GetAdjustment(0));
        }

        /// <summary>
        /// The saved adjustment is checked at the beaker opposite beaker 1 and at the last beaker of
        /// the Pro rack (17, 11 and 6 beakers); each check waits for the technician's verdict.
        /// </summary>
        [Fact]
        public async Task ArmRackAdjustmentStepsTheArmAndRackSavesAndChecksTheXyAdjustment()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<ArmRackAdjustmentActivity>("Adjustments.ArmRack.ArmRackAdjustmentActivity");
            var viewModel = ViewModelOf<ArmRackAdjustmentActivityViewModel>(test);
            var arm = _sim.GetAdjustment(2);
            var rack = _sim.GetAdjustment(4);
            Press(viewModel.ProceedCommand);
            await Until(() => test.ActArmRackAdjustmentState == ArmRackAdjustmentState.DoAdjustStepState);
            for (var i = 0; i < 2; i++)
            {
                Press(viewModel.MoveArmAInAsyncCommand);
                await Until(() => test.ActArmRackAdjustmentState == ArmRackAdjustmentState.DoAdjustStepState);
            }
            Press(viewModel.RotateRackCwAsyncCommand);
            await Until(() => test.ActArmRackAdjustmentState == ArmRackAdjustmentState.DoAdjustStepState);
            Press(viewModel.ProceedCommand);
            await Until(() => test.ActArmRackAdjustmentState == ArmRackAdjustmentState.TestAdjustmentState);
            Assert.Equal(arm + 20, _sim.GetAdjustment(2));
            Assert.Equal(rack + 10, _sim.GetAdjustment(4));

            Press(viewModel.CheckOppositeBeakerPositionAsyncCommand);
            await Until(() => test.ActArmRackAdjustmentState == ArmRackAdjustmentState.CheckOppositeBeakerPositionWaitResultState);
            Assert.Equal(9u, _sim.ActualBeaker);
            test.Checklist.Single(i => i.Identifier == "OppositePosTest").Options.First().IsChecked = true;
            Assert.Equal(ArmRackAdjustmentState.TestAdjustmentState, test.ActArmRackAdjustmentState);
            Press(viewModel.CheckLastBeakerPositionAsyncCommand);
            await Until(() => test.ActArmRackAdjustmentState == ArmRackAdjustmentState.CheckLastBeakerPositionWaitResultState);
            Assert.Equal(33u, _sim.ActualBeaker);
            test.Checklist.Single(i => i.Identifier == "LastPosTest").Options.First().IsChecked = true;
            Assert.Equal(ExecutorResult.Passed, ResultOf(test, "OppositePosTest"));
            Assert.Equal(ExecutorResult.Passed, ResultOf(test, "LastPosTest"));
        }

        [Fact]
        public async Task RotationPositionAdjustmentStepsTheTowerAndSavesIt()
        {
            await ConnectAsync(InMotionModel.KFPro, "InMotion KF Pro");
            var test = await RunAsync<RotationPositionAdjustmentActivity>("Adjustments.RotationPosition.RotationPositionAdjustmentActivity");
            var before = _sim.GetAdjustment(5);
            await test.Proceed();
            Assert.Equal(RotationPositionAdjustmentState.RotationPositionAdjustmentRunningState, test.ActRotationPositionAdjustmentState);
            await test.MoveTowerStepDownAsync();
            await test.Proceed();
            Assert.Equal(RotationPositionAdjustmentState.RotationPositionAdjustmentTestState, test.ActRotationPositionAdjustmentState);
            Assert.NotEqual(before, _sim.GetAdjustment(5));
        }

        /// <summary>
        /// Repeating the adjustment from its test step records the finished run, with the
        /// instrument's software version, before it starts again.
        /// </summary>
        [Fact]
        public async Task RotationPositionAdjustmentRepeatRecordsTheSoftwareVersion()
        {
            await ConnectAsync(InMotionModel.KFPro, "InMotion KF Pro");
            var test = await RunAsync<RotationPositionAdjustmentActivity>("Adjustments.RotationPosition.RotationPositionAdjustmentActivity");
            var viewModel = ViewModelOf<RotationPositionAdjustmentActivityViewModel>(test);
            await test.Proceed();
            await test.MoveTowerStepDownAsync();
            await test.Proceed();
            Press(viewModel.AdjustmentRepeatCommand);
            await Until(() => test.ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.RotationPositionAdjustmentRunningState);
            Assert.Contains(test.GetType().FullName, _program.LastRecord);
            Assert.Contains(InMotionText.SwVersion, _program.LastRecord);
        }

        /// <summary>
        /// The technician enters the flow an external meter shows at the two set points (50 and 200
        /// mL/min; the instrument's sensor reads 5 % high plus 1 mL/min): after saving, the instrument
        /// reads the true flow.
        /// </summary>
        [Fact]
        public async Task GasFlowAdjustmentTakesTwoSetPointsAndSavesThem()
        {
            await ConnectAsync(InMotionModel.KFPro, "InMotion KF Pro");
            var test = await RunAsync<GasFlowAdjustmentActivity>("Adjustments.GasFlow.GasFlowAdjustmentActivity");
            var viewModel = ViewModelOf<GasFlowAdjustmentActivityViewModel>(test);
            Press(viewModel.ProceedCommand);
            await Until(() => test.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentStabilisationState);
            Assert.False(viewModel.ProceedCommand.CanExecute());
            viewModel.TargetFlowRate = "80";
            Assert.True(viewModel.HasErrors);
            viewModel.TargetFlowRate = "50";
            Press(viewModel.ProceedCommand);
            await Until(() => test.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentStabilisationTwoState);
            Assert.Equal("", viewModel.TargetFlowRate);
            viewModel.TargetFlowRate = "200";
            Press(viewModel.ProceedCommand);
            await Until(() => test.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentSavedState);
            Assert.Equal(ExecutorResult.Passed, test.Result);
            // the instrument's own reading of a flow of 120 (before the adjustment 127)
            _sim.setGasFlowRate(120);
            Assert.Equal(120, _sim.getGasFlowRate(), 3);
            Press(viewModel.ProceedCommand);
            await _program.WaitIdleAsync();
            Assert.Equal(GasFlowAdjustmentState.FinishedState, test.ActGasFlowAdjustmentState);
        }

        /// <summary>
        /// The PX arm rests at the rinsing station: steps of 10 out, in, in save the adjustment 10.
        /// </summary>
        [Fact]
        public async Task RinsingStationAdjustmentStepsTheArmAndSavesIt()
        {
            await ConnectAsync(InMotionModel.PXPro, "InMotion PX Pro");
            var test = await RunAsync<RinsingStationAdjustmentActivity>("Adjustments.RinsingStation.RinsingStationAdjustmentActivity");
            var viewModel = ViewModelOf<RinsingStationAdjustmentActivityViewModel>(test);
            Assert.Equal(0, _sim.GetAdjustment(211));
            Press(viewModel.ProceedCommand);
            await Until(() => test.ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.DoAdjustStepState);
            var station = _sim.GetArmPosition(0);
            foreach (var command in new[] { viewModel.MoveArmOutAsyncCommand, viewModel.MoveArmInAsyncCommand, viewModel.MoveArmInAsyncCommand })
            {
                Press(command);
                await Until(() => test.ActRinsingStationAdjustmentState != RinsingStationAdjustmentState.MoveDeviceState);
                Assert.Equal(RinsingStationAdjustmentState.DoAdjustStepState, test.ActRinsingStationAdjustmentState);
            }
            Assert.Equal(station + 10, _sim.GetArmPosition(0));
            Press(viewModel.ProceedCommand);
            await Until(() => test.ActRinsingStationAdjustmentState == RinsingStationAdjustmentState.ReadyToFinishState);
            Assert.Equal(10, _sim.GetAdjustment(211));
            Assert.Equal(station + 10, _sim.GetArmPosition(0));
        }

        [Fact]
        public async Task PxValveTestOpensAndClosesAValve()
        {
            await ConnectAsync(InMotionModel.PXPro, "InMotion PX Pro");
            var test = await RunAsync<PxManValveTestActivity>("PxManTests.PxManValveTest.PxManValveTestActivity");
            await test.OpenWasteValveAsync();
            Assert.True(_sim.IsValveOpen(2));
            Assert.True(test.ValveStatusWaste);
            await test.CloseWasteValveAsync();
            Assert.False(_sim.IsValveOpen(2));
        }

        [Fact]
        public async Task PxPumpTestRunsAndStopsTheFillPump()
        {
            await ConnectAsync(InMotionModel.PXPro, "InMotion PX Pro");
            var test = await RunAsync<PxPumps>("PxManTests.PxManPumpTest.PumpsTestManualActivity");
            await test.StartFillPumpTestAsync();
            Assert.True(_sim.IsChannelOn(128));
            await test.StopFillPumpTestAsync();
            Assert.False(_sim.IsChannelOn(128));
        }

        [Fact]
        public async Task PxPressureTestBuildsAndHoldsThePressure()
        {
            await ConnectAsync(InMotionModel.PXPro, "InMotion PX Pro");
            var service = ((InMotionServiceUsbConnection)_program.Core.Connection).GetInMotionService();
            var logs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "InMotionPxLogs_" + Guid.NewGuid().ToString("N"));
            service.activatePXPressureLogFiles(logs);
            var tolerances = service.getTolerances();
            var hold = tolerances.pxFillPump_holdTime;
            var delay = tolerances.pxFillPump_switchOff_Delay;
            tolerances.pxFillPump_holdTime = 2;
            tolerances.pxFillPump_switchOff_Delay = 0;
            try
            {
                var test = await RunAsync<PressureLeakageTestsActivity>("PxManTests.PxPressureLeakageTests.PressureLeakageTestsActivity");
                await test.StartStandardTestAsync();
                Assert.Equal(PressureLeakageTestsState.ReadyState, test.ActPxManTestsState);
                Assert.Equal(7, test.PressureLeakageTestResultItems.Count);
                Assert.All(test.PressureLeakageTestResultItems, item => Assert.True(item.success, item.itemName));
            }
            finally
            {
                tolerances.pxFillPump_holdTime = hold;
                tolerances.pxFillPump_switchOff_Delay = delay;
                if (System.IO.Directory.Exists(logs))
                    System.IO.Directory.Delete(logs, true);
            }
        }

        /// <summary>
        /// A Max carries a function and a parallel option board, an ordinary pump and an SPR200
        /// pump, no KF board and no KF air pump.
        /// </summary>
        [Fact]
        public async Task HomeShowsTheInstrumentAndHidesTheMenusOfMissingBoards()
        {
            await ConnectAsync(InMotionModel.Max, "InMotion Max");
            var home = Assert.IsType<Home>(_program.Executor.CurrentActivity);
            Assert.Equal("B123456789", home.InstrumentInfo.serialNumber);
            var hidden = _program.Core.Context.DeviceInfoExclusionList.GetDeviceInfoExclusionList();
            Assert.Contains(LocalizationManager.Translate("InMotion:KfSpecificTestsManualTitle"), hidden);
            Assert.DoesNotContain(LocalizationManager.Translate("InMotion:ArmRackAdjustmentTitle"), hidden);
            Assert.DoesNotContain(LocalizationManager.Translate("InMotion:OptionsTestsTitle"), hidden);
            Assert.DoesNotContain(LocalizationManager.Translate("InMotion:PumpTestTitleManual"), hidden);
            var optional = home.OptionalDeviceStatusList.Select(d => d.DeviceStatusStrings.Key.Trim()).ToList();
            Assert.Contains("Pump 1", optional);
            Assert.Contains("Pump 2", optional);
            Assert.DoesNotContain("Air pump", optional);
        }

        /// <summary>A KF on the rack IM7_Rack connects as the KF Six that DSM holds; its home reads the rack (one row of 6).</summary>
        [Fact]
        public async Task KfSixConnectsOnItsRack()
        {
            await ConnectAsync(InMotionModel.KF, "InMotion KF Six", (uint)EModernTimes_RackType.IM7_Rack);
            var home = Assert.IsType<Home>(_program.Executor.CurrentActivity);
            Assert.Equal("InMotion KF Six", _program.Core.Context.DsmDevice.ModelName);
            Assert.Equal(EModernTimes_RackType.IM7_Rack.GetDescription(), home.RackType);
            Assert.Equal(1, home.RackRows);
        }

        [Fact]
        public async Task DiagnosticsListTheComponentsOfTheInstrument()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<DiagnosticsActivity>("Diagnostics.DiagnosticsActivity");
            var arm = test.MainDeviceStatusList.Single(d => d.DeviceStatusStrings.Key == EInMotionErrorSource.eInMotionErrorSource_ArmA.GetDescription());
            Assert.Equal(EInMotionComponentStatus.requiredDetected, arm.StatusValue);
            Assert.DoesNotContain(test.MainDeviceStatusList, d => d.StatusValue == EInMotionComponentStatus.requiredMissing);
            Assert.Equal(2, test.OptionalDeviceStatusList.Count(d => d.DeviceStatusStrings.Key.StartsWith("Stirrer")));
        }

        [Fact]
        public async Task DeviceAndRackTypeAreWrittenToTheInstrument()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<DeviceTypeRackTypeActivity>("Data.DeviceTypeRackType.DeviceTypeRackTypeActivity");
            Assert.Equal(EModernTimes_DeviceType.Pro, test.SelectedDeviceType);
            Assert.Equal(EModernTimes_RackType.eModernTimes_Rack_3_34_100mL, test.SelectedRackType);
            test.SelectedDeviceType = EModernTimes_DeviceType.Max;
            test.SelectedRackType = EModernTimes_RackType.eModernTimes_RackMax_2_24_250mL;
            await test.Execute();
            Assert.Equal(4u, _sim.DeviceType);
            Assert.Equal(11u, _sim.RackType);
            Assert.Equal(ExecutorResult.Passed, test.Result);
        }

        [Fact]
        public async Task ServiceDatesAreWrittenToTheInstrument()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<ServiceDateActivity>("Data.ServiceDate.ServiceDateActivity");
            test.NextServiceDate = DateTime.Today.AddMonths(6);
            await test.Finish();
            Assert.Equal(DateTime.Today.AddMonths(6).ToString("dd.MM.yyyy"), _sim.NextServiceDate);
            Assert.Equal(DateTime.Today.ToString("dd.MM.yyyy"), _sim.LastServiceDate);
        }

        /// <summary>
        /// The arm and rack tests of the mechanics test move the motors through the motor test
        /// interface; the PX statistics count these moves, and a ticked counter is reset.
        /// </summary>
        [Fact]
        public async Task PxStatisticsCountTheMechanicsTestAndAreResetForTheTickedCounters()
        {
            await ConnectAsync(InMotionModel.PXPro, "InMotion PX Pro");
            var mechanics = await RunAsync<AutoMechanicsTestActivity>("AutoTests.Mechanics.AutoMechanicsTestActivity");
            await mechanics.AutoOpArmAAsync();
            await mechanics.AutoOpRackAsync();
            Assert.Equal(ExecutorResult.Passed, ResultOf(mechanics, "ArmATest"));
            Assert.Equal(ExecutorResult.Passed, ResultOf(mechanics, "RackTest"));
            await _program.Executor.CancelAsync();

            var test = await RunAsync<ResetPxStatisticsActivity>("Data.ResetPxStatistics.ResetPxStatisticsActivity");
            var viewModel = ViewModelOf<ResetPxStatisticsActivityViewModel>(test);
            _program.Answer(viewModel.ResetConfirmationRequest);
            string CyclesOf(EInMotionErrorSource device) => viewModel.PxDeviceStatistics.Single(s => s.DeviceId == device).OperatingCycles;
            Assert.NotEqual("0", CyclesOf(EInMotionErrorSource.eInMotionErrorSource_ArmA));
            Assert.NotEqual("0", CyclesOf(EInMotionErrorSource.eInMotionErrorSource_Rack));
            var rack = CyclesOf(EInMotionErrorSource.eInMotionErrorSource_Rack);
            viewModel.PxDeviceStatistics.Single(s => s.DeviceId == EInMotionErrorSource.eInMotionErrorSource_ArmA).Clear = true;
            Press(viewModel.ResetStatisticAsyncCommand);
            await Until(() => test.ActResetPxStatisticsState == ResetPxStatisticsState.ResetDoneState);
            Assert.Equal("0", CyclesOf(EInMotionErrorSource.eInMotionErrorSource_ArmA));
            Assert.Equal(rack, CyclesOf(EInMotionErrorSource.eInMotionErrorSource_Rack));
        }

        [Fact]
        public async Task VisualInspectionListsTheChecksOfTheModel()
        {
            await ConnectAsync(InMotionModel.KFPro, "InMotion KF Pro");
            var test = await RunAsync<VisualInspectionActivity>("Checklist.VisualInspection.VisualInspectionActivity");
            var ids = test.Checklist.Select(i => i.Identifier).ToList();
            Assert.Contains("InspectOvenVialCompartment", ids);
            Assert.DoesNotContain("InspectTitrationHead", ids);
            Assert.DoesNotContain("InspectRinsingStation", ids);
            foreach (var item in test.Checklist)
                item.Options.First().IsChecked = true;
            await test.Finish();
            Assert.Equal(ExecutorResult.Passed, test.Result);
        }

        [Fact]
        public async Task CleaningChecklistIsRecorded()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<CleaningActivity>("Checklist.Cleaning.CleaningActivity");
            foreach (var item in test.Checklist)
                item.Options.First().IsChecked = true;
            await test.Finish();
            Assert.Equal(ChecklistActivityState.Finished, test.State);
            Assert.Contains(typeof(CleaningActivity).FullName, _program.LastRecord);
        }

        [Theory]
        [InlineData("Checklist.Preparation.PreparationActivity", "ApplicationSettings/Application/View1/ServiceDocument116")]
        [InlineData("Checklist.Preparation.PmPreparationActivity", "ApplicationSettings/Application/View1/ServiceDocument115")]
        public async Task PreparationNeedsTheRightsOfTheTechnician(string activity, string right)
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var test = await RunAsync<PreparationActivity>(activity);
            Assert.True(test.HasNoUserRights);
            await _program.Executor.CancelAsync();
            _program.User.Grant(ServiceTools.BalanceFunctions, right);
            test = await RunAsync<PreparationActivity>(activity);
            Assert.False(test.HasNoUserRights);
            Assert.NotEmpty(test.Checklist);
        }

        /// <summary>
        /// The preventive maintenance runs from its dashboard as the technician drives it: the preparation opens the
        /// inspection, the next of the upcoming chapters; the mandatory steps are answered or their tests run (the
        /// optional adjustments are left out). A report that cannot be written (the technician has no signature in DSM)
        /// fails and the technician suspends: the maintenance started again resumes at its report, which the program
        /// then files in DSM with the results of the steps.
        /// </summary>
        [Fact]
        public async Task PreventiveMaintenanceRunsThroughItsChaptersToItsReport()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            _program.User.Grant(ServiceTools.BalanceFunctions, "ApplicationSettings/Application/View1/ServiceDocument115");
            var workflow = (MaintenanceExecutable)await _program.RunExecutableAsync(Ns + "Workflow.Maintenance.MaintenanceExecutable");
            var dashboard = ViewModelOf<MaintenanceActivityViewModel>(Assert.IsType<MaintenanceActivity>(_program.Executor.CurrentActivity));
            Assert.Equal(8, dashboard.UpcomingChapters.Count);
            Assert.False(dashboard.ProceedCommand.CanExecute());

            await RunMaintenanceStep(dashboard, workflow.Chapters[0].Items[0]);
            Assert.Equal(ExecutorResult.Passed, workflow.Chapters[0].Items[0].Result);
            Assert.Equal(InMotionText.InspectionCleaningAndPartsTitle, workflow.Chapters[1].Name);
            Assert.Equal(7, workflow.UpcomingChapters.Count);
            await RunMaintenanceSteps(workflow, dashboard);
            Assert.Equal(ExecutorResult.Failed, workflow.Chapters.Last().Items.Single().Result);
            Assert.True(workflow.IsSuspended);
            Press(dashboard.ProceedCommand);
            await _program.WaitIdleAsync();

            _program.User.SignatureFile = "Signature.png";
            workflow = (MaintenanceExecutable)await _program.RunExecutableAsync(Ns + "Workflow.Maintenance.MaintenanceExecutable");
            dashboard = ViewModelOf<MaintenanceActivityViewModel>(Assert.IsType<MaintenanceActivity>(_program.Executor.CurrentActivity));
            var report = workflow.Chapters.Last().Items.Single();
            Assert.All(workflow.Chapters.SelectMany(chapter => chapter.Items).Where(item => item.IsMandatory && item != report), item => Assert.Equal(ExecutorResult.Passed, item.Result));
            await RunMaintenanceSteps(workflow, dashboard);
            Assert.Equal(ExecutorResult.Passed, report.Result);
            Press(dashboard.ProceedCommand);
            await _program.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Passed, workflow.Result);
            var filed = Assert.Single(_program.Dsm.GetServiceEvents(_program.Customer.Id, _sim.SerialNumber), e => e.EventName == "Maintenance");
            var text = System.Text.Encoding.UTF8.GetString(_program.Dsm.GetFile(filed.File));
            foreach (var step in new[] { "VisualChecks", "Cleaning", "MechanicsTests", "SensorsTests", "OptionsTests", "NextServiceDate" })
                Assert.Contains("<Section Id=\"" + step + "\" Value=\"Passed\">", text);
            Assert.Contains("Rack cleaned", text);
        }

        /// <summary>
        /// Without the maintenance right the dashboard says so, its chapters close and no step can be started: the
        /// maintenance can only be finished.
        /// </summary>
        [Fact]
        public async Task PreventiveMaintenanceWithoutTheRightCanOnlyBeFinished()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var workflow = (MaintenanceExecutable)await _program.RunExecutableAsync(Ns + "Workflow.Maintenance.MaintenanceExecutable");
            var activity = Assert.IsType<MaintenanceActivity>(_program.Executor.CurrentActivity);
            var dashboard = ViewModelOf<MaintenanceActivityViewModel>(activity);
            await Until(() => activity.HasNoUserRights);

            Assert.All(workflow.Chapters, chapter => Assert.False(chapter.IsOpen));
            Assert.DoesNotContain(workflow.Chapters.SelectMany(chapter => chapter.Items), item => dashboard.StartItemCommand.CanExecute(item));
            Assert.True(dashboard.ProceedCommand.CanExecute());
        }

        /// <summary>Runs the mandatory steps the dashboard offers, in turn, until the maintenance can be finished.</summary>
        private async Task RunMaintenanceSteps(MaintenanceExecutable workflow, MaintenanceActivityViewModel dashboard)
        {
            var started = new System.Collections.Generic.HashSet<IWorkflowItem>();
            IWorkflowItem next;
            while ((next = workflow.Chapters.Where(chapter => chapter.IsOpen).SelectMany(chapter => chapter.Items).FirstOrDefault(item =>
                       item.IsMandatory && item.Result != ExecutorResult.Passed && !started.Contains(item) && dashboard.StartItemCommand.CanExecute(item))) != null)
            {
                started.Add(next);
                await RunMaintenanceStep(dashboard, next);
            }
            Assert.True(dashboard.ProceedCommand.CanExecute());
        }

        /// <summary>
        /// Runs a step of the preventive maintenance from its dashboard as its screen does, and waits until the
        /// dashboard shows again.
        /// </summary>
        private async Task RunMaintenanceStep(MaintenanceActivityViewModel dashboard, IWorkflowItem item)
        {
            dashboard.StartItemCommand.Execute(item);
            await _program.WaitIdleAsync();
            var step = _program.Executor.CurrentActivity;
            await ProgramHarness.ActivatedAsync(step);
            switch (step)
            {
                case PmCreateReportActivity createReport:
                    var viewModel = ViewModelOf<CreateReportActivityViewModel>(createReport);
                    viewModel.Remarks = "Rack cleaned";
                    Press(viewModel.ProceedCommand);
                    await Until(() => createReport.State == CreateRecordState.Created || createReport.State == CreateRecordState.CreatingFailed);
                    Press(viewModel.ProceedCommand);
                    break;
                case ServiceDateActivity serviceDate:
                    serviceDate.NextServiceDate = DateTime.Today.AddYears(1);
                    await serviceDate.Finish();
                    break;
                case AutoMechanicsTestActivity mechanics:
                    await mechanics.AutoOpTowerAAsync();
                    _sim.RackPresent = false;
                    await mechanics.AutoOpTowerAAsync();
                    await mechanics.AutoOpArmAAsync();
                    await mechanics.AutoOpRackAsync();
                    _sim.RackPresent = true;
                    await mechanics.Finish();
                    break;
                case AutoSensorsTestActivity sensors:
                    await sensors.RackDetectionTestAsync();
                    await sensors.Finish();
                    break;
                case BarcodeRfIdTestActivity options:
                    await options.StartBarcodeOuterTestAsync();
                    await options.Proceed();
                    await options.Finish();
                    break;
                case DefineNextStepsBaseActivity nextSteps:
                    var nextStepsScreen = ViewModelOf<DefineNextStepsBaseActivityViewModel>(nextSteps);
                    nextStepsScreen.Checklist.Single(i => ((DefineNextStepsItem)i).RelatedEnumResult == NextStepResult.Continue).Options.First().IsChecked = true;
                    Press(nextStepsScreen.ProceedCommand);
                    break;
                case ChecklistActivity checklist:
                    foreach (var checklistItem in checklist.Checklist.Where(i => i.Options.Any()))
                        checklistItem.Options.First().IsChecked = true;
                    await checklist.Finish();
                    break;
                default:
                    throw new InvalidOperationException("No answer for " + step.GetType().FullName);
            }
            await Until(() => _program.Executor.CurrentActivity != step);
            await _program.WaitIdleAsync();
        }

        [Theory]
        [InlineData("Report.CreateReport.CreateReportActivity")]
        [InlineData("Report.CreateReport.PmCreateReportActivity")]
        public async Task CreateReportWritesTheInstrumentDataIntoTheReport(string activity)
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            await _program.RunAloneAsync();
            _program.User.SignatureFile = "Signature.png";
            var handler = _program.Resolve<ICustomerReportFileHandler>();
            handler.CreateFile(TypeOfReport.FunctionalTestsReport);
            var test = await RunAsync<CreateReportActivity>(activity);
            var viewModel = ViewModelOf<CreateReportActivityViewModel>(test);
            viewModel.Remarks = "Rack cleaned";
            Press(viewModel.ProceedCommand);
            await Until(() => test.State == CreateRecordState.Created);
            var report = System.IO.File.ReadAllText(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelnoTro", "LARS III", "Export", "FunctionalTestsReport.xml"));
            Assert.Contains("Rack cleaned", report);
            // the instrument's last service date, as an instrument in service has one
            Assert.Contains(DateTime.ParseExact(_sim.LastServiceDate, "dd.MM.yyyy", CultureInfo.InvariantCulture).ToString("dd-MM-yyyy"), report);
        }

        [Fact]
        public async Task SerialNumberIsWrittenToTheInstrument()
        {
            await ConnectAsync(InMotionModel.Pro, "InMotion Pro");
            var activity = await RunAsync<SerialNumberActivity>("Data.SetSerialNumber.SerialNumberActivity");
            Assert.Equal("B123456789", activity.CurrentSerialNumber);
            activity.SerialNumber = "B987654321";
            await activity.Execute();
            await _program.WaitIdleAsync();
            Assert.Equal("B987654321", _sim.SerialNumber);
            Assert.Contains("B987654321", _program.LastRecord);
        }
    }
}
