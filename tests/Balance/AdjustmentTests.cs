using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Adjustment.FactoryZero;
using PRIRONOR.Lars3.Balance.Adjustment.HeightStop;
using PRIRONOR.Lars3.Balance.Adjustment.Linearity.General;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Differential;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Calibration;
using PRIRONOR.Lars3.Balance.Checklist.DoorTest;
using PRIRONOR.Lars3.Balance.FileDownload;
using PRIRONOR.Lars3.Balance.LoadData;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Stubs.Dsm;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Balance
{
    /// <summary>
    /// The adjustments, calibrations, draft shield doors and file downloads of the laboratory
    /// balance (parts 003 and 018) through the program, on a simulated XPR205 whose load cell has
    /// a sensitivity error, a zero drift and a linearity error until they are adjusted.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class AdjustmentTests : SicsBalanceTestBase
    {
        public override async Task InitializeAsync()
        {
            var settings = new SimulatedBalanceSettings { Modular = true, SensitivityErrorPpm = 25m, ZeroDrift = 0.015m, LinearityErrorGram = 0.0003m };
            // A firmware that answers the allowed weighing modes, environments and value releases
            // with the set one too, as the min weigh settings manager reads them.
            foreach (var code in new[] { "XP0348", "XP0371", "XP0372" })
                settings.FactorySettings[code] = new[] { "31", "0" };
            await StartConnectedAsync(settings, new ConfigurationWeighing
            {
                Linearity = new ConfigurationLinearity { ReferenceWeight = 100m, Tolerance = 0.0002m, MaxCap = 220m },
                Sensitivity = new ConfigurationSensitivity { ReferenceWeight = 100m, Tolerance = 0.0005m, WeightClass = "E2" }
            });
        }

        [Fact]
        public async Task FactoryZeroAdjustmentTakesTheEmptyPanAsFactoryZeroInServiceMode()
        {
            var activity = (FactoryZeroAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.FactoryZero.FactoryZeroAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            // Through its screen: Start, then Finish once adjusted.
            var screen = ViewModel<FactoryZeroAdjustmentActivityViewModel>(activity);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => screen.State == FactoryZeroAdjustmentState.ReadyToFinish, "adjusted");

            Assert.Equal(ExecutorResult.Passed, screen.Result);
            Assert.Equal(1, _balance.Mode);
            Assert.Equal(0m, _balance.ZeroDrift);
            Assert.True(screen.ProceedCommand.CanExecute());
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Contains("FactoryZeroAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task FactoryZeroAdjustmentWithLoadOnThePanFails()
        {
            _balance.Load = 50m;
            var activity = (FactoryZeroAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.FactoryZero.FactoryZeroAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var run = activity.StartAsync();
            await WaitForAsync(() => activity.State == FactoryZeroAdjustmentState.ReadyToFinish, "refused");

            Assert.Equal(ExecutorResult.Failed, activity.Result);
            Assert.Equal(0.015m, _balance.ZeroDrift);
            Assert.Equal(EErrorType.CalibrationAdjustmentLoadError, _h.Resolve<IFactoryZeroAdjustment>().ErrorType());
            activity.Finish();
            await run;
        }

        [Fact]
        public async Task GeneralLinearityAdjustmentRunsTheMethodOfTheBalanceAndCorrectsTheLinearity()
        {
            var activity = (GeneralLinearityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Linearity.General.GeneralLinearityAdjustmentActivity");
            Assert.Equal(LinearityState.AwaitingStart, activity.State);
            await ProgramHarness.ActivatedAsync(activity);
            var run = activity.StartAsync();
            await WaitForAsync(() => activity.State == LinearityState.ReadyToFinish, "adjusted", 30);

            // XP1700 block 7 = 1: three points with external weights of half the capacity.
            Assert.Equal(LinearityMethod.ThreePointExternal, activity.SelectedMethod);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Contains("XP0622 2", _balance.ReceivedCommands);
            Assert.Equal(0m, _balance.LinearityError);
            activity.Finish();
            await run;
            Assert.Contains("GeneralLinearityAdjustmentActivity", _h.LastRecord);
        }

        /// <summary>The listed linearity adjustment starts with three points and external weights.</summary>
        [Fact]
        public async Task LinearityAdjustmentRunsThreePointsWithExternalWeightsByDefault()
        {
            var activity = (LinearityBaseAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LinearityBaseAdjustmentActivity");
            var viewModel = ViewModel<LinearityBaseAdjustmentActivityViewModel>(activity);
            await ProgramHarness.ActivatedAsync(activity);
            Assert.Equal(LinearityMethod.ThreePointExternal, viewModel.SelectedMethod);

            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == LinearityState.ReadyToFinish, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Contains("XP0622 2", _balance.ReceivedCommands);
            Assert.Equal(0m, _balance.LinearityError);
            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Contains("LinearityBaseAdjustmentActivity", _h.LastRecord);
        }

        /// <summary>The three-point method's steps "0+2" and "0+0" show as its third and fourth measurement.</summary>
        [Fact]
        public async Task LinearityAdjustmentShowsTheFourMeasurementsOfTheThreePointMethod()
        {
            var activity = (LinearityBaseAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LinearityBaseAdjustmentActivity");
            var viewModel = ViewModel<LinearityBaseAdjustmentActivityViewModel>(activity);
            await ProgramHarness.ActivatedAsync(activity);

            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == LinearityState.ReadyToFinish, "adjusted", 30);

            var states = activity.Steps.Select(step => step.State).ToList();
            Assert.Equal(new[] { LinearityState.MeasurementOne, LinearityState.MeasurementTwo, LinearityState.MeasurementThree, LinearityState.MeasurementFour },
                states.Where(state => state.ToString().StartsWith("Measurement")));
            Assert.DoesNotContain(LinearityState.PushPans, states);
            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);
        }

        [Fact]
        public async Task ExternalUserSensitivityAdjustmentAdjustsWithTheWeightOfM19()
        {
            var activity = (ExternalUserSensitivityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustmentActivity");
            Assert.Equal(200m, activity.Settings.ReferenceWeight.Gram);
            await ProgramHarness.ActivatedAsync(activity);
            var run = activity.StartAsync();
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.ReadyToFinish, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Contains("C1", _balance.ReceivedCommands);
            activity.Finish();
            await run;
            // The sensitivity is corrected; the linearity error at 100 g (0.3 mg * 4 * 100/220 * 120/220) stays.
            Assert.Equal(100.0003m, await WeighAsync(100m));
            Assert.Contains("ExternalUserSensitivityAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task ExternalServiceSensitivityAdjustmentReportsTheCorrectionOfTheReferenceWeight()
        {
            var activity = (ExternalServiceSensitivityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity.ExternalServiceSensitivityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var run = activity.StartAsync();
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.ReadyToFinish, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(1, _balance.Mode);
            Assert.Contains(_balance.ReceivedCommands, c => c.StartsWith("XP0624 100"));
            // In percent: the 25 ppm and the linearity error at 100 g (4 * 0.3 mg * 100/220 * 120/220).
            Assert.Equal(0.002798m.ToString(CultureInfo.CurrentCulture) + " %", activity.ResultString);
            activity.Finish();
            await run;
            Assert.Contains("ExternalServiceSensitivityAdjustmentActivity", _h.LastRecord);
        }

        /// <summary>While the balance waits for the reference weight, the screen asks to load it.</summary>
        [Fact]
        public async Task ExternalServiceSensitivityAdjustmentAsksForTheWeightTheBalanceWaitsFor()
        {
            var activity = (ExternalServiceSensitivityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity.ExternalServiceSensitivityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var screen = ViewModel<ExternalServiceSensitivityAdjustmentActivityViewModel>(activity);
            string instruction = null;
            activity.PropertyChanged += (s, e) => { if (activity.State == SensitivityAdjustmentState.LoadExternalWeight) instruction = screen.Instruction.Text; };
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.ReadyToFinish && screen.Result != ExecutorResult.NotAvailable, "adjusted", 30);

            Assert.Equal(PRIRONOR.Lars3.Balance.Properties.Text.LoadExternalWeightInstruction, instruction);
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
        }

        [Fact]
        public async Task InternalServiceSensitivityAdjustmentAdjustsWithTheBuiltInWeights()
        {
            var activity = (InternalServiceSensitivityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity.InternalServiceSensitivityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            // Through its screen: Start, then Finish once adjusted.
            var screen = ViewModel<InternalServiceSensitivityAdjustmentActivityViewModel>(activity);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.ReadyToFinish && screen.Result != ExecutorResult.NotAvailable, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, screen.Result);
            Assert.Contains("XP0624", _balance.ReceivedCommands);
            Assert.NotEmpty(screen.DisplayResultString);
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Contains("InternalServiceSensitivityAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task CalibrationActivityListsTheCalibrationsOfTheBalanceAndSavesANewOne()
        {
            var activity = (CalibrationActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Calibration.CalibrationActivity");

            Assert.Equal(CalibrationState.AwaitingSelectionConfirmation, activity.State);
            var factory = Assert.Single(activity.ActivityCalibrations);
            Assert.Equal("CERT-1", factory.CertificateId);
            Assert.Equal(CalibrationValidity.Valid, factory.Validity);

            var calibration = activity.CreateNewCalibration();
            calibration.CertificateId = "CERT-2";
            calibration.Description = "Annual calibration";
            await activity.SaveCalibrationAsync(calibration);
            activity.Finish();
            await _h.WaitIdleAsync();

            Assert.Contains(_balance.Calibrations, c => c[0] == "2" && c[1] == "CERT-2" && c[2] == "Annual calibration");
            Assert.Contains("CERT-2", _h.LastRecord);
        }

        [Fact]
        public async Task DoorTestOpensTheLeftRightTopAndAllDoorsAndClosesThemOnFinish()
        {
            var activity = (DoorTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Checklist.DoorTest.DoorTestActivity");
            var viewModel = ViewModel<DoorTestActivityViewModel>(activity);
            Assert.True(viewModel.HasTopDoor);
            Assert.Equal(100, activity.DoorOpeningWidthPercent);

            foreach (var (command, code) in new[] { (viewModel.OpenLeftCommand, "2"), (viewModel.OpenRightCommand, "1"), (viewModel.OpenTopCommand, "3"), (viewModel.OpenAllCommand, "4") })
            {
                command.Execute();
                await WaitForAsync(() => _balance.GetSetting("WS")[0] == code, "WS " + code);
            }
            viewModel.SelectedOpeningWidthOption = 2;
            await WaitForAsync(() => _balance.GetSetting("M37")[0] == "50", "width");

            await activity.Finish();
            await _h.WaitIdleAsync();
            Assert.Equal(new[] { "0" }, _balance.GetSetting("WS"));
        }

        [Fact]
        public async Task FileDownloadFetchesTheDeviceConfigurationOfTheSerialNumber()
        {
            var serialNumber = _balance.Settings.SerialNumber;
            _h.Dsm.StoreFile(PsdFileServiceStandIn.FolderOf(2, 2) + serialNumber + "_v1.xml", System.Text.Encoding.UTF8.GetBytes("<Configuration />"));
            var activity = (FileDownloadActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.FileDownload.FileDownloadActivity");
            var viewModel = ViewModel<FileDownloadActivityViewModel>(activity);
            Assert.Equal(FileDownloadState.SelectFile, activity.State);
            Assert.Equal(FileType.DeviceConfigurationFile, viewModel.SelectedFileType);
            Assert.Equal(serialNumber, viewModel.SerialNumber);

            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == FileDownloadState.DownloadCompleted, "downloaded");
            var downloader = _h.Resolve<FileDownloader>();
            Assert.NotNull(downloader.GetDownloadedFile(FileType.DeviceConfigurationFile, serialNumber));
            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);
        }

        /// <summary>
        /// The differential linearity test on a balance whose host unit is the kilogram: after the
        /// tared 100 g preload, the 100 g test weight on top is the target and is read.
        /// </summary>
        [Fact]
        public async Task LinearityDifferentialTestOnAKilogramHostReadsTheTestWeightOnTheTaredPreload()
        {
            _balance.Handle("M21 0 1");
            var activity = (LinearityDifferentialBaseTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Test.Linearity.Differential.LinearityDifferentialTestActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var screen = ViewModel<LinearityDifferentialBaseTestActivityViewModel>(activity);
            // Waits for the state, then loads the pan or (no load) presses Next.
            async Task Next(LinearityTestState state, decimal? load = null)
            {
                await WaitForAsync(() => activity.State == state, state.ToString());
                if (load != null) _balance.Load = load.Value;
                else screen.ProceedCommand.Execute();
            }
            await Next(LinearityTestState.AwaitingSettingsConfirmation);
            await Next(LinearityTestState.AwaitingPanEmptyConfirmation);
            await Next(LinearityTestState.AwaitingTestWeightLoad, 100m);
            await Next(LinearityTestState.AwaitingTestWeightTakeoverRequest);
            await Next(LinearityTestState.AwaitingPreloadMove, 0m);
            await Next(LinearityTestState.AwaitingPreload, 100m);
            await Next(LinearityTestState.AwaitingPreloadWeightTakeoverRequest);
            await Next(LinearityTestState.AwaitingTestWeightLoad, 200m);
            await Next(LinearityTestState.AwaitingTestWeightTakeoverRequest);
            await WaitForAsync(() => activity.State == LinearityTestState.ReadyToFinish, "tested", 30);

            // The load cell's linearity error gives 100.0028 and 100.0023 g: 0.25 mg off their mean.
            Assert.Equal(0.00025m, activity.LinTestResult.LinearityDeviation.Gram);
            Assert.Equal(ExecutorResult.Failed, screen.Result);
        }
    }

    /// <summary>
    /// The load cell data job (003 with the text commands of 018) on the simulated balance.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class LoadCellDataTests : SicsBalanceTestBase
    {
        public override Task InitializeAsync() => StartConnectedAsync();

        [Fact]
        public async Task LoadCellDataActivitySendsTheCommandsOfTheFileAndRestartsTheBalance()
        {
            var activity = (LoadCellDataActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.LoadData.LoadCellDataActivity");
            // The activation switches the balance on and reads the cell id after the executor is idle.
            await WaitForAsync(() => activity.State != LoadCellDataState.AwaitBalanceIsReady);
            Assert.Equal(LoadCellDataState.AwaitingFileName, activity.State);
            var file = Path.GetTempFileName();
            var content = "<data><context>LoadCell</context><key>LC-778899</key><parameters>XP0361 \"LC-778899\"\nM01 2</parameters></data>";
            File.WriteAllText(file, _h.Resolve<IArmService>().Encrypt(content) + Environment.NewLine);

            activity.OpenFile(file);
            Assert.Equal(LoadCellDataState.FileIsOpen, activity.State);
            activity.Proceed();
            Assert.Equal(LoadCellDataState.AwaitingLoadFileConfirmation, activity.State);
            activity.Proceed();
            activity.Proceed();
            await WaitForAsync(() => activity.State != LoadCellDataState.AwaitingFinishLoadFile);

            Assert.Equal(LoadCellDataState.FileLoadedToDevice, activity.State);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(new[] { "2" }, _balance.GetSetting("M01"));
            Assert.Contains("XP0400", _balance.ReceivedCommands);
            File.Delete(file);
        }
    }

    /// <summary>
    /// The height stop adjustment of the DaVinci dosing head (IHeightStopAdjustment of part 006)
    /// on a simulated balance, through the DaVinci device info, which lists the 003 activity.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class HeightStopAdjustmentTests : SicsBalanceTestBase
    {
        private const string Model = "DaVinci";

        public override Task InitializeAsync() =>
            StartConnectedAsync(new SimulatedBalanceSettings { Model = Model, UpperHeightStop = 0.30m, LowerHeightStop = -0.15m });

        [Fact]
        public async Task HeightStopAdjustmentReadsBothStopsAndProposesTheCorrection()
        {
            var activity = (HeightStopAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.HeightStop.HeightStopAdjustmentActivity");
            Assert.Equal(HeightStopState.ReadyToTest, activity.State);

            await activity.TestPositions();

            Assert.Equal(HeightStopState.ReadyToFinish, activity.State);
            Assert.Equal(0.30, activity.UpperPosition, 3);
            Assert.Equal(-0.15, activity.LowerPosition, 3);
            Assert.Equal(PositionStatus.OutsideTolerance, activity.PositionStatus);
            Assert.Equal(Correction.Down, activity.Correction);
            Assert.Equal("XP2404 11 0 0", _balance.ReceivedCommands.Last());
            activity.Finish();
            Assert.Equal(ExecutorResult.Failed, activity.Result);
            Assert.Contains("HeightStopAdjustmentActivity", _h.LastRecord);
        }

        /// <summary>A lower stop deeper than the upper one is as far out of tolerance as the reverse.</summary>
        [Fact]
        public async Task HeightStopAdjustmentJudgesALowerStopDeeperThanTheUpperOutsideTolerance()
        {
            _balance.Settings.UpperHeightStop = 0.15m;
            _balance.Settings.LowerHeightStop = -0.30m;
            var activity = (HeightStopAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.HeightStop.HeightStopAdjustmentActivity");

            await activity.TestPositions();

            Assert.Equal(PositionStatus.OutsideTolerance, activity.PositionStatus);
            Assert.Equal(Correction.Up, activity.Correction);
            activity.Finish();
            Assert.Equal(ExecutorResult.Failed, activity.Result);
        }
    }
}
