/*
 * Runs a multi-step wizard that reads the minimum-weighing methods stored on a modular balance,
 * lets the user pick one or start a new one, and writes the method's weighing settings, tolerance,
 * per-range tare and smallest net weight, and next test date back to the balance. Activation
 * switches the balance to repetition mode, then DoStartSequenceAsync rebuilds MinWeighDataList
 * from the balance. Each Proceed call moves State one step forward, and the last step writes
 * everything, restarts the balance software, selects the method and appends a record. State and
 * ErrorState raise PropertyChanged so a bound view can follow progress. Every step shares the one
 * LoadMinWeighDataSettings instance, whose list must be filled before Proceed, CreateNewMinWeigh,
 * Reset or DeleteMinWeigh use it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using FormattedResult = PRIRONOR.Lars3.Record.FormattedResult;
using TranslatableParameter = PRIRONOR.Lars3.Record.TranslatableParameter;
using Title = PRIRONOR.Lars3.Record.Title;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.LoadMinWeigh
{
    public class LoadMinWeighActivity : BaseActivity
    {
        /// <summary>
        /// Stays null until the LoadMinWeighDataSettings getter first runs, so derived classes that
        /// read this field directly may see null.
        /// </summary>
        protected LoadMinWeighDataSettings _loadMinWeighDataSettings;
        protected readonly IModularBalance _balance;
        private readonly IBalanceModeManager _balanceModeManager;
        private readonly ICore _core;
        private LoadMinWeighState _state;
        private ErrorState _errorState;
        private readonly IRecordService _recordService;
        /// <summary>
        /// Read once from the selectable list at construction and handed to the settings object
        /// during initialization.
        /// </summary>
        private readonly IList<Readability> _readabilityList;

        /// <summary>
        /// Checks each dependency in parameter order and throws ArgumentNullException naming the
        /// first one that is null.
        /// </summary>
        public LoadMinWeighActivity(IModularBalance balance, ICore core,  ISelectableReadabilityList readabilityList, IRecordService recordService, IBalanceModeManager balanceModeManager)
        {
            if (balance == null)
            {
                throw new ArgumentNullException("balance");
            }
            if (core == null)
            {
                throw new ArgumentNullException("core");
            }
            if (readabilityList == null)
            {
                throw new ArgumentNullException("readabilityList");
            }
            if (recordService == null)
            {
                throw new ArgumentNullException("recordService");
            }
            if (balanceModeManager == null)
            {
                throw new ArgumentNullException("balanceModeManager");
            }

            _balance = balance;
            _core = core;
            _recordService = recordService;
            _balanceModeManager = balanceModeManager;
            _readabilityList = readabilityList.List;
        }

        public override string Name
        {
            get { return Text.LoadMinWeighData; }
        }

        public virtual LoadMinWeighDataSettings LoadMinWeighDataSettings
        {
            // Created on first access and reused afterwards, so the handler, every wizard step and
            // the view all work on the same settings instance.
            get { return _loadMinWeighDataSettings ?? (_loadMinWeighDataSettings = new LoadMinWeighDataSettings()); }
        }

        protected IBalanceModeManager BalanceModeManager
        {
            get { return _balanceModeManager; }
        }

        protected ICore Core
        {
            get { return _core; }
        }


        public LoadMinWeighState State
        {
            get { return _state; }
            set
            {
                // Notifies only on a real change, so assigning the current state again raises no
                // PropertyChanged.
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged("State");
                }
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

        public override bool HasUnsavedData
        {
            // True in every state except Finished and the three selection states reached before
            // anything is written to the balance. For example, EnterWeighingSettings, Initializing
            // and LoadingDataFailed all report unsaved data.
            get { return State != LoadMinWeighState.Finished && State != LoadMinWeighState.InInitState && State != LoadMinWeighState.CreateMinWeighSelected && State != LoadMinWeighState.ExistingMinWeighSelected; }
        }

        protected readonly Logger _logger = new Logger();


        /// <summary>
        /// Reacts only to a new SelectedMinWeighData, and only while the wizard is at its selection
        /// stage, so changing the selection later does not move the wizard backwards.
        /// </summary>
        private void LoadMinWeighDataSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedMinWeighData")
            {
                // When a different method is selected and the previous state is a 'small' state change the state to InInitState which we use to show the 2 radio buttons
                if (State == LoadMinWeighState.CreateMinWeighSelected
                    || State == LoadMinWeighState.ExistingMinWeighSelected
                    || State == LoadMinWeighState.InInitState)
                {
                    // Both checks run, so the empty-name check wins. A slot with Id 3 and an empty
                    // MethodName ends as CreateMinWeighSelected, and a slot with Id 0 and a
                    // non-empty name leaves State unchanged.
                    if (LoadMinWeighDataSettings.SelectedMinWeighData.Id != 0)
                    {
                        State = LoadMinWeighState.ExistingMinWeighSelected;
                    }
                    if (LoadMinWeighDataSettings.SelectedMinWeighData.MethodName == String.Empty)
                    {
                        State = LoadMinWeighState.CreateMinWeighSelected;
                    }
                }
            }
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Throws before the settings are touched, so a failed initialization leaves the
            // handler unsubscribed.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            LoadMinWeighDataSettings.ReadabilityList = _readabilityList;
            // This is the only place the selection handler is attached.
            LoadMinWeighDataSettings.PropertyChanged += LoadMinWeighDataSettings_PropertyChanged;
            LoadMinWeighDataSettings.NextMinWeighTestDate = GenerateNextMinWeighTestDate();

            // Base initialization runs only after the settings have their readability list,
            // handler and proposed date.
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The callback maps the manager's progress onto the wizard: NotSwitching becomes
                // AwaitingApprovedModeSwitch and any other state becomes SwitchingMode.
                await BalanceModeManager.EnsureModeAsync(Core, BalanceMode.Repetition, state =>
                {
                    State = state == BalanceModeManagerState.NotSwitching ? LoadMinWeighState.AwaitingApprovedModeSwitch : LoadMinWeighState.SwitchingMode;
                }, cancellationToken);

                State = LoadMinWeighState.InitializingAfterSwitchMode;

                //Renew MinWeighNextTestDate
                LoadMinWeighDataSettings.NextMinWeighTestDate = GenerateNextMinWeighTestDate();

                await DoStartSequenceAsync(cancellationToken);

                // A null list is turned into an exception. Like any other failure here, it is
                // rethrown below wrapped with the instrument-busy text.
                if (LoadMinWeighDataSettings.MinWeighDataList == null)
                {
                    throw new Exception("OnActivated L230:" + Text.InstrumentBusyInstruction);
                }
                // First() throws InvalidOperationException if the balance reported no methods, and
                // that also ends up wrapped below.
                LoadMinWeighDataSettings.UpdateSelectedMinWeighData(LoadMinWeighDataSettings.MinWeighDataList.First());
                State = LoadMinWeighState.InInitState;
            }
            catch (OperationCanceledException ex)
            {
                // This catch comes before the general one, so cancellations are not wrapped. Only
                // a cancellation of this method's own token marks the activity Canceled and
                // finishes it. Any other cancellation sets Failed, leaves State as it is and does
                // not complete.
                _logger.Error("OnActivated OperationCanceledException=" + ex.Message);
                if (cancellationToken.IsCancellationRequested)
                {
                    // Don't show an error messagebox if an explicit cancellation is requested
                    Result = ExecutorResult.Canceled;

                    State = LoadMinWeighState.Finished;
                    RaiseCompleted();
                }
                else
                {
                    Result = ExecutorResult.Failed;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("OnActivated=" + ex.Message);
                // All other errors, including a ConnectorException rethrown by the start sequence,
                // surface with the instrument-busy message and the original as the inner
                // exception.
                throw new Exception(Text.InstrumentBusyInstruction, ex);
            }
        }

        /// <summary>
        /// Advances exactly one step per call, and a call in any state not listed here does
        /// nothing. The selection states move on without touching the balance.
        /// EnterWeighingSettings writes the slot's weighing settings. EnterMinWeighValues writes
        /// all values and finishes the activity.
        /// </summary>
        public async Task Proceed()
        {
            try
            {
                if (State == LoadMinWeighState.InInitState || State == LoadMinWeighState.CreateMinWeighSelected ||
                    State == LoadMinWeighState.ExistingMinWeighSelected)
                {
                    // Move to view settings and after that the measurement settings
                    State = LoadMinWeighState.EnterWeighingSettings;
                }
                else if (State == LoadMinWeighState.EnterWeighingSettings)
                {
                    // The Loading states are set before each await so the view shows progress
                    // while the balance is being written.
                    State = LoadMinWeighState.LoadingWeighingSettings;
                    await LoadMinWeighWeighingSettingsAsync(LoadMinWeighDataSettings.SelectedMinWeighData, CancellationTokenSource.Token);
                    State = LoadMinWeighState.EnterMinWeighValues;
                }
                else if (State == LoadMinWeighState.EnterMinWeighValues)
                {
                    State = LoadMinWeighState.LoadingMinWeighValues;
                    // We are in the last state
                    await LoadMinWeighDataParametersAsync(LoadMinWeighDataSettings.SelectedMinWeighData, LoadMinWeighDataSettings.NextMinWeighTestDate, CancellationTokenSource.Token);
                    // The record is created only after every write has succeeded, and its own
                    // failures are logged without failing the activity.
                    CreateRecord(LoadMinWeighDataSettings.SelectedMinWeighData, LoadMinWeighDataSettings.NextMinWeighTestDate);
                    State = LoadMinWeighState.Finished;
                    Result = ExecutorResult.Passed;
                    RaiseCompleted();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a cancellation, marks the activity failed and is rethrown
                // so the caller still sees the exception.
                ErrorState = ErrorState.LoadMinWeighFailed;
                State = LoadMinWeighState.LoadingDataFailed;
                Result = ExecutorResult.Failed;
                _logger.Debug(ex);
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Selects the first slot with an empty MethodName. First throws InvalidOperationException
        /// when every slot is in use.
        /// </summary>
        public void CreateNewMinWeigh()
        {
            State = LoadMinWeighState.CreateMinWeighSelected;
            LoadMinWeighDataSettings.UpdateSelectedMinWeighData(LoadMinWeighDataSettings.MinWeighDataList.First(x => x.MethodName == String.Empty));
        }

        /// <summary>
        /// Reloads the methods from the balance. Errors are only logged, so State still returns to
        /// InInitState. If a read fails before the list is replaced, the previous list stays in
        /// place and its first entry is reselected.
        /// </summary>
        public async Task Reset()
        {
            try
            {
                await DoStartSequenceAsync(CancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                _logger.Debug(ex);
            }

            State = LoadMinWeighState.InInitState;
            LoadMinWeighDataSettings.UpdateSelectedMinWeighData(LoadMinWeighDataSettings.MinWeighDataList.First());
        }

        /// <summary>
        /// Returns the last day of the current month one year ahead. A call on any February day,
        /// including the 29th, yields February 28 or 29 of the next year, depending on whether that
        /// year is a leap year.
        /// </summary>
        protected DateTime GenerateNextMinWeighTestDate()
        {
            var today = DateTime.Today.AddYears(1);
            var numberOfDaysInCurrentMonth = DateTime.DaysInMonth(today.Year, today.Month);
            return new DateTime(today.Year, today.Month, numberOfDaysInCurrentMonth);
        }

        /// <summary>
        /// Loads everything the wizard needs from the balance: method names, range limits, weighing
        /// parameters, maximum capacity, current settings, selectable modes and the stored due
        /// date. Then it builds one MinWeighData per method. Only ConnectorException is handled
        /// here: it sets InstrumentBusy, ReadyToFinish and Canceled, then rethrows. Other
        /// exceptions propagate unchanged.
        /// </summary>
        protected async Task DoStartSequenceAsync(CancellationToken cancellationToken)
        {
            try
            {
                ErrorState = ErrorState.NoError;
                State = LoadMinWeighState.Initializing;

                LoadMinWeighDataSettings.SelectedMinWeighData.Id = 0; // Enforce to show radiobuttons again

                Dictionary<int, Tuple<string, string>> minWeights = await _balance.GetMinWeighMethodsListAsync(cancellationToken);
                Dictionary<int, Dictionary<int, Tuple<string, string>>> minWeightsLimits = await _balance.GetMinWeighLimitsListAsync(cancellationToken);
                // Normalizes each limit pair to one decimal before it reaches MinWeighData.
                minWeightsLimits = GetUpdatedMinWeightsLimits(minWeightsLimits);
                Dictionary<int, WeighingSetting> minWeightsWeighingParameters = await _balance.GetMinWeighWeighingParametersListAsync(cancellationToken);
                decimal maxCapacity = await _balance.GetBalanceMaxCapacityAsync(cancellationToken);

                LoadMinWeighDataSettings.WeighingSettings = (await _balance.GetBalanceCondition(cancellationToken)).WeighingSetting; // Returns the currently selected settings

                // Determine the available weighing settings; 3 values correspond to balance mode, environment mode and release mode
                LoadMinWeighDataSettings.WeighingModeList = await _balance.GetWeighingModesAsync(cancellationToken);
                LoadMinWeighDataSettings.EnvironmentModeList = await _balance.GetEnvironmentModesAsync(cancellationToken);
                LoadMinWeighDataSettings.ValueReleaseList = await _balance.GetValueReleasesAsync(cancellationToken);

                //Read Next Calibration Date
                DateTime nextTestDate = await _balance.GetMinWeighNextTestDateAsync(cancellationToken);
                // The stored due date is kept as a current-culture short date string for display.
                // The value assigned below is the newly proposed date, computed the same way as
                // GenerateNextMinWeighTestDate.
                LoadMinWeighDataSettings.CurrentNextMinWeighTestDate = nextTestDate.ToShortDateString();

                var today = DateTime.Today.AddYears(1);
                var numberOfDaysInCurrentMonth = DateTime.DaysInMonth(today.Year, today.Month);
                LoadMinWeighDataSettings.NextMinWeighTestDate = new DateTime(today.Year, today.Month, numberOfDaysInCurrentMonth);

                // The list is replaced only after all balance reads have succeeded.
                LoadMinWeighDataSettings.MinWeighDataList = new System.Collections.ObjectModel.ObservableCollection<MinWeighData>();
                var count = minWeights.Count;
                // Assumes method keys run contiguously from 1 to Count, and that each method has
                // limit keys 0, 1 and 2. A missing key throws KeyNotFoundException.
                for (var index = 1; index <= count; index++)
                {
                    // Item2 holds the settings text that is parsed into tolerance and expansion
                    // factor below.
                    var firstMethod = minWeights[index];

                    // the string format is 1s,0.25%
                    // The multiplication factor is only a preference, we still are able to set 2s after that
                    var toleranceExpFactor = GetToleranceAndExpansionFactor(firstMethod.Item2);

                    // Passes the three ranges' limit pairs in range order, followed by the
                    // tolerance text parsed from Item2.
                    var minWeighData = new MinWeighData(firstMethod.Item1,
                        minWeightsLimits[index][0].Item1,
                        minWeightsLimits[index][0].Item2,
                        minWeightsLimits[index][1].Item1,
                        minWeightsLimits[index][1].Item2,
                        minWeightsLimits[index][2].Item1,
                        minWeightsLimits[index][2].Item2,
                        toleranceExpFactor.Item1);
                    minWeighData.Id = index;
                    minWeighData.MaxCapacity = maxCapacity;
                    minWeighData.SelectedExpansionFactor = toleranceExpFactor.Item2;
                    var empty = new WeighingSetting();
                    // Weighing parameters are looked up only for entries with ShowData set. The
                    // others get a default WeighingSetting, so their index need not exist in that
                    // dictionary.
                    if (minWeighData.ShowData)
                    {
                        empty = minWeightsWeighingParameters[index];
                    }
                    minWeighData.WeighingSettings = empty;
                    LoadMinWeighDataSettings.MinWeighDataList.Add(minWeighData);
                }
            }
            catch (ConnectorException ex2)
            {
                // A communication failure is reported as busy and cancelled rather than failed,
                // and the exception is rethrown.
                ErrorState = ErrorState.InstrumentBusy;
                State = LoadMinWeighState.ReadyToFinish;
                Result = ExecutorResult.Canceled;
                _logger.Debug(ex2);
                throw;
            }
        }

        /// <summary>
        /// Copies the limits with each pair parsed as invariant decimals, rounded to one place away
        /// from zero and formatted as "0.0". For example, "12.345" and "0.05" become "12.3" and
        /// "0.1". AllowDecimalPoint alone rejects signs, whitespace and group separators. If either
        /// value of a pair fails to parse, both are kept verbatim.
        /// </summary>
        private Dictionary<int, Dictionary<int, Tuple<string, string>>> GetUpdatedMinWeightsLimits(Dictionary<int, Dictionary<int, Tuple<string, string>>> minWeightsLimits)
        {
            var returnMinWeightsLimits = new Dictionary<int, Dictionary<int, Tuple<string, string>>>();
            foreach (var minWeighLimits in minWeightsLimits)
            {
                var minWeigh = new Dictionary<int, Tuple<string, string>>();
                foreach (var limits in minWeighLimits.Value)
                {
                    decimal toleranceValue;
                    decimal multiplicationValue;
                    if (Decimal.TryParse(limits.Value.Item1, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out toleranceValue)
                        && Decimal.TryParse(limits.Value.Item2, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out multiplicationValue))
                    {
                        toleranceValue = Math.Round(toleranceValue, 1, MidpointRounding.AwayFromZero);
                        multiplicationValue = Math.Round(multiplicationValue, 1, MidpointRounding.AwayFromZero);
                        minWeigh.Add(limits.Key, new Tuple<string, string>(toleranceValue.ToString("0.0", CultureInfo.InvariantCulture), multiplicationValue.ToString("0.0", CultureInfo.InvariantCulture)));
                    }
                    else
                    {
                        minWeigh.Add(limits.Key, new Tuple<string, string>(limits.Value.Item1, limits.Value.Item2));
                    }
                }
                returnMinWeightsLimits.Add(minWeighLimits.Key, minWeigh);
            }

            return returnMinWeightsLimits;
        }

        /// <summary>
        /// Blank text or text without a comma gives ("0.0", TwoS). Otherwise the tolerance is the
        /// part after the first comma, with '%' turned into a space and trimmed. For example,
        /// "1s,0.25%" gives "0.25" and OneS.
        /// </summary>
        private Tuple<string, ExpansionFactor> GetToleranceAndExpansionFactor(string minWeightsItem2)
        {
            if (string.IsNullOrWhiteSpace(minWeightsItem2) || (!minWeightsItem2.Contains(",")))
            {
                return new Tuple<string, ExpansionFactor>("0.0", ExpansionFactor.TwoS);
            }
            return new Tuple<string, ExpansionFactor>(minWeightsItem2.Split(',')[1].Replace('%', ' ').Trim(), GetExpansionFactorFromString(minWeightsItem2));
        }

        /// <summary>
        /// Decided by the first two characters only, so "3sd,0.1%" maps to ThreeS. Input shorter
        /// than two characters, or any unknown prefix, falls back to TwoS.
        /// </summary>
        private ExpansionFactor GetExpansionFactorFromString(string input)
        {
            var returnExpansionFactor = ExpansionFactor.TwoS;

            if (input.Length >= 2)
            {
                switch (input.Substring(0, 2))
                {
                    case "1s":
                    case "1sd":
                        {
                            returnExpansionFactor = ExpansionFactor.OneS;
                            break;
                        }
                    case "2s":
                    case "2sd":
                        {
                            returnExpansionFactor = ExpansionFactor.TwoS;
                            break;
                        }
                    case "3s":
                    case "3sd":
                        {
                            returnExpansionFactor = ExpansionFactor.ThreeS;
                            break;
                        }
                    default:
                        {
                            returnExpansionFactor = ExpansionFactor.TwoS;
                            break;
                        }
                }
            }
            return returnExpansionFactor;
        }

        /// <summary>
        /// Always disables the min-weigh application first, even when no index is given. For a
        /// given slot, it blanks the method, zeroes all three ranges, resets the weighing
        /// parameters, restarts the balance software and reads the slot back into the list.
        /// </summary>
        public async Task DeleteMinWeigh(int? minWeighIndexToDelete)
        {
            await EnableMinWeighApplication(false);
            if (minWeighIndexToDelete.HasValue)
            {
                var currentState = State;
                State = LoadMinWeighState.DeletingMethod;
                var cancellationToken = CancellationTokenSource.Token;
                var minWeighIndex = minWeighIndexToDelete.Value;
                // Call save with empty parameters to delete the method
                var method = String.Empty;
                var methodSettings = String.Empty;
                await _balance.SaveMinWeighParametersAsync(minWeighIndex, method, methodSettings, cancellationToken);

                // for some strange reason the minweigh settings needs to be deleted per range
                decimal tareValue = new decimal();
                decimal smallestNetWeigh = new decimal();
                // All three ranges are zeroed regardless of how many ranges the method used.
                for (var rangeIndex = 0; rangeIndex < 3; rangeIndex++)
                {
                    await _balance.SaveMinWeighSettingsAsync(minWeighIndex, rangeIndex, tareValue, smallestNetWeigh, cancellationToken);
                }

                // Overwrite the minweigh settings to delete the settings
                var defaultWeighingSettings = new WeighingSetting();
                await _balance.SaveMinWeighWeighingParametersAsync(minWeighIndex, defaultWeighingSettings, cancellationToken);

                await _balance.RestartSoftwareAsync(cancellationToken);

                var minWeighData = await GetSingleMinWeighDataFromBalanceAsync(minWeighIndex, cancellationToken);
                // The read-back values are copied into the existing list entry, so views bound to
                // that object see the change. First throws if the list has no entry with this Id.
                LoadMinWeighDataSettings.MinWeighDataList.First(x => x.Id == minWeighIndexToDelete).UpdateValues(minWeighData);

                // if selected item is current selected method, reset settings if deleted
                if (LoadMinWeighDataSettings.SelectedMinWeighData.Id == minWeighIndexToDelete)
                {
                    LoadMinWeighDataSettings.SelectedMinWeighData.Id = 0;
                    State = LoadMinWeighState.InInitState;
                    return;
                }
                else
                {
                    // reset state to previous
                    State = currentState;
                }
            }
            // Reached with a null index or after a restored state. For example, a null index while
            // in InInitState disables the application, selects the first entry and sets
            // CreateMinWeighSelected.
            if (State == LoadMinWeighState.InInitState)
            {
                State = LoadMinWeighState.CreateMinWeighSelected;
                LoadMinWeighDataSettings.UpdateSelectedMinWeighData(LoadMinWeighDataSettings.MinWeighDataList.First());
            }
        }

        /// <summary>
        /// Reads one slot the same way the start-sequence loop does, except that its limits are not
        /// rounded by GetUpdatedMinWeightsLimits and its weighing parameters are read regardless of
        /// ShowData.
        /// </summary>
        private async Task<MinWeighData> GetSingleMinWeighDataFromBalanceAsync(int methodIndex, CancellationToken cancellationToken)
        {
            var minWeighMethodItem = await _balance.GetMinWeighMethodAsync(methodIndex, cancellationToken);
            var toleranceAndExpansionFactor = GetToleranceAndExpansionFactor(minWeighMethodItem.Item2);
            var minWeightLimits = await _balance.GetMinWeighLimitsAsync(methodIndex, cancellationToken);
            var minWeightsWeighingParameters = await _balance.GetMinWeighWeighingParametersAsync(methodIndex, cancellationToken);
            var maxCapacity = await _balance.GetBalanceMaxCapacityAsync(cancellationToken);
            return new MinWeighData(minWeighMethodItem.Item1,
                minWeightLimits[0].Item1, minWeightLimits[0].Item2,
                minWeightLimits[1].Item1, minWeightLimits[1].Item2,
                minWeightLimits[2].Item1, minWeightLimits[2].Item2, toleranceAndExpansionFactor.Item1)
            {
                Id = methodIndex,
                MaxCapacity = maxCapacity,
                SelectedExpansionFactor = toleranceAndExpansionFactor.Item2,
                WeighingSettings = minWeightsWeighingParameters
            };
        }

        /// <summary>
        /// Writes only the weighing parameters of the chosen slot. This is the middle wizard step.
        /// </summary>
        private async Task LoadMinWeighWeighingSettingsAsync(MinWeighData data, CancellationToken cancellationToken)
        {
            await _balance.SaveMinWeighWeighingParametersAsync(data.Id, data.WeighingSettings, cancellationToken);
        }

        /// <summary>
        /// Sends the method name and a settings string made of the factor command, ", " and the
        /// tolerance with the current-culture decimal separator changed to "." plus "%". For
        /// example, tolerance "0,1" under a comma-separator culture is sent as "0.1%". It then
        /// writes three ranges, the due date and the application flag, restarts the software and
        /// selects the method, in that order.
        /// </summary>
        protected async Task LoadMinWeighDataParametersAsync(MinWeighData data, DateTime nextCalibrationDate, CancellationToken cancellationToken)
        {
            var numberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var method = data.MethodName;
            var methodSettings = data.GetSelectedExpansionFactorForCommand() + ", " + data.WeighingTolerance.Replace(numberDecimalSeparator, ".") + "%";
            await _balance.SaveMinWeighParametersAsync(data.Id, method, methodSettings, cancellationToken);

            var tareValue1 = data.GetDecimalValue(data.Tare1);
            var smallestNetWeight1 = data.GetDecimalValue(data.SmallestNetWeight1);
            await _balance.SaveMinWeighSettingsAsync(data.Id, 0, tareValue1, smallestNetWeight1, cancellationToken);

            // Ranges beyond RangeCount are written as zero. With RangeCount 1, the second and
            // third ranges both get zero tare and zero smallest net weight.
            var tareValue2 = data.RangeCount >= 2 ? data.GetDecimalValue(data.Tare2) : Decimal.Zero;
            var smallestNetWeight2 = data.RangeCount >= 2 ? data.GetDecimalValue(data.SmallestNetWeight2) : Decimal.Zero;
            await _balance.SaveMinWeighSettingsAsync(data.Id, 1, tareValue2, smallestNetWeight2, cancellationToken);

            var tareValue3 = data.RangeCount >= 3 ? data.GetDecimalValue(data.Tare3) : Decimal.Zero;
            var smallestNetWeight3 = data.RangeCount >= 3 ? data.GetDecimalValue(data.SmallestNetWeight3) : Decimal.Zero;
            await _balance.SaveMinWeighSettingsAsync(data.Id, 2, tareValue3, smallestNetWeight3, cancellationToken);

            await _balance.SaveDueDateAsync(nextCalibrationDate, cancellationToken);
            await EnableMinWeighApplication(true);


            await _balance.RestartSoftwareAsync(cancellationToken);
            await _balance.SetMinWeighMethod(data.Id, cancellationToken);
        }

        /// <summary>
        /// Builds a record with general parameters, one section per used range and a pass result.
        /// Values are appended as text with a " g" suffix. Any exception is logged and not
        /// rethrown.
        /// </summary>
        protected void CreateRecord(MinWeighData data, DateTime nextCalibrationDate)
        {
            try
            {
                // The runtime type's full name is used, so a derived activity records under its
                // own name.
                _recordService.StartRecord(GetType().FullName);

                var minWeighRecord = new FormattedResult();

                minWeighRecord.AppendTitle(new Title { Key = "Balance:MinWeight" });
                minWeighRecord.AppendParameter(new Parameter { Key = "Balance:NumberOfRanges", Value = data.RangeCount.ToString() });
                minWeighRecord.AppendParameter(new Parameter { Key = "Balance:MethodName", Value = data.MethodName });
                
                // Normalize comma and point, comma is part of the standard string format when opening the balance so must be replaced to get a correct result
                var numberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                minWeighRecord.AppendParameter(new Parameter { Key = "Balance:WeighingTolerance", Value = data.WeighingTolerance.Replace(numberDecimalSeparator, ".") + "%" });
                
                minWeighRecord.AppendParameter(new Parameter { Key = "Balance:ExpansionFactor", Value = LocalizationManager.Translate(data.SelectedExpansionFactor.GetKey()) });
                minWeighRecord.AppendParameter(new Parameter { Key = "Balance:NextMinWeighCalibrationDate", Value = nextCalibrationDate.ToShortDateString() });

                minWeighRecord.AppendTitle(new Title { Key = "Balance:Range1" });
                minWeighRecord.AppendParameter(new Parameter { Key = "Balance:RangeFrom", Value = data.FromValue1 + " g" });
                // The range's tare value is recorded as the range's upper bound.
                minWeighRecord.AppendParameter(new Parameter { Key = "Balance:RangeTo", Value = data.Tare1 + " g" });
                minWeighRecord.AppendParameter(new Parameter { Key = "Balance:SmallestNetWeight", Value = data.SmallestNetWeight1 + " g" });
                if (data.RangeCount >= 2)
                {
                    minWeighRecord.AppendTitle(new Title { Key = "Balance:Range2" });
                    minWeighRecord.AppendParameter(new Parameter { Key = "Balance:RangeFrom", Value = data.FromValue2 + " g" });
                    minWeighRecord.AppendParameter(new Parameter { Key = "Balance:RangeTo", Value = data.Tare2 + " g" });
                    minWeighRecord.AppendParameter(new Parameter { Key = "Balance:SmallestNetWeight", Value = data.SmallestNetWeight2 + " g" });
                }
                if (data.RangeCount >= 3)
                {
                    minWeighRecord.AppendTitle(new Title { Key = "Balance:Range3" });
                    minWeighRecord.AppendParameter(new Parameter { Key = "Balance:RangeFrom", Value = data.FromValue3 + " g" });
                    minWeighRecord.AppendParameter(new Parameter { Key = "Balance:RangeTo", Value = data.Tare3 + " g" });
                    minWeighRecord.AppendParameter(new Parameter { Key = "Balance:SmallestNetWeight", Value = data.SmallestNetWeight3 + " g" });
                }

                minWeighRecord.AppendTitle(new Title());
                // Always records a pass, since this runs only after all balance writes have
                // succeeded.
                minWeighRecord.AppendParameter(new TranslatableParameter { Key = "Balance:Result", Value = "Balance:ChecklistResultPass" });

                _recordService.AppendPart(minWeighRecord);
                _recordService.FinishRecord(null);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Changes the 0x100 bit of the active-applications mask and writes back only when the bit
        /// actually needs to change, passing Item2 back unchanged. The subtraction runs only after
        /// the bit has been confirmed set, so it only clears that bit.
        /// </summary>
        private async Task EnableMinWeighApplication(bool enable)
        {
            var selectableApplications = await _balance.SelectableApplications(CancellationTokenSource.Token, -1, -1);

            if (enable)
            {
                if ((selectableApplications.Item1 & 0x100) != 0x100)
                {
                    var newActiveApplications = selectableApplications.Item1 | 0x100; // Add MinWeighApplication to active applications
                    await _balance.SelectableApplications(CancellationTokenSource.Token, newActiveApplications, selectableApplications.Item2);
                }
            }
            else
            {
                if ((selectableApplications.Item1 & 0x100) == 0x100)
                {
                    var newActiveApplications = selectableApplications.Item1 - 0x100; // Delete MinWeighApplication from active applications
                    await _balance.SelectableApplications(CancellationTokenSource.Token, newActiveApplications, selectableApplications.Item2);
                }
            }
        }
    }
}
