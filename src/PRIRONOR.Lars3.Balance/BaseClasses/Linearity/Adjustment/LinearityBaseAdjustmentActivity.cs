using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Activity;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment
{
	/// <summary>
	/// Activity for the linearity adjustment. This class is independent of the type of the balance.
	/// </summary>
	public class LinearityBaseAdjustmentActivity : StartableActivity
	{
		/// <summary>
		/// The Logger for this class.
		/// </summary>
		protected static readonly ILogger Logger = new Logger();

		#region State and central properties

		private LinearityState _state;

		/// <summary>
		/// The current state.
		/// </summary>
		public LinearityState State
		{
			get
			{
				return _state;
			}

			set
			{
				if (value != _state)
				{
					_state = value;
					RaisePropertyChanged(nameof(State));
				}
			}
		}

		/// <summary>
		/// The steps, the activity has already been through. Each step has a timespan (up until the time the next state is entered).
		/// </summary>
		public ObservableCollection<LinearityStep> Steps { get; } = new ObservableCollection<LinearityStep>();

		/// <summary>
		/// The linearity method to be used.
		/// </summary>
		private LinearityMethod _selectedMethod;

		/// <summary>
		/// The linearity method to be used.
		/// </summary>
		public LinearityMethod SelectedMethod
		{
			get
			{
				return _selectedMethod;
			}
			set
			{
				if (value != _selectedMethod)
				{
					_selectedMethod = value;
					RaisePropertyChanged(nameof(SelectedMethod));
				}
			}
		}

		/// <summary>
		/// The test weight measured by the current linearity adjustment.
		/// </summary>
		public Weight TestWeight
		{
			get
			{
				return Adjustment.TestWeight;
			}
		}


		/// <summary>
		/// The test weight unit used by the current linearity adjustment.
		/// </summary>
		public Unit TestWeightUnit { get; protected set; }

		/// <summary>
		/// Set only when the adjustment ends with a timeout; cleared at the start of each run.
		/// </summary>
		public bool ZeroFailed { get; set; }

		/// <summary>
		/// The number of built-in weights.
		/// </summary>
		protected int NumberOfWeights { get; set; }

		/// <summary>
		/// The adjustment being executed by this activity.
		/// </summary>
		protected readonly ILinearityAdjustment Adjustment;

		/// <summary>
		/// Provides the balances test specification.
		/// </summary>
		private readonly ITestSpecificationProvider _testSpecificationProvider;

		/// <summary>
		/// Provides access to the built-in weights.
		/// </summary>
		private readonly IBuiltInWeights _builtInWeights;

		/// <summary>
		/// The core of the application.
		/// </summary>
		protected readonly ICore Core;

		/// <summary>
		/// Used to set and get the balance mode.
		/// </summary>
		protected readonly IBalanceModeManager BalanceModeManager;

		/// <summary>
		/// Used to create a record of the linearity (if necessary).
		/// </summary>
		private readonly IRecordService _recordService;

		/// <summary>
		/// Gets the <see cref="Balance"/> component.
		/// </summary>
		protected readonly IBalance Balance;

		/// <summary>
		/// Publishes and subscribes events.
		/// </summary>
		protected readonly IEventNotifier EventNotifier;

		/// <summary>
		/// The test specification provider.
		/// </summary>
		protected ITestSpecificationProvider TestSpecificationProvider => _testSpecificationProvider;

		#endregion

		#region Execution procedure and related methods

		/// <summary>
		/// Is supposed to be externally and synchronously set to ask the running execution process to do something else.
		/// </summary>
		protected volatile AsyncRequest _asyncRequest;

		protected AsyncRequest AsyncReq
		{
			get
			{
				return _asyncRequest;
			}
			set
			{
				_asyncRequest = value;
			}
		}

		/// <summary>
		/// Created with a count of zero, so RunAsync waits after each run until Finish, Repeat or
		/// Reset releases it.
		/// </summary>
		protected SemaphoreSlim _semaphore;

		/// <summary>
		/// Used to internally cancel the adjustment. 
		/// </summary>
		protected CancellationTokenSource _subTaskCancellationToken;

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearityBaseAdjustmentActivity" /> class.
		/// </summary>
		/// <param name="adjustment">The adjustment being executed by this activity.</param>
		/// <param name="testSpecificationProvider">Provides the balances test specification.</param>
		/// <param name="builtInWeights">Provides access to the built-in weights.</param>
		/// <param name="core">The core of the application.</param>
		/// <param name="balanceModeManager">Used to set and get the balance mode.</param>
		/// <param name="recordService">Used to create a record of the linearity (if necessary).</param>
		/// <param name="balance">Gets the <see cref="Balance"/> component.</param>
		/// <param name="eventNotifier">Publishes and subscribes events.</param>
		/// <exception cref="ArgumentNullException"><paramref name="adjustment" /> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="testSpecificationProvider" /> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="builtInWeights" /> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="core" /> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="balanceModeManager" /> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="recordService" /> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="balance" /> is <see langword="null" />.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="eventNotifier" /> is <see langword="null" />.</exception>
		public LinearityBaseAdjustmentActivity(ILinearityAdjustment adjustment, ITestSpecificationProvider testSpecificationProvider, IBuiltInWeights builtInWeights, ICore core, IBalanceModeManager balanceModeManager, IRecordService recordService, IBalance balance, IEventNotifier eventNotifier)
		{
			if (adjustment == null)
			{
				throw new ArgumentNullException(nameof(adjustment));
			}

			if (testSpecificationProvider == null)
			{
				throw new ArgumentNullException(nameof(testSpecificationProvider));
			}

			if (builtInWeights == null)
			{
				throw new ArgumentNullException(nameof(builtInWeights));
			}

			if (core == null)
			{
				throw new ArgumentNullException(nameof(core));
			}

			if (balanceModeManager == null)
			{
				throw new ArgumentNullException(nameof(balanceModeManager));
			}

			if (recordService == null)
			{
				throw new ArgumentNullException(nameof(recordService));
			}

			if (balance == null)
			{
				throw new ArgumentNullException(nameof(balance));
			}

			if (eventNotifier == null)
			{
				throw new ArgumentNullException(nameof(eventNotifier));
			}

			Adjustment = adjustment;
			_testSpecificationProvider = testSpecificationProvider;
			_builtInWeights = builtInWeights;
			Core = core;
			BalanceModeManager = balanceModeManager;
			_recordService = recordService;
			Balance = balance;
			EventNotifier = eventNotifier;
		}

		/// <summary>
		/// This method is called once before <see cref="StartableActivity.RunAsync" /> is called. There it may be the case that the processor is still unavailable.
		/// </summary>
		/// <param name="cancellationToken">A cancellation token.</param>
		/// <exception cref="OperationCanceledException">Operation was canceled.</exception>
		/// <exception cref="Exception">An unknown error occured.</exception>
		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			if (Core.CoreState != CoreState.Connected)
			{
				// Initialization needs a connected core; without it the activity does not start.
				throw new ConnectionRequiredException();
			}

			try
			{
				// A connection failure while switching on only publishes a notice, and other
				// failures are ignored, so initialization continues either way.
				await Balance.SwitchBalanceOnAsync(cancellationToken);
			}
			catch (ConnectorException)
			{
				{
					EventNotifier.Publish(new ConnectionRequiredEvent());
				}
			}
			catch (Exception)
			{
				// Do nothing, SwitchBalanceOnAsync should check whether is has already been switched on
			}

			try
			{
				await OnInitializeGetTestWeightUnitAsync(cancellationToken);
			}
			catch (UnsupportedUnitException ex)
			{
				// An unsupported unit in the linearity specification is turned into a message for
				// the user; nothing else is caught here.
				throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, ex);
			}

			await base.OnInitializeAsync(cancellationToken);
		}

		protected virtual async Task OnInitializeGetTestWeightUnitAsync(CancellationToken cancellationToken)
		{
			TestWeightUnit = (await _testSpecificationProvider.GetLinearitySpecification(cancellationToken)).Unit;
		}

		/// <summary>
		/// This method is called once after <see cref="StartableActivity.RunAsync" /> has run to completion.
		/// </summary>
		/// <exception cref="OperationCanceledException">Operation was canceled.</exception>
		/// <exception cref="InvalidOperationException"><see cref="StartableActivity.OnActivateAsync" /> has been called already or the activity has not been activated yet.</exception>
		/// <exception cref="Exception">An unknown error occured.</exception>
		protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
		{
			State = LinearityState.None;
			try
			{
				// The balance mode cannot be set aproved model is not active, so the manager is not created
				if (await Balance.IsApprovedModel(cancellationToken))
				{
					await BalanceModeManager.EnsureModeAsync(BalanceMode.Service,
						state => { State = state == BalanceModeManagerState.Switching ? LinearityState.SwitchingMode : LinearityState.AwaitingApprovedModeSwitch; }, cancellationToken);
				}

				NumberOfWeights = await _builtInWeights.GetNumberOfWeights(cancellationToken);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new Exception(Text.InstrumentBusyInstruction, exception);
			}

			await base.OnActivatedAsync(cancellationToken);

			// Set only after the base activation has succeeded.
			State = LinearityState.AwaitingStart;
		}

		/// <summary>
		/// The name must always be returned in English, unless a localization service is provided that returns the localization. Note, a string is returned and the property is not getting localized.
		/// </summary>
		/// <returns>The name of the activity.</returns>
		public override string Name => Text.LinearityAdjustmentTitle;

		/// <summary>
		/// Performs the linearity adjustment.
		/// </summary>
		/// <param name="cancellationToken">A cancellation token.</param>
		/// <exception cref="OperationCanceledException">Operation was canceled.</exception>
		/// <exception cref="ConnectorException">An technical issue with the connection occurred. Edit the connection settings and try again.</exception>
		/// <exception cref="Exception">An unknown error occurred.</exception>
		protected override async Task RunAsync(CancellationToken cancellationToken)
		{
			State = LinearityState.SettingsConfirmed;

			try
			{
				// This uses the activity's own token source instead of the passed token, so a
				// cancel of the passed token does not stop this call.
				await Balance.SwitchBalanceOnAsync(CancellationTokenSource.Token);
			}
			catch (ConnectorException)
			{
				{
					EventNotifier.Publish(new ConnectionRequiredEvent());
				}
			}
			catch (Exception)
			{
				// Do nothing, SwitchBalanceOnAsync should check whether is has already been switched on
			}
			
			ZeroFailed = false;

			// A fresh zero-count semaphore for each RunAsync; the public commands use a null check
			// because it does not exist before the first run.
			_semaphore = new SemaphoreSlim(0);

			_asyncRequest = AsyncRequest.None;

			// The loop runs again only when a run ended with no request recorded, for example
			// after a cancel with Reset. Finish, Repeat and Reset all leave the loop.
			while (_asyncRequest != AsyncRequest.Reset && _asyncRequest != AsyncRequest.Finish && _asyncRequest != AsyncRequest.Repeat)
			{
				_asyncRequest = AsyncRequest.None;
				Result = ExecutorResult.NotAvailable;
				// Steps from a previous pass are dropped so that the record and view show only the
				// current run.
				Steps.Clear();
				// This linked source lets Reset cancel only the current run, while outside
				// cancellation still flows through the token passed in.
				using (_subTaskCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
				{
					try
					{
						// The start status is captured before the adjustment changes anything, and
						// kept for CreateRecord.
						await StartStatusRecord(cancellationToken);

						// Subscribed for this run only; the finally block unsubscribes, so
						// repeated passes never add duplicate handlers.
						Adjustment.PropertyChanged += _adjustment_PropertyChanged;
						await Adjustment.Execute(_selectedMethod, _subTaskCancellationToken.Token);
						if (Steps.Any())
						{
							// Closes the last step, since no further state change will set its
							// timestamp.
							Steps.Last().Timestamp = DateTime.Now;
						}
						Result = Adjustment.ExecutorResult;
						State = LinearityState.ReadyToFinish;

						// Blocks until Finish, Repeat or Reset releases the semaphore, or the
						// linked token is cancelled.
						await _semaphore.WaitAsync(_subTaskCancellationToken.Token);
					}
					catch (Exception ex)
					{
						Logger.Error(ex);
						// A cancel caused by Reset returns straight to AwaitingStart; any other
						// cancel still lets the user finish and record a Canceled result.
						if (Adjustment.ExecutorResult == ExecutorResult.Canceled)
						{
							if (_asyncRequest == AsyncRequest.Reset)
							{
								State = LinearityState.AwaitingStart;
							}
							else
							{
								Result = ExecutorResult.Canceled;
								State = LinearityState.ReadyToFinish;
								await _semaphore.WaitAsync(_subTaskCancellationToken.Token);
							}
						}
						else if (Adjustment.ExecutorResult == ExecutorResult.Timeout)
						{
							// A timeout is reported as a zero failure and can be finished and
							// recorded like a normal result.
							ZeroFailed = true;

							Result = ExecutorResult.Timeout;
							State = LinearityState.ReadyToFinish;
							await _semaphore.WaitAsync(_subTaskCancellationToken.Token);
						}
						else
						{
							// For Other and connection failures, all progress is discarded and the
							// exception reaches the caller.
							Result = ExecutorResult.NotAvailable;
							Steps.Clear();
							State = LinearityState.AwaitingStart;

							throw;
						}
					}
					finally
					{
						Adjustment.PropertyChanged -= _adjustment_PropertyChanged;
						_subTaskCancellationToken = null;
					}
				}
			}

			// Finish and Repeat both write a record; only Finish completes the activity. Reset
			// leaves without a record.
			if (_asyncRequest == AsyncRequest.Finish)
			{
				// Create the record (as it was started before the link to sessions was known )
				await CreateRecord(cancellationToken);
				State = LinearityState.Finished;
				RaiseCompleted();
				return;
			}

			if (_asyncRequest == AsyncRequest.Repeat)
			{
				// Create the record (as it was started before the link to sessions was known )
				await CreateRecord(cancellationToken);
			}

			Steps.Clear();
			State = LinearityState.AwaitingStart;
			Result = ExecutorResult.NotAvailable;
		}

		protected void _adjustment_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The activity mirrors every state report, but adds a step only when the state differs
			// from the last step, so repeated responses never create duplicate steps.
			State = Adjustment.State;
			if (Steps.Any())
			{
				if (Steps.Last().State != Adjustment.State)
				{
					Steps.Last().Timestamp = DateTime.Now;
				}
				else
				{
					return;
				}
			}

			// TestWeight is read at this moment, so each step keeps the weight that was known when
			// it began.
			Steps.Add(new LinearityStep(Adjustment.State, TestWeight, TestWeightUnit));

			RaisePropertyChanged(nameof(HasUnsavedData));
		}

		/// <summary>
		/// Finishes the linearity adjustment. Only in the <see cref="LinearityState.ReadyToFinish"/> state this is allowed.
		/// </summary>
		/// <exception cref="InvalidOperationException"> <see cref="State"></see> is not <see cref="LinearityState.ReadyToFinish"/>.</exception>
		public void Finish()
		{
			// Finish is accepted only while RunAsync waits at ReadyToFinish; the request must be
			// set before the release so that the loop sees it.
			if (State != LinearityState.ReadyToFinish)
			{
				throw new InvalidOperationException();
			}

			_asyncRequest = AsyncRequest.Finish;
			_semaphore?.Release();
		}

		/// <summary>
		/// Resets the linearity adjustment. It always possible to call this method, if another session is started.
		/// </summary>
		public virtual void Reset()
		{
			// Ignored while waiting for start, so a Reset with no run in progress cannot release
			// the semaphore early and skip the next wait.
			if (State == LinearityState.AwaitingStart)
			{
				// Ignore if already reset and wait for Start is active
				return;
			}

			// The cancel stops a running adjustment; the release ends a wait at ReadyToFinish.
			// Doing both covers either point.
			_asyncRequest = AsyncRequest.Reset;
			_subTaskCancellationToken?.Cancel();

			_semaphore?.Release();
		}

		/// <summary>
		/// Repeats the linearity adjustment. Only in the <see cref="LinearityState.ReadyToFinish"/> state this is allowed.
		/// </summary>
		/// <exception cref="InvalidOperationException"> <see cref="State"></see> is not <see cref="LinearityState.ReadyToFinish"/>.</exception>
		public virtual void Repeat()
		{
			if (State != LinearityState.ReadyToFinish)
			{
				throw new InvalidOperationException();
			}

			_asyncRequest = AsyncRequest.Repeat;
			_semaphore?.Release();
		}

		#endregion

		/// <inheritdoc />
		public override bool HasUnsavedData => State != LinearityState.AwaitingStart && State != LinearityState.SwitchingMode
													   && State != LinearityState.None && State != LinearityState.AwaitingApprovedModeSwitch && State != LinearityState.Finished;

		#region overrides

		/// <summary>
		/// Write the info for status start record.
		/// </summary>
		/// <param name="cancellationToken"></param>
		protected async Task StartStatusRecord(CancellationToken cancellationToken)
		{
			// The start status is stored in fields because the record is written only after the
			// run, when the status at the start can no longer be read.
			_startCondition = await RecordHelper.GetBalanceStatusAtStartAsync(Balance, cancellationToken);
			_startAdjustmentCondition = await RecordHelper.GetAdjustmentStatusAtStartAsync(Balance, cancellationToken);
		}

		private NamedRecordPart _startCondition;
		private NamedRecordPart _startAdjustmentCondition;

		/// <summary>
		/// Creates the procedure log.
		/// </summary>
		/// <param name="cancellationToken">A cancellation token.</param>
		protected async Task CreateRecord(CancellationToken cancellationToken)
		{
			// The record is built only from status taken at start and end plus the settings; the
			// individual steps are not written.
			_recordService.StartRecord(GetType().FullName);
			_recordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
			// Status start
			_recordService.AppendPart(_startCondition);
			_recordService.AppendPart(_startAdjustmentCondition);

			// Status end
			_recordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(Balance, cancellationToken));
			_recordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(Balance, cancellationToken));

			// Settings
			FormattedResult formattedResult = new FormattedResult();
			formattedResult.AppendTitle(new Title { Key = "Balance:Settings" });
			formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:LinearityMethod", Value = EnumToTranslatableKey.GetKey(SelectedMethod) });
			formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:Result", Value = EnumToTranslatableKey.GetKey(Result) });
			_recordService.AppendPart(formattedResult);

			_recordService.FinishRecord();
		}

		#endregion
	}
}
