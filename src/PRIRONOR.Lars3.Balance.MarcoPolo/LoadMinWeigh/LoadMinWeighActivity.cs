/*
 * Reads the minimum weighing method name, tolerance, expansion factor and smallest net weight from
 * a connected balance, lets the user edit them along with the next test date, and writes them back
 * before recording the result. Activation sets the init state and a default due date, then runs a
 * start sequence that switches the balance on, checks its software version and loads the current
 * values, and finally moves to the edit state. From there Proceed drives the LoadMinWeighState
 * steps: saving, finishing with a record, or going back to a stored state after a connection
 * problem. The property setters validate input by throwing ArgumentException with localized text.
 * They count an edit as unsaved data only while the user is editing.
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
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh
{
    public class LoadMinWeighActivity : BaseActivity
    {
        /// <summary>
        /// Current step of the activity; every assignment goes through State, whose change event
        /// the view model watches to refresh the screen and react to connection states.
        /// </summary>
        private LoadMinWeighState _state;
        private readonly ICompactBalance _balance;
        private Logger _logger = new Logger();
        
        /// <summary>
        /// Read from the balance in the start sequence and used as the upper bound for
        /// SmallestNetWeight; while it is still zero, any positive smallest net weight fails the
        /// range check.
        /// </summary>
        private decimal _maxCapacity;
        private string _methodName;

        private IRecordService _recordService;
        private readonly IEventNotifier _eventNotifier;
        private ICore _core;

        /// <summary>
        /// State that Proceed returns to from InTryToConnectState or ConnectionDialogCanceledState;
        /// when it is InInitState or LoadingData, that step is run again.
        /// </summary>
        private LoadMinWeighState _lastSavedState;
        /// <summary>
        /// Set only through SetAsChanged and reported by HasUnsavedData.
        /// </summary>
        private bool _dataChanged;

        private decimal _weighingTolerance;

        private ExpansionFactor _selectedExpansionFactor;
        /// <summary>
        /// Decimal places allowed for SmallestNetWeight, used both to validate input and to round
        /// the value loaded from the balance so that it passes that validation.
        /// </summary>
        public readonly int maxDecimalsSmallestNetWeight = 4; 

        private decimal _smallestNetWeight;

        private DateTime _nextMinWeighTestDate;

        /// <summary>
        /// Every ExpansionFactor value in declaration order, offered to the view as the choices.
        /// </summary>
        private IList<ExpansionFactor> _expansionFactorList = Enum.GetValues(typeof(ExpansionFactor)).Cast< ExpansionFactor >().ToList();
        /// <summary>
        /// Each dependency is required; a null one throws ArgumentNullException naming the
        /// parameter.
        /// </summary>
        public LoadMinWeighActivity(ICompactBalance balance, IRecordService recordService, IEventNotifier eventNotifier, ICore core)
        {
            if (balance == null) throw new ArgumentNullException("balance");
            if (recordService == null) throw new ArgumentNullException("recordService");
            if (eventNotifier == null) throw new ArgumentNullException("eventNotifier");
            if (eventNotifier == null) throw new ArgumentNullException("eventNotifier");
            if (core == null) throw new ArgumentNullException("core");
            _recordService = recordService;
            _eventNotifier = eventNotifier;
            _balance = balance;
            _core = core;
        }

        public override string Name => PRIRONOR.Lars3.Balance.Properties.Text.LoadMinWeighData;

        public string MethodName
        {
            get { return _methodName; }
            set
            {
                // Null, empty or longer than 20 characters is rejected before the comparison; an
                // unchanged value raises no event and is not counted as a change.
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(PRIRONOR.Lars3.Balance.Properties.Text.ArgumentExceptionNotEmptyOrSpace);
                }
                if (value.Length > 20)
                {                    
                    throw new ArgumentException(string.Format(PRIRONOR.Lars3.Balance.Properties.Text.ArgumentExceptionMaxCharacters, 20));
                }
                
                if (value != _methodName)
                {
                    SetAsChanged();
                    _methodName = value;
                    RaisePropertyChanged("MethodName");
                }
            }
        }
        public decimal WeighingTolerance
        {
            get { return _weighingTolerance; }
            set
            {
                // Allows 0.01 to 100 with at most two decimal places; for example 150 fails the
                // upper bound, and 0.005 fails with the decimal-places message because the scale
                // is checked first.
                TestDecimalValues("WeighingTolerance", value, 0.01M, 100.0M, 2);

                if (value != _weighingTolerance)
                {
                    SetAsChanged();
                    _weighingTolerance = value;
                    RaisePropertyChanged("WeighingTolerance");
                }
            }
        }
        public ExpansionFactor SelectedExpansionFactor
        {
            get { return _selectedExpansionFactor; }
            set
            {
                if (value != _selectedExpansionFactor)
                {
                    SetAsChanged();
                    _selectedExpansionFactor = value;
                    RaisePropertyChanged("SelectedExpansionFactor");
                }
            }
        }
        public IList< ExpansionFactor > ExpansionFactorList
        {
            get => _expansionFactorList;
            protected set
            {
                // Assigning the same list instance again raises no change notification.
                if (!Equals(value, _expansionFactorList))
                {
                    _expansionFactorList = value;
                    RaisePropertyChanged(nameof(ExpansionFactorList));
                }
            }
        }
        public decimal SmallestNetWeight
        {
            get { return _smallestNetWeight; }
            set
            {
                // The tiny lower bound makes zero and negative values fail with the empty-or-zero
                // message; the upper bound is the capacity read from the balance, and at most four
                // decimals are allowed.
                TestDecimalValues("SmallestNetWeight", value, 0.000000001M, _maxCapacity, maxDecimalsSmallestNetWeight);
                
                if (value != _smallestNetWeight)
                {
                    SetAsChanged();
                    _smallestNetWeight = value;
                    RaisePropertyChanged("SmallestNetWeight");
                }
            }
        }
        public LoadMinWeighState State
        {
            get { return _state; }
            set
            {
                // Raises the change even when the value is unchanged, unlike the other setters, so
                // the view model's state handling runs on every assignment.
                _state = value;
                RaisePropertyChanged("State");
            }
        }
        public DateTime NextMinWeighTestDate
        {
            get { return _nextMinWeighTestDate; }
            set
            {
                // Compared with today at midnight, so any time on today's date passes and only
                // earlier days are rejected.
                if (value < DateTime.Today)
                {
                    throw new ArgumentException(PRIRONOR.Lars3.Balance.Properties.Text.DateInThePastNotAllowed);
                }

                // A fixed upper bound rejects later dates with their own message.
                var maxDate = new DateTime(2099, 12, 31);
                if (value > maxDate)
                {
                    throw new ArgumentException(PRIRONOR.Lars3.Balance.Properties.Text.DateCannotExceed2099);
                }

                if (value != _nextMinWeighTestDate)
                {
                    SetAsChanged();
                    _nextMinWeighTestDate = value;
                    RaisePropertyChanged("NextMinWeighTestDate");
                }
            }
        }
        
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Initialization fails with ConnectionRequiredException unless the core reports
            // Connected.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The init state is set before the default date and the loaded values are assigned, so
            // SetAsChanged does not count them as user edits.
            State = LoadMinWeighState.InInitState;
            NextMinWeighTestDate = GenerateNextMinWeighTestDate();
            await DoStartSequence(cancellationToken);
            await base.OnActivateAsync(cancellationToken);
        }
        
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Moves to editing only if the start sequence left the init state in place, so a
            // wrong-version result stays on screen.
            if (State == LoadMinWeighState.InInitState)
            {
                State = LoadMinWeighState.EnterMinWeighValues;
            }
            await base.OnActivatedAsync(cancellationToken);
        }

        private async Task DoStartSequence(CancellationToken cancellationToken)
        {
            try
            {
                await _balance.SwitchBalanceOnAsync(cancellationToken);
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish<ConnectionRequiredEvent>(new ConnectionRequiredEvent());
                // do nothing else so it will continue test when connection is available
            }
            catch (Exception)
            {
            }

            // The version read runs even if switching on failed with a non-connector error,
            // because those are swallowed above.
            try
            {
                Tuple<string, string>[] softwareVersionList = await _balance.GetSoftwareVersionListAsync(cancellationToken);
                // Looks the version up under one entry name and then under the other;
                // SingleOrDefault throws if a name appears twice, and the outer catch only logs
                // that.
                var version = softwareVersionList.SingleOrDefault(item => item.Item1 == "MT_Classic_Touch")?.Item2;
                if (version == null)
                {
                    version = softwareVersionList.SingleOrDefault(item => item.Item1 == "MP_Plus_LPC1857")?.Item2;
                }
                // If neither entry is present or its version is empty, no state is set here, so
                // activation later moves to editing with the default field values.
                if (!String.IsNullOrEmpty(version))
                {
                    // Only digits and one decimal point are accepted in the invariant culture, so
                    // a value such as "3.2.1" fails to parse and leads to the wrong-version state.
                    if (double.TryParse(version, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var versionNumber))
                    {
                        if (versionNumber < 3.2)
                        {
                            State = LoadMinWeighState.HandleWrongSoftwareVersion;
                            return;
                        }
                        
                        // The three reads run in order, and _maxCapacity is assigned before
                        // GenerateSmallestNetWeight because the SmallestNetWeight setter checks
                        // against it.
                        Tuple<string, string>[] minWeights = await _balance.GetMinWeighNameAndTestParametersListAsync(cancellationToken);
                        Tuple<string, string>[] minWeightsLimits = await _balance.GetMinWeighSettingsListAsync(cancellationToken);
                        _maxCapacity = await _balance.GetBalanceMaxCapacityAsync(cancellationToken);

                        try
                        {
                            // Loaded values go through the public setters, so their validation
                            // applies and a value that breaks it throws here.
                            GenerateToleranceAndExpansionFactorAndMethodName(minWeights);
                            GenerateSmallestNetWeight(minWeightsLimits);
                        }
                        catch (ConnectorException)
                        {
                            // Rethrown so that the outer handler logs it and turns it into
                            // ConnectionRequiredException.
                            throw;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            // A loaded value the fields do not take cannot be loaded here, as
                            // with a wrong software version.
                            State = LoadMinWeighState.HandleWrongSoftwareVersion;
                        }
                    }
                    else
                    {
                        State = LoadMinWeighState.HandleWrongSoftwareVersion;
                    }
                    
                }
            }
            catch (ConnectorException ex)
            {
                // The ConnectionRequiredException propagates out of activation.
                _logger.Error(ex);
                //no connection -> promt dialogue
                throw new ConnectionRequiredException();
            }
            catch (Exception ex)
            {
                // Any other failure is only logged, and the state stays InInitState, so activation
                // then moves to editing.
                _logger.Error(ex);
            }
        }
        /// <summary>
        /// Runs the next step when the user presses the proceed button; InInitState, LoadingData
        /// and Finished have no case and throw ArgumentOutOfRangeException.
        /// </summary>
        public async Task Proceed()
        {
            switch (State)
            {
                case LoadMinWeighState.EnterMinWeighValues:
                    // LoadingData is set before the writes so the view shows the download
                    // instruction and CanProceed blocks a second press while connected.
                    State = LoadMinWeighState.LoadingData;
                    await SaveMinWeighData();
                    break;
                case LoadMinWeighState.HandleWrongSoftwareVersion:
                case LoadMinWeighState.ReadyToFinish:
                    Finish();
                    break;
                case LoadMinWeighState.HandleNoConnection:
                    // HandleNoConnection only moves on to InTryToConnectState; the next Proceed
                    // call does the return to the stored state.
                    State = LoadMinWeighState.InTryToConnectState;
                    break;
                case LoadMinWeighState.InTryToConnectState:
                case LoadMinWeighState.ConnectionDialogCanceledState:
                    // Returns to the stored state and repeats the interrupted start sequence or
                    // save; any other stored state just becomes current again.
                    State = _lastSavedState;
                    switch (State)
                    {
                        case LoadMinWeighState.InInitState:
                            await DoStartSequence(CancellationTokenSource.Token);
                            break;
                        case LoadMinWeighState.LoadingData:
                            await SaveMinWeighData();
                            break;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Lets the view model set the connection states without going through Proceed.
        /// </summary>
        public void SetActivityState(LoadMinWeighState loadMinWeighState)
        {
            State = loadMinWeighState;
        }
        private void SetAsChanged()
        {
            // Only edits made in the editing state count, so values assigned during activation or
            // loading leave HasUnsavedData false.
            if (State == LoadMinWeighState.EnterMinWeighValues)
            {
                _dataChanged = true;
            }
        }
        public override bool HasUnsavedData => _dataChanged;
        /// <summary>
        /// Reached from ReadyToFinish and also from HandleWrongSoftwareVersion. Both end with
        /// Result Passed and a record, which is written before completion is raised.
        /// </summary>
        private void Finish()
        {
            State = LoadMinWeighState.Finished;
            Result = ExecutorResult.Passed;
            CreateRecord();
            RaiseCompleted();
        }
        /// <summary>
        /// Builds one record between StartRecord and FinishRecord, made of a title and five
        /// parameters keyed by translation keys, using the property values current at finish.
        /// </summary>
        private void CreateRecord()
        {
            // Record
            _recordService.StartRecord(GetType().FullName);
            FormattedResult formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new Title { Key = "Balance:LoadMinWeighData" });
            formattedResult.AppendParameter(new Parameter()
            {
                Key = "Balance:MethodName",
                Value = MethodName 
            });
            formattedResult.AppendParameter(new Parameter()
            {
                Key = "Balance:WeighingTolerance",
                Value = WeighingTolerance.ToString("0.00", CultureInfo.CurrentCulture) + PRIRONOR.Lars3.Balance.Properties.Text.Percent
            });
            // Stores the translatable key of the enum value rather than display text, unlike the
            // plain parameters.
            formattedResult.AppendParameter(new TranslatableParameter()
            {
                Key = "Balance:ExpansionFactor",
                Value = Localization.EnumToTranslatableKey.GetKey(SelectedExpansionFactor)
                
            });
            formattedResult.AppendParameter(new Parameter()
            {
                Key = "Balance:SmallestNetWeight",
                Value = SmallestNetWeight.ToString("0.0000000", CultureInfo.CurrentCulture) + PRIRONOR.Lars3.Balance.Properties.Text.G
            });
            formattedResult.AppendParameter(new Parameter()
            {
                Key = "Balance:NextMinWeighDate",
                Value = NextMinWeighTestDate.ToShortDateString()
            });
            
            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord();

        }
        /// <summary>
        /// Switches the balance on and writes the edited values. It ends in ReadyToFinish on
        /// success, or goes back to EnterMinWeighValues after publishing ConnectionRequiredEvent on
        /// a failure.
        /// </summary>
        private async Task SaveMinWeighData()
        {
            try
            {
                await _balance.SwitchBalanceOnAsync(CancellationTokenSource.Token);
            }
            catch (ConnectorException)
            {
                // Only a connector failure on switching on aborts the save; other exceptions there
                // are ignored and the writes still run.
                _eventNotifier.Publish<ConnectionRequiredEvent>(new ConnectionRequiredEvent());
                State = LoadMinWeighState.EnterMinWeighValues;
                return;
            }
            catch (Exception e)
            {
            }

            var methodName = MethodName;
            // Builds the text "translated expansion factor name, tolerance%" with an invariant
            // decimal point, for example a name followed by ", 0.5%";
            // GenerateToleranceAndExpansionFactorAndMethodName reads this shape back by splitting
            // on the comma.
            var parameters = $"{Localization.LocalizationManager.Translate(Localization.EnumToTranslatableKey.GetKey(SelectedExpansionFactor))}, " + $"{WeighingTolerance.ToString(CultureInfo.InvariantCulture)}%";

            try
            {
                // The three writes run in order. If one fails, the earlier ones are not undone and
                // the user goes back to editing.
                // The balance holds one method (index 1) with one range (index 1) and no tare.
                await _balance.SaveMinWeighParametersAsync(1, methodName, parameters, CancellationTokenSource.Token);
                await _balance.SaveMinWeighSettingsAsync(1, 1, 0M, SmallestNetWeight, CancellationTokenSource.Token);
                await _balance.SaveDueDateAsync(NextMinWeighTestDate, CancellationTokenSource.Token);

            }
            catch (Exception e)
            {
                _eventNotifier.Publish<ConnectionRequiredEvent>(new ConnectionRequiredEvent());
                State = LoadMinWeighState.EnterMinWeighValues;
                return;
            }
            // ReadyToFinish makes the proceed label Finish, and the next Proceed calls Finish.
            State = LoadMinWeighState.ReadyToFinish;
        }


        /// <summary>
        /// Uses only the first entry: Item1 is the method name, and Item2 is comma-separated text
        /// whose first two characters pick the expansion factor and whose second field is the
        /// tolerance. A null or empty array sets tolerance 0.1 and k2s and leaves MethodName
        /// untouched.
        /// </summary>
        private void GenerateToleranceAndExpansionFactorAndMethodName(Tuple<string, string>[] minWeights)
        {
            if (minWeights == null || minWeights.Length < 1)
            {
                WeighingTolerance = 0.1M;
                SelectedExpansionFactor = ExpansionFactor.k2s;
                return;
            }

            MethodName = minWeights[0].Item1;
            
            // Text shorter than two characters, or starting with anything other than 1s, 2s or 3s,
            // falls back to k2s.
            if ((minWeights[0].Item2).Length >= 2)
            {
                switch ((minWeights[0].Item2).Substring(0, 2))
                {
                    case "1s":
                    case "1sd":
                        SelectedExpansionFactor = ExpansionFactor.k1s;
                        break;
                    case "2s":
                    case "2sd":
                        SelectedExpansionFactor = ExpansionFactor.k2s;
                        break;
                    case "3s":
                    case "3sd":
                        SelectedExpansionFactor = ExpansionFactor.k3s;
                        break;
                    default:
                        SelectedExpansionFactor = ExpansionFactor.k2s;
                        break;
                }
            }
            else
            {
                SelectedExpansionFactor = ExpansionFactor.k2s;
            }

            // Example: for "2s, 0.50%" the second field " 0.50%" becomes "0.50" and then 0.50.
            // Text without a comma throws IndexOutOfRangeException here, and a tolerance outside
            // the setter's rules throws in the setter; DoStartSequence turns both into the
            // wrong-version state.
            var weighingTolerance = minWeights[0].Item2.Split(',')[1].Replace('%', ' ').Trim();
            // Tolerance text that does not parse falls back to 0.1.
            WeighingTolerance = decimal.TryParse(weighingTolerance, NumberStyles.Any, CultureInfo.InvariantCulture, out var weighingToleranceValue) ? weighingToleranceValue : 0.1M;
        }

        /// <summary>
        /// Takes the second comma-separated field of the first entry as the smallest net weight.
        /// </summary>
        private void GenerateSmallestNetWeight(Tuple<string, string>[] minWeightsLimits)
        {
            var smallestNetWeightString = "";
            try
            {
                smallestNetWeightString = minWeightsLimits[0].Item2
                    .Split(',')[1].Trim();
            }
            catch (Exception e)
            {
                _logger.Error(e);
                SmallestNetWeight = 0.1M;
            }

            // Rounding to four places keeps a longer loaded value from failing the decimal-place
            // check; for example "0.00012345" becomes 0.0001. A value above _maxCapacity still
            // throws in the setter.
            SmallestNetWeight = LoadMinWeighActivityUtility.RoundDecimalValue(smallestNetWeightString, maxDecimalsSmallestNetWeight);
        }
        /// <summary>
        /// The default due date is the last day of the same month one year ahead; for example, any
        /// day in April gives the 30th of April the next year.
        /// </summary>
        private DateTime GenerateNextMinWeighTestDate()
        {
            DateTime newEvaluationDate = DateTime.Today.AddYears(1);
            int days = DateTime.DaysInMonth(newEvaluationDate.Year, newEvaluationDate.Month);
            return new DateTime(newEvaluationDate.Year, newEvaluationDate.Month, days);
        }

        /// <summary>
        /// Turns the utility's result into an ArgumentException with a localized message and
        /// returns silently when there is no error. A too-small SmallestNetWeight gets the
        /// empty-or-zero message instead of the generic one.
        /// </summary>
        private void TestDecimalValues(string propertyName, decimal value, decimal minValue, decimal maxValue, int decimals)
        {
            var result = LoadMinWeighActivityUtility.TestDecimalValues(value, minValue, maxValue, decimals);

            switch (result)
            {
                case LoadMinWeighActivityUtility.ErrorState.NoError:
                    return;
                case LoadMinWeighActivityUtility.ErrorState.MoreThanMaxDecimalPlaces:
                    throw new ArgumentException(string.Format(PRIRONOR.Lars3.Balance.Properties.Text.MaxDecimalPlacesAllowed, decimals));
                case LoadMinWeighActivityUtility.ErrorState.InputValueMustBeGreater:
                    if (propertyName == "SmallestNetWeight")
                    {
                        throw new ArgumentException(string.Format(PRIRONOR.Lars3.Balance.Properties.Text.CannotBeEmptyOrZero, minValue));
                    }
                    throw new ArgumentException(string.Format(PRIRONOR.Lars3.Balance.Properties.Text.InputValueMustBeGreater, minValue));
                case LoadMinWeighActivityUtility.ErrorState.InputValueMustBeSmallerOrEqual:
                    throw new ArgumentException(string.Format(PRIRONOR.Lars3.Balance.Properties.Text.InputValueMustBeSmallerOrEqual, maxValue));
            }
        }
    }
}
