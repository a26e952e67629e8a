/*
 * Runs an instrument self-test of up to six stirrers as a checklist activity, with one
 * Pass/Fail/N/A item per stirrer. OnInitializeAsync reads which function boards are present and
 * the instrument info, and OnReset uses the board flags to decide which stirrer items exist. A
 * StartStirrerNTestAsync call resets that stirrer's item to N/A and puts ActStirrersTestState into
 * a "started" state. The next Proceed call then runs the matching instrument command through
 * RunPumpTestAsync, DoTestAsync and ExecuteMethod, and it finishes the activity when no test is
 * pending. DoTestAsync marks the item, collects device errors in ErrorList and fills
 * StirrerTestResults with three voltage rows, and CreateRecord writes all of this to the record
 * service.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Stirrers
{
    using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
    using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
    using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
    using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
    using PRIRONOR.Lars3.Activity.Checklist;
    using PRIRONOR.Lars3.Balance.Properties;
    using PRIRONOR.Lars3.Record;
    using inMotionService;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Stirrers test activity class.
    /// </summary>
    public class StirrersTestActivity : InMotionChecklistBaseActivity
    {
        /// <summary>
        /// Core object reference.
        /// </summary>
        private readonly ICore _core;

        /// <summary>
        /// Test error data object reference.
        /// </summary>
        private IInMotionTestError ErrorData;

        /// <summary>
        /// Save AutoTest results on service.
        /// </summary>
        private IRecordService _recordService;

        /// <summary>
        /// Instrument information object.
        /// </summary>
        private InMotionInstrumentInfo _instrumentInfo;

        /// <summary>
        /// InMotion main service communication object.
        /// </summary>
        private readonly IInMotionCommunication _inMotionCommunication;

        /// <summary>
        /// Function board 1 available?
        /// </summary>
        private bool _hasFunctionBoard1;

        /// <summary>
        /// Function board 2 available?
        /// </summary>
        private bool _hasFunctionBoard2;

        /// <summary>
        /// Function board counter.
        /// </summary>
        private uint _functionOptionCounter;

        /// <summary>
        /// Checklist items.
        /// </summary>
        private ChecklistItem[] _items;

        /// <summary>
        /// State of Stirrers test.
        /// </summary>
        private StirrersTestState _actStirrersTestState = StirrersTestState.ReadyState;

        /// <summary>
        /// Display text when instrument returns error.
        /// </summary>
        private string _deviceMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="StirrersTestActivity"/> class.
        /// </summary>
        /// <param name="recordService">Save AutoTest results on service.</param>
        /// <param name="core">Core object reference.</param>
        /// <param name="inMotionCommunication">The communication layer object.</param>
        public StirrersTestActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication)
            : base(ChecklistActivityState.Started, recordService)
        {
            // The injected communication object is used only for the board, counter, instrument
            // info and tolerance queries; ExecuteMethod builds its own InMotionCommunication from
            // _core for every command.
            this._core = core;
            this._inMotionCommunication = inMotionCommunication;
            this._recordService = recordService;
        }

        /// <summary>
        /// List with results of checklist options.
        /// </summary>
        public ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();

        /// <summary>
        /// List with AutoTest error messages.
        /// </summary>
        public readonly ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();

        /// <summary>
        /// List for Stirrer measured data results.
        /// </summary>
        public ObservableCollection<StirrerTestResult> StirrerTestResults = new ObservableCollection<StirrerTestResult>();

        /// <summary>
        /// Gets checklist options.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            // Each read builds a new option array through CreateOptions, so checking an option
            // obtained here does not change the options held by the items in _items.
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Does not raise any exceptions.")]
            get { return CreateOptions(); }
        }

        /// <summary>
        /// Gets the activity name.
        /// </summary>
        public override string Name
        {
            // The name comes from the localized text resources, so it follows the UI culture.
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Does not raise any exceptions.")]
            get { return InMotionText.StirrerTestTitle; }
        }

        /// <summary>
        /// Gets the checklist items.
        /// </summary>
        public override IEnumerable<IChecklistItem> Checklist
        {
            // SetResult and DeleteResult loop over this property, so OnReset must have built
            // _items before a test is started or its result is set.
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1811:AvoidUncalledPrivateCode", Justification = "Used by checklist.")]
            get { return _items; }
        }

        /// <summary>
        /// Create checklist options.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Does not raise any exceptions.")]
        private static IChecklistItemOption[] CreateOptions()
        {
            // Three options per item; N/A starts checked, so every stirrer item reads N/A until
            // DoTestAsync sets Pass or Fail for it.
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption
                {
                    // DeleteResult finds the N/A option by comparing Name with Text.NA, so that
                    // option's name must stay equal to this resource value.
                    Name = Text.ChecklistResultPass,
                    RelatedResult = ExecutorResult.Passed,
                },
                new ChecklistItemOption
                {
                    Name = Text.ChecklistResultFail,
                    RelatedResult = ExecutorResult.Failed,
                },
                new ChecklistItemOption
                {
                    Name = Text.NA,
                    RelatedResult = ExecutorResult.NotAvailable,
                    IsChecked = true,
                }
            };
        }

        /// <summary>
        /// Gets or sets text to display if instrument returns error.
        /// </summary>
        public string DeviceMessage
        {
            // DoTestAsync sets this to the device error message and detail when a stirrer command
            // returns a nonzero error code.
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Does not raises any exceptions.")]
            get { return _deviceMessage; }
            set
            {
                _deviceMessage = value;
                // The change notification is raised on every set, even when the value is the same,
                // so bound views refresh each time.
                this.RaisePropertyChanged("DeviceMessage");
            }
        }

        /// <summary>
        /// Gets or sets value indicating that function board 1 is available.
        /// </summary>
        public bool HasFunctionBoard1
        {
            // Assigned only in OnInitializeAsync from the instrument query.
            get
            {
                return _hasFunctionBoard1;
            }

            // The private setter keeps the flag read-only outside the class, and OnReset depends
            // on it to decide whether stirrer 3 and 4 items exist.
            private set
            {
                _hasFunctionBoard1 = value;
                this.RaisePropertyChanged("HasFunctionBoard1");
            }
        }

        /// <summary>
        /// Gets or sets value indicating that function board 2 is available.
        /// </summary>
        public bool HasFunctionBoard2
        {
            // Assigned only in OnInitializeAsync from the instrument query.
            get
            {
                return _hasFunctionBoard2;
            }

            // OnReset reads this together with HasFunctionBoard1 to choose whether the extra pair
            // is numbered 3–4 or 5–6.
            private set
            {
                _hasFunctionBoard2 = value;
                this.RaisePropertyChanged("HasFunctionBoard2");
            }
        }

        /// <summary>
        /// Gets or sets instrument function board counter for available options.
        /// </summary>
        public uint FunctionOptionCounter
        {
            // Filled once during initialization and exposed for binding.
            get
            {
                return _functionOptionCounter;
            }

            // The change notification lets a bound view show the counter after the asynchronous
            // query completes.
            private set
            {
                _functionOptionCounter = value;
                this.RaisePropertyChanged("FunctionOptionCounter");
            }
        }

        /// <summary>
        /// Gets the current state of the Stirrers test.
        /// </summary>
        public StirrersTestState ActStirrersTestState
        {
            // Proceed branches on this value: any of the six started states runs a test, and every
            // other state finishes the activity.
            get { return _actStirrersTestState; }
            // Every transition raises PropertyChanged, so views bound to the state update as a
            // test moves through started, running, ready or failed.
            private set
            {
                _actStirrersTestState = value;
                this.RaisePropertyChanged("ActStirrersTestState");
            }
        }

        /// <summary>
        /// On initialize async activity.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // The board flags must be known before OnReset builds the checklist, because OnReset
            // reads them to decide which stirrer items to add. These queries use the activity's
            // own CancellationTokenSource token, while the instrument info query below uses the
            // token passed in.
            this.HasFunctionBoard1 = await this._inMotionCommunication.HasFunctionBoard1Async(this.CancellationTokenSource.Token);
            this.HasFunctionBoard2 = await this._inMotionCommunication.HasFunctionBoard2Async(this.CancellationTokenSource.Token);

            this.FunctionOptionCounter = await this._inMotionCommunication.GetFunctionBoardCounterAsync(this.CancellationTokenSource.Token);

            // Kept for CreateRecord, which prints the instrument software version from it as the
            // first row of the record.
            this._instrumentInfo = await this._inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);

            // The base initialization runs only after all instrument data has been read.
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// <see cref="IChecklistActivity.Proceed" />.
        /// </summary>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        public async Task Proceed()
        {
            // A test runs only when a StartStirrerNTestAsync call has left a started state. After
            // a test, DoTestAsync leaves Ready or Failed, so a second Proceed without a new start
            // finishes the activity.
            if (this.ActStirrersTestState == StirrersTestState.Stirrer1TestStartedState ||
                this.ActStirrersTestState == StirrersTestState.Stirrer2TestStartedState ||
                this.ActStirrersTestState == StirrersTestState.Stirrer3TestStartedState ||
                this.ActStirrersTestState == StirrersTestState.Stirrer4TestStartedState ||
                this.ActStirrersTestState == StirrersTestState.Stirrer5TestStartedState ||
                this.ActStirrersTestState == StirrersTestState.Stirrer6TestStartedState)
            {
                // RunPumpTestAsync maps the current started state to the stirrer command and
                // checklist identifier.
                await this.RunPumpTestAsync();
            }
            else
            {
                // State is set to Finished before the base Finish runs, so the base sees the
                // activity as finished.
                this.State = ChecklistActivityState.Finished;
                await base.Finish();
            }
        }

        /// <summary>
        /// <see cref="PRIRONOR.Lars3.Activity.Checklist.IChecklistActivity.Reset()"/>
        /// </summary>
        protected override void OnReset()
        {
            // Stirrers 1 and 2 are always listed, and each present function board adds two more.
            // For example, with no boards there are 2 items; with board 1 only, items 1–4; with
            // board 2 only, also items 1–4; with both, items 1–6.
            var items = new List<ChecklistItem>();

            // The identifier strings ("Stirrer1Test" and so on) must match those used by
            // RunPumpTestAsync and the Start methods, since results are found by exact identifier
            // comparison.
            items.Add(new ChecklistItem(string.Empty, "Stirrer1Test", "InMotion:Stirrer1TestResultReturnedFromInstrument", CreateOptions(), false, null));
            items.Add(new ChecklistItem(string.Empty, "Stirrer2Test", "InMotion:Stirrer2TestResultReturnedFromInstrument", CreateOptions(), false, null));

            // Board 1 supplies stirrers 3 and 4.
            if (this.HasFunctionBoard1)
            {
                items.Add(new ChecklistItem(string.Empty, "Stirrer3Test", "InMotion:Stirrer3TestResultReturnedFromInstrument", CreateOptions(), false, null));
                items.Add(new ChecklistItem(string.Empty, "Stirrer4Test", "InMotion:Stirrer4TestResultReturnedFromInstrument", CreateOptions(), false, null));
            }

            if (this.HasFunctionBoard2)
            {
                // With both boards, board 2 supplies stirrers 5 and 6; without board 1, its
                // stirrers take the numbers 3 and 4 so the numbering stays continuous.
                if (this.HasFunctionBoard1)
                {
                    items.Add(new ChecklistItem(string.Empty, "Stirrer5Test", "InMotion:Stirrer5TestResultReturnedFromInstrument", CreateOptions(), false, null));
                    items.Add(new ChecklistItem(string.Empty, "Stirrer6Test", "InMotion:Stirrer6TestResultReturnedFromInstrument", CreateOptions(), false, null));
                }
                else
                {
                    items.Add(new ChecklistItem(string.Empty, "Stirrer3Test", "InMotion:Stirrer3TestResultReturnedFromInstrument", CreateOptions(), false, null));
                    items.Add(new ChecklistItem(string.Empty, "Stirrer4Test", "InMotion:Stirrer4TestResultReturnedFromInstrument", CreateOptions(), false, null));
                }
            }

            // Replacing the array drops all earlier Pass/Fail marks, because every item gets fresh
            // options from CreateOptions with N/A checked.
            this._items = items.ToArray();

            // The base reset runs after _items is rebuilt, so it works on the new checklist.
            base.OnReset();
        }

        /// <summary>
        /// <see cref="InMotionActivity.CancelAsync" />.
        /// </summary>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        protected override async Task OnCancelAsync()
        {
            // Mechanics are reset before the base cancellation runs; ResetMechanicsAsync swallows
            // its own exceptions, so base.OnCancelAsync is still reached if the reset command
            // fails.
            await this.ResetMechanicsAsync();
            await base.OnCancelAsync();
        }

        /// <summary>
        /// <see cref="IActivity.OnActivated" />.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Only forwards to the base implementation.
            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// <see cref="IActivity.OnActivate" />.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Activation is refused unless the core is connected, since every test step sends
            // instrument commands.
            if (this._core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Execute requested measurement and save result by Stirrer speed.
        /// </summary>
        /// <param name="state">State when starting the test.</param>
        /// <param name="test">Test name identification string.</param>
        /// <param name="errorText">Error text for error result list.</param>
        /// <param name="method">Measurement test requested.</param>
        /// <param name="errorState">State when an error happened.</param>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2007:ConsiderCallingConfigureAwait", Justification = "We want to stay inside Thread")]
        private async Task DoTestAsync(StirrersTestState state, string test, string errorText, InMotionMethods method, StirrersTestState errorState)
        {
            // The running state is set before the command is sent, so the view shows progress
            // during the call. Clearing the rows means StirrerTestResults, and therefore the raw
            // data table in CreateRecord, only ever holds the rows of the most recent stirrer
            // test.
            this.ActStirrersTestState = state;
            this.StirrerTestResults.Clear();

            // ExecuteMethod returns a plain object; for the stirrer commands it is cast to
            // InMotionStirrerResults, and the cast throws if the executor returns any other type.
            var stirrerResults = await this.ExecuteMethod(method);
            var result = (InMotionStirrerResults)stirrerResults;

            // AddToErrorList returns early when the error code is 0, so only failing runs add an
            // entry.
            this.AddToErrorList(errorText, result.error);

            // Pass or Fail depends only on the device error code; the three per-voltage success
            // flags below do not change the checklist result.
            this.SetResult(result.error.errorCode == 0 ? ExecutorResult.Passed : ExecutorResult.Failed, test);

            // The beep command's result is discarded.
            await this.ExecuteMethod(InMotionMethods.Beep);

            // Tolerances are read again on every test run and are used only to build the display
            // strings below.
            var limits = await this._inMotionCommunication.GetTolerances(this.CancellationTokenSource.Token);

            // The local starts from default and has its members set, which works only if
            // StirrerTestResult is a struct; each Add stores a copy, so reusing the local for the
            // next row leaves earlier rows unchanged.
            StirrerTestResult resultData = default(StirrerTestResult);
            // The description is formatted with the invariant culture, while the numbers below use
            // the current culture so their decimal separator matches the user's locale.
            resultData.ParameterDescription = String.Format(CultureInfo.InvariantCulture, InMotionText.VoltageAtPercentSpeed, InMotionText.Zero);
            // The raw reading is scaled by 0.001 and shown with one decimal. For example, 12345
            // becomes 12.345, which is displayed as "12.3" followed by a space and the volt unit
            // text.
            resultData.ValueString = String.Format(CultureInfo.CurrentCulture, "{0:0.0}", (result.voltage0 * 0.001)) + " " + InMotionText.VoltUnit;
            // The tolerance is shown as "min ... max" on the same scale; for example, limits of
            // 1000 and 3000 are displayed as "1.0 ... 3.0" followed by the unit.
            resultData.ToleranceCriterionString = String.Format(CultureInfo.CurrentCulture, "{0:0.0}", (limits.stirrer0_min * 0.001)) + " ... "
                + String.Format(CultureInfo.CurrentCulture, "{0:0.0}", (limits.stirrer0_max * 0.001)) + " " + InMotionText.VoltUnit;
            // The pass flag comes from the device and is not computed here from the limits.
            resultData.PastFailedStatus = result.voltage0_success;
            this.StirrerTestResults.Add(resultData);

            // The same pattern is repeated for the 50 % speed reading and its limits.
            resultData.ParameterDescription = String.Format(CultureInfo.InvariantCulture, InMotionText.VoltageAtPercentSpeed, InMotionText.Fifty);
            resultData.ValueString = String.Format(CultureInfo.CurrentCulture, "{0:0.0}", (result.voltage50 * 0.001)) + " " + InMotionText.VoltUnit;
            resultData.ToleranceCriterionString = String.Format(CultureInfo.CurrentCulture, "{0:0.0}", (limits.stirrer50_min * 0.001)) + " ... "
                + String.Format(CultureInfo.CurrentCulture, "{0:0.0}", (limits.stirrer50_max * 0.001)) + " " + InMotionText.VoltUnit;
            resultData.PastFailedStatus = result.voltage50_success;
            this.StirrerTestResults.Add(resultData);

            // The same pattern is repeated for the 100 % speed reading and its limits.
            resultData.ParameterDescription = String.Format(CultureInfo.InvariantCulture, InMotionText.VoltageAtPercentSpeed, InMotionText.Hundred);
            resultData.ValueString = String.Format(CultureInfo.CurrentCulture, "{0:0.0}", (result.voltage100 * 0.001)) + " " + InMotionText.VoltUnit;
            resultData.ToleranceCriterionString = String.Format(CultureInfo.CurrentCulture, "{0:0.0}", (limits.stirrer100_min * 0.001)) + " ... "
                + String.Format(CultureInfo.CurrentCulture, "{0:0.0}", (limits.stirrer100_max * 0.001)) + " " + InMotionText.VoltUnit;
            resultData.PastFailedStatus = result.voltage100_success;
            this.StirrerTestResults.Add(resultData);

            // On success the activity goes back to Ready; otherwise the device text is published
            // and the error state is set. Neither is a started state, so the next Proceed finishes
            // the activity unless a new test is started first.
            if (result.error.errorCode == 0)
            {
                this.ActStirrersTestState = StirrersTestState.ReadyState;
            }
            else
            {
                // The message and the detail are joined with one space.
                this.DeviceMessage = result.error.errorMessage + " " + result.error.errorDetail;
                this.ActStirrersTestState = errorState;
            }
        }

        /// <summary>
        /// Start Stirrer 1 test and handle state.
        /// </summary>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        public async Task StartStirrer1TestAsync()
        {
            // Resetting the item to N/A first means a re-run does not keep the earlier Pass or
            // Fail. No instrument command is sent here; the test itself runs on the next Proceed.
            this.DeleteResult("Stirrer1Test");
            this.ActStirrersTestState = StirrersTestState.Stirrer1TestStartedState;

            // Awaiting a completed task keeps the method asynchronous, and it completes
            // synchronously.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Start Stirrer 2 test and handle state.
        /// </summary>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        public async Task StartStirrer2TestAsync()
        {
            // Resets the stirrer 2 item to N/A and arms the test for the next Proceed, like the
            // stirrer 1 method.
            this.DeleteResult("Stirrer2Test");
            this.ActStirrersTestState = StirrersTestState.Stirrer2TestStartedState;

            await Task.FromResult(0);
        }

        /// <summary>
        /// Start Stirrer 3 test and handle state.
        /// </summary>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        public async Task StartStirrer3TestAsync()
        {
            // Resets the stirrer 3 item to N/A and arms the test for the next Proceed.
            this.DeleteResult("Stirrer3Test");
            this.ActStirrersTestState = StirrersTestState.Stirrer3TestStartedState;

            await Task.FromResult(0);
        }

        /// <summary>
        /// Start Stirrer 4 test and handle state.
        /// </summary>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        public async Task StartStirrer4TestAsync()
        {
            // Resets the stirrer 4 item to N/A and arms the test for the next Proceed.
            this.DeleteResult("Stirrer4Test");
            this.ActStirrersTestState = StirrersTestState.Stirrer4TestStartedState;

            await Task.FromResult(0);
        }

        /// <summary>
        /// Start Stirrer 5 test and handle state.
        /// </summary>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        public async Task StartStirrer5TestAsync()
        {
            // Resets the stirrer 5 item to N/A and arms the test for the next Proceed.
            this.DeleteResult("Stirrer5Test");
            this.ActStirrersTestState = StirrersTestState.Stirrer5TestStartedState;

            await Task.FromResult(0);
        }

        /// <summary>
        /// Start Stirrer 6 test and handle state.
        /// </summary>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        public async Task StartStirrer6TestAsync()
        {
            // Resets the stirrer 6 item to N/A and arms the test for the next Proceed.
            this.DeleteResult("Stirrer6Test");
            this.ActStirrersTestState = StirrersTestState.Stirrer6TestStartedState;

            await Task.FromResult(0);
        }

        /// <summary>
        /// Run Stirrer test requested by current state.
        /// </summary>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        private async Task RunPumpTestAsync()
        {
            // These defaults (empty identifier, Idle method) stay in place only if the state is
            // none of the six started states; Proceed, the only caller, calls this method only in
            // those six states.
            string test = string.Empty;
            string errorText = string.Empty;
            InMotionMethods method = InMotionMethods.Idle;

            switch (this.ActStirrersTestState)
            {
                // Each case maps one started state to the checklist identifier, the error list
                // label and the instrument command of that stirrer.
                case StirrersTestState.Stirrer1TestStartedState:
                    test = "Stirrer1Test";
                    errorText = InMotionText.Stirrer1Test;
                    method = InMotionMethods.RunStirrer1Test;
                    break;

                case StirrersTestState.Stirrer2TestStartedState:
                    test = "Stirrer2Test";
                    errorText = InMotionText.Stirrer2Test;
                    method = InMotionMethods.RunStirrer2Test;
                    break;

                case StirrersTestState.Stirrer3TestStartedState:
                    test = "Stirrer3Test";
                    errorText = InMotionText.Stirrer3Test;
                    method = InMotionMethods.RunStirrer3Test;
                    break;

                case StirrersTestState.Stirrer4TestStartedState:
                    test = "Stirrer4Test";
                    errorText = InMotionText.Stirrer4Test;
                    method = InMotionMethods.RunStirrer4Test;
                    break;

                case StirrersTestState.Stirrer5TestStartedState:
                    test = "Stirrer5Test";
                    errorText = InMotionText.Stirrer5Test;
                    method = InMotionMethods.RunStirrer5Test;
                    break;

                case StirrersTestState.Stirrer6TestStartedState:
                    test = "Stirrer6Test";
                    errorText = InMotionText.Stirrer6Test;
                    method = InMotionMethods.RunStirrer6Test;
                    break;
            }

            // The state has already been read by the switch, so DoTestAsync may overwrite it with
            // the running state, then with Ready or the failed state.
            await this.DoTestAsync(StirrersTestState.StirrerTestRunningState, test, errorText, method, StirrersTestState.StirrerTestFailedState);
        }

        /// <summary>
        /// Reset instrument mechanics.
        /// </summary>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails", Justification = "Only stack trace wanted.")]
        public async Task ResetMechanicsAsync()
        {
            // Any exception from the reset command or the result cast is swallowed. In that case
            // ActStirrersTestState stays at ResetMechanicsState, because the line that sets Ready
            // is skipped.
            try
            {
                this.ActStirrersTestState = StirrersTestState.ResetMechanicsState;

                string text = InMotionText.ResetMechanics;
                // The reset command's result is cast to InMotionError, unlike the stirrer
                // commands, whose result is InMotionStirrerResults.
                object result = await this.ExecuteMethod(InMotionMethods.ResetMechanics);
                // A nonzero error code from the reset is added to ErrorList, so it also appears in
                // the record's device error table.
                this.AddToErrorList(text, (InMotionError)result);

                this.ActStirrersTestState = StirrersTestState.ReadyState;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Execute instrument method and get result object. 
        /// </summary>
        /// <param name="inMotionMethod">Related instrument activity command.</param>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2007:ConsiderCallingConfigureAwait", Justification = "Can't be done here.")]
        private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
        {
            // Each command runs on a thread-pool thread with a new executor and communication
            // object built from _core. The token passed to Task.Run only prevents the start of a
            // task that has already been cancelled; the executor gets the same
            // CancellationTokenSource for cancellation while it runs.
            return await Task.Run(async () =>
            {
                var commandExecutor = new SynchronousExecutor(new InMotionCommunication(this._core), inMotionMethod, this.CancellationTokenSource);
                return await commandExecutor.Execute(0);
            }, this.CancellationTokenSource.Token);
        }

        /// <summary>
        /// Set checklist result for current test.
        /// </summary>
        /// <param name="testIdentifier">The test identifier.</param>
        /// <param name="result">Test result value.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Catch any exception that could occur.")]
        private void SetResult(ExecutorResult result, string testIdentifier)
        {
            // Only the option whose RelatedResult equals the given result is checked; the other
            // options are not changed here.
            foreach (var item in this.Checklist)
            {
                // The identifier match is an exact, case-sensitive string comparison, so the
                // identifier must be spelled exactly as in OnReset.
                if (item.Identifier == testIdentifier)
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
        /// Set checklist result for current test to N/A.
        /// </summary>
        /// <param name="testIdentifier">The test identifier.</param>
        private void DeleteResult(string testIdentifier)
        {
            // Finds the N/A option by its display name rather than by RelatedResult, so this
            // depends on CreateOptions naming that option Text.NA.
            foreach (var item in this.Checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (var option in item.Options)
                    {
                        if (option.Name == Text.NA)
                        {
                            option.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Add error to list.
        /// </summary>
        /// <param name="test">Kind of preformat test.</param>
        /// <param name="error">Information on error.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Data vary by method call.")]
        private void AddToErrorList(string test, InMotionError error)
        {
            // An error code of 0 means no error, and nothing is recorded.
            if (error.errorCode == 0)
            {
                return;
            }

            // A new error object is created for each entry. The ErrorData field ends up holding
            // the most recent one.
            this.ErrorData = new InMotionTestError();

            this.ErrorData.ItemText1 = test;

            this.ErrorData.ItemText2 = error.errorCode.ToString();
            this.ErrorData.ItemText2 = error.errorCode.ToString();
            // Empty message, source and detail strings are shown as "-". Length is read directly,
            // so these strings are expected to be non-null.
            this.ErrorData.ItemText3 = (error.errorMessage.Length > 0) ? error.errorMessage : "-";
            this.ErrorData.ItemText4 = (error.errorSource.Length > 0) ? error.errorSource : "-";
            this.ErrorData.ItemText5 = (error.errorDetail.Length > 0) ? error.errorDetail : "-";

            // Nothing in this class clears ErrorList, so entries accumulate over every test and
            // mechanics reset of the activity, and all of them are printed by CreateRecord.
            this.ErrorList.Add(this.ErrorData);
        }

        /// <summary>
        /// Create record to display into results view.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Catch any exception that could occur.")]
        protected override void CreateRecord()
        {
            // The record is opened under the full type name, then one formatted part is appended,
            // and it is closed with FinishRecord; this order is needed because the part belongs to
            // the open record.
            this._recordService.StartRecord(this.GetType().FullName);

            FormattedResult resultChecklist = new FormattedResult();

            // The first row shows the software version from _instrumentInfo, which
            // OnInitializeAsync must have filled before the record is created.
            resultChecklist.AppendTableRow(
               new TableRow()
               {
                   Values = new[]
                       {
                           InMotionText.SwVersion,
                           this._instrumentInfo.softwareVersion,
                       },
               });

            // Results
            resultChecklist.AppendTitle(new Title { Key = "Base:Results" });
            // Checklist results and remarks are appended by base class helpers under the results
            // title.
            this.AppendChecklistTable(resultChecklist);
            this.AppendRemarks(resultChecklist);

            // Error result table
            if (this.ErrorList.Count > 0)
            {
                // The device error section appears only when at least one error was recorded, with
                // one five-column row per error.
                resultChecklist.AppendTitle(new Title { Key = "InMotion:DeviceErrorStatus" });

                // An exception while building the error rows is swallowed, so the record keeps the
                // rows added up to that point and record creation goes on.
                try
                {
                    foreach (var p in this.ErrorList)
                    {
                        resultChecklist.AppendTableRow(
                        new TableRow()
                        {
                            Values = new[]
                            {
                               p.ItemText1,
                               InMotionText.Code + ": " + p.ItemText2,
                               InMotionText.Message + ": " + p.ItemText3,
                               InMotionText.Source + ": " + p.ItemText4,
                               InMotionText.Detail + ": " + p.ItemText5,
                            }
                        });
                    }
                }
                catch (System.Exception)
                {
                }
            }

            // Raw data result table.
            try
            {
                // The raw data title is always appended, even when StirrerTestResults is empty.
                // Its rows come only from the last test run, since DoTestAsync clears the list at
                // the start of each run.
                resultChecklist.AppendTitle(new Title { Key = "InMotion:RawData" });

                foreach (var joint in this.StirrerTestResults)
                {
               // Each row shows parameter, measured value, tolerance and the device pass flag,
               // each with its localized label.
               resultChecklist.AppendTableRow(
                    new TableRow()
                    {
                        Values = new[]
                        {
                               InMotionText.Parameter + ": " + joint.ParameterDescription,
                               InMotionText.MeasuredValue + ": " + joint.ValueString,
                               InMotionText.CriterionTolerance + ": " + joint.ToleranceCriterionString,
                               InMotionText.Passed + ": " + joint.PastFailedStatus,
                        }
                    });
                }
            }
            catch (System.Exception)
            {
            }

            // The part is appended before the record is closed.
            this._recordService.AppendPart(resultChecklist);
            this._recordService.FinishRecord(null);

            // The customer report entry is created after the record is finished.
            this.CreateCustomerReportEntry();
        }
    }
}
