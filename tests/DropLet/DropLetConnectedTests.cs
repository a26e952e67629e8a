using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Inspection;
using PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test;
using PRIRONOR.Lars3.Balance.DropLet.Adjustment.Sensitivity.ExternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.DropLet.Test.Repeatability.External;
using PRIRONOR.Lars3.Balance.DropLet.Test.Sensitivity.External;
using PRIRONOR.Lars3.Balance.DropLet.Workflow;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Workflow.Maintenance;
using PRIRONOR.Lars3.Balance.DropLet.LoadCellData;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Tests.Harness;
using Prism.Commands;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.DropLet
{
    /// <summary>
    /// The DropLet jobs that talk to the balance: the core connects over the LAN SICS connector
    /// to a simulated balance loaded from the DropLet device info.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class DropLetConnectedTests : SicsBalanceTestBase
    {
        private const string Model = "DropLet";
        public override Task InitializeAsync() =>
            StartConnectedAsync(new SimulatedBalanceSettings { Model = Model });

        [Fact]
        public async Task LoadCellDataFileIsSentToTheBalanceAndRecorded()
        {
            var activity = (LoadCellDataActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DropLet.LoadCellData.LoadCellDataActivity");
            await WaitForAsync(() => activity.State != LoadCellDataState.Downloading);
            Assert.Equal(LoadCellDataState.Ready, activity.State);
            Assert.Equal("LC-778899", activity.ActCellId);

            var file = Path.GetTempFileName();
            var content = "<data><context>LoadCell</context><key>LC-112233</key><parameters>XP0361 \"LC-112233\"\nM01 1</parameters></data>";
            File.WriteAllText(file, _h.Resolve<IArmService>().Encrypt(content) + Environment.NewLine);
            activity.FileName = file;
            activity.Proceed();
            Assert.Equal(LoadCellDataState.Loading, activity.State);
            activity.Proceed();
            await WaitForAsync(() => activity.State != LoadCellDataState.Loading);

            Assert.Equal(LoadCellDataState.Success, activity.State);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(new[] { "LC-112233" }, _balance.GetSetting("XP0361"));
            Assert.Equal(new[] { "1" }, _balance.GetSetting("M01"));
            Assert.Contains("XP0400", _balance.ReceivedCommands);
            Assert.Contains("PRIRONOR.Lars3.Balance.DropLet.LoadCellData.LoadCellDataActivity", _h.LastRecord);
            File.Delete(file);
        }

        [Fact]
        public async Task DropLetMaintenanceOpensWithCleaningAndEndsWithTheSmartCheckReport()
        {
            var workflow = (MaintenanceDropletExecutable)await _h.RunExecutableAsync("PRIRONOR.Lars3.Balance.DropLet.Workflow.MaintenanceDropletExecutable");

            Assert.IsType<MaintenanceActivity>(_h.Executor.CurrentActivity);
            Assert.Equal(Text.CleaningAndInspectionWorkflowTitle, Assert.Single(workflow.Chapters).Name);
            var upcoming = workflow.UpcomingChapters.ToList();
            // The SmartCheck report is the create-record chapter, after the service data.
            Assert.Equal(upcoming.IndexOf(Text.ServiceDataWorkflowTitle) + 1, upcoming.IndexOf(_h.Resolve<IActivityFactory>().GetActivityDisplayName(typeof(PRIRONOR.Lars3.Balance.DropLet.CreateSmartCheckReport.CreateSmartCheckReportActivity))));
        }

        [Fact]
        public async Task DropLetFirmwareUpdaterReadsTheHardwareIdThenWaitsForTheBootMonitor()
        {
            var updater = _h.Resolve<IFirmwareUpdater>();
            Assert.IsType<PRIRONOR.Lars3.Balance.DropLet.FirmwareUpdate.FirmwareUpdater>(updater);

            await updater.ProceedAsync(CancellationToken.None);

            Assert.Equal(FirmwareUpdaterState.IdentificationRequested, updater.State);
            Assert.False(string.IsNullOrEmpty(updater.Identification));
            Assert.Contains("XP3101", _balance.ReceivedCommands);
        }
    }

    /// <summary>The DropLet balance as a bridge with a terminal.</summary>
    [Collection(SicsBalanceCollection.Name)]
    public class DropLetModularTests : SicsBalanceTestBase
    {
        private const string Model = "DropLet";
        public override Task InitializeAsync() =>
            StartConnectedAsync(new SimulatedBalanceSettings { Model = Model, Modular = true });

        [Fact]
        public async Task SerialNumberIsWrittenInServiceModeAndTheBalanceRestarted()
        {
            var activity = (PRIRONOR.Lars3.Balance.DropLet.Inspection.SerialNumberActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DropLet.Inspection.SerialNumberActivity");
            var viewModel = ViewModel<PRIRONOR.Lars3.Balance.DropLet.Inspection.SerialNumberActivityViewModel>(activity);
            await ProgramHarness.ActivatedAsync(activity);
            viewModel.MainSerialNumber = "B 123";
            Assert.False(viewModel.ProceedCommand.CanExecute());
            viewModel.MainSerialNumber = "DL30059988";
            viewModel.TerminalSerialNumber = "TDL3005998";
            Assert.True(viewModel.ProceedCommand.CanExecute());
            // While the balance switches to service mode the screen offers no Proceed (which in Error ends the job unwritten).
            var offeredWhileWriting = false;
            activity.PropertyChanged += (s, e) => offeredWhileWriting |= activity.State != SerialNumberState.Finished && viewModel.ProceedCommand.CanExecute();
            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.False(offeredWhileWriting);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal("DL30059988", _balance.Settings.SerialNumber);
            Assert.Equal("TDL3005998", _balance.Settings.TerminalSerialNumber);
            Assert.Contains("TDL3005998", _h.LastRecord);
            Assert.Contains("XP0600 1", _balance.ReceivedCommands);
            Assert.Contains("XP0400", _balance.ReceivedCommands);
        }
    }

    /// <summary>
    /// The DropLet adjustment and tests with a 100 g weight: the balance of the DSM weighs in grams.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class DropLetSpecifiedTests : SicsBalanceTestBase
    {
        private const string Model = "DropLet";
        public override Task InitializeAsync() =>
            StartConnectedAsync(new SimulatedBalanceSettings { Model = Model, SensitivityErrorPpm = 25m }, Specifications());

        [Fact]
        public async Task DropLetSensitivityTestStopsWhenTheBalanceDoesNotWeighInKilograms()
        {
            var activity = (ExternalSensitivityDropletTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DropLet.Test.Sensitivity.External.ExternalSensitivityDropletTestActivity");
            Assert.Equal(PRIRONOR.Lars3.Balance.ErrorState.UnitNotSetToKilogram, activity.ErrorState);
            Assert.Equal(SensitivityState.Error, activity.State);
        }

        [Fact]
        public async Task DropLetRepeatabilityTestStopsWhenTheBalanceDoesNotWeighInKilograms()
        {
            var activity = (ExternalRepeatabilityDropletTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DropLet.Test.Repeatability.External.ExternalRepeatabilityDropletTestActivity");
            Assert.Equal(PRIRONOR.Lars3.Balance.ErrorState.UnitNotSetToKilogram, activity.ErrorState);
            Assert.Equal(RepeatabilityState.Error, activity.State);
        }

        [Fact]
        public async Task DropLetServiceAdjustmentSwitchesToServiceModeAndAdjustsWithTheReferenceWeight()
        {
            var activity = (ExternalServiceSensitivityDropletAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DropLet.Adjustment.Sensitivity.ExternalServiceSensitivity.ExternalServiceSensitivityDropletAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var run = activity.StartAsync();
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.ReadyToFinish, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(1, _balance.Mode);
            Assert.Contains(_balance.ReceivedCommands, c => c.StartsWith("XP0624 100"));
            activity.Finish();
            await run;
            Assert.Contains("ExternalServiceSensitivityDropletAdjustmentActivity", _h.LastRecord);
        }
    }

    /// <summary>
    /// The DropLet tests with a 100 g weight on a balance the DSM lists in kilograms, as these tests
    /// require; the balance reports its weights in kilograms (M21).
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class DropLetKilogramTests : SicsBalanceTestBase
    {
        public override async Task InitializeAsync()
        {
            var settings = new SimulatedBalanceSettings { Model = "DropLet", SensitivityErrorPpm = 25m };
            settings.FactoryTables.RemoveAll(t => t.Code == "M21");
            settings.FactoryTables.Add(new IndexedSetting("M21", 1, new[] { "0", "1" }, new[] { "1", "1" }));
            Serve(settings);
            _h = new ProgramHarness();
            AddBalance(Specifications()).WeighingData = new DeviceConfigurationWeighing { Capacity1 = 0.22m, D1 = 0.0000001m, UnitOfMeasure = "kg" };
            await _h.StartAsync();
            await ConnectAsync();
        }

        /// <summary>
        /// Proceeds through the view model as the operator does, once per state that offers it: the
        /// 100 g weight goes on when the test asks for it and off when it asks to unload.
        /// </summary>
        private async Task OperateAsync(Func<string> state, DelegateCommand proceed, string done)
        {
            string answered = null;
            await WaitForAsync(() =>
            {
                var now = state();
                if (now == answered) return now == done;
                answered = now;
                if (now.Contains("Unload")) _balance.Load = 0m;
                else if (now.StartsWith("AwaitingLoad") && !now.Contains("Stability") || now == "AwaitingTestWeightLoad") _balance.Load = 100m;
                if (now != done && proceed.CanExecute()) proceed.Execute();
                else if (now != done) answered = null;
                return now == done;
            }, done, 60);
        }

        /// <summary>Waits until the finished test wrote its record.</summary>
        private Task WaitForRecordAsync(string job)
        {
            var records = (PRIRONOR.Lars3.Core.Record.RecordService)_h.Resolve<PRIRONOR.Lars3.Record.IRecordService>();
            return WaitForAsync(() => records.LastRecordFile != null && _h.LastRecord.Contains(job), "recorded");
        }

        [Fact]
        public async Task DropLetSensitivityTestWeighsTheWeightInKilogramsAndFindsTheSensitivityError()
        {
            var activity = (ExternalSensitivityDropletTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DropLet.Test.Sensitivity.External.ExternalSensitivityDropletTestActivity");
            var viewModel = (ExternalSensitivityDropletTestActivityViewModel)new ViewModelLocator(_h.Core).ResolveViewModel(activity);
            await ProgramHarness.ActivatedAsync(activity);
            Assert.Equal(PRIRONOR.Lars3.Balance.ErrorState.NoError, activity.ErrorState);
            await OperateAsync(() => activity.State.ToString(), viewModel.ProceedCommand, "ReadyToFinish");

            // 100 g read with the sensitivity error of +25 ppm: 2.5 mg off, over the 0.5 mg tolerance.
            Assert.Equal(0.0025m, activity.SensitivityTestResult.Deviation.Gram);
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == SensitivityState.Finished, "finished");
            await WaitForRecordAsync("ExternalSensitivityDropletTestActivity");
            Assert.Equal(ExecutorResult.Failed, activity.Result);
        }

        [Fact]
        public async Task DropLetRepeatabilityTestWeighsTheSeriesInKilograms()
        {
            var activity = (ExternalRepeatabilityDropletTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DropLet.Test.Repeatability.External.ExternalRepeatabilityDropletTestActivity");
            var viewModel = (ExternalRepeatabilityDropletTestActivityViewModel)new ViewModelLocator(_h.Core).ResolveViewModel(activity);
            await ProgramHarness.ActivatedAsync(activity);
            Assert.Equal(PRIRONOR.Lars3.Balance.ErrorState.NoError, activity.ErrorState);
            await OperateAsync(() => activity.State.ToString(), viewModel.ProceedCommand, "ReadyToFinish");

            Assert.Equal(3, activity.RepeatTestResult.NumberOfTestMeasurementsFinished);
            Assert.Equal(0m, activity.RepeatTestResult.StandardDeviation.Gram);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            viewModel.ProceedCommand.Execute();
            await WaitForRecordAsync("ExternalRepeatabilityDropletTestActivity");
        }
    }

    /// <summary>
    /// An approved DropLet: the DSM lists the model, the balance reports it as approved (/A), so the
    /// user adjustment is not offered.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class DropLetApprovedTests : SicsBalanceTestBase
    {
        public override async Task InitializeAsync()
        {
            Serve(new SimulatedBalanceSettings { Model = "DropLet/A" });
            _h = new ProgramHarness();
            var device = _h.AddDevice("DropLet", _balance.Settings.SerialNumber, "Balance");
            device.WeighingData = new DeviceConfigurationWeighing { Capacity1 = 220m, D1 = 0.0001m, UnitOfMeasure = "g" };
            _h.Dsm.AddModelWeighingConfiguration("DropLet", "", Specifications());
            await _h.StartAsync();
            await ConnectAsync();
            // The model the balance reports differs from the DSM's: the technician confirms the device.
            await _h.Core.ConfirmDeviceIdentification(device);
            await _h.WaitIdleAsync();
        }

        [Fact]
        public async Task ExternalUserAdjustmentOfTheApprovedModelFinishesWithoutAdjusting()
        {
            var activity = (PRIRONOR.Lars3.Balance.DropLet.Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DropLet.Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustmentActivity");
            var viewModel = (PRIRONOR.Lars3.Balance.DropLet.Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustmentActivityViewModel)new ViewModelLocator(_h.Core).ResolveViewModel(activity);
            await ProgramHarness.ActivatedAsync(activity);
            Assert.Equal(SensitivityAdjustmentState.Finished, activity.State);
            var completed = 0;
            activity.Completed += (s, e) => completed++;

            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();

            Assert.Equal(1, completed);
            Assert.Equal(SensitivityAdjustmentState.WrongModel, activity.State);
            Assert.Equal(ExecutorResult.NotAvailable, activity.Result);
            Assert.False(viewModel.ProceedCommand.CanExecute());
            Assert.DoesNotContain(_balance.ReceivedCommands, c => c.StartsWith("C"));
        }
    }
}
