using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.LevelSensor;
using PRIRONOR.Lars3.Balance.DirectConnect;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LeastSquare;
using PRIRONOR.Lars3.Balance.ToleranceProfile;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.DirectConnect.v1;
using PRIRONOR.Lars3.DirectConnect.v2;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Balance.MoreJobs
{
    /// <summary>
    /// The checklist, inspection-data, temperature, level sensor, tolerance profile and least-squares
    /// linearization jobs of the laboratory balance (part 003) through the program, connected over
    /// LAN SICS to a simulated XPR205.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class MoreJobsTests : SicsBalanceTestBase
    {
        private const string Ns = "PRIRONOR.Lars3.Balance.";

        public override Task InitializeAsync()
        {
            // A firmware that answers the allowed weighing modes, environments and value releases
            // with the set one too, as the tolerance profile job reads them.
            var settings = new SimulatedBalanceSettings { Modular = true };
            foreach (var code in new[] { "XP0348", "XP0371", "XP0372" })
                settings.FactorySettings[code] = new[] { "31", "0" };
            return StartConnectedAsync(settings, Specifications());
        }

        [Fact]
        public async Task CleaningWithWeightChamberAnsweredDoneIsRecorded()
        {
            var checklist = (ChecklistActivity)await _h.RunActivityAsync(Ns + "Checklist.Cleaning.CleaningWithWeightChamberActivity");
            Assert.Equal(9, checklist.Checklist.Count());
            foreach (var item in checklist.Checklist)
                item.Options.First(o => o.RelatedResult == ExecutorResult.Passed).IsChecked = true;
            Assert.Equal(ChecklistActivityState.ReadyToFinish, checklist.State);

            await checklist.Finish();

            Assert.Equal(ExecutorResult.Passed, checklist.Result);
            Assert.Contains("Balance:CleanInternalWeight", _h.LastRecord);
        }

        [Fact]
        public async Task FinalStepsSwitchesTheBalanceToUserModeAndDisconnects()
        {
            await _h.Resolve<IBalance>().SetBalanceModeAsync(BalanceMode.Service, default, true);
            await _h.WaitIdleAsync();
            Assert.Equal(1, _balance.Mode);

            var checklist = (ChecklistActivity)await _h.RunActivityAsync(Ns + "Checklist.FinalSteps.FinalStepsActivity");
            await WaitForAsync(() => _h.Core.CoreState == CoreState.Disconnected, "disconnected");

            Assert.Equal(0, _balance.Mode);
            Assert.Equal(8, checklist.Checklist.Count());
            await checklist.Finish();
            Assert.Equal(ChecklistActivityState.Finished, checklist.State);
        }

        [Fact]
        public async Task ServiceTechnicianActivityWritesTheShortenedNameIntoTheBalance()
        {
            var activity = (ServiceTechnicianActivity)await _h.RunActivityAsync(Ns + "Inspection.ServiceTechnicianActivity");
            var viewModel = ViewModel<ServiceTechnicianActivityViewModel>(activity);
            Assert.Equal(_h.User.DisplayName, viewModel.ServiceTechnicianName);
            Assert.False(activity.HasUnsavedData);
            viewModel.ServiceTechnicianName = "Maximilian Alexander Musterfrau";

            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal("Maximilian Alexan...", await _h.Resolve<IBalanceMaintenanceInfo>().GetServiceTechnicianName(default));
            Assert.Contains("Maximilian Alexan...", _h.LastRecord);
        }

        [Fact]
        public async Task NextBatteryChangeActivityWritesTheChosenDateIntoTheBalance()
        {
            var activity = (NextBatteryChangeActivity)await _h.RunActivityAsync(Ns + "Inspection.NextBatteryChangeActivity");
            Assert.Equal(DateTime.Today.AddYears(5), activity.NewBatteryChangeDate);
            Assert.False(activity.HasUnsavedData);
            Assert.Throws<ArgumentException>(() => activity.NewBatteryChangeDate = DateTime.Today.AddDays(-1));
            var date = DateTime.Today.AddYears(2);
            activity.NewBatteryChangeDate = date;

            await activity.Finish();

            Assert.Equal(NextBatteryChangeState.Finished, activity.State);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(date, await _h.Resolve<IBalanceMaintenanceInfo>().GetNextBatteryChangeDate(default));
            Assert.Contains(date.ToShortDateString(), _h.LastRecord);
        }

        [Fact]
        public async Task TemperatureActivityReadsTheLoadCellTemperature()
        {
            _balance.Settings.Temperature = 23.25m;
            var activity = (TemperatureActivity)await _h.RunActivityAsync(Ns + "Inspection.TemperatureActivity");
            var viewModel = ViewModel<TemperatureActivityViewModel>(activity);

            Assert.Equal(23.25m, activity.TemperatureOne);
            Assert.Equal($"{23.25m:0.00} °C", viewModel.Temperature);
            Assert.Null(activity.Drift);
            Assert.Contains("XP0126", _balance.ReceivedCommands);
            viewModel.FinishCommand.Execute();
            await CompletedAsync(activity);
        }

        /// <summary>
        /// Runs the level sensor adjustment through its steps to the leveled instrument, answers
        /// the checklist and finishes.
        /// </summary>
        private async Task AdjustLevelSensorAsync(LevelSensorAdjustmentBaseActivity activity)
        {
            await WaitForAsync(() => activity.State == LevelSensorAdjustmentState.AwaitingStart, "service mode");
            Assert.Equal(1, _balance.Mode);
            await activity.Proceed();
            Assert.Equal(LevelSensorAdjustmentState.AwaitingInclineInstrument, activity.State);
            await activity.Proceed();
            Assert.Equal(LevelSensorAdjustmentState.AwaitingLevelInstrument, activity.State);
            await activity.Proceed();
            Assert.Equal(LevelSensorAdjustmentState.InstrumentInclinationAdjusted, activity.State);

            var reading = activity.StartPostAdjustmentAsync();
            await WaitForAsync(() => activity.State == LevelSensorAdjustmentState.InstrumentLeveled, "leveled");
            activity.Checklist.Single().Options.First(o => o.RelatedResult == ExecutorResult.Passed).IsChecked = true;
            while (activity.State != LevelSensorAdjustmentState.Finished)
                await activity.Proceed();
            await reading;

            Assert.Contains("XP2301 1", _balance.ReceivedCommands);
            Assert.Contains("XP2301 3", _balance.ReceivedCommands);
            Assert.Contains("Balance:LevelSensorAdjustmentResult", _h.LastRecord);
        }

        [Fact]
        public async Task LevelSensorAdjustmentRunsTheInclinometerSteps()
        {
            var activity = (LevelSensorAdjustmentBaseActivity)await _h.RunActivityAsync(Ns + "Adjustment.LevelSensor.LevelSensorAdjustmentActivity");
            await AdjustLevelSensorAsync(activity);
        }

        [Fact]
        public async Task LevelSensorAdjustmentWithDraftShieldOpensTheDoors()
        {
            var activity = (LevelSensorAdjustmentBaseActivity)await _h.RunActivityAsync(Ns + "Adjustment.LevelSensor.WithDraftShield.LevelSensorAdjustmentWithDraftShieldActivity");
            await WaitForAsync(() => _balance.GetSetting("WS")[0] == "4", "both side doors open");
            await AdjustLevelSensorAsync(activity);
        }

        [Fact]
        public async Task ToleranceProfileActivitySavesANewProfileIntoTheBalance()
        {
            var activity = (ToleranceProfileActivity)await _h.RunActivityAsync(Ns + "ToleranceProfile.ToleranceProfileActivity");
            var screen = ViewModel<ToleranceProfileActivityViewModel>(activity);
            await WaitForAsync(() => screen.State == ToleranceProfileState.AwaitingToleranceProfileSelectionConfirmation, "profiles read");
            var before = _balance.ToleranceProfiles.Count;
            Assert.Equal(before, activity.ToleranceProfiles.Count);
            // A new profile, without calibration, in grams, set as default; Next through the steps saves it.
            screen.NewToleranceProfileCommand.Execute();
            screen.SelectedToleranceProfile.NewToleranceProfileName = "Quality";
            screen.SelectedUnits.Add(Unit.Gram);
            screen.WeighingSetting.EnvironmentMode = EnvironmentMode.Stable;
            activity.ActIsDefault = true;
            while (screen.State != ToleranceProfileState.WaitForFinish)
            {
                var step = screen.State;
                screen.ProceedCommand.Execute();
                await WaitForAsync(() => screen.State != step, "after " + step);
            }

            Assert.Equal(before + 1, _balance.ToleranceProfiles.Count);
            var row = _balance.ToleranceProfiles.Single(p => p[1] == "Quality");
            Assert.Equal(new[] { "Quality", "0", "1" }, row.Skip(1).Take(3));
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Contains("Quality", _h.LastRecord);
            // The record tells the default flag and the weighing settings written.
            Assert.Contains("\"Balance:IsDefault\" Value=\"True\"", _h.LastRecord);
            Assert.Contains("\"Balance:Environment\" Value=\"Stable\"", _h.LastRecord);
        }

        /// <summary>
        /// DirectConnect on the levelled XPR205 of full readability (P1): its checks pass, the
        /// service starts and answers the calibration program (device, test load and electrical
        /// configuration, a test order whose results are the weights read for it, a refused second
        /// order, a discarded order), and the record lists the requests.
        /// </summary>
        [Fact]
        public async Task DirectConnectVerifiesTheLevelledBalanceAndAnswersTheCalibrationProgram()
        {
            var activity = (DirectConnectMiraCalActivity)await _h.RunActivityAsync(Ns + "DirectConnect.DirectConnectMiraCalActivity");
            var viewModel = ViewModel<DirectConnectMiraCalActivityViewModel>(activity);
            await WaitForAsync(() => activity.State == DirectConnectMiraCalState.AwaitingServiceStart, "verified");
            Assert.Equal(VerifyStatus.Pass, viewModel.LevelStatus);
            Assert.Equal(VerifyStatus.Pass, viewModel.ReadabilityStatus);
            viewModel.ProceedCommand.Execute();
            var server = (DirectConnectServerV2)_h.Resolve<IDirectConnectServerV2>();
            await WaitForAsync(() => server.Service != null, "service started");
            Assert.Equal(DirectConnectMiraCalState.ServiceStarted, activity.State);
            var device = await server.CallAsync(s => s.GetConnectedDeviceObject());
            Assert.Equal(_balance.Settings.SerialNumber, device.SerialNumber);
            var loads = await server.CallAsync(s => s.GetTestLoadConfiguration(new MiracalConfigParam { DeviceHashcode = device.DeviceHashcode }));
            Assert.Equal(device.DeviceHashcode, loads.Header.DeviceHashcode);
            var configuration = XElement.Load(loads.DataStream);
            Assert.Equal(220m, (decimal)configuration.Element("MaxCapacity"));
            Assert.Equal("g", (string)configuration.Element("MaxCapacity").Attribute("Unit"));
            Assert.Equal("P1", (string)configuration.Element("Readability"));
            Assert.Equal(0, (await server.CallAsync(s => s.GetElectricalConfiguration(new MiracalConfigParam()))).DataStream.Length);

            Func<TestOrderMessage> order = () => new TestOrderMessage { TestOrderStream = new MemoryStream(Encoding.UTF8.GetBytes(
                "<TestOrder><AWITestOrderResponse><CertificateID>C-17</CertificateID></AWITestOrderResponse></TestOrder>")) };
            Assert.Equal("1351", (await server.CallAsync(s => s.SendTestOrder(order()))).replyObject.StatusCode);
            Assert.Equal("1350", (await Assert.ThrowsAsync<FaultException>(() => server.CallAsync(s => s.SendTestOrder(order())))).Message);
            _balance.Load = 100m;
            var reading = await server.CallAsync(s => s.Ping());
            var results = await server.CallAsync(s => s.GetTestResults(new MiracalTestResultMessageInput { TestOrderID = "C-17" }));
            Assert.Equal(reading.Answer, new StreamReader(results.DataStream).ReadToEnd());
            await server.CallAsync(s => s.SendTestOrder(order()));
            await server.CallAsync(s => s.DiscardTestOrder(new SingleStringParam()));
            await Assert.ThrowsAsync<FaultException>(() => server.CallAsync(s => s.GetTestResults(new MiracalTestResultMessageInput { TestOrderID = "C-17" })));

            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);
            foreach (var service in new[] { "Test load configuration", "Electrical configuration", "Order download", "Test results", "Test order cancel" })
                Assert.Contains(service, _h.LastRecord);
        }

        /// <summary>
        /// A Proceed that finds the pan overloaded fails the verification, which passes again once
        /// the load is off; a Proceed that finds the readability just turned to P2 warns of it. A
        /// later Proceed still starts the service.
        /// </summary>
        [Fact]
        public async Task DirectConnectStartsTheServiceAfterAFailedVerificationAndAReadabilityWarning()
        {
            var activity = (DirectConnectMiraCalActivity)await _h.RunActivityAsync(Ns + "DirectConnect.DirectConnectMiraCalActivity");
            var viewModel = ViewModel<DirectConnectMiraCalActivityViewModel>(activity);
            await WaitForAsync(() => activity.State == DirectConnectMiraCalState.AwaitingServiceStart, "verified");
            _balance.Load = 300m;
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == DirectConnectMiraCalState.VerificationFailed, "overload found");
            _balance.Load = 0m;
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == DirectConnectMiraCalState.AwaitingServiceStart, "verified again");
            _balance.Handle("M23 1");

            await WaitForAsync(() =>
            {
                if (activity.State == DirectConnectMiraCalState.AwaitingServiceStart) viewModel.ProceedCommand.Execute();
                return activity.State == DirectConnectMiraCalState.ServiceStarted;
            }, "service started");
            Assert.Equal(VerifyStatus.Fail, viewModel.ReadabilityStatus);
            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);
        }

        /// <summary>
        /// A Proceed whose weight cannot be read (the connection drops after the level is read)
        /// fails the verification instead of starting the service with the unit unchecked.
        /// </summary>
        [Fact]
        public async Task DirectConnectFailsTheVerificationWhenTheWeightCannotBeRead()
        {
            await _h.Core.UnloadDeviceAsync(CancellationToken.None);
            _server.Dispose();
            var server = new InspectionData.InspectionDataTests.DroppingServer(_balance);
            _server = server;
            _server.Start();
            await ConnectAsync();
            var activity = (DirectConnectMiraCalActivity)await _h.RunActivityAsync(Ns + "DirectConnect.DirectConnectMiraCalActivity");
            var viewModel = ViewModel<DirectConnectMiraCalActivityViewModel>(activity);
            await WaitForAsync(() => activity.State == DirectConnectMiraCalState.AwaitingServiceStart, "verified");
            server.DropAfter = "I28";

            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State != DirectConnectMiraCalState.AwaitingServiceStart, "verified again");

            Assert.Equal(DirectConnectMiraCalState.VerificationFailed, activity.State);
            Assert.Equal(VerifyStatus.NotAvailable, viewModel.MeasurementUnitStatus);
        }

        /// <summary>
        /// A Proceed after a failed verification, with the balance's connection lost, asks for the
        /// connection.
        /// </summary>
        [Fact]
        public async Task DirectConnectAsksForTheConnectionWhenItIsLostAfterAFailedVerification()
        {
            var activity = (DirectConnectMiraCalActivity)await _h.RunActivityAsync(Ns + "DirectConnect.DirectConnectMiraCalActivity");
            var viewModel = ViewModel<DirectConnectMiraCalActivityViewModel>(activity);
            await WaitForAsync(() => activity.State == DirectConnectMiraCalState.AwaitingServiceStart, "verified");
            _balance.Load = 300m;
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == DirectConnectMiraCalState.VerificationFailed, "overload found");
            var requests = _h.ConnectionRequests;
            _server.Stop();

            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => _h.ConnectionRequests > requests, "connection asked for");
        }

        /// <summary>
        /// The least-squares linearization reads block 7 of every job of its list (the four test
        /// weights between zero readings, the weight combinations left out, then the last zero),
        /// computes the eight values and writes them with XP0207.
        /// </summary>
        [Fact]
        public async Task LeastSquareLinearizationReadsItsJobsAndWritesTheComputedValues()
        {
            var activity = (LeastSquareActivity)await _h.RunActivityAsync(Ns + "BaseClasses.Linearity.Adjustment.LeastSquare.LeastSquareActivity");
            var viewModel = ViewModel<LeastSquareActivityViewModel>(activity);
            await WaitForAsync(() => activity.ActLeastSquareLinState == LeastSquareLinState.Ready, "service mode");
            Assert.Equal(1, _balance.Mode);
            var weights = new Dictionary<LeastSquareLinMeasurementState, decimal>
            {
                { LeastSquareLinMeasurementState.InitWeight_1, 20m }, { LeastSquareLinMeasurementState.InitWeight_2, 100m },
                { LeastSquareLinMeasurementState.InitWeight_3, 20m }, { LeastSquareLinMeasurementState.InitWeight_4, 50m }
            };

            while (activity.ActLeastSquareLinState != LeastSquareLinState.ReadyToWriteLsLinToDevice)
            {
                Assert.True(viewModel.ProceedCommand.CanExecute());
                var position = activity.ActJobPos;
                _balance.Load = weights.TryGetValue(activity.JobCollection[position], out var load) ? load : 0m;
                viewModel.ProceedCommand.Execute();
                // A job is read when the state is back to LsLinStarted; after the last one the values are computed first.
                await WaitForAsync(() => activity.ActJobPos > position
                    && (activity.ActLeastSquareLinState == LeastSquareLinState.LsLinStarted && activity.ActJobPos < activity.JobCollection.Count
                        || activity.ActLeastSquareLinState == LeastSquareLinState.ReadyToWriteLsLinToDevice), "job " + (position + 1), 30);
            }
            Assert.Equal(activity.JobCollection.Count, activity.ActJobPos);
            Assert.Equal(14, _balance.ReceivedCommands.Count(c => c == "XP0107"));

            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == ChecklistActivityState.ReadyToFinish, "written", 30);
            // The cubic through the net readings of the four weights relative to their mean, at 1/4 .. 4/4.
            var values = _balance.GetTable("XP0207").Select(r => double.Parse(r[1], System.Globalization.CultureInfo.InvariantCulture)).ToList();
            Assert.Equal(8, values.Count);
            var loads = new[] { 20.0, 100.0, 20.0, 50.0 };
            for (var k = 0; k < 4; k++)
            {
                var x = (k + 1) / 4.0;
                Assert.Equal(loads[k] / loads.Average(), values[0] + values[1] * x + values[2] * x * x + values[3] * x * x * x, 6);
            }
            Assert.All(values.Skip(4), v => Assert.Equal(0.0, v));

            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Contains("Balance:CalculatedXpCommandValues", _h.LastRecord);
        }

        /// <summary>
        /// The ABA repeatability test reads the reference weight after its stabilization time in
        /// A-B-A cycles, with the pan unloaded in between, to its result and record.
        /// </summary>
        [Fact]
        public async Task RepeatabilityAbaTestReadsTheCyclesOfTheReferenceWeightToItsResult()
        {
            var activity = (RepeatabilityAbaBaseTestActivity)await _h.RunActivityAsync(Ns + "BaseClasses.Repeatability.ABA.RepeatabilityAbaBaseTestActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var viewModel = ViewModel<RepeatabilityAbaBaseTestActivityViewModel>(activity);
            Assert.Equal(RepeatabilityState.AwaitingSettingsConfirmation, activity.State);
            viewModel.StabilizationTime = "1";

            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == RepeatabilityState.AwaitingPanEmptyConfirmation, "settings confirmed");
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() =>
            {
                if (activity.State == RepeatabilityState.AwaitingTestWeightLoad) _balance.Load = 100m;
                else if (activity.State == RepeatabilityState.AwaitingTestWeightUnload) _balance.Load = 0m;
                return activity.State == RepeatabilityState.ReadyToFinish;
            }, "cycles", 60);

            Assert.True(activity.RepAbaTestResult.IsMeasurementFinished());
            Assert.Equal(0m, activity.RepAbaTestResult.StandardDeviation.Gram);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Contains("RepeatabilityAbaBaseTestActivity", _h.LastRecord);
        }

        /// <summary>
        /// The reference weight lifted during the stabilization countdown sends the ABA test back to
        /// waiting for the weight; the countdown stops, so it neither takes a reading nor fails later.
        /// </summary>
        [Fact]
        public async Task RepeatabilityAbaTestWaitsForTheWeightAgainWhenItIsLiftedDuringTheCountdown()
        {
            var activity = (RepeatabilityAbaBaseTestActivity)await _h.RunActivityAsync(Ns + "BaseClasses.Repeatability.ABA.RepeatabilityAbaBaseTestActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var viewModel = ViewModel<RepeatabilityAbaBaseTestActivityViewModel>(activity);
            viewModel.StabilizationTime = "2";
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == RepeatabilityState.AwaitingPanEmptyConfirmation, "settings confirmed");
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == RepeatabilityState.AwaitingTestWeightLoad, "empty pan");
            _balance.Load = 100m;
            await WaitForAsync(() => activity.State == RepeatabilityState.AwaitingTestWeightTakeoverRequest, "countdown");
            _balance.Load = 0m;
            await WaitForAsync(() => activity.State == RepeatabilityState.AwaitingTestWeightLoad, "weight lifted");
            await Task.Delay(3000);
            Assert.Equal(RepeatabilityState.AwaitingTestWeightLoad, activity.State);

            await WaitForAsync(() =>
            {
                if (activity.State == RepeatabilityState.AwaitingTestWeightLoad) _balance.Load = 100m;
                else if (activity.State == RepeatabilityState.AwaitingTestWeightUnload) _balance.Load = 0m;
                return activity.State == RepeatabilityState.ReadyToFinish;
            }, "cycles", 60);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
        }
    }
}
