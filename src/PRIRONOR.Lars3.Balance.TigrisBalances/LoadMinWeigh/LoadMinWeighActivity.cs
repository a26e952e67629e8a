/*
 * Runs a step-by-step workflow that reads the balance's minimum-weighing methods, lets the user
 * pick or create one, and writes its weighing settings, tolerance, range limits and next test date
 * back to the device. Activation first checks the host connection. DoStartSequenceAsync then fills
 * LoadMinWeighDataSettings from a series of balance queries, and the balance mode manager locks
 * the balance. Each call to Proceed moves State forward one step, and the device writes happen in
 * the steps that pass through the Loading states. The selection handler, Proceed, Reset and
 * DeleteMinWeigh all read and set the shared State, which raises PropertyChanged for observers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.MinWeigh;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh
{
    public class LoadMinWeighActivity : BaseActivity
    {
        /// <summary>
        /// Every device query and write in this class goes through this field; it is protected so
        /// derived activities can send further commands.
        /// </summary>
        protected readonly IModularBalance _balance;
        private readonly IBalanceModeManager _balanceModeManager;
        /// <summary>
        /// Only its connection state is read, in OnInitializeAsync.
        /// </summary>
        private ICore _core;
        /// <summary>
        /// Backing field of State; it is assigned only in the property setter, so every change
        /// raises a notification.
        /// </summary>
        private LoadMinWeighState _state;
        private ErrorState _errorState;
        private readonly IRecordService _recordService;

        /// <inheritdoc/>
        public override string Name => Text.LoadMinWeighData;

        protected IBalanceModeManager BalanceModeManager => _balanceModeManager;

        protected ICore Core => _core;

        /// <summary>
        /// State of the Load Min Weigh Activity.
        /// </summary>
        public LoadMinWeighState State
        {
            get
            {
                return _state;
            }
            set
            {
                // Equal values are ignored, so setting InInitState twice in a row raises only one
                // notification.
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        /// <summary>
        /// ErrorState of the Load Min Weigh Activity.
        /// </summary>
        public ErrorState ErrorState
        {
            get
            {
                return _errorState;
            }
            set
            {
                if (value != _errorState)
                {
                    _errorState = value;
                    RaisePropertyChanged(nameof(ErrorState));
                }
            }
        }

        /// <summary>
        /// Data settings for load min weigh activity.
        /// </summary>
        public LoadMinWeighDataSettings LoadMinWeighDataSettings => _loadMinWeighDataSettings;

        /// <summary>
        /// Indicates if the activity has unsaved data loaded.
        /// </summary>
        public override bool HasUnsavedData => State != LoadMinWeighState.Unknown && State != LoadMinWeighState.InInitState && State != LoadMinWeighState.CreateMinWeighSelected && State != LoadMinWeighState.ExistingMinWeighSelected;

        /// <summary>
        /// Logging helper class.
        /// </summary>
        protected Logger _logger = new Logger();

        /// <summary>
        /// Created once with the activity and never replaced in this class, so the PropertyChanged
        /// subscription made in the constructor stays attached for the activity's lifetime.
        /// </summary>
        private LoadMinWeighDataSettings _loadMinWeighDataSettings = new LoadMinWeighDataSettings();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="balance">The balance.</param>
        /// <param name="core">Callback interface to the device host.</param>
        /// <param name="readabilityList">ReadabilityList.</param>
        /// <param name="recordService">recordService.</param>
        /// <param name="balanceModeManager">balanceModeManager.</param>
        /// <exception cref="ArgumentNullException">Thrown when the constructor argument <paramref name="balance"/> or <paramref name="core"/> or <paramref name="readabilityList"/> or <paramref name="recordService"/> or <paramref name="balanceModeManager"/> is null.</exception>
        public LoadMinWeighActivity(IModularBalance balance, ICore core, ISelectableReadabilityList readabilityList, IRecordService recordService, IBalanceModeManager balanceModeManager)
        {
            if (balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }

            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            if (readabilityList == null)
            {
                throw new ArgumentNullException(nameof(readabilityList));
            }

            if (recordService == null)
            {
                throw new ArgumentNullException(nameof(recordService));
            }

            if (balanceModeManager == null)
            {
                throw new ArgumentNullException(nameof(balanceModeManager));
            }

            _balance = balance;
            _core = core;
            _recordService = recordService;
            _balanceModeManager = balanceModeManager;
            // Only the list held by readabilityList is kept; the readability list object itself is
            // not stored.
            _loadMinWeighDataSettings.ReadabilityList = readabilityList.List;
            // This subscription turns a change of SelectedMinWeighData into a State change,
            // through the handler below.
            _loadMinWeighDataSettings.PropertyChanged += LoadMinWeighDataSettings_PropertyChanged;
        }

        /// <summary>
        /// Reacts only to a new SelectedMinWeighData while the user is still choosing (InInitState
        /// or one of the two Selected states); in later steps a selection change leaves State
        /// alone. Both checks run in turn, so an entry with Id 3 and an empty method name first
        /// moves to ExistingMinWeighSelected and then ends in CreateMinWeighSelected. An entry with
        /// Id 0 and a non-empty name leaves State unchanged.
        /// </summary>
        private void LoadMinWeighDataSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LoadMinWeighDataSettings.SelectedMinWeighData))
            {
                if (State == LoadMinWeighState.CreateMinWeighSelected || State == LoadMinWeighState.ExistingMinWeighSelected || State == LoadMinWeighState.InInitState)
                {
                    if (LoadMinWeighDataSettings.SelectedMinWeighData.Id != 0)
                    {
                        State = LoadMinWeighState.ExistingMinWeighSelected;
                    }

                    if (LoadMinWeighDataSettings.SelectedMinWeighData.MethodName == string.Empty)
                    {
                        State = LoadMinWeighState.CreateMinWeighSelected;
                    }
                }
            }
        }

        /// <inheritdoc/>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Throws before base initialization when the host is not connected, so no balance
            // command is sent while offline.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            await base.OnInitializeAsync(cancellationToken);
        }

        /// <inheritdoc/>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            State = LoadMinWeighState.Initializing;

            // Proposes the last day of the month one year ahead; DoStartSequenceAsync assigns the
            // same value again.
            LoadMinWeighDataSettings.NextMinWeighTestDate = GenerateNextMinWeighTestDate();

            // A ConnectorException from the start sequence propagates out of activation. Other
            // failures there are only logged, and activation continues to the null check below.
            await DoStartSequenceAsync(cancellationToken);

            if (LoadMinWeighDataSettings.MinWeighDataList == null)
            {
                throw new Exception(Text.InstrumentBusyInstruction);
            }

            await base.OnActivateAsync(cancellationToken);
        }

        /// <inheritdoc/>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            try
            {
                // ensure a defined balance mode, if balance is busy user has to wait until he gets a balance
                await _balanceModeManager.EnsureModeAsync(
                    BalanceMode.Locked,
                    state =>
                    {
                        // any state but finished is a waiting state
                        State = state == BalanceModeManagerState.Finished ? LoadMinWeighState.InInitState : LoadMinWeighState.AwaitingApprovedModeSwitch;
                    },
                    cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged so the caller sees an
                // OperationCanceledException. Any other failure is wrapped with the
                // instrument-busy message and keeps the original as its inner exception.
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception(Text.InstrumentBusyInstruction, ex);
            }

            await base.OnActivatedAsync(cancellationToken);
            // Set after the base call, whatever the mode callback last reported, so a successful
            // activation always ends in InInitState.
            State = LoadMinWeighState.InInitState;
        }

        /// <summary>
        /// Load The Min Weigh menu.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task Proceed()
        {
            // Each call moves one step. A selection state goes to EnterWeighingSettings without
            // touching the device. EnterWeighingSettings writes the selected entry's weighing
            // settings. EnterMinWeighValues writes tolerance, ranges and due date, then records
            // the result and completes. In any other state, such as a Loading state while an
            // earlier call is still running, the call does nothing.
            try
            {
                switch (State)
                {
                    case LoadMinWeighState.InInitState:
                    case LoadMinWeighState.CreateMinWeighSelected:
                    case LoadMinWeighState.ExistingMinWeighSelected:
                        {
                            State = LoadMinWeighState.EnterWeighingSettings;
                            break;
                        }

                    case LoadMinWeighState.EnterWeighingSettings:
                        {
                            State = LoadMinWeighState.LoadingWeighingSettings;
                            // The Loading state is set before the await so observers see the write
                            // in progress; if the write throws, State goes to LoadingDataFailed
                            // instead of EnterMinWeighValues.
                            await LoadMinWeighWeighingSettingsAsync(LoadMinWeighDataSettings.SelectedMinWeighData, CancellationTokenSource.Token);
                            State = LoadMinWeighState.EnterMinWeighValues;
                            break;
                        }

                    case LoadMinWeighState.EnterMinWeighValues:
                        {
                            State = LoadMinWeighState.LoadingMinWeighValues;
                            await LoadMinWeighDataParametersAsync(LoadMinWeighDataSettings.SelectedMinWeighData, LoadMinWeighDataSettings.NextMinWeighTestDate, CancellationTokenSource.Token);

                            // The record is written only after all device writes succeeded;
                            // CreateRecord logs its own errors, so a record failure does not fail
                            // the activity.
                            CreateRecord(LoadMinWeighDataSettings.SelectedMinWeighData, LoadMinWeighDataSettings.NextMinWeighTestDate);

                            State = LoadMinWeighState.Finished;
                            Result = ExecutorResult.Passed;
                            RaiseCompleted();
                            break;
                        }
                }
            }
            catch (PRIRONOR.Lars3.Sics.CommandFailedException ex)
            {
                // This branch leaves ErrorState untouched, so a value set deeper in the call, such
                // as CommandFailed_L from LoadMinWeighDataParametersAsync, is kept. The general
                // branch below overwrites it with LoadMinWeighFailed.
                _logger.Debug(ex);
                State = LoadMinWeighState.LoadingDataFailed;
                Result = ExecutorResult.Failed;
                throw;
            }
            catch (Exception ex)
            {
                ErrorState = ErrorState.LoadMinWeighFailed;
                State = LoadMinWeighState.LoadingDataFailed;
                Result = ExecutorResult.Failed;
                _logger.Debug(ex);
                Console.WriteLine(ex);
                // Rethrown after State and Result are updated, so the caller receives the original
                // exception with the failure already reflected in State.
                throw;
            }
        }

        /// <summary>
        /// Create a new min weigh record.
        /// </summary>
        public void CreateNewMinWeigh()
        {
            State = LoadMinWeighState.CreateMinWeighSelected;
            // State is set first, so when the new selection raises PropertyChanged the handler
            // runs in CreateMinWeighSelected and stays there. First throws
            // InvalidOperationException when no entry has an empty method name.
            LoadMinWeighDataSettings.SelectedMinWeighData = LoadMinWeighDataSettings.MinWeighDataList.First(x => x.MethodName == string.Empty);
        }

        /// <summary>
        /// Reset the activity.
        /// </summary>
        /// <returns>Task.</returns>
        public virtual async Task Reset()
        {
            // Reloads every method from the balance and replaces MinWeighDataList before returning
            // to InInitState; State reads Initializing while the reload runs.
            await DoStartSequenceAsync(CancellationTokenSource.Token);
            State = LoadMinWeighState.InInitState;
        }

        /// <summary>
        /// Generate the next min weight test date manually;
        /// </summary>
        /// <returns>The last day of the month one year from today.</returns>
        private DateTime GenerateNextMinWeighTestDate()
        {
            // AddYears keeps the month and DaysInMonth picks its last day. A day in a 30-day month
            // gives day 30 of that month next year, and 29 February first becomes 28 February
            // through AddYears and then yields day 28.
            var date = DateTime.Today.AddYears(1);
            var days = DateTime.DaysInMonth(date.Year, date.Month);
            return new DateTime(date.Year, date.Month, days);
        }

        private async Task DoStartSequenceAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Clears any earlier error and marks the activity busy before the first balance
                // query.
                ErrorState = ErrorState.NoError;
                State = LoadMinWeighState.Initializing;
                LoadMinWeighDataSettings.SelectedMinWeighData.Id = 0; // Fake it.....we don't know which one will be returned from the balance

                // All lists are fetched before MinWeighDataList is rebuilt, so a failing query
                // throws before the current list is replaced.
                Dictionary<int, Tuple<string, string>> minWeights = await _balance.GetMinWeighMethodsListAsync(cancellationToken);

                Dictionary<int, Dictionary<int, Tuple<string, string>>> minWeightsLimits = await _balance.GetMinWeighLimitsListAsync(cancellationToken);

                Dictionary<int, WeighingSetting> minWeightsWeighingParameters = await _balance.GetMinWeighWeighingParametersListAsync(cancellationToken);

                decimal maxCapacity = await _balance.GetBalanceMaxCapacityAsync(cancellationToken);

                LoadMinWeighDataSettings.WeighingSettings = (await _balance.GetBalanceCondition(cancellationToken)).WeighingSetting;

                LoadMinWeighDataSettings.WeighingModeList = await _balance.GetWeighingModesAsync(cancellationToken);

                LoadMinWeighDataSettings.EnvironmentModeList = await _balance.GetEnvironmentModesAsync(cancellationToken);

                LoadMinWeighDataSettings.ValueReleaseList = await _balance.GetValueReleasesAsync(cancellationToken);

                // The date currently stored on the balance is kept only as culture-formatted
                // short-date text, separate from the proposed NextMinWeighTestDate.
                var nextTestDate = await _balance.GetMinWeighNextTestDateAsync(cancellationToken);
                LoadMinWeighDataSettings.CurrentNextMinWeighTestDate = nextTestDate.ToShortDateString();

                var date = DateTime.Today.AddYears(1);
                var days = DateTime.DaysInMonth(date.Year, date.Month);
                LoadMinWeighDataSettings.NextMinWeighTestDate = new DateTime(date.Year, date.Month, days);

                // Rebuilt from scratch on every start sequence, including each Reset.
                LoadMinWeighDataSettings.MinWeighDataList = new System.Collections.ObjectModel.ObservableCollection<MinWeighData>();

                int minWeighsCount = minWeights.Count;
                // Methods are looked up by keys 1 to Count, so with three methods the keys 1, 2
                // and 3 must exist in minWeights, in minWeightsLimits and, for shown entries, in
                // minWeightsWeighingParameters; otherwise KeyNotFoundException lands in the catch
                // blocks below. Each method's limits use range keys 0, 1 and 2, passed as three
                // pairs to the MinWeighData constructor.
                for (int i = 1; i <= minWeighsCount; i++) // a min_weigh_1 to min_weigh_n command is required. They start at 1
                {
                    Tuple<string, string> method = minWeights[i];
                    Tuple<string, ExpansionFactor> toleranceAndExpansionFactor = GetToleranceAndExpansionFactor(method.Item2);

                    var minWeigh = new MinWeighData(method.Item1, minWeightsLimits[i][0].Item1, minWeightsLimits[i][0].Item2, minWeightsLimits[i][1].Item1, minWeightsLimits[i][1].Item2, minWeightsLimits[i][2].Item1, minWeightsLimits[i][2].Item2, toleranceAndExpansionFactor.Item1)
                    {
                        Id = i,
                        MaxCapacity = maxCapacity,
                        SelectedExpansionFactor = toleranceAndExpansionFactor.Item2,
                    };

                    var weighingParameters = new WeighingSetting();
                    // Weighing parameters are taken from the balance only for entries whose
                    // ShowData is set; the others keep a default WeighingSetting.
                    if (minWeigh.ShowData)
                    {
                        weighingParameters = minWeightsWeighingParameters[i];
                    }

                    minWeigh.WeighingSettings = weighingParameters;
                    LoadMinWeighDataSettings.MinWeighDataList.Add(minWeigh);
                }
            }
            catch (ConnectorException ce)
            {
                // A connector failure ends the activity as canceled with InstrumentBusy and is
                // rethrown. Any other exception in the start sequence is only logged, and the
                // caller continues.
                ErrorState = ErrorState.InstrumentBusy;
                State = LoadMinWeighState.ReadyToFinish;
                Result = ExecutorResult.Canceled;

                _logger.Debug(ce);
                Console.WriteLine(ce);
                throw;
            }
            catch (Exception ex)
            {
                _logger.Debug(ex);
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Splits text of the form factor, comma, tolerance, percent. For "3s, 0.5%" the part after
        /// the first comma becomes " 0.5 " once the percent sign is replaced by a space, then "0.5"
        /// after Trim, and the factor is k3. Blank text or text without a comma gives "0.0" with
        /// k2. Only the segment after the first comma is used.
        /// </summary>
        private Tuple<string, ExpansionFactor> GetToleranceAndExpansionFactor(string minWeightsItem2)
        {
            if (string.IsNullOrWhiteSpace(minWeightsItem2) || !minWeightsItem2.Contains(","))
            {
                return new Tuple<string, ExpansionFactor>("0.0", ExpansionFactor.k2);
            }
            else
            {
                return new Tuple<string, ExpansionFactor>(minWeightsItem2.Split(',')[1].Replace('%', ' ').Trim(), GetExpansionFactorFromString(minWeightsItem2));
            }
        }

        private ExpansionFactor GetExpansionFactorFromString(string input)
        {
            // Only the first two characters are compared, so "3sd" input matches the "3s" label;
            // shorter input and any unlisted prefix give k2.
            ExpansionFactor returnValue = ExpansionFactor.k2;
            if (input.Length >= 2)
            {
                switch (input.Substring(0, 2))
                {
                    case "1s":
                    case "1sd":
                        returnValue = ExpansionFactor.k1;
                        break;
                    case "2s":
                    case "2sd":
                        returnValue = ExpansionFactor.k2;
                        break;
                    case "3s":
                    case "3sd":
                        returnValue = ExpansionFactor.k3;
                        break;
                    default:
                        returnValue = ExpansionFactor.k2;
                        break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes the min weigh method on the balance.
        /// </summary>
        /// <param name="minWeighIndexToDelete">Id of the min weigh to delete.</param>
        /// <returns>Task.</returns>
        public virtual async Task DeleteMinWeigh(int? minWeighIndexToDelete)
        {
            // A null index does nothing. Otherwise the method's name and tolerance are written
            // empty, all three ranges are written with zero tare and net weight, and default
            // weighing settings are stored. The balance software is then restarted, and the method
            // is read back to refresh its list entry in place.
            if (minWeighIndexToDelete.HasValue)
            {
                // Saved so the activity can return to the earlier step unless the deleted method
                // was the selected one.
                var currentState = State;
                State = LoadMinWeighState.DeletingMethod;

                var cancellationToken = CancellationTokenSource.Token;

                var minWeighIndex = minWeighIndexToDelete.Value;

                //// min_weigh_settings <Method#> <TArE> <TArW> <UNIT> <ALLW> <Flags> clear_col_vals

                //// min_weigh_settings_abs <Method#> <Range#> <tare> <net> <min> clear_col_vals

                await _balance.SaveMinWeighParametersAsync(minWeighIndex, string.Empty, string.Empty, cancellationToken);

                var tareValue = default(decimal);
                var smallestNetWeight = default(decimal);

                for (var rangeIndex = 0; rangeIndex < 3; rangeIndex++)
                {
                    await _balance.SaveMinWeighSettingsAsync(minWeighIndex, rangeIndex, tareValue, smallestNetWeight, cancellationToken);
                }

                var weighingParameters = new WeighingSetting();

                await _balance.SaveMinWeighWeighingParametersAsync(minWeighIndex, weighingParameters, cancellationToken);

                // The read-back comes after the restart, so the list entry shows what the balance
                // reports after it.
                await _balance.RestartSoftwareAsync(cancellationToken);

                var reloadWeighParameter = await GetSingleMinWeighDataFromBalanceAsync(minWeighIndex, cancellationToken);

                // First throws InvalidOperationException if no list entry has this Id.
                LoadMinWeighDataSettings.MinWeighDataList.First(x => x.Id == minWeighIndexToDelete).UpdateValues(reloadWeighParameter);

                // Deleting the selected method resets its Id to 0 and returns to InInitState, so
                // the user must choose again.
                if (LoadMinWeighDataSettings.SelectedMinWeighData.Id == minWeighIndexToDelete)
                {
                    LoadMinWeighDataSettings.SelectedMinWeighData.Id = 0;
                    State = LoadMinWeighState.InInitState;
                }
                else
                {
                    State = currentState;
                }
            }
        }

        /// <summary>
        /// Builds one MinWeighData from single-method queries in the same shape as the loop in
        /// DoStartSequenceAsync, except that weighing parameters are read whatever ShowData holds.
        /// </summary>
        private async Task<MinWeighData> GetSingleMinWeighDataFromBalanceAsync(int methodIndex, CancellationToken cancellationToken)
        {
            Tuple<string, string> minWeigh = await _balance.GetMinWeighMethodAsync(methodIndex, cancellationToken);

            Tuple<string, ExpansionFactor> toleranceAndExpansionFactor = GetToleranceAndExpansionFactor(minWeigh.Item2);

            Dictionary<int, Tuple<string, string>> minWeightLimits = await _balance.GetMinWeighLimitsAsync(methodIndex, cancellationToken);

            var minWeightsWeighingParameters = await _balance.GetMinWeighWeighingParametersAsync(methodIndex, cancellationToken);

            decimal maxCapacity = await _balance.GetBalanceMaxCapacityAsync(cancellationToken);

            MinWeighData minWeightsItem = new MinWeighData(minWeigh.Item1, minWeightLimits[0].Item1, minWeightLimits[0].Item2,
                minWeightLimits[1].Item1, minWeightLimits[1].Item2,
                minWeightLimits[2].Item1, minWeightLimits[2].Item2,
                toleranceAndExpansionFactor.Item1)
            {
                Id = methodIndex,
                MaxCapacity = maxCapacity,
                SelectedExpansionFactor = toleranceAndExpansionFactor.Item2,
                WeighingSettings = minWeightsWeighingParameters,
            };

            return minWeightsItem;
        }

        /// <summary>
        /// Writes only the chosen method's weighing settings, keyed by its Id; Proceed calls this
        /// in the EnterWeighingSettings step.
        /// </summary>
        private async Task LoadMinWeighWeighingSettingsAsync(MinWeighData data, CancellationToken cancellationToken)
        {
            await _balance.SaveMinWeighWeighingParametersAsync(data.Id, data.WeighingSettings, cancellationToken);
        }

        /// <summary>
        /// Loads the min weigh values to the device.
        /// </summary>
        /// <param name="data">The respective Min weigh data to save.</param>
        /// <param name="nextCalibrationDate">ToString of next calibration date.</param>
        /// <param name="cancellationToken">CancellationToken to cancel the task.</param>
        /// <returns>Task.</returns>
        protected virtual async Task LoadMinWeighDataParametersAsync(MinWeighData data, DateTime nextCalibrationDate, CancellationToken cancellationToken)
        {
            // Tolerance text uses the current culture's decimal separator, but the balance command
            // gets a point. With a comma separator, "0,5" becomes "0.5", and the parameter string
            // becomes the factor text followed by ", 0.5%".
            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            //// Load Min Weigh - Parameters
            var methodName = data.MethodName;
            var toleranceAndExpansionFactor = data.GetSelectedExpansionFactorForCommand() + ", " + data.WeighingTolerance.Replace(separator, ".") + "%";

            try
            {
                await _balance.SaveMinWeighParametersAsync(data.Id, methodName, toleranceAndExpansionFactor, cancellationToken);
            }
            catch (PRIRONOR.Lars3.Sics.CommandFailedException ex)
            {
                // Only this first write maps a command failure to CommandFailed_L; failures of the
                // later writes reach Proceed without that error state.
                _logger.Error(ex.Message);
                ErrorState = ErrorState.CommandFailed_L;
                throw;
            }

            //// Load Min Weigh - Settings Range 1
            var tare1 = data.GetDecimalValue(data.Tare1);
            var smallestNetWeight1 = data.GetDecimalValue(data.SmallestNetWeight1);
            // Ranges 1 to 3 are sent to the balance as range indices 0, 1 and 2.
            await _balance.SaveMinWeighSettingsAsync(data.Id, 0, tare1, smallestNetWeight1, cancellationToken);

            //// Load Min Weigh - Settings Range 2

            var tare2 = (data.RangeCount >= 2) ? data.GetDecimalValue(data.Tare2) : decimal.Zero;
            // All three ranges are always written; a range beyond RangeCount is sent as zero tare
            // and zero net weight, so with RangeCount 1 both range 2 and range 3 are written as 0
            // and 0.
            var smallestNetWeight2 = (data.RangeCount >= 2) ? data.GetDecimalValue(data.SmallestNetWeight2) : decimal.Zero;
            await _balance.SaveMinWeighSettingsAsync(data.Id, 1, tare2, smallestNetWeight2, cancellationToken);

            ////Load Min Weigh - Settings Range 3
            var tare3 = (data.RangeCount >= 3) ? data.GetDecimalValue(data.Tare3) : decimal.Zero;
            var smallestNetWeight3 = (data.RangeCount >= 3) ? data.GetDecimalValue(data.SmallestNetWeight3) : decimal.Zero;
            await _balance.SaveMinWeighSettingsAsync(data.Id, 2, tare3, smallestNetWeight3, cancellationToken);

            // The due date, the software restart and the method selection follow the range writes
            // in this order, so SetMinWeighMethod runs after the restart.
            await _balance.SaveDueDateAsync(nextCalibrationDate, cancellationToken);

            await _balance.RestartSoftwareAsync(cancellationToken);

            await _balance.SetMinWeighMethod(data.Id, cancellationToken);
        }

        /// <summary>
        /// Create Record for the MinWeigh
        /// </summary>
        /// <param name="data"> MinWeighData. </param>
        /// <param name="nextCalibrationDate"> Date of next calibration. </param>
        protected void CreateRecord(MinWeighData data, DateTime nextCalibrationDate)
        {
            try
            {
                // The record is keyed by the runtime type name, so a derived activity writes under
                // its own name.
                _recordService.StartRecord(this.GetType().FullName);
                var record = new FormattedResult();
                record.AppendTitle(new Title { Key = "Balance:MinWeight" });
                record.AppendParameter(new Parameter { Key = "Balance:NumberOfRanges", Value = data.RangeCount.ToString() });
                record.AppendParameter(new Parameter { Key = "Balance:MethodName", Value = data.MethodName });

                var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                record.AppendParameter(new Parameter { Key = "Balance:WeighingTolerance", Value = data.WeighingTolerance.Replace(separator, ".") + "%" });
                record.AppendParameter(new Parameter { Key = "Balance:ExpansionFactor", Value = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(data.SelectedExpansionFactor)) });
                record.AppendParameter(new Parameter { Key = "Balance:NextMinWeighCalibrationDate", Value = nextCalibrationDate.ToShortDateString() });

                record.AppendTitle(new Title { Key = "Balance:Range1" });
                record.AppendParameter(new Parameter { Key = "Balance:RangeFrom", Value = data.FromValue1 + " g" });
                // The upper end of each range is that range's tare value, and every weight is
                // written as stored with a " g" suffix.
                record.AppendParameter(new Parameter { Key = "Balance:RangeTo", Value = data.Tare1 + " g" });
                record.AppendParameter(new Parameter { Key = "Balance:SmallestNetWeight", Value = data.SmallestNetWeight1 + " g" });

                // Ranges 2 and 3 are listed only when RangeCount reaches 2 or 3, matching the
                // ranges that LoadMinWeighDataParametersAsync sends as nonzero values.
                if (data.RangeCount >= 2)
                {
                    record.AppendTitle(new Title { Key = "Balance:Range2" });
                    record.AppendParameter(new Parameter { Key = "Balance:RangeFrom", Value = data.FromValue2 + " g" });
                    record.AppendParameter(new Parameter { Key = "Balance:RangeTo", Value = data.Tare2 + " g" });
                    record.AppendParameter(new Parameter { Key = "Balance:SmallestNetWeight", Value = data.SmallestNetWeight2 + " g" });
                }

                if (data.RangeCount >= 3)
                {
                    record.AppendTitle(new Title { Key = "Balance:Range3" });
                    record.AppendParameter(new Parameter { Key = "Balance:RangeFrom", Value = data.FromValue3 + " g" });
                    record.AppendParameter(new Parameter { Key = "Balance:RangeTo", Value = data.Tare3 + " g" });
                    record.AppendParameter(new Parameter { Key = "Balance:SmallestNetWeight", Value = data.SmallestNetWeight3 + " g" });
                }

                record.AppendTitle(new Title());
                // The result line is always written as a pass; Proceed reaches CreateRecord only
                // after all device writes succeeded.
                record.AppendParameter(new TranslatableParameter { Key = "Balance:Result", Value = "Balance:ChecklistResultPass" });

                _recordService.AppendPart(record);
                _recordService.FinishRecord(null);
            }
            catch (Exception ex)
            {
                // Record failures are logged and not rethrown, so Proceed still ends with a passed
                // result.
                _logger.Error(ex);
            }
        }
    }
}
