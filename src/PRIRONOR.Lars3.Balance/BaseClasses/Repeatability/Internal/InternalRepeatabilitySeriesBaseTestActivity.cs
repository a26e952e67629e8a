/*
 * Runs a repeatability test on the balance's built-in weight as several series of loaded and
 * unloaded readings, driven by a state machine. Each call to RunStateMachine reads one weight
 * sample, turns it into an ErrorState, takes the pending AsyncReq and acts on the current State.
 * After settings are confirmed, an optional start delay in hours runs on StartDelayTimer. The
 * balance is then zeroed, and the weight is unloaded and loaded in turn, with each sample stored
 * in the current series result. When a series completes, a new result is appended to
 * SeriesResultsList until NumberOfSeries is reached, and the test passes only if every series
 * passed. CreateRecord then writes the settings, a table per series and the overall result to the
 * record service.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal
{
	public class InternalRepeatabilitySeriesBaseTestActivity : InternalRepeatabilityBaseTestActivity
	{
		#region Fields

		/// <summary>
		/// One result per series, in order. The last item is the same object as ActivityTestResult,
		/// so samples stored through InternalRepeatabilitySeriesBaseTestResult appear here. Its
		/// Count is compared with NumberOfSeries to decide when the test ends.
		/// </summary>
		public readonly ObservableCollection<InternalRepeatabilitySeriesBaseResult> SeriesResultsList = new ObservableCollection<InternalRepeatabilitySeriesBaseResult>();

		/// <summary>
		/// Counts down the start delay. Its PropertyChanged events drive _delayTimeSpan and
		/// DelayTimeForDisplayString through _startDelayTimer_PropertyChanged.
		/// </summary>
		private readonly CountdownTimer StartDelayTimer = new CountdownTimer();
		private ReadOnlyObservableCollection<InternalRepeatabilitySeriesBaseResult> _readonlySeriesResultsList;
		/// <summary>
		/// Converts StartDelay hours into timer seconds, e.g. 2 h gives 7200 s.
		/// </summary>
		private const int secondsOneHour = 3600;
		/// <summary>
		/// Remaining start delay shown to the user. Each Counter change removes one second, and
		/// IsFinished forces it to zero.
		/// </summary>
		private TimeSpan _delayTimeSpan;

		#endregion //Fields

		#region Properties

		/// <summary>
		/// Creates the settings lazily when none are set; the cast on the next line relies on
		/// ActivityTestSettings being this settings type.
		/// </summary>
		public override RepeatabilityBaseSettings RepeatTestSettings => ActivityTestSettings ?? (ActivityTestSettings = new InternalRepeatabilitySeriesBaseSettings());
		public InternalRepeatabilitySeriesBaseSettings InternalRepeatabilitySeriesBaseTestSettings => (InternalRepeatabilitySeriesBaseSettings)RepeatTestSettings;

		/// <summary>
		/// Fallback result numbered as series 1. CreateAddNewMeasurementResult replaces it once
		/// settings are confirmed.
		/// </summary>
		public override RepeatabilityBaseTestResult RepeatTestResult => ActivityTestResult ?? (ActivityTestResult = new InternalRepeatabilitySeriesBaseResult(1, InternalRepeatabilitySeriesBaseTestSettings.MeasurementUnit));
		public InternalRepeatabilitySeriesBaseResult InternalRepeatabilitySeriesBaseTestResult => (InternalRepeatabilitySeriesBaseResult)RepeatTestResult;

		/// <summary>
		/// Wraps the live SeriesResultsList rather than copying it, so consumers see later adds and
		/// clears.
		/// </summary>
		public ReadOnlyObservableCollection<InternalRepeatabilitySeriesBaseResult> ReadOnlySeriesResultsList => _readonlySeriesResultsList ?? (_readonlySeriesResultsList = new ReadOnlyObservableCollection<InternalRepeatabilitySeriesBaseResult>(SeriesResultsList));

		public int StartDelayHourCounter { get; set; }
		public string DelayTimeForDisplayString { get; set; }

		#endregion //Properties

		#region Constructors

		public InternalRepeatabilitySeriesBaseTestActivity(IRecordService recordService, IBalance balance, IBalanceInfo balanceInfo, IBalanceModeManager balanceModeManager, ICore core, Weighing.IWeightProvider weightProvider, Specification.ITestSpecificationProvider testSpecificationProvider, IBuiltInWeights builtInWeights) : base(recordService, balance, balanceInfo, balanceModeManager, core, weightProvider, testSpecificationProvider, builtInWeights)
		{
			// Subscribed once in the constructor so the delay display follows the timer for the
			// lifetime of the activity.
			StartDelayTimer.PropertyChanged += _startDelayTimer_PropertyChanged;
		}

		/// <summary>
		/// Each Counter change is treated as one elapsed second, e.g. a 1 h delay shows 01:00:00
		/// and then 00:59:59 after the first tick. IsFinished snaps the display to 00:00:00. A
		/// State change is raised so bound views refresh the countdown text.
		/// </summary>
		private void _startDelayTimer_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(CountdownTimer.Counter):
					_delayTimeSpan = _delayTimeSpan.Subtract(new TimeSpan(0, 0, 1));
					DelayTimeForDisplayString = _delayTimeSpan.ToString();
					RaisePropertyChanged(nameof(State));
					break;
				case nameof(CountdownTimer.IsFinished):
					_delayTimeSpan = new TimeSpan(0, 0, 0);
					DelayTimeForDisplayString = _delayTimeSpan.ToString();
					RaisePropertyChanged(nameof(State));
					break;
			}
		}

		#endregion //Constructors

		#region Methods

		/// <summary>
		/// Clears issues, result and error, and ends the stabilization timer before a reset, so no
		/// earlier run's error or timer state carries over.
		/// </summary>
		protected override void PreResetInternal()
		{
			PendingIssueProvider.ClearIssues();
			Result = ExecutorResult.NotAvailable;
			ErrorState = ErrorState.NoError;
			StabilizationTimer.End();
		}

		protected override async Task RunStateMachine(CancellationToken cancellationToken)
		{
			// The request is read once and cleared, so a request that the current State does not
			// handle is dropped rather than kept for later.
			AsyncRequest asyncRequest = AsyncReq;
			AsyncReq = AsyncRequest.None;

			IWeightSample currentWeight = null;
			var currWeightIsStable = false;
			LoadRange loadRange = LoadRange.IsNotAvailable;
			// In ReadyToFinish no weight is read, so finishing does not need the balance and
			// currentWeight stays null.
			if (State != RepeatabilityState.ReadyToFinish)
			{
				currentWeight = await GetCurrentWeight(cancellationToken);
				loadRange = currentWeight.LoadRange;
				currWeightIsStable = currentWeight.IsStable;

				// Checked in priority order: a reported unit that differs from the test unit, then
				// overload, then a missing reading or any non-normal range, otherwise no error.
				// Unit.None is not treated as a mismatch.
				if (currentWeight.DisplayUnit != Unit.None && currentWeight.DisplayUnit != RepeatTestSettings.MeasurementUnit)
				{
					ErrorState = ErrorState.WrongBalanceUnit;
				}
				else if (loadRange == LoadRange.Overload)
				{
					ErrorState = ErrorState.InternalWeightOverload;
				}
				else if (currentWeight.Reading == null || loadRange != LoadRange.Normal)
				{
					ErrorState = ErrorState.NoValidWeight;
				}
				else
				{
					ErrorState = ErrorState.NoError;
				}
			}

			switch (State)
			{
				case RepeatabilityState.SettingsConfirmed:
					if (asyncRequest == AsyncRequest.ConfirmSettings)
					{
						// The start status is recorded before any delay, so it reflects the
						// balance when the settings were confirmed.
						await StartStatusRecord(cancellationToken);
						if (InternalRepeatabilitySeriesBaseTestSettings.StartDelay > 0)
						{
							StartDelayHourCounter = InternalRepeatabilitySeriesBaseTestSettings.StartDelay;
							// The timer gets the delay in seconds with a 1000 ms interval, e.g.
							// StartDelay 3 gives 10800 s and a display of 03:00:00.
							StartDelayTimer.Initialize(StartDelayHourCounter * secondsOneHour, 1000);
							_delayTimeSpan = new TimeSpan(StartDelayHourCounter, 0, 0);
							DelayTimeForDisplayString = _delayTimeSpan.ToString();
							State = RepeatabilityState.BeginDelay;
						}
						else
						{
							// Passing true clears earlier series, so the first series is numbered
							// 1.
							CreateAddNewMeasurementResult(true);
							State = RepeatabilityState.AwaitingPanEmptyConfirmation;
						}
					}
					break;

				case RepeatabilityState.BeginDelay:
					// This state is polled until the delay timer reports finished, then the first
					// series begins.
					if (StartDelayTimer.IsFinished)
					{
						CreateAddNewMeasurementResult(true);
						State = RepeatabilityState.AwaitingPanEmptyConfirmation;
					}
					break;

				case RepeatabilityState.AwaitingPanEmptyConfirmation:
					if (asyncRequest == AsyncRequest.ConfirmPanEmpty)
					{
						try
						{
							// A separate token source is linked to the outer token, so cancelling
							// the run also cancels zeroing.
							using (SubTaskCancellationToken = new CancellationTokenSource())
							{
								State = RepeatabilityState.Zeroing;

								using (cancellationToken.Register(SubTaskCancellationToken.Cancel))
								{
									await Balance.SetBalanceToZeroAsync(SubTaskCancellationToken.Token);
								}

								State = RepeatabilityState.RepeatPoint;
							}
						}
						catch (ConnectorException)
						{
							Result = ExecutorResult.Failed;
							State = RepeatabilityState.ReadyToFinish;
							throw;
						}
						catch (TimeoutException)
						{
							InternalRepeatabilitySeriesBaseTestResult.TestResult = TestResult.Timeout;
							Result = ExecutorResult.Failed;
							State = RepeatabilityState.ReadyToFinish;
						}
						catch (OperationCanceledException)
						{
							Result = ExecutorResult.Canceled;
							State = RepeatabilityState.ReadyToFinish;
						}
					}
					break;

				case RepeatabilityState.RepeatPoint:
					// Each series starts with an unloaded reading, before the internal weight is
					// loaded.
					State = RepeatabilityState.AwaitingUnloadInternalWeightStability;
					break;

				case RepeatabilityState.AwaitingInternalWeightLoad:
					if (ErrorState == ErrorState.NoError)
					{
						await LoadInternalWeight(cancellationToken);
						State = RepeatabilityState.AwaitingInternalWeightLoaded;
					}
					break;

				case RepeatabilityState.AwaitingInternalWeightLoaded:
					// NoValidWeight and InternalWeightOverload are accepted here because the
					// reading may be invalid or overloaded while the weight settles. Overload goes
					// to its own state, Fixed release uses the stabilization timer, and any other
					// release mode waits for a stable reading.
					if (ErrorState == ErrorState.NoError || ErrorState == ErrorState.NoValidWeight || ErrorState == ErrorState.InternalWeightOverload)
					{
						if (loadRange == LoadRange.Overload)
						{
							State = RepeatabilityState.InternalWeightLoadOverload;
						}
						else if (InternalRepeatTestSettings.ValueRelease == EValueRelease.Fixed)
						{
							this.StabilizationTimer.Initialize(InternalRepeatTestSettings.StabilizationTime, 1000);
							State = RepeatabilityState.AwaitingTestWeightLoadStabilityTimer;
						}
						else
						{
							State = RepeatabilityState.AwaitingTestWeightLoadStability;
						}
					}
					break;

				case RepeatabilityState.AwaitingTestWeightLoadStabilityTimer:
					// With Fixed release, the timer pauses while an error is present and resumes
					// otherwise. The sample is taken only on a TakeWeight request.
					if (ErrorState != ErrorState.NoError)
					{
						StabilizationTimer.Stop();
					}
					else
					{
						if (!StabilizationTimer.IsFinished)
						{
							StabilizationTimer.Start();
						}

						if (loadRange != LoadRange.Normal)
						{
							StabilizationTimer.Stop();
							State = RepeatabilityState.InternalWeightLoadOverload;
						}
						else if (asyncRequest == AsyncRequest.TakeWeight)
						{
							State = RepeatabilityState.TakingMeasurement;
						}
					}
					break;

				case RepeatabilityState.AwaitingTestWeightLoadStability:
					// Outside Fixed release, the first stable reading in normal range is taken
					// automatically.
					if (ErrorState == ErrorState.NoError)
					{
						if (loadRange != LoadRange.Normal)
						{
							State = RepeatabilityState.InternalWeightLoadOverload;
						}
						else if (currWeightIsStable)
						{
							State = RepeatabilityState.TakingMeasurement;
						}
					}
					break;

				case RepeatabilityState.TakingMeasurement:
					StabilizationTimer.End();
					// Stores the loaded sample in the current series result.
					InternalRepeatabilitySeriesBaseTestResult.SetTestWeightSample(currentWeight);

					// The test ends on a loaded sample only if that series is complete and it is
					// the last one, e.g. the 3rd of 3. Otherwise the weight is unloaded and the
					// unloaded step decides what follows.
					if (InternalRepeatabilitySeriesBaseTestResult.IsMeasurementFinished() && SeriesResultsList.Count == InternalRepeatabilitySeriesBaseTestSettings.NumberOfSeries)
					{
						// The overall result passes only if every series result passed.
						Result = SeriesResultsList.All(x => x.TestResult == TestResult.Passed) ? ExecutorResult.Passed : ExecutorResult.Failed;
						State = RepeatabilityState.ReadyToFinish;
					}
					else
					{
						State = RepeatabilityState.AwaitingInternalWeightUnload;
					}
					break;

				case RepeatabilityState.InternalWeightLoadOverload:
					// An overload while the current result holds exactly one measurement fails the
					// test at once. Otherwise the state waits until the reading returns to normal
					// range.
					if (RepeatTestResult.ReadOnlyTestMeasurements.Count == 1 && loadRange == LoadRange.Overload)
					{
						ErrorState = ErrorState.InternalWeightOverload;
						Result = ExecutorResult.Failed;
						State = RepeatabilityState.ReadyToFinish;
					}
					else if (loadRange == LoadRange.Normal)
					{
						if (InternalRepeatTestSettings.ValueRelease == EValueRelease.Personal)
						{
							State = RepeatabilityState.AwaitingInternalWeightLoaded;
						}
						else
						{
							// An unfinished timer is resumed. A finished one is restarted with the
							// full stabilization time.
							if (!StabilizationTimer.IsFinished)
							{
								StabilizationTimer.Start();
							}
							else
							{
								StabilizationTimer.Initialize(InternalRepeatTestSettings.StabilizationTime, 1000);
							}
							State = RepeatabilityState.AwaitingTestWeightLoadStabilityTimer;
						}
					}
					break;

				case RepeatabilityState.InternalWeightUnloadOverload:
					// Mirrors the loaded overload case for the unloaded reading, waiting for no
					// error and a normal range.
					if (ErrorState == ErrorState.NoError && loadRange == LoadRange.Normal)
					{
						if (InternalRepeatTestSettings.ValueRelease == EValueRelease.Personal)
						{
							State = RepeatabilityState.AwaitingUnloadInternalWeightStability;
						}
						else
						{
							if (!StabilizationTimer.IsFinished)
							{
								StabilizationTimer.Start();
							}
							else
							{
								StabilizationTimer.Initialize(InternalRepeatTestSettings.StabilizationTime, 1000);
							}
							State = RepeatabilityState.AwaitingUnloadInternalWeightStabilityTimer;
						}
					}
					break;

				case RepeatabilityState.AwaitingInternalWeightUnload:
					if (ErrorState == ErrorState.NoError)
					{
						// Removes the internal weight, then checks the unloaded reading in the
						// next state.
						await UnloadInternalWeight(cancellationToken);
						State = RepeatabilityState.AwaitingInternalWeightUnloaded;
					}
					break;

				case RepeatabilityState.AwaitingInternalWeightUnloaded:
					if (ErrorState == ErrorState.NoError)
					{
						if (loadRange != LoadRange.Normal)
						{
							State = RepeatabilityState.InternalWeightUnloadOverload;
						}
						else if (InternalRepeatTestSettings.ValueRelease == EValueRelease.Personal)
						{
							State = RepeatabilityState.AwaitingUnloadInternalWeightStability;
						}
						else
						{
							// Fixed release on the unloaded side always starts a fresh
							// stabilization period.
							StabilizationTimer.Initialize(InternalRepeatTestSettings.StabilizationTime, 1000);
							State = RepeatabilityState.AwaitingUnloadInternalWeightStabilityTimer;
						}
					}
					break;

				case RepeatabilityState.AwaitingUnloadInternalWeightStabilityTimer:
					// Same timer handling as the loaded side. A TakeWeight request leads to the
					// unloaded measurement.
					if (ErrorState != ErrorState.NoError)
					{
						StabilizationTimer.Stop();
					}
					else
					{
						if (!StabilizationTimer.IsFinished)
						{
							StabilizationTimer.Start();
						}

						if (loadRange != LoadRange.Normal)
						{
							StabilizationTimer.Stop();
							State = RepeatabilityState.InternalWeightUnloadOverload;
						}
						else if (asyncRequest == AsyncRequest.TakeWeight)
						{
							State = RepeatabilityState.TakingMeasurementUnloaded;
						}
					}
					break;

				case RepeatabilityState.AwaitingUnloadInternalWeightStability:
					if (ErrorState == ErrorState.NoError)
					{
						if (loadRange != LoadRange.Normal)
						{
							State = RepeatabilityState.InternalWeightUnloadOverload;
						}
						else if (currWeightIsStable)
						{
							State = RepeatabilityState.TakingMeasurementUnloaded;
						}
					}
					break;

				case RepeatabilityState.TakingMeasurementUnloaded:
					StabilizationTimer.End();

					// If the series is complete, the test either ends or starts the next series
					// from RepeatPoint without clearing earlier series. Otherwise the unloaded
					// sample is stored and the weight is loaded again.
					if (InternalRepeatabilitySeriesBaseTestResult.IsMeasurementFinished())
					{
						if (SeriesResultsList.Count == InternalRepeatabilitySeriesBaseTestSettings.NumberOfSeries)
						{
							Result = SeriesResultsList.All(x => x.TestResult == TestResult.Passed) ? ExecutorResult.Passed : ExecutorResult.Failed;
							State = RepeatabilityState.ReadyToFinish;
						}
						else
						{
							CreateAddNewMeasurementResult();
							State = RepeatabilityState.RepeatPoint;
						}
					}
					else
					{
						InternalRepeatabilitySeriesBaseTestResult.SetWithoutWeightSample(currentWeight);
						State = RepeatabilityState.AwaitingInternalWeightLoad;
					}
					break;

				case RepeatabilityState.CheckIfFinished:
					// Applies the same end-of-test check as the measurement states, continuing
					// with an unload when more series remain.
					if (SeriesResultsList.Count == InternalRepeatabilitySeriesBaseTestSettings.NumberOfSeries)
					{
						Result = SeriesResultsList.All(x => x.TestResult == TestResult.Passed) ? ExecutorResult.Passed : ExecutorResult.Failed;
						State = RepeatabilityState.ReadyToFinish;
					}
					else
					{
						State = RepeatabilityState.AwaitingInternalWeightUnload;
					}
					break;

				case RepeatabilityState.ReadyToFinish:
					// Only an explicit Finish request leaves ReadyToFinish.
					if (asyncRequest == AsyncRequest.Finish)
					{
						State = RepeatabilityState.Finished;
					}
					break;
			}
		}

		/// <summary>
		/// The series number is the count before adding, so numbers run from 1 upward, e.g. with
		/// two series listed the new one is 3. A true argument clears the list first, so numbering
		/// restarts at 1. The new result is reset with the tolerance, unit and requested counts,
		/// advanced to its first measurement and then appended.
		/// </summary>
		private void CreateAddNewMeasurementResult(bool clearResults = false)
		{
			if (clearResults)
				SeriesResultsList.Clear();
			ActivityTestResult = new InternalRepeatabilitySeriesBaseResult(SeriesResultsList.Count + 1, InternalRepeatabilitySeriesBaseTestSettings.MeasurementUnit);
			InternalRepeatabilitySeriesBaseTestResult.Reset(RepeatTestSettings.Tolerance, RepeatTestSettings.MeasurementUnit, InternalRepeatTestSettings.NumberOfPretestsRequested, InternalRepeatTestSettings.NumberOfTestsRequested);
			InternalRepeatabilitySeriesBaseTestResult.SetNextMeasurement();
			SeriesResultsList.Add(InternalRepeatabilitySeriesBaseTestResult);
		}

		#endregion //Methods

		#region Overrides

		/// <summary>
		/// Also drops all series results and stops any running start delay after the base reset.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			SeriesResultsList.Clear();
			StartDelayTimer.End();
		}

		/// <summary>
		/// Stops the delay countdown before the base cancellation runs.
		/// </summary>
		protected override Task OnCancelAsync()
		{
			StartDelayTimer.End();
			return base.OnCancelAsync();
		}

		/// <summary>
		/// Any exception while building the record is swallowed, and FinishRecord runs in every
		/// case, so a started record is always closed.
		/// </summary>
		protected override async Task CreateRecord(CancellationToken cancellationToken)
		{
			try
			{
				RecordService.StartRecord(GetType().FullName);
				RecordService.AddConversionDictionary(RecordHelper.ConversionDictionary);

				RecordService.AppendPart(BalanceStartStatus);
				RecordService.AppendPart(AdjustmentStartStatus);

				RecordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(Balance, cancellationToken));
				RecordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(Balance, cancellationToken));

				var settingsTestResult = new FormattedResult();

				settingsTestResult.AppendTitle(new Title
				{
					Key = "Balance:TestSettingsTitle"
				});
				settingsTestResult.AppendParameter(new Parameter
				{
					Key = "Balance:NumberOfPretests",
					Value = InternalRepeatTestSettings.NumberOfPretestsRequested.ToString()
				});
				settingsTestResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:InternalWeights",
					Value = EnumToTranslatableKey.GetKey(InternalRepeatTestSettings.InternalWeightsSelection)
				});
				settingsTestResult.AppendParameter(new Parameter
				{
					Key = "Balance:NumberOfTests",
					Value = InternalRepeatTestSettings.NumberOfTestsRequested.ToString()
				});
				settingsTestResult.AppendParameter(new Parameter
				{
					Key = "Balance:NumberOfSeries",
					Value = InternalRepeatabilitySeriesBaseTestSettings.NumberOfSeries.ToString()
				});
				settingsTestResult.AppendParameter(new Parameter
				{
					Key = "Balance:Startdelayh",
					Value = InternalRepeatabilitySeriesBaseTestSettings.StartDelay.ToString()
				});
				settingsTestResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:ValueRelease",
					Value = EnumToTranslatableKey.GetKey(InternalRepeatTestSettings.ValueRelease)
				});
				settingsTestResult.AppendParameter(new Parameter
				{
					Key = "Balance:StabilizationTime",
					Value = InternalRepeatTestSettings.StabilizationTime + " " + Text.SecondUnit
				});
				settingsTestResult.AppendParameter(new Parameter
				{
					Key = "Balance:RemarksTitle",
					Value = InternalRepeatTestSettings.SettingsRemarks
				});

				settingsTestResult.AppendTitle(new Title
				{
					Key = "Balance:MeasurementResults",
				});

				// Each series gets its own title with its number, a table of its measurements and
				// its statistics.
				foreach (var result in ReadOnlySeriesResultsList)
				{
					var measurementsTitle = LocalizationManager.Translate("Balance:MeasurementResultsSeries") + " " + result.SeriesNumber;

					settingsTestResult.AppendTitle(new Title
					{
						Key = measurementsTitle
					});

					settingsTestResult.AppendTableHeader(new TableHeader
					{
						Keys = new[]
						{
							"Balance:Measurement",
							"Balance:WithoutTestWeight",
							"Balance:WithTestWeight",
							"Balance:Deviation",
							"Balance:Timestamp"
						}
					});

					foreach (var measurement in result.ReadOnlyTestMeasurements)
					{
						settingsTestResult.AppendTableRow(new TableRow
						{
							Values = new[]
							{
								measurement.SampleId,
								FormatWeight(measurement.EmptyPanWeighing?.Reading),
								FormatWeight(measurement.TestWeightWeighing?.Reading),
								FormatWeight(measurement.Deviation),
								measurement.Timestamp.ToString()
							}
						});
					}

					var resultsTitle = LocalizationManager.Translate("Balance:ResultsSeries") + " " + result.SeriesNumber;

					settingsTestResult.AppendTitle(new Title
					{
						Key = resultsTitle
					});
					settingsTestResult.AppendParameter(new Parameter
					{
						Key = "Balance:Mean",
						Value = FormatWeight(result.MeanDeviation)
					});
					settingsTestResult.AppendParameter(new Parameter
					{
						Key = "Balance:Min",
						Value = FormatWeight(result.MinDeviation)
					});
					settingsTestResult.AppendParameter(new Parameter
					{
						Key = "Balance:Max",
						Value = FormatWeight(result.MaxDeviation)
					});
					settingsTestResult.AppendParameter(new Parameter
					{
						Key = "Balance:StandardDeviation",
						Value = FormatWeight(result.StandardDeviation)
					});
					// Every series repeats the same tolerance from the settings.
					settingsTestResult.AppendParameter(new Parameter
					{
						Key = "Balance:Tolerance",
						Value = FormatWeight(RepeatTestSettings.Tolerance)
					});
					settingsTestResult.AppendParameter(new TranslatableParameter
					{
						Key = "Balance:TestResult",
						Value = EnumToTranslatableKey.GetKey(result.TestResult)
					});

				}

				// The overall result comes from Result, which the state machine sets when the test
				// ends.
				settingsTestResult.AppendTitle(new Title
				{
					Key = "Balance:OverallResultsTitle"
				});

				settingsTestResult.AppendParameter(new TranslatableParameter
				{
					Key = "Balance:TestResult",
					Value = EnumToTranslatableKey.GetKey(Result)
				});

				RecordService.AppendPart(settingsTestResult);
			}
			catch
			{

			}
			finally
			{
				RecordService.FinishRecord();
			}
		}

		#endregion //Overrides
	}
}
