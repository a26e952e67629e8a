/*
 * Drives a height stop check. TestPositions switches the balance to service mode, reads the upper
 * and lower positions, and judges them against a fixed 0.1 tolerance and a correction direction.
 * Finish turns the tolerance result into a pass or fail, writes a one-part record and raises
 * completion. State guards both calls: TestPositions runs only from ReadyToTest or ReadyToFinish,
 * Finish only from ReadyToFinish, and every failure path returns State to ReadyToTest before
 * rethrowing. A ConnectorException is rethrown without touching ErrorState, while any other error
 * marks the instrument as busy.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Adjustment.HeightStop
{
    public class HeightStopAdjustmentActivity : BaseActivity
    {
        private readonly IRecordService _recordService;
        private readonly IHeightStopAdjustment _adjustment;
        private readonly IBalanceModeManager _modeManager;
        private HeightStopState _state;
        private ErrorState _errorState;
        private readonly ICore _core;
        private Correction _correction;
        private PositionStatus _positionStatus;
        /// <summary>
        /// Last positions read by TestPositions. Their setters raise change notification even when
        /// the value is unchanged.
        /// </summary>
        private double _upperPosition;
        private double _lowerPosition;

        public override string Name => Text.HeightStopAdjustmentTitle;

        public HeightStopState State
        {
            get { return _state; }
            set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged("State");
                }
            }
        }

        public Correction Correction
        {
            get { return _correction; }
            set
            {
                if (value != _correction)
                {
                    _correction = value;
                    RaisePropertyChanged("Correction");
                }
            }
        }

        public PositionStatus PositionStatus
        {
            get { return _positionStatus; }
            set
            {
                if (value != _positionStatus)
                {
                    _positionStatus = value;
                    RaisePropertyChanged("PositionStatus");
                }
            }
        }

        public double UpperPosition
        {
            get { return _upperPosition; }
            set
            {
                _upperPosition = value;
                RaisePropertyChanged("UpperPosition");
            }
        }

        public double LowerPosition
        {
            get { return _lowerPosition; }
            set
            {
                _lowerPosition = value;
                RaisePropertyChanged("LowerPosition");
            }
        }

        public ErrorState ErrorState
        {
            get { return _errorState; }
            set
            {
                if (value != _errorState)
                {
                    _errorState = value;
                    RaisePropertyChanged("ErrorState");
                }
            }
        }

        /// <summary>
        /// Only core is checked for null; the other dependencies are stored as given.
        /// </summary>
        public HeightStopAdjustmentActivity(IHeightStopAdjustment adjustment, IBalanceModeManager modeManager, IRecordService recordService, ICore core)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            _adjustment = adjustment;
            _modeManager = modeManager;
            _recordService = recordService;
            _core = core;
        }

        /// <summary>
        /// Refuses to start unless the core reports Connected.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            await base.OnInitializeAsync(cancellationToken);
        }

        public async Task TestPositions() 
        {
            // ErrorState is cleared before the state check, so even a rejected call clears an
            // earlier busy flag.
            ErrorState = ErrorState.NoError;
            if (State != HeightStopState.ReadyToTest && State != HeightStopState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }

            try
            {
                State = HeightStopState.StartingTest; // Prevents double starts.
                // While the mode manager reports progress, an Idle manager maps to SwitchingMode
                // and any other manager state maps to AwaitingModeSwitch.
                await _modeManager.EnsureModeAsync(BalanceMode.Service, state =>
                                                                        {
                                                                            State = state == BalanceModeManagerState.Idle ? HeightStopState.SwitchingMode : HeightStopState.AwaitingModeSwitch;
                                                                        },
                                                   CancellationTokenSource.Token);
            }
            catch (ConnectorException)
            {
                State = HeightStopState.ReadyToTest; 
                throw;
            }
            catch (Exception)
            {
                State = HeightStopState.ReadyToTest;
                ErrorState = ErrorState.InstrumentBusy;
                throw;
            }

            State = HeightStopState.Testing;
            try
            {
                // Each read is published as CurrentTask before it is awaited, and the upper
                // position is read before the lower one.
                var upperPositionTask = _adjustment.GetUpperPositionAsync(CancellationTokenSource.Token);
                CurrentTask = upperPositionTask;
                UpperPosition = await upperPositionTask;

                var lowerPositionTask = _adjustment.GetLowerPositionAsync(CancellationTokenSource.Token);
                CurrentTask = lowerPositionTask;
                LowerPosition = await lowerPositionTask;

                    // The tolerance uses the absolute difference of magnitudes; e.g. upper 0.30,
                    // lower 0.15 and upper 0.15, lower 0.30 both give 0.15 and are outside.
                    if (Math.Abs(Math.Abs(UpperPosition) - Math.Abs(LowerPosition)) <= 0.1)
                    {
                        PositionStatus = PositionStatus.WithinTolerance;
                    }
                    else if (Math.Abs(Math.Abs(UpperPosition) - Math.Abs(LowerPosition)) > 0.1)
                    {
                        PositionStatus = PositionStatus.OutsideTolerance;
                    }
                // Unlike the tolerance check, the direction compares magnitudes rounded to two
                // decimals. Upper 0.25 and lower -0.10 give Down. Upper 0.304 and lower -0.296
                // both round to 0.30 and give NoCorrection.
                if ((Math.Abs(Math.Round(UpperPosition, 2))) > (Math.Abs(Math.Round(LowerPosition,2))))
                {
                    Correction = Correction.Down;
                }
                else if ((Math.Abs(Math.Round(UpperPosition, 2))) < (Math.Abs(Math.Round(LowerPosition,2))))
                {
                    Correction = Correction.Up;
                }
                else
                {
                    Correction = Correction.NoCorrection;
                }

                ErrorState = ErrorState.NoError;
                State = HeightStopState.ReadyToFinish;
            }
            catch (ConnectorException) // Connection to instrument could be lost while awaiting the result.
            {
                // A lost connection returns to ReadyToTest without flagging the instrument as
                // busy.
                State = HeightStopState.ReadyToTest;
                throw;
            }
            catch (Exception)
            {
                State = HeightStopState.ReadyToTest;
                ErrorState = ErrorState.InstrumentBusy;
                throw;
            }
        }

        /// <summary>
        /// Only valid after a test. WithinTolerance passes, and any other PositionStatus fails.
        /// </summary>
        public void Finish()
        {
            if (State != HeightStopState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }
            Result = PositionStatus == PositionStatus.WithinTolerance ? ExecutorResult.Passed : ExecutorResult.Failed;
            State = HeightStopState.Finished;

            var result = new FormattedResult();
            result.AppendTitle(new Title {Key = "Balance:HeightStopAdjustmentTitle"});
            // Positions are written with two decimals in the current culture, so 0.3 shows as
            // 0.30, or as 0,30 under a culture that uses a decimal comma.
            result.AppendParameter(new Parameter{Key = "Balance:UpperPosition", Value = UpperPosition.ToString("0.00", CultureInfo.CurrentCulture)});
            result.AppendParameter(new Parameter{Key = "Balance:LowerPosition", Value = LowerPosition.ToString("0.00", CultureInfo.CurrentCulture)});
            result.AppendParameter(new TranslatableParameter{Key = "Balance:TestResultInTolerance", Value = EnumToTranslatableKey.GetKey(PositionStatus)});

            // The record is written after State has become Finished, and completion is raised only
            // once the record is finished.
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(result);
            _recordService.FinishRecord();

            RaiseCompleted();
        }

        /// <summary>
        /// Reports unsaved data while a test is starting, switching mode, awaiting the switch or
        /// reading positions. The settled states report false.
        /// </summary>
        public override bool HasUnsavedData => !(State == HeightStopState.ReadyToTest || State == HeightStopState.ReadyToFinish || State == HeightStopState.Finished);
    }
}
