using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.DropLet
{
    /// <summary>
    /// The DropLet jobs that talk to the balance: the core connects over the LAN SICS connector
    /// to a simulated balance loaded from the DropLet device info.
    /// </summary>
    public class DropLetConnectedTests : SicsBalanceTestBase
    {
        private const string Model = "DropLet-Test";
        public override Task InitializeAsync() =>
            StartConnectedAsync(new SimulatedBalanceSettings { Model = Model }, null, DeviceInfo("DropLet", Model));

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
    public class DropLetModularTests : SicsBalanceTestBase
    {
        private const string Model = "DropLet-Test";
        public override Task InitializeAsync() =>
            StartConnectedAsync(new SimulatedBalanceSettings { Model = Model, Modular = true }, null, DeviceInfo("DropLet", Model));

        [Fact]
        public async Task SerialNumberIsWrittenInServiceModeAndTheBalanceRestarted()
        {
            var activity = (PRIRONOR.Lars3.Balance.DropLet.Inspection.SerialNumberActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DropLet.Inspection.SerialNumberActivity");
            Assert.Throws<ArgumentException>(() => activity.MainSerialNumber = "B 123");
            activity.MainSerialNumber = "B987654321";
            activity.TerminalSerialNumber = "T987654321";
            activity.State = PRIRONOR.Lars3.Balance.BaseClasses.Inspection.SerialNumberState.Editing;
            await activity.Proceed();

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal("B987654321", _balance.Settings.SerialNumber);
            Assert.Equal("T987654321", _balance.Settings.TerminalSerialNumber);
            Assert.Contains("XP0600 1", _balance.ReceivedCommands);
            Assert.Contains("XP0400", _balance.ReceivedCommands);
        }
    }

    /// <summary>
    /// The DropLet adjustment and tests with a 100 g weight: the balance of the DSM weighs in grams.
    /// </summary>
    public class DropLetSpecifiedTests : SicsBalanceTestBase
    {
        private const string Model = "DropLet-Test";
        public override Task InitializeAsync() =>
            StartConnectedAsync(new SimulatedBalanceSettings { Model = Model, SensitivityErrorPpm = 25m }, Specifications(), DeviceInfo("DropLet", Model));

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
}
