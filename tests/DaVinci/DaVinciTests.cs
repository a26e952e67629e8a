using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.DaVinci;
using PRIRONOR.Lars3.Balance.Report.SettingsReport;
using PRIRONOR.Lars3.Balance.Diagnostics.Hoover;
using PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Sensitivity.InternalUserSensitivity;
using PRIRONOR.Lars3.Balance.DaVinci.Quantos;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Hoover;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.DaVinci
{
    /// <summary>
    /// The DaVinci jobs (part 006) through the program: the core loads the DaVinci device info and
    /// connects over the LAN SICS connector to a simulated balance with a Quantos dosing unit.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class DaVinciTests : SicsBalanceTestBase
    {
        private const string Model = "DaVinci";
        public override async Task InitializeAsync()
        {
            var settings = new SimulatedBalanceSettings { Model = Model };
            // XM1104: serial number per Quantos device id (6 = dosing unit).
            settings.FactoryTables.Add(new IndexedSetting("XM1104", 1, new[] { "6", "Q3-4711" }));
            // Quantos motors: lift (XM0058), head pin (XM0052), changer (XM0055) moves; XM0041 positions
            // (device, position) and XM1092 extents (the third value) of lift 5 and changer 8.
            foreach (var move in new[] { "XM0058", "XM0052", "XM0055" })
                settings.FactorySettings[move] = new[] { "0" };
            settings.FactoryTables.Add(new IndexedSetting("XM0041", 1, new[] { "5", "2.0" }));
            settings.FactoryTables.Add(new IndexedSetting("XM1092", 1, new[] { "5", "0", "50.0", "0", "0" }, new[] { "8", "0", "62", "0", "0" }));
            await StartConnectedAsync(settings, Specifications());
        }

        [Fact]
        public async Task QuantosSerialNumberIsReadEditedAndWrittenBack()
        {
            Assert.Equal(CoreState.Connected, _h.Core.CoreState);
            var activity = (QuantosSerialNumberActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.QuantosSerialNumberActivity");
            Assert.Equal("Q3-4711", activity.CurrentQ3SerialNumber);
            Assert.False(activity.HasSampleChanger);
            Assert.False(activity.HasUnsavedData);

            activity.NewQ3SerialNumber = "Q3-0815";
            Assert.True(activity.HasUnsavedData);
            Assert.Throws<ArgumentException>(() => activity.NewQ3SerialNumber = "TOO-LONG-SERIAL");
            activity.NewQ3SerialNumber = "Q3-0815";
            await activity.Proceed();
            await _h.WaitIdleAsync();

            Assert.Equal(QuantosSerialNumberActivity.QuantosSetSerialNumberState.FinishedState, activity.ActQuantosSetSerialNumberState);
            Assert.Equal(new[] { "6", "Q3-0815" }, _balance.GetTable("XM1104").Single());
            Assert.Contains("Q3-0815", _h.LastRecord);
        }

        [Fact]
        public async Task DosingLiftTestHomesTheMotorsThenMovesTheLiftToDosePosition()
        {
            var activity = (DosingLiftTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.DosingLiftTestActivity");
            // The executor homes the motors once the activity is shown: lift to 0, head unlocked.
            await WaitForAsync(() => _balance.ReceivedCommands.Contains("XM0052 0"), "homed");
            Assert.Equal(new[] { "XM0058 0", "XM0052 0" }, _balance.ReceivedCommands.Where(c => c.StartsWith("XM005")));

            // Through its screen: the lift to the dose position, then the result checked and Finish.
            var screen = ViewModel<DosingLiftTestActivityViewModel>(activity);
            screen.MoveLiftToDosePosCommand.Execute();
            await WaitForAsync(() => _balance.GetSetting("XM0058")[0] == "3" && screen.DosingLiftMovingState == DosingLiftMovingState.Ready, "at dose position");

            Assert.Equal(new[] { "XM0058 2", "XM0058 3" }, _balance.ReceivedCommands.Where(c => c.StartsWith("XM005")).Skip(2));
            screen.CheckAllCommand.Execute(screen.ChecklistOptions.Single(o => o.RelatedResult == ExecutorResult.Passed));
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Contains("PRIRONOR.Lars3.Balance.DaVinci.Quantos.DosingLiftTestActivity", _h.LastRecord);
        }

        [Fact]
        public async Task TransportPreparationLocksTheHeadAndLowersTheLift18mmThenRecords()
        {
            var activity = (TransportPreparationActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.TransportPreparationActivity");
            // The executor homes the motors once the activity is shown.
            await ProgramHarness.ActivatedAsync(activity);
            Assert.Equal(DosingLiftState.ReadyState, activity.DosingLiftState);

            await activity.Proceed();
            Assert.Equal(DosingLiftState.ReadyToFinishState, activity.DosingLiftState);
            Assert.Equal(new[] { "1" }, _balance.GetSetting("XM0052"));
            // 2.0 mm now, 18 mm further: 20 mm, within the extent of 50 mm less 0.5.
            var lift = _balance.GetTable("XM0041").Single(r => r[0] == "5");
            Assert.Equal(20m, decimal.Parse(lift[1], System.Globalization.CultureInfo.InvariantCulture));

            await activity.Proceed();
            await _h.WaitIdleAsync();
            Assert.Equal(DosingLiftState.FinishedState, activity.DosingLiftState);
            Assert.Contains("PRIRONOR.Lars3.Balance.DaVinci.Quantos.TransportPreparationActivity", _h.LastRecord);
        }

        /// <summary>On a German Windows the lift readings "2.0" and "50.0" still mean 2 mm and 50 mm.</summary>
        [Fact]
        public async Task TransportPreparationReadsTheLiftPositionsAlsoUnderAGermanCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var activity = (TransportPreparationActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.TransportPreparationActivity");
                await ProgramHarness.ActivatedAsync(activity);

                await activity.Proceed();

                var lift = _balance.GetTable("XM0041").Single(r => r[0] == "5");
                Assert.Equal(20m, decimal.Parse(lift[1], CultureInfo.InvariantCulture));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>Motors that cannot be homed show the device's error, and Close ends the job.</summary>
        [Fact]
        public async Task TransportPreparationWithMotorsThatCannotMoveClosesOnProceed()
        {
            // A Quantos that knows no lift (XM0058) and head pin (XM0052) moves.
            await DisposeAsync();
            await StartConnectedAsync(new SimulatedBalanceSettings { Model = Model }, Specifications());
            var activity = (TransportPreparationActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.TransportPreparationActivity");
            await WaitForAsync(() => activity.DosingLiftState == DosingLiftState.ErrorState, "error shown");
            var screen = ViewModel<TransportPreparationActivityViewModel>(activity);
            Assert.Equal(PRIRONOR.Lars3.Properties.Text.Close, screen.ProceedLabel);

            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Equal(ExecutorResult.Canceled, activity.Result);
        }

        [Fact]
        public async Task SampleChangerMotorTestTurnsToPosition30AndPassesWithin18Seconds()
        {
            var activity = (SampleChangerTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.SampleChangerTestActivity");

            await activity.MotorTest();

            Assert.Equal(MovingState.TestOkay, activity.MovingState);
            Assert.Equal(new[] { "0" }, _balance.GetSetting("XM0055"));
            // Extent 62 in 31 steps: position 30 is 30 * 2 - 1 = 59 mm.
            var changer = _balance.GetTable("XM0041").Single(r => r[0] == "8");
            Assert.Equal(59m, decimal.Parse(changer[1], System.Globalization.CultureInfo.InvariantCulture));
            activity.ElapsedMovingTime = 12;
            var item = activity.Checklist.Single(i => i.Identifier == "PerformTheMotorTest");
            Assert.Equal(ExecutorResult.Passed, item.Options.Single(o => o.IsChecked).RelatedResult);
        }

        [Fact]
        public async Task InternalUserAdjustmentReadsTheBuiltInWeightsThenAdjustsWithC3()
        {
            var activity = (InternalUserSensitivityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Sensitivity.InternalUserSensitivity.InternalUserSensitivityAdjustmentActivity");
            Assert.False(activity.IsApproved);
            await ProgramHarness.ActivatedAsync(activity);
            // Through its screen (the 003 one): Start, then Finish once adjusted.
            var screen = ViewModel<PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalUserSensitivity.InternalUserSensitivityAdjustmentActivityViewModel>(activity);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.ReadyToFinish && screen.Result != ExecutorResult.NotAvailable);

            Assert.Equal(ExecutorResult.Passed, screen.Result);
            var commands = _balance.ReceivedCommands.ToList();
            var c3 = commands.FindIndex(c => c.StartsWith("C3"));
            Assert.InRange(commands.FindIndex(c => c.StartsWith("XP0327")), 0, c3 - 1);
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            // The record is written after Finish released the run.
            var records = (PRIRONOR.Lars3.Core.Record.RecordService)_h.Resolve<PRIRONOR.Lars3.Record.IRecordService>();
            await WaitForAsync(() => records.LastRecordFile != null);
            Assert.Contains("PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Sensitivity.InternalUserSensitivity.InternalUserSensitivityAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task StandardAdjustmentAdjustsWithTheReferenceWeightAndFinishesWithItsRecord()
        {
            const string job = "PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Standard.StandardAdjustmentActivity";
            var activity = (PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Standard.StandardAdjustmentActivity)await _h.RunActivityAsync(job);
            var completed = 0;
            activity.Completed += (s, e) => completed++;
            await ProgramHarness.ActivatedAsync(activity);
            // Through its screen: Start, Repeat (which records the first round), Start again, Finish.
            var screen = ViewModel<PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Standard.StandardAdjustmentActivityViewModel>(activity);
            var records = (PRIRONOR.Lars3.Core.Record.RecordService)_h.Resolve<PRIRONOR.Lars3.Record.IRecordService>();
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == StandardAdjustmentState.ReadyToFinish, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, screen.Result);
            Assert.Contains(_balance.ReceivedCommands, c => c.StartsWith("XP0603 "));
            var before = records.LastRecordFile;
            Assert.True(screen.RepeatCommand.CanExecute());
            screen.RepeatCommand.Execute();
            await WaitForAsync(() => records.LastRecordFile != before && _h.LastRecord.Contains(job), "first round recorded");
            var first = records.LastRecordFile;
            Assert.True(screen.ProceedCommand.CanExecute());
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == StandardAdjustmentState.ReadyToFinish, "adjusted again", 30);
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Equal(StandardAdjustmentState.Finished, activity.State);
            Assert.Equal(1, completed);
            Assert.NotEqual(first, records.LastRecordFile);
            Assert.Contains(job, _h.LastRecord);
        }

        [Fact]
        public async Task HooverRunStreamsFramesIntoItsDataFileAndGivesTheBalanceBack()
        {
            var folder = Path.Combine(Path.GetTempPath(), "hoover-" + Guid.NewGuid().ToString("N"));
            var hoover = new HooverCore(new HooverSicsManager(_h.Core)) { RAndDHooverMode = true };
            Assert.Equal(7, (await hoover.GetHooverParamsFromBalanceAsync(CancellationToken.None)).Count);
            // Research mode: 1 s on the pan, 1 s off, once, then 1 s off again.
            var settings = new HooverSettings { HooverModeValue = HooverMode.WeightDriftOnPan, WeightOnPanTime = 1, WeightOffPanTime = 1, Repetitions = 1, Channels = 7, DataFolder = folder };
            await hoover.ExecuteAsync(settings, CancellationToken.None);

            Assert.Equal(HooverActivityState.Finished, hoover.State);
            Assert.Equal(ExecutorResult.Passed, hoover.Result);
            var commands = _balance.ReceivedCommands.ToList();
            Assert.Contains("XM0002 7", commands);
            Assert.Contains("XP0328 3", commands);
            Assert.Contains("XP0304", commands);
            Assert.True(commands.IndexOf("XM0003") > commands.IndexOf("XM0002 7"));
            var file = File.ReadAllBytes(Directory.GetFiles(folder).Single());
            var text = System.Text.Encoding.ASCII.GetString(file);
            Assert.Contains("SamplesPerSecond:", text);
            // 20 frames of 3 channels (11 bytes each) follow the header.
            Assert.True(file.Length - (text.IndexOf("DataV7:\r\n") + 9) >= 20 * 11);
            // The balance's own connection works again.
            Assert.Equal(_balance.Settings.SerialNumber, await new SingleStringReadCommand(new SicsClient(_h.Core), "I4").ExecuteAsync(CancellationToken.None));
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task HooverRunWithoutConnectionFailsWithConnectionError()
        {
            await _h.Core.DisconnectAsync(CancellationToken.None);
            var folder = Path.Combine(Path.GetTempPath(), "hoover-" + Guid.NewGuid().ToString("N"));
            var hoover = new HooverCore(new HooverSicsManager(_h.Core));

            await Assert.ThrowsAsync<InvalidOperationException>(() => hoover.ExecuteAsync(new HooverSettings { DataFolder = folder }, CancellationToken.None));

            Assert.Equal(ExecutorResult.Failed, hoover.Result);
            Assert.Equal(PRIRONOR.Lars3.Balance.EErrorType.ConnectionFailed, hoover.ErrorType());
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task SettingsReportReadsTheAsFoundValuesFromTheExportedFileOfThisBalance()
        {
            _h.User.Grant(DSM.Arm.V1.ServiceTools.DaVinci, "ApplicationSettings/Application/View1/ServiceDocument111");
            var activity = (PRIRONOR.Lars3.Balance.DaVinci.Report.SettingsReport.WeighingSettingsReportActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Report.SettingsReport.WeighingSettingsReportActivity");
            Assert.Equal(BalanceSettingsReportState.Initializing, activity.State);

            // The file the balance exported: its bridge serial number must be the balance's.
            var header = new SettingsGroup { Key = "BalanceInfoHeader" };
            header.Items.Add(new SettingsItem { Key = "BridgeSerialNumber", Value = _balance.Settings.SerialNumber });
            header.Items.Add(new SettingsItem { Key = "BalanceSoftwareVersion", Value = "2.10" });
            var file = Path.GetTempFileName();
            using (var stream = File.Create(file))
                new System.Xml.Serialization.XmlSerializer(typeof(SettingsReport)).Serialize(stream, new SettingsReport { Groups = { header } });
            activity.AsFoundFileName = file;

            Assert.Equal(BalanceSettingsReportState.AsFoundReportOk, activity.State);
            Assert.Contains(activity.Report.Groups, g => g.Key == "BalanceInfoHeader");
            File.Delete(file);
        }
    }
}
