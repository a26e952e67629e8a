/*
 * Runs a minimum-weigh test on a balance with a motorised dosing head. It validates the user's
 * test settings, checks the mounted head over RFID and positions the lift. It then repeatedly
 * weighs the balance empty and again with a test weight moved on by the pin motor, and derives
 * from the spread the smallest weight the balance can measure within the chosen tolerance. Control
 * is a state machine: State drives the UI, Proceed advances it from whatever state it holds, and
 * motor, RFID and stabilization-timer events overwrite it while devices move. OnActivatedAsync
 * reads the specification loaded in OnInitializeAsync, so initialization must come first;
 * activation then leaves the activity in EnterMinWeighData, and each finished run is judged
 * against the smallest net weight and written to a record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.BaseClasses;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;
using DaVinciText = PRIRONOR.Lars3.Balance.DaVinci.Properties.DaVinciText;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// Settings setters mark unsaved data only while State is EnterMinWeighData, so values written
    /// by code in other states, such as the resets in ResetActivity, never count as user edits.
    /// </summary>
    public class MinWeighTestActivity : BaseActivity
    {
        MinWeighTestState _state;
        /// <summary>
        /// Lines of the current run. DoMinWeighTest clears and fills this collection, and
        /// MinWeighMeasurements wraps the same instance read-only, so observers see each line as it
        /// is added.
        /// </summary>
        readonly ObservableCollection<IMinWeighMeasurement> _minWeighMeasurements = new ObservableCollection<IMinWeighMeasurement>();
        readonly ITestSpecificationProvider _testSpecificationProvider;
        readonly ICore _core;
        readonly IWeightProvider _weightProvider;
        readonly IModularBalance _modularBalance;
        /// <summary>
        /// Loaded in OnInitializeAsync; it supplies D1 or D2 for the 0.41·D floor and the unit that
        /// OnActivatedAsync copies into DsmUnit.
        /// </summary>
        ITestSpecification _testSpecification;
        readonly IBalanceModeManager _balanceModeManager;
        /// <summary>
        /// Loaded first in OnInitializeAsync. Its points and capacities build TotalRangeDefinition,
        /// and its unit formats every raw reading string in DoMinWeighTest.
        /// </summary>
        IRepeatabilitySpecification _repeatabilitySpecification;
        readonly IRecordService _recordService;
        readonly IDraftShieldDoors _draftShieldDoors;

        static readonly Logging.ILogger Logger = new Logger();
        /// <summary>
        /// Compared verbatim with the head type string read over RFID in TestMinWeighTestHead.
        /// </summary>
        const string XmAllowedHeadType = "QA000-W"; // XM head.
        /// <summary>
        /// Not readonly because OnCancelAsync sets it to null after detaching its handler.
        /// </summary>
        RfIdCtrl _rfIdCtrl;
        readonly ISicsClient _sicsClient;

        /// <summary>
        /// State saved when the motor or RFID controller reports Running and restored when it
        /// reports Ready; both handlers share this one field.
        /// </summary>
        MinWeighTestState _storedTestState;

        /// <summary>
        /// Gram until OnActivatedAsync copies the test specification's unit; all result strings are
        /// formatted in this unit.
        /// </summary>
        Unit _dsmUnit = Unit.Gram;
        public ReadOnlyObservableCollection<IMinWeighMeasurement> MinWeighMeasurements { get; }

        /// <summary>
        /// Exposes the stabilization timer's counter; its changes are announced as State changes by
        /// StabilizationTimer_PropertyChanged.
        /// </summary>
        public int StabilizationTimeCounter => _stabilizationTimer.Counter;

        #region TypeOfMwWeight

        /// <summary>
        /// Picker source holding every defined value of the enum; the same pattern fills the four
        /// lists below.
        /// </summary>
        IList<TypeOfMwWeight> _typeOfMwWeight = Enum.GetValues(typeof(TypeOfMwWeight)).Cast<TypeOfMwWeight>().ToList();
        #endregion

        #region TypeOfAutoStart

        IList<TypeOfAutoStart> _typeOfAutoStart = Enum.GetValues(typeof(TypeOfAutoStart)).Cast<TypeOfAutoStart>().ToList();
        #endregion

        #region NumberOfMeasurements

        IList<Numbers> _numberOfMeasurementsItems = Enum.GetValues(typeof(Numbers)).Cast<Numbers>().ToList();
        #endregion

        #region TareWeights

        IList<NumberOfTareWeights> _tareWeightsItems = Enum.GetValues(typeof(NumberOfTareWeights)).Cast<NumberOfTareWeights>().ToList();
        #endregion


        #region KFactor
        IList<KFactor> _kFactorItems = Enum.GetValues(typeof(KFactor)).Cast<KFactor>().ToList();
        #endregion

        #region DeviceMessage

        string _deviceMessage;

        /// <summary>
        /// Filled from the motor or RFID controller's message on an error and cleared to empty
        /// whenever either controller reports Running or Ready.
        /// </summary>
        public string DeviceMessage
        {
            get => _deviceMessage;
            set
            {
                _deviceMessage = value;
                RaisePropertyChanged(nameof(DeviceMessage));
            }
        }

        #endregion

        #region TypeOfMwWeightList

        public IList<TypeOfMwWeight> TypeOfMwWeightList
        {
            get => _typeOfMwWeight;
            set
            {
                _typeOfMwWeight = value;
                RaisePropertyChanged(nameof(TypeOfMwWeightList));
            }
        }

        #endregion

        #region TypeOfAutoStartList

        public IList<TypeOfAutoStart> TypeOfAutoStartList
        {
            get => _typeOfAutoStart;
            set
            {
                _typeOfAutoStart = value;
                RaisePropertyChanged(nameof(TypeOfAutoStartList));
            }
        }

        #endregion

        #region NumberOfMeasurementsItems

        public IList<Numbers> NumberOfMeasurementsItems
        {
            get => _numberOfMeasurementsItems;
            set
            {
                _numberOfMeasurementsItems = value;
                RaisePropertyChanged(nameof(NumberOfMeasurementsItems));
            }
        }
        #endregion

        #region TareWeightsItems

        public IList<NumberOfTareWeights> TareWeightsItems
        {
            get => _tareWeightsItems;
            set
            {
                _tareWeightsItems = value;
                RaisePropertyChanged(nameof(TareWeightsItems));
            }
        }

        #endregion

        #region KFactorItems

        public IList<KFactor> KFactorItems
        {
            get => _kFactorItems;
            set
            {
                _kFactorItems = value;
                RaisePropertyChanged(nameof(KFactorItems));
            }
        }
        #endregion

        #region SelectedTypeOfAutoStart
        TypeOfAutoStart _selectedTypeOfAutoStart;
        /// <summary>
        /// Inactive makes DoMinWeighTest wait fixed delays and take a stable weight; any other
        /// value runs the stabilization countdown and takes the current weight instead.
        /// </summary>
        public TypeOfAutoStart SelectedTypeOfAutoStart
        {
            get => _selectedTypeOfAutoStart;
            set
            {
                _selectedTypeOfAutoStart = value;
                RaisePropertyChanged(nameof(SelectedTypeOfAutoStart));
                SetAsChanged();
            }
        }
        #endregion

        #region SelectedTypeOfMwWeight

        TypeOfMwWeight _selectedTypeOfMwWeight = TypeOfMwWeight.ThousandMg;
        /// <summary>
        /// DoMinWeighTest does not read this value; it only appears in the record's settings table.
        /// </summary>
        public TypeOfMwWeight SelectedTypeOfMwWeight
        {
            get => _selectedTypeOfMwWeight;
            set
            {
                _selectedTypeOfMwWeight = value;
                RaisePropertyChanged(nameof(SelectedTypeOfMwWeight));
                SetAsChanged();
            }
        }
        #endregion

        #region SelectedNumberOfMeasurements

        Numbers _selectedNumberOfMeasurements = Numbers.Ten;
        /// <summary>
        /// Cast to int to give the number of zero/loaded reading pairs in DoMinWeighTest;
        /// measurement numbers then run from 1 to that count.
        /// </summary>
        public Numbers SelectedNumberOfMeasurements
        {
            get => _selectedNumberOfMeasurements;
            set
            {
                _selectedNumberOfMeasurements = value;
                RaisePropertyChanged(nameof(SelectedNumberOfMeasurements));
                SetAsChanged();
            }
        }
        #endregion

        #region SelectedTareWeightsCount 
        NumberOfTareWeights _selectedNumberOfTareWeights;
        public NumberOfTareWeights SelectedNumberOfTareWeights
        {
            get => _selectedNumberOfTareWeights;
            set
            {
                // Adjust overall tare weight only in input state.
                if (State == MinWeighTestState.EnterMinWeighData)
                {
                    // Tare is 12.5 g plus 10 g per counted tare weight, e.g. an enum value whose
                    // integer is 2 gives 12.5 + 20 = 32.5 g. It goes through the validated
                    // OverallTareWeight setter, so a total above the range limit throws here
                    // before the selection is stored.
                    OverallTareWeight = new Weight(12.5M + (int)value * 10.0M, Unit.Gram);
                    RaisePropertyChanged(nameof(OverallTareWeight));
                }
                _selectedNumberOfTareWeights = value;
                RaisePropertyChanged(nameof(SelectedNumberOfTareWeights));
                SetAsChanged();
            }
        }
        #endregion

        #region KFactor 
        KFactor _selectedKFactor = KFactor.Two;

        /// <summary>
        /// Its integer value multiplies the spread in CreateResult when MinimumWeight is computed.
        /// </summary>
        public KFactor SelectedKFactor
        {
            get => _selectedKFactor;
            set
            {
                _selectedKFactor = value;
                RaisePropertyChanged(nameof(SelectedKFactor));
                SetAsChanged();
            }
        }
        #endregion

        #region SmallestNetWeight

        Weight _smallestNetWeight;

        /// <summary>
        /// Checks run in order: null, more than 9 decimals, zero or negative, then tare plus value
        /// against the range's upper limit. TotalRangeDefinition is only set in OnInitializeAsync,
        /// so the last check needs initialization first. The stored value is compared with
        /// MinimumWeight at the end of a run to decide pass or fail.
        /// </summary>
        public Weight SmallestNetWeight
        {
            get => _smallestNetWeight;
            set
            {
                if (value == null)
                {
                    // A null value is reported with the same zero-or-negative message as a
                    // non-positive one.
                    throw new ArgumentException(Text.ValueCannotBeZeroOrNegative);
                }

                if (value.Decimals > 9)
                {
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxDecimals, Weight.DecimalsInUnit(9, DsmUnit)));
                }

                if (value <= Weight.Zero)
                {
                    throw new ArgumentException(Text.ValueCannotBeZeroOrNegative);
                }

                // The net weight must fit on top of the tare, e.g. with 12.5 g tare and an upper
                // limit of 220 g, anything above 207.5 g throws BalanceCapacityException.
                if (value + OverallTareWeight > TotalRangeDefinition.UpperLimit)
                {
                    throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionTareWeightPlusTestWeightCannotExceedCapacity,
                        TotalRangeDefinition.UpperLimit.ToString(DsmUnit, true) + " " + DsmUnit.LocaleInvariantAbbreviation()));
                }

                _smallestNetWeight = value;
                RaisePropertyChanged(nameof(SmallestNetWeight));
                // The string form is what the record prints, so it is refreshed together with the
                // value.
                SmallestNetWeightString=CreateWeightString(SmallestNetWeight,DsmUnit);
                SetAsChanged();
            }
        }
        #endregion

        #region OverallTareWeight

        Weight _overallTareWeight = new Weight(12.5M, Unit.Gram);

        /// <summary>
        /// Unlike SmallestNetWeight, null is ignored silently, zero is accepted and the limit check
        /// looks at the tare alone; messages are formatted in grams whatever DsmUnit is.
        /// </summary>
        public Weight OverallTareWeight
        {
            get { return _overallTareWeight; }
            set
            {
                if (value == null)
                {
                    return;
                }

                if (value.Decimals > 9)
                {
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxDecimals, Weight.DecimalsInUnit(9, Unit.Gram)));
                }

                if (value < Weight.Zero)
                {
                    throw new ArgumentException(string.Format(DaVinciText.InputValueMustBeGreaterOrEqual, 0d));
                }

                if (value > TotalRangeDefinition.UpperLimit)
                {
                    throw new BalanceCapacityException(string.Format(Text.BalanceCapacityExceptionTareWeightPlusTestWeightCannotExceedCapacity,
                        TotalRangeDefinition.UpperLimit.ToString(Unit.Gram, true) + " " + Unit.Gram.LocaleInvariantAbbreviation()));
                }

                _overallTareWeight = value;
                RaisePropertyChanged(nameof(OverallTareWeight));
                SetAsChanged();
            }
        }

        #endregion

        #region ProcessTolerance

        decimal _processTolerance = 1.00M;

        /// <summary>
        /// Tolerance in percent, 0.01 to 100 with at most two decimals, checked only in
        /// EnterMinWeighData. CreateResult divides by 0.01 × tolerance, so the default 1.00 divides
        /// the spread by 0.01.
        /// </summary>
        public decimal ProcessTolerance
        {
            get => _processTolerance;
            set
            {
                // Passing false for takeMinValue makes a too-small input report "greater than 0.0"
                // instead of naming 0.01.
                TestDecimalValue(value, 0.01M, 100.00M, 2, false);
                _processTolerance = value;
                RaisePropertyChanged(nameof(ProcessTolerance));
                SetAsChanged();
            }
        }
        #endregion

        #region Average
        Weight _average;
        /// <summary>
        /// Setting a result weight also rebuilds its DsmUnit string, which the UI and the record
        /// read; the same holds for the other result weights below.
        /// </summary>
        public Weight Average
        {
            get => _average;
            set
            {
                _average = value;
                RaisePropertyChanged(nameof(Average));
                AverageString = CreateWeightString(Average, DsmUnit);
            }
        }
        #endregion

        #region AverageString
        string _averageString;
        public string AverageString
        {
            get => _averageString;
            set
            {
                _averageString = value;
                RaisePropertyChanged(nameof(AverageString));
            }
        }
        #endregion

        #region StandardDeviationString
        string _standardDeviationString;
        public string StandardDeviationString
        {
            get => _standardDeviationString;
            set
            {
                _standardDeviationString = value;
                RaisePropertyChanged(nameof(StandardDeviationString));
            }
        }
        #endregion

        #region StandardDeviation
        Weight _standardDeviation;
        public Weight StandardDeviation
        {
            get => _standardDeviation;
            set
            {
                _standardDeviation = value;
                RaisePropertyChanged(nameof(StandardDeviation));
                StandardDeviationString = CreateWeightString(StandardDeviation, DsmUnit);
            }
        }
        #endregion

        #region MinValueString
        string _minValueString;
        public string MinValueString
        {
            get => _minValueString;
            set
            {
                _minValueString = value;
                RaisePropertyChanged(nameof(MinValueString));
            }
        }
        #endregion

        #region MinValue
        Weight _minValue;
        public Weight MinValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                RaisePropertyChanged(nameof(MinValue));
                MinValueString = CreateWeightString(MinValue, DsmUnit);
            }
        }
        #endregion

        #region MaxValueString
        string _maxValueString;
        public string MaxValueString
        {
            get => _maxValueString;
            set
            {
                _maxValueString = value;
                RaisePropertyChanged(nameof(MaxValueString));
            }
        }
        #endregion

        #region MaxValue

        Weight _maxValue;

        public Weight MaxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                RaisePropertyChanged(nameof(MaxValue));
                MaxValueString = CreateWeightString(MaxValue, DsmUnit);
            }
        }
        #endregion

        #region MinimumWeight
        Weight minimumWeight;
        /// <summary>
        /// Raises no notification of its own; observers see the change through MinimumWeightString.
        /// </summary>
        public Weight MinimumWeight
        {
            get => minimumWeight;
            set
            { 
                minimumWeight = value;
                MinimumWeightString = CreateWeightString(MinimumWeight, DsmUnit);
            }
        }

        #endregion

        #region State

        /// <summary>
        /// Notifies only on an actual change, so code that needs a refresh while the state stays
        /// the same raises the event itself, as DoTimerWeight and
        /// StabilizationTimer_PropertyChanged do.
        /// </summary>
        public MinWeighTestState State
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

        #endregion

        #region MinimumWeightString

        string minimumWeightString;

        public string MinimumWeightString
        {
            get => minimumWeightString;

            set
            {
                minimumWeightString = value;
                RaisePropertyChanged(nameof(MinimumWeightString));
            }
        }
        #endregion

        #region SmallestNetWeightString

        string smallestNetWeightString;

        public string SmallestNetWeightString
        {
            get => smallestNetWeightString;

            set
            {
                smallestNetWeightString = value;
                RaisePropertyChanged(nameof(SmallestNetWeightString));
            }
        }
        #endregion

        #region IsTestPassed

        bool isTestPassed = false;

        public bool IsTestPassed
        {
            get => isTestPassed;

            set
            {
                isTestPassed = value;
                RaisePropertyChanged(nameof(IsTestPassed));
            }
        }
        #endregion

        #region TotalRangeDefinition
        ITotalRangeDefinition _totalRangeDefinition;
        /// <summary>
        /// Set in OnInitializeAsync; its UpperLimit bounds the tare and the tare plus net weight in
        /// the setters above.
        /// </summary>
        public ITotalRangeDefinition TotalRangeDefinition

        {
            get => _totalRangeDefinition;
            set => _totalRangeDefinition = value;
        }
        #endregion

        #region DsmUnit

        /// <summary>
        /// Also the unit WaitForCorrectUnitAsync waits for on the balance display during
        /// activation.
        /// </summary>
        public Unit DsmUnit
        {
            get => _dsmUnit;
            // Just set unit as it is taken from DSM. No conversation needed! (iDOS quality parameters are always based on grams)
            set
            {
                _dsmUnit = value;
                RaisePropertyChanged(nameof(DsmUnit));
            }
        }
        #endregion

        #region StabilizationTime

        int _stabilizationTime = 20;
        /// <summary>
        /// Seconds handed to the stabilization timer. Unlike ProcessTolerance, the 1 to 60 check
        /// applies in every state, and SetAsChanged runs before the notification.
        /// </summary>
        public int StabilizationTime
        {
            get => _stabilizationTime;
            set
            {
                if (value < 1 || value > 60)
                {
                    throw new ArgumentException(Text.ValueMusBeWithin1to60sec);
                }
                _stabilizationTime = value;
                SetAsChanged();
                RaisePropertyChanged(nameof(StabilizationTime));
            }
        }
        #endregion

        /// <summary>
        /// Only edits made during data entry mark the activity dirty; in any other state the flag
        /// is left as it is.
        /// </summary>
        void SetAsChanged()
        {
            if (State == MinWeighTestState.EnterMinWeighData)
            {
                _dataChanged = true;
            }
        }

        /// <summary>
        /// Clears the flag behind HasUnsavedData, for callers that have saved or discarded the
        /// input.
        /// </summary>
        public void SetAsUnchanged()
        {
            _dataChanged = false;
        }

        public override bool HasUnsavedData => _dataChanged;

        /// <summary>
        /// Throws ConnectionRequiredException unless the core is connected. It loads the
        /// repeatability specification before the test specification, so an unsupported DSM unit
        /// stops initialization before anything else is set.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            // Check supported units and retrieve the repeatability parameters.
            try
            {
                _repeatabilitySpecification = await _testSpecificationProvider.GetRepeatabilitySpecification(cancellationToken);
            }
            catch (UnsupportedUnitException ex)
            {
                // An unsupported unit surfaces as InvalidOperationException with a localized
                // message, keeping the original as inner exception.
                throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, ex);
            }

            // Subscribed once here; the handler ends each countdown that DoTimerWeight waits for.
            _stabilizationTimer.PropertyChanged += StabilizationTimer_PropertyChanged;

            // Get the current test specs.
            _testSpecification = await _testSpecificationProvider.GetSpecification(cancellationToken);
            // Retrieve other parameters from repeatability specification.
            TotalRangeDefinition = new TotalRangeDefinition(
                _repeatabilitySpecification.Points,
                _repeatabilitySpecification.Capacity2, // Choose the larger capacity here because small capacity does not include tare range.
                _repeatabilitySpecification.Capacity1, // Only used if tare range mode is activated.
                0,
                0);
            // Calculate 41% of D. D2=100mg, D1=10mg.
            if (_testSpecification.D2 != null)
            {
                // e.g. a rounded D2 of 0.1 gives 0.041; D1 is used only when the specification has
                // no D2.
                ZeroPointFortyOneD = _testSpecification.D2.RoundedValue * 0.41M;
            }
            else
            {
                ZeroPointFortyOneD = _testSpecification.D1.RoundedValue * 0.41M;
            }
            await base.OnInitializeAsync(cancellationToken);
            // Idle until OnActivatedAsync has prepared the balance and moved on to
            // EnterMinWeighData.
            State = MinWeighTestState.IdleState;
        }

        /// <summary>
        /// Cleans up the stabilization timer before reporting completion; Proceed calls it from the
        /// finishing, fatal error and Finished branches.
        /// </summary>
        public void Finish()
        {
            _stabilizationTimer.Cleanup();
            RaiseCompleted();
        }

        public override string Name => DaVinciText.MinWeighTest;
        readonly StabilizationTimer _stabilizationTimer;
        /// <summary>
        /// Read in OnActivatedAsync; if that query fails it stays false, and the draft shield doors
        /// are then opened and later closed as for a balance without autosampler.
        /// </summary>
        bool _hasAutoSampler;
        /// <summary>
        /// Replaced by a fresh instance and finally set to null in OnCancelAsync.
        /// </summary>
        MotorDevicesCtrl _motorDevicesCtrl;
        bool _dataChanged;
        /// <summary>
        /// Floor for the standard deviation in the minimum-weight formula; set in
        /// OnInitializeAsync.
        /// </summary>
        decimal ZeroPointFortyOneD;

        /// <summary>
        /// Captured in OnActivateAsync and appended as the first part of every record.
        /// </summary>
        NamedRecordPart _balanceStartStatus;

        /// <summary>
        /// Public wrappers so callers outside this class can drive the motors; DoMinWeighTest also
        /// uses LockHead, MoveLiftToHomePosition and UnlockHead.
        /// </summary>
        public async Task LockHead()
        {
            await _motorDevicesCtrl.LockHead();
        }

        public async Task UnlockHead()
        {
            await _motorDevicesCtrl.UnlockHead();
        }

        public async Task MoveLiftToHomePosition()
        {
            await _motorDevicesCtrl.MoveLiftToHomePos();
        }

        public async Task MoveLiftToLowestPosition()
        {
            await _motorDevicesCtrl.MoveLiftToLowestPos();
        }

        public async Task MoveLiftToSafePosition()
        {
            await _motorDevicesCtrl.MoveLiftToSafePos();
        }

        /// <summary>
        /// One complete run: zero the balance, read the pin's lowest and locked positions, then for
        /// each measurement read the empty balance, move the pin to its lowest position, read again
        /// and move the pin back. A zeroing or weighing failure sets an error state and returns
        /// before the lift is homed and the head unlocked; only a full run reaches the pass/fail
        /// decision.
        /// </summary>
        async Task DoMinWeighTest(CancellationToken cancellationToken)
        {
            // Clears earlier results first, so a run that stops early shows zeros rather than the
            // previous run's statistics.
            ResetStatistics();
            // close MW window
            await CloseMwWindow();

            // Set zero.
            try
            {
                // State becomes TestRunning only after zeroing succeeds; OnMotorStateChanged keeps
                // TestRunning during pin moves instead of showing MotorMoving.
                await _modularBalance.SetBalanceToZeroAsync(cancellationToken);
                State = MinWeighTestState.TestRunning;
            }
            catch (Exception)
            {
                State = MinWeighTestState.SetZeroErrorState;
                return;
            }

            // Calculate the most distant position for the weight transport gripper. 
            // This device holds test weights and moves them from weigh chamber to the home position.
            var maxPinPos = await _motorDevicesCtrl.GetLowestPinPosition();
            // The lowest pin position is read before the head is locked and is later the target
            // that puts the test weight on the pan.
            await LockHead(); // Move weight transport gripper to balance platform and lock head.
            // The device string has a decimal point, so it is parsed and written back in the
            // invariant culture.
            maxPinPos = float.Parse(maxPinPos, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            await CloseMwWindow(); // Not needed so close it.
            // Position after locking, where the test weight rests; each measurement moves the pin
            // back here.
            var lockPinPos = await _motorDevicesCtrl.GetActPinPosition();

            _minWeighMeasurements.Clear();

            // Raw readings are formatted in the repeatability specification's unit, while the
            // statistics use DsmUnit.
            var testUnit = _repeatabilitySpecification.Unit;
            for (int i = 0; i < (int)SelectedNumberOfMeasurements; i++)
            {
                // Create new measurement line.
                MinWeighMeasurement minWeighMeasurement = new MinWeighMeasurement();
                // Measurement numbers start at 1, so the record shows 1 to N.
                minWeighMeasurement.Measurement = i + 1;

                // Get the cell temperature.
                try
                {
                    // Read once per measurement and formatted with two decimals in the current
                    // culture.
                    var temperature = await _modularBalance.GetLoadCellTemperature(cancellationToken);
                    minWeighMeasurement.CellTemperature =
                            temperature.ToString("n2", CultureInfo.CurrentCulture) + " " + Text.CentigradeSymbol;
                }
                catch (Exception)
                {
                    // Allow testing to continue even if temperature is not accessible.
                    minWeighMeasurement.CellTemperature = Text.NA;
                }

                // Retrieve weight sample for zero load.
                IWeightSample sampleZero;
                // The zero and loaded readings use the same auto-start choice; in the inactive
                // branch the zero reading waits 600 ms and the loaded reading 1000 ms.
                if (SelectedTypeOfAutoStart == TypeOfAutoStart.Inactive)
                {
                    try
                    {
                        // Wait some time before retrieving a stable weight. This doesn't wait for actual signal stability, but that is assumed
                        // to be an acceptable approximation when the autostart is inactive.
                        await Task.Delay(600, cancellationToken);
                        sampleZero = await _weightProvider.GetStableWeight(cancellationToken);
                    }
                    catch (Exception)
                    {
                        State = MinWeighTestState.NoStableWeightFoundState;
                        return; // Abort run
                    }
                }
                else
                {
                    try
                    {
                        // The countdown path returns the current weight after StabilizationTime,
                        // so each of the two readings per measurement waits the full time.
                        sampleZero = await DoTimerWeight(cancellationToken);
                    }
                    catch (Exception)
                    {
                        State = MinWeighTestState.NoStableWeightFoundState;
                        return; // Abort run
                    }
                }

                minWeighMeasurement.ZeroLoadString = sampleZero.Reading.ToString(testUnit, true, true);

                // Move weights. (pin = test weight)
                await _motorDevicesCtrl.MovePin(maxPinPos);

                // Retrieve weight sample for "actual weight" i.e. with test weight.
                IWeightSample sampleWeight;
                if (SelectedTypeOfAutoStart == TypeOfAutoStart.Inactive)
                {
                    try
                    {
                        // Wait some time before retrieving a stable weight. This doesn't wait for actual signal stability, but that is assumed
                        // to be an acceptable approximation when the autostart is inactive.
                        await Task.Delay(1000, cancellationToken);
                        sampleWeight = await _weightProvider.GetStableWeight(cancellationToken);
                    }
                    catch (Exception)
                    {
                        State = MinWeighTestState.NoStableWeightFoundState;
                        return; // Abort run
                    }
                }
                else
                {
                    try
                    {
                        sampleWeight = await DoTimerWeight(cancellationToken);
                    }
                    catch (Exception)
                    {
                        State = MinWeighTestState.NoStableWeightFoundState;
                        return; // Abort run
                    }
                }

                minWeighMeasurement.SampleWeightString = sampleWeight.Reading.ToString(testUnit, true, true); // reading is the value, value is the average over some time and may be effected by outliers!
                // Loaded minus empty reading, e.g. 1000.012 mg − 0.004 mg = 1000.008 mg;
                // CreateResult recomputes the same difference from the stored samples.
                var deviation = sampleWeight.Reading - sampleZero.Reading;

                minWeighMeasurement.DeviationString = deviation.ToString(testUnit, true, true); // we need the difference of weight and value

                // Move test weight back to its position.
                await _motorDevicesCtrl.MovePin(lockPinPos);

                // Save all weight samples.
                minWeighMeasurement.ZeroLoad = sampleZero;
                // Samples are stored only after both readings and the pin's return, so an aborted
                // measurement adds no partial line.
                minWeighMeasurement.SampleWeight = sampleWeight;
                // Local time, later printed in the record with its default string form.
                minWeighMeasurement.StoreTime = DateTime.Now;

                // Add new line.
                _minWeighMeasurements.Add(minWeighMeasurement);

                // Create result for each line so the last line can be read while measuring.
                CreateResult(_minWeighMeasurements);
            }

            // After the test is complete move lift to home position to be save for all other tests.
            // Try to do it, but this will not cause an error state.
            try
            {
                await MoveLiftToHomePosition();
                await UnlockHead();
            }
            catch (Exception)
            {
                // Ignored
            }

            // Test finished. Set final state.
            IsTestPassed = SmallestNetWeight.RoundedValue >= MinimumWeight.RoundedValue;
            // Passes when the rounded smallest net weight is at least the rounded minimum weight,
            // e.g. 10 against a computed 8.2 passes, 8 against 8.2 fails; IsTestPassed and the
            // final state come from the same comparison.
            State = SmallestNetWeight.RoundedValue >= MinimumWeight.RoundedValue
                ? MinWeighTestState.ReadyToFinish
                : MinWeighTestState.ReadyToFinishWithError;
        }

        /// <summary>
        /// Waits for the stabilization countdown instead of balance stability, then returns the
        /// current, not a stable, weight. The loop ends when StabilizationTimer_PropertyChanged
        /// sets TestRunning on IsFinished, or when any handler moves State away from
        /// CountDownStabTimeState, because StabTimeIsRunning checks only that state.
        /// </summary>
        async Task<IWeightSample> DoTimerWeight(CancellationToken cancellationToken)
        {
            // Start the timer.
            State = MinWeighTestState.CountDownStabTimeState;
            // Reinitialized on every call, so each reading gets the full StabilizationTime.
            _stabilizationTimer.Initialize(StabilizationTime, 1000);
            // Raised again after Initialize because the setter above notifies only on a change and
            // ran before the counter was reset.
            RaisePropertyChanged(nameof(State));
            _stabilizationTimer.Start();
            while ((await StabTimeIsRunning()) && !cancellationToken.IsCancellationRequested)
            {
                // Polls every 50 ms; a cancellation during the delay throws
                // OperationCanceledException, which DoMinWeighTest catches as a weighing failure.
                await Task.Delay(50, cancellationToken);
            }

            // Retrieve current weight.
            return await _weightProvider.GetCurrentWeight(cancellationToken);
        }

        /// <summary>
        /// A synchronous state check wrapped in an already completed task.
        /// </summary>
        Task<bool> StabTimeIsRunning()
        {
            return Task.FromResult(State == MinWeighTestState.CountDownStabTimeState);
        }

        /// <summary>
        /// Recomputes all statistics from every line collected so far, so calling it after each
        /// measurement keeps mean, min, max and spread current. With a single line only mean, min
        /// and max change; the standard deviation and MinimumWeight keep the zeros set by
        /// ResetStatistics.
        /// </summary>
        void CreateResult(ObservableCollection<IMinWeighMeasurement> minWeighMeasurements)
        {
            var results = new List<Weight>();
            foreach (var minWeighMeasurement in minWeighMeasurements)
            {
                results.Add(minWeighMeasurement?.SampleWeight.Reading - minWeighMeasurement?.ZeroLoad.Reading);
            }

            if (results.Count > 0)
            {
                Average = results.Average();
                MinValue = results.Min();
                MaxValue = results.Max();

                if (results.Count > 1)
                {
                    StandardDeviation = results.StandardDeviation();
                    // MinimumWeight = max(sd, 0.41·D) × k ÷ (tolerance / 100): e.g. sd 0.05, k 2,
                    // tolerance 1.00 gives 0.05 × 2 ÷ 0.01 = 10, while sd 0.02 below a 0.041 floor
                    // gives 0.041 × 2 ÷ 0.01 = 8.2.
                    if (StandardDeviation.RoundedValue < ZeroPointFortyOneD)
                    {
                        MinimumWeight = new Weight((ZeroPointFortyOneD * (int)SelectedKFactor) / (0.01M * ProcessTolerance), MinValue.Decimals);
                    }
                    else
                    {
                        MinimumWeight = new Weight((StandardDeviation.RoundedValue * (int)SelectedKFactor) / (0.01M * ProcessTolerance), MinValue.Decimals);
                    }
                }
            }
        }

        /// <summary>
        /// Advances the state machine one step: each case does the work for the current state and
        /// sets the next one, and states without a case, such as IdleState or TestRunning, throw
        /// ArgumentOutOfRangeException. The usual path is EnterMinWeighData, then
        /// PutSupportOnPanState, preparation up to AdjustMwCarrierState, the run, and finally
        /// ReadyToFinish or ReadyToFinishWithError, which records and finishes.
        /// </summary>
        public async Task Proceed()
        {
            switch (State)
            {
                case MinWeighTestState.AdjustMwCarrierState:
                    {
                        // InZeroingState is set before locking, so the motor handler saves it on
                        // Running and restores it on Ready.
                        State = MinWeighTestState.InZeroingState;

                        await _motorDevicesCtrl.LockHead();
                        if (_motorDevicesCtrl.MotorDevicesCtrlState == MotorDevicesCtrlState.Error)
                        {
                            State = MinWeighTestState.ErrorState;
                            return;
                        }

                        if (!_hasAutoSampler)
                        {
                            // Doors are closed only without autosampler, matching
                            // OnActivatedAsync, which opened them in that case.
                            await _draftShieldDoors.Close(DraftShieldDoor.Left, CancellationTokenSource.Token);
                            await _draftShieldDoors.Close(DraftShieldDoor.Right, CancellationTokenSource.Token);
                        }

                        // DoMinWeighTest sets the final or error state itself; this branch returns
                        // only after the whole run.
                        await DoMinWeighTest(CancellationTokenSource.Token);
                        break;
                    }
                case MinWeighTestState.ErrorState:
                    {
                        // An error returns to data entry with all settings kept.
                        State = MinWeighTestState.EnterMinWeighData;
                        break;
                    }
                case MinWeighTestState.ReadyToFinish:
                case MinWeighTestState.ReadyToFinishWithError:
                    {
                        // Record the test results.
                        try
                        {
                            // The window is closed before recording; a record failure is only
                            // logged, so Finish still runs.
                            await CloseMwWindow();
                            await CreateRecord(CancellationTokenSource.Token);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex); // Do not throw the exception here as it should not block ending the activity
                        }
                        Finish();
                        break;
                    }
                case MinWeighTestState.FatalErrorState:
                    {
                        try
                        {
                            // Homing failures are ignored so a fatal error can still finish the
                            // activity.
                            await _motorDevicesCtrl.MoveAllDevicesToHome();
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                        await CloseMwWindow();
                        Finish();
                        break;
                    }
                case MinWeighTestState.EnterMinWeighData:
                    {
                        // Leaving data entry does no hardware work; the next call starts
                        // preparation from PutSupportOnPanState.
                        State = MinWeighTestState.PutSupportOnPanState;
                        break;
                    }
                case MinWeighTestState.InPreparationState:
                case MinWeighTestState.SetZeroErrorState:
                case MinWeighTestState.InZeroingState:
                case MinWeighTestState.InWrongHeadTypeState:
                case MinWeighTestState.NoVialFoundState:
                case MinWeighTestState.PutSupportOnPanState:
                    {
                        // After an error state reset temporary state information.
                        if (State == MinWeighTestState.NoVialFoundState || State == MinWeighTestState.InWrongHeadTypeState
                            || State == MinWeighTestState.SetZeroErrorState
                            || State == MinWeighTestState.PutSupportOnPanState)
                        {
                            // Retried error states and the pan prompt are folded into
                            // InPreparationState, the only entry state that opens the window and
                            // moves on to AdjustMwCarrierState; entering with InZeroingState
                            // repeats the head check and lift move without that step.
                            State = MinWeighTestState.InPreparationState;
                        }

                        // Keeps the entry state because State is overwritten by the next
                        // assignment and by motor events.
                        var tempState = State;
                        State = MinWeighTestState.TestHeadDataAndMoveState;

                        // TestMinWeighTestHead sets its own state on failure, but
                        // InWrongHeadTypeState is set here in both failure cases and the head is
                        // unlocked, so another Proceed retries preparation.
                        if (!await TestMinWeighTestHead())
                        {
                            State = MinWeighTestState.InWrongHeadTypeState;
                            await _motorDevicesCtrl.UnlockHead();
                        }
                        else
                        {
                            // Lock head
                            await _motorDevicesCtrl.LockHead();
                            // Besides exceptions, the controller reports failures through
                            // MotorDevicesCtrlState, which is checked after each motor call.
                            if (_motorDevicesCtrl.MotorDevicesCtrlState == MotorDevicesCtrlState.Error)
                            {
                                State = MinWeighTestState.ErrorState;
                                break;
                            }

                            // Move test vial lift to go on balance platform and keep the distance predefined by balance manufacturer. The 
                            // remaining distance to the balance platform/off-set is 1-2 cm (height of test vial).
                            float LowestPos;
                            try
                            {
                                // The position string is parsed, and the position sent back
                                // written, in the invariant culture.
                                LowestPos = float.Parse(await _motorDevicesCtrl.GetLowestDosingLiftPosition(), CultureInfo.InvariantCulture);
                                if (_motorDevicesCtrl.MotorDevicesCtrlState == MotorDevicesCtrlState.Error)
                                {
                                    State = MinWeighTestState.ErrorState;
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                State = MinWeighTestState.ErrorState;
                                break;
                            }

                            // The autosampler is queried again here rather than reading
                            // _hasAutoSampler. The offset also depends on whether the reported
                            // lowest position is below 100: 120 becomes 89 with autosampler and
                            // 118 without; 50 becomes 20.5 with autosampler and 49.5 without.
                            if (await _modularBalance.HasAutoSampler(CancellationTokenSource.Token))
                            {
                                if (LowestPos < 100)
                                {
                                    LowestPos = LowestPos - 29.5f;  // predefined offset
                                }
                                else
                                {
                                    LowestPos = LowestPos - 31;  // predefined offset
                                }
                                

                            }
                            else
                            {

                                if (LowestPos < 100)
                                {
                                    LowestPos = LowestPos - 0.5f; // predefined  offset
                                }
                                else
                                {
                                    LowestPos = LowestPos - 2; // predefined offset
                                }
                            }

                            await _motorDevicesCtrl.MoveDosingLiftToRelativePosition(LowestPos.ToString(CultureInfo.InvariantCulture));

                            // VialRequested after the move means no vial was found;
                            // OnMotorStateChanged ignores that controller state, so it is read
                            // here, and the next Proceed restarts from InPreparationState.
                            if (_motorDevicesCtrl.MotorDevicesCtrlState == MotorDevicesCtrlState.VialRequested)
                            {
                                State = MinWeighTestState.NoVialFoundState;
                            }
                            else
                            {
                                // as the head is locked, a vial should be missing
                                if (_motorDevicesCtrl.MotorDevicesCtrlState == MotorDevicesCtrlState.Error)
                                {
                                    State = MinWeighTestState.ErrorState;
                                    break;
                                }

                                // Start test.
                                if (tempState == MinWeighTestState.InPreparationState)
                                {
                                    try
                                    {
                                        // OpenMwWindow lets exceptions through, and a failure
                                        // there ends in FatalErrorState, whose Proceed homes the
                                        // motors and finishes.
                                        await OpenMwWindow();
                                        State = MinWeighTestState.AdjustMwCarrierState;
                                    }
                                    catch (Exception)
                                    {
                                        State = MinWeighTestState.FatalErrorState;
                                    }
                                }

                            }
                        }

                        break;
                    }
                case MinWeighTestState.Finished:
                    {
                        // Finished only completes the activity; no record is written on this path.
                        Finish();
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Maps controller events onto State. Running saves the current state and shows MotorMoving
        /// unless a run is in progress; Ready restores the saved state; Error shows the
        /// controller's message and returns to data entry. Other controller states, such as
        /// VialRequested, leave State unchanged.
        /// </summary>
        void OnMotorStateChanged(object sender, EventArgs e)
        {
            // Monitor MotorDeviceCtrl state with local variable.
            switch (_motorDevicesCtrl.MotorDevicesCtrlState)
            {
                case MotorDevicesCtrlState.Running:
                    {
                        _storedTestState = State;
                        DeviceMessage = "";
                        if (State != MinWeighTestState.TestRunning)
                        {
                            State = MinWeighTestState.MotorMoving;
                        }

                        break;
                    }
                case MotorDevicesCtrlState.Ready:
                    {
                        DeviceMessage = "";
                        State = _storedTestState;
                        break;
                    }
                case MotorDevicesCtrlState.Error:
                    {
                        DeviceMessage = _motorDevicesCtrl.DeviceMessage;
                        State = MinWeighTestState.EnterMinWeighData;
                        break;
                    }
            }
        }
        /// <summary>
        /// Same pattern for the RFID reader: reading shows RfIdDataReading and Ready restores the
        /// saved state. Error and WrongParameter both go to ErrorState, but only Error copies the
        /// device message.
        /// </summary>
        void OnRfIdStateChanged(object sender, EventArgs e)
        {
            // Monitor RfIDCtrl state with local variable.
            switch (_rfIdCtrl.RfIdCtrlState)
            {
                case RfIdCtrlState.Running:
                    {
                        _storedTestState = State;
                        DeviceMessage = "";
                        State = MinWeighTestState.RfIdDataReading;
                        break;
                    }
                case RfIdCtrlState.Ready:
                    {
                        DeviceMessage = "";
                        State = _storedTestState;
                        break;
                    }
                case RfIdCtrlState.Error:
                    {
                        DeviceMessage = _rfIdCtrl.DeviceMessage;
                        State = MinWeighTestState.ErrorState;
                        break;
                    }
                case RfIdCtrlState.WrongParameter:
                    {
                        State = MinWeighTestState.ErrorState;
                        break;
                    }
            }
        }

        protected readonly PendingIssueProvider PendingIssueProvider = new PendingIssueProvider();

        /// <summary>
        /// Creates its own motor and RFID controllers on the shared SICS client and the activity's
        /// cancellation source, and subscribes to their state events; OnDeactivate and
        /// OnCancelAsync remove those subscriptions.
        /// </summary>
        public MinWeighTestActivity(ICore core, IModularBalance modularBalance, IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider, IBalanceModeManager balanceModeManager, ISicsClient sicsClient, IRecordService recordService, IDraftShieldDoors draftShieldDoors)
        {
            _recordService = recordService;
            _core = core;
            _sicsClient = sicsClient;
            _weightProvider = weightProvider;
            _modularBalance = modularBalance;
            _testSpecificationProvider = testSpecificationProvider;
            _balanceModeManager = balanceModeManager;
            _draftShieldDoors = draftShieldDoors;

            // A live read-only view of _minWeighMeasurements, so clears and additions there show
            // up in this collection.
            MinWeighMeasurements = new ReadOnlyObservableCollection<IMinWeighMeasurement>(_minWeighMeasurements);

            // Use motor devices too.
            _motorDevicesCtrl = new MotorDevicesCtrl(sicsClient, _modularBalance, CancellationTokenSource);
            _motorDevicesCtrl.MotorStateChanged += OnMotorStateChanged;

            // RfId reader.
            _rfIdCtrl = new RfIdCtrl(sicsClient, CancellationTokenSource);
            _rfIdCtrl.RfIdStateChanged += OnRfIdStateChanged;

            _stabilizationTimer = new StabilizationTimer();
        }

        /// <summary>
        /// Closes the window, marks the result canceled and detaches both handlers so homing no
        /// longer changes State. It then homes with a fresh controller that has no handlers
        /// attached, ignoring errors. Both controllers are null afterwards, so no motor or RFID
        /// method may be used after cancellation.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            // close MW window if opened
           await CloseMwWindow();

            Result = ExecutorResult.Canceled; // Overwrite the result to be aborted

            // Always move the device back to home. Note that a vial might be still locked then!
            _motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
            _rfIdCtrl.RfIdStateChanged -= OnRfIdStateChanged;

            // There is no reason why the user should lose his connection, therefore a new client is required, which is used and disposed here.
            _motorDevicesCtrl = null;
            _motorDevicesCtrl = new MotorDevicesCtrl(_sicsClient, _modularBalance, CancellationTokenSource);

            try
            {
                await _motorDevicesCtrl.MoveAllDevicesToHome();
            }
            catch (Exception)
            {
                // ignored
            }

            _motorDevicesCtrl = null;
            _rfIdCtrl = null;

            await base.OnCancelAsync();
        }

        /// <summary>
        /// Detaches the same handlers the constructor attached before the base deactivation.
        /// </summary>
        protected override void OnDeactivate()
        {
            _motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
            _rfIdCtrl.RfIdStateChanged -= OnRfIdStateChanged;
            base.OnDeactivate();
        }

        /// <summary>
        /// Each counter change re-announces State so its listeners are notified on every tick;
        /// IsFinished sets TestRunning, which ends the polling loop in DoTimerWeight.
        /// </summary>
        void StabilizationTimer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(StabilizationTimer.Counter):
                    RaisePropertyChanged(nameof(State));
                    break;
                case nameof(StabilizationTimer.IsFinished):
                    State = MinWeighTestState.TestRunning;
                    break;
            }
        }



        /// <summary>
        /// Reads the head type from the dosing module's RFID reader, and only an exact match with
        /// XmAllowedHeadType passes. A mismatch sets InWrongHeadTypeState, a read failure sets
        /// ErrorState, and both return false.
        /// </summary>
        async Task<bool> TestMinWeighTestHead()
        {
            // Check that the user has inserted the correct taring head.
            try
            {
                var headType = await _rfIdCtrl.GetRfIdStringParameter(_rfIdCtrl.DosingModulRfIdReaderId, RfIdParameters.HeadType);
                if (headType != XmAllowedHeadType)
                {
                    State = MinWeighTestState.InWrongHeadTypeState;
                    return false;
                }
            }
            catch (Exception)
            {
                State = MinWeighTestState.ErrorState;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires a connected core again and captures the balance status before the base
        /// activation; CreateRecord later uses it as the record's first part.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            _balanceStartStatus = await RecordHelper.GetBalanceStatusAtStartAsync(_modularBalance, cancellationToken);

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Polls the display unit every 500 ms until it equals DsmUnit. The loop condition checks
        /// the activity's own token, while the calls and the delay use the passed token, whose
        /// cancellation throws out of the loop.
        /// </summary>
        async Task WaitForCorrectUnitAsync(CancellationToken cancellationToken)
        {
            while (!CancellationTokenSource.Token.IsCancellationRequested && await _modularBalance.GetDisplayUnitAsync(cancellationToken) != DsmUnit)
            {
                await Task.Delay(500, cancellationToken);
            }
        }

        /// <summary>
        /// Prepares the balance: dosing mode, autosampler check, doors opened when there is no
        /// autosampler, motors homed and the display unit matched to DsmUnit. Mode, autosampler and
        /// homing errors are ignored. WrongUnitState is shown while waiting, and EnterMinWeighData
        /// is reached only if the unit check completes without throwing.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            DsmUnit = _testSpecification.Unit;
            // Balance in the correct mode to run this test?
            try
            {
                // The callback reports progress: a failed mode change shows WrongBalanceModeState,
                // and any other reported manager state shows SetBalanceModeState.
                await _balanceModeManager.EnsureModeAsync(BalanceMode.DosingMode,
                    // Report mode changed if it happened.
                    state => State = state == BalanceModeManagerState.SetBalanceModeFailed ? MinWeighTestState.WrongBalanceModeState : MinWeighTestState.SetBalanceModeState, cancellationToken);
            }
            catch (Exception)
            {
                // ignored
            }
            // Does the balance have an autosampler?
            try
            {
                _hasAutoSampler = await _modularBalance.HasAutoSampler(cancellationToken);
            }
            catch (Exception)
            {
                // ignored
            }

            // If the balance has no auto sampler ask the user to open the draft shield doors.
            if (!_hasAutoSampler)
            {
                // Both doors are opened with the activation token; a failure here is not caught
                // and ends activation.
                await _draftShieldDoors.Open(DraftShieldDoor.Left, cancellationToken);
                await _draftShieldDoors.Open(DraftShieldDoor.Right, cancellationToken);

            }

            // Move the motors to home position.
            try
            {
                await _motorDevicesCtrl.MoveAllDevicesToHome();
            }
            catch (Exception)
            {
                // ignored
            }

            // Continue with test activity.
            try
            {
                if (await _modularBalance.GetDisplayUnitAsync(cancellationToken) != DsmUnit)
                {
                    State = MinWeighTestState.WrongUnitState;
                    await WaitForCorrectUnitAsync(cancellationToken);
                }

                
                State = MinWeighTestState.EnterMinWeighData;
            }
            catch (Exception)
            {
                // ignored
            }

            await base.OnActivatedAsync(cancellationToken);

        }

        /// <summary>
        /// Records the finished run, homes the motors and clears the lines, but keeps all settings
        /// and statistics and returns to data entry for another run. The record's pass/fail reads
        /// State, which still holds the run's final state when this is called after a run.
        /// </summary>
        public async Task RepeatActivity()
        {
            // close MW window
            await CloseMwWindow();

            await CreateRecord(CancellationTokenSource.Token);
            await _motorDevicesCtrl.MoveAllDevicesToHome();
            _minWeighMeasurements.Clear();
            State = MinWeighTestState.EnterMinWeighData;
        }

        /// <summary>
        /// Discards the run without a record. IdleState is set before ResetVars, so its setters
        /// skip the data-entry checks and the tare recomputation and do not mark data changed; the
        /// defaults are then restored and the activity returns to data entry.
        /// </summary>
        public async Task ResetActivity()
        {
            // close MW window
            await CloseMwWindow();

            // Avoid hardware leaks in case device is locked.
            await _motorDevicesCtrl.MoveAllDevicesToHome();
            State = MinWeighTestState.IdleState;
            ResetVars();
            _minWeighMeasurements.Clear();
            _dataChanged = false;
            _minWeighMeasurements.Clear();
            State = MinWeighTestState.EnterMinWeighData;
        }

        /// <summary>
        /// Restores the default settings through the public setters, so listeners are notified,
        /// except the smallest net weight, whose field is nulled directly because its setter
        /// rejects null.
        /// </summary>
        public void ResetVars()
        {
            SelectedTypeOfMwWeight = TypeOfMwWeight.ThousandMg; // there is only one
            SelectedTypeOfAutoStart = TypeOfAutoStart.Inactive;
            SelectedNumberOfMeasurements = Numbers.Ten;
            SelectedNumberOfTareWeights = NumberOfTareWeights.Zero;
            SelectedKFactor = KFactor.Two;
            _smallestNetWeight = null;
            // Set explicitly after the tare count, so the tare is 12.5 g even if the count's
            // setter recomputed it during data entry.
            OverallTareWeight = new Weight(12.5M, Unit.Gram);
            ProcessTolerance = 1.00M;
            StabilizationTime = 20;
        }

        /// <summary>
        /// Zeros every result so their strings show zero in DsmUnit; a zero MinimumWeight is also
        /// the value a single-measurement run keeps.
        /// </summary>
        void ResetStatistics()
        {
            Average = new Weight(0.0M);
            StandardDeviation = new Weight(0.0M);
            MinimumWeight = new Weight(0.0M);
            MinValue = new Weight(0.0M);
            MaxValue = new Weight(0.0M);
            _minWeighMeasurements.Clear();
        }

        /// <summary>
        /// Shared formatting for every result string; the weight passed in must not be null.
        /// </summary>
        string CreateWeightString(Weight weight, Unit unit)
        {
            return weight.ToString(unit, true, true);
        }

        /// <summary>
        /// Sends the SICS command RM49 with arguments appended without added quotes and a 30 s
        /// timeout. Unlike CloseMwWindow it lets exceptions through, and Proceed turns them into
        /// FatalErrorState.
        /// </summary>
        async Task OpenMwWindow()
        {
            var command = new StatusCommand(_sicsClient, @"RM49")
            {
                TimeoutMs = 30000
            };
            await command.AddArgumentNoQuotes(@" 1 1 ""Tareholder positioning screen""")
                .ExecuteAsync(CancellationTokenSource.Token, true);
        }

        /// <summary>
        /// Sends RM49 with argument 0. Errors are swallowed, so it is called freely before each
        /// run, record, reset and cancel, even when no window is open.
        /// </summary>
        async Task CloseMwWindow()
        {

            try
            {

                var command = new StatusCommand(_sicsClient, @"RM49")
                {
                    TimeoutMs = 30000
                };
                await command.AddArgument("0")
                    .ExecuteAsync(CancellationTokenSource.Token, true);
            }
            catch  (Exception)
            {
                // no exception, possibly wrong state for command accepted
            }
        }

        /// <summary>
        /// Checks decimal places and range only while in EnterMinWeighData; in any other state
        /// every value passes. The scale is read from the decimal's flags word, whose bits 16 to 23
        /// hold it and which BitConverter returns as byte 2 on little-endian machines: 1.005 has
        /// scale 3 and fails a two-decimal limit, while 1.50 has scale 2 and passes.
        /// </summary>
        void TestDecimalValue(decimal value, decimal minValue, decimal maxValue, int decimals, bool takeMinValue = true)
        {
            if (State == MinWeighTestState.EnterMinWeighData)
            {
                var flags = decimal.GetBits(value)[3];
                byte scale = BitConverter.GetBytes(flags)[2];
                if (scale > decimals)
                {
                    throw new ArgumentException(string.Format(Text.MaxDecimalPlacesAllowed, decimals));
                }

                // Below the minimum the message names minValue or, with takeMinValue false, 0.0;
                // maxValue itself is accepted and only larger values throw.
                if (value < minValue)
                {
                    if (takeMinValue)
                    {
                        throw new ArgumentException(string.Format(Text.InputValueMustBeGreater, minValue));
                    }
                    throw new ArgumentException(string.Format(Text.InputValueMustBeGreater, 0.0M));
                }

                if (value > maxValue)
                {
                    throw new ArgumentException(string.Format(Text.InputValueMustBeSmallerOrEqual, maxValue));
                }
            }
        }

        /// <summary>
        /// Builds one record: start and end balance status, a settings table, one row per
        /// measurement line and the overall results. Any exception while building is swallowed and
        /// the parts appended so far stay; FinishRecord is called after the try in every case.
        /// </summary>
        async Task CreateRecord(CancellationToken cancellationToken)
        {
            try
            {
                // The record is named by this type's full name.
                _recordService.StartRecord(GetType().FullName);
                _recordService.AddConversionDictionary(RecordHelper.ConversionDictionary);

                _recordService.AppendPart(_balanceStartStatus);

                // End status is read at record time, so it reflects the balance after the run.
                _recordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(_modularBalance, cancellationToken));

                // Create settings table
                var results = new FormattedResult();
                results.AppendTitle(new Title
                {
                    Key = "Balance:TestSettingsTitle"
                });
                results.AppendParameter(new Parameter
                {
                    Key = "Balance:NumberOfTests",
                    Value = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(SelectedNumberOfMeasurements))
                });
                results.AppendParameter(new Parameter
                {
                    Key = "Balance:TestWeightTitle",
                    Value = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(SelectedTypeOfMwWeight)) + " " +
                                                            Unit.Milligram.LocaleInvariantAbbreviation()
                });
                results.AppendParameter(new Parameter
                {
                    Key = "Balance:TaraWeightsOf10Gram",
                    Value = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(SelectedNumberOfTareWeights))
                });
                // The tare is joined in its default string form and labelled in grams, matching
                // the gram-based checks in its setter.
                results.AppendParameter(new Parameter
                {
                    Key = "Balance:OverallTareWeight",
                    Value = OverallTareWeight + " " + Unit.Gram.LocaleInvariantAbbreviation()
                });
                results.AppendParameter(new Parameter
                {
                    Key = "Balance:StartTimerOnWeightDetection",
                    Value = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(SelectedTypeOfAutoStart))
                });
                results.AppendParameter(new Parameter
                {
                    Key = "Balance:StabilizationTime",
                    Value = StabilizationTime + " " + Text.SecondUnit
                });
                // Written as entered, followed by a percent sign, since the value is a percentage.
                results.AppendParameter(new Parameter
                {
                    Key = "Balance:ProcessTolerance",
                    Value = ProcessTolerance + " " + Text.Percent
                });
                results.AppendParameter(new Parameter
                {
                    Key = "Balance:SmallestNetWeight",
                    Value = SmallestNetWeightString
                });
                results.AppendParameter(new Parameter
                {
                    Key = "DaVinci:KFactor",
                    Value = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(SelectedKFactor))
                });

                // Create measurements table
                results.AppendTitle(new Title
                {
                    Key = "Balance:MeasurementResults"
                });
                results.AppendTableHeader(new TableHeader
                {
                    Keys = new[]
                    {
                        "Balance:Measurement",
                        "Balance:WithoutTestWeight",
                        "Balance:WithTestWeight",
                        "Balance:Deviation",
                        "Balance:CellTemperature",
                        "Balance:Timestamp"
                    }
                });
                // Iterates the read-only view, that is, the lines of the last run; StoreTime uses
                // its default ToString and therefore the current culture's format.
                foreach (var line in MinWeighMeasurements)
                {
                    results.AppendTableRow(new TableRow
                    {
                        Values = new[] {
                            line.Measurement.ToString(),
                            line.ZeroLoadString,
                            line.SampleWeightString,
                            line.DeviationString,
                            line.CellTemperature,
                            line.StoreTime.ToString()
                        }
                    });
                }

                // Create Overall result table
                results.AppendTitle(new Title
                {
                    Key = "Balance:OverallResultsTitle"
                });
                results.AppendParameter(new Parameter
                {
                    Key = "Balance:Mean",
                    Value = AverageString
                });
                results.AppendParameter(new Parameter
                {
                    Key = "Balance:Min",
                    Value = MinValueString
                });
                results.AppendParameter(new Parameter
                {
                    Key = "Balance:Max",
                    Value = MaxValueString
                });
                results.AppendParameter(new Parameter
                {
                    Key = "Balance:StandardDeviation",
                    Value = StandardDeviationString
                });
                results.AppendParameter(new Parameter
                {
                    Key = "DaVinci:MinimumWeight",
                    Value = MinimumWeightString
                });
                // Records Passed only when State is ReadyToFinish; every other state, including
                // ReadyToFinishWithError during RepeatActivity, records Failed.
                results.AppendParameter(new TranslatableParameter
                {
                    Key = "Balance:TestResult",
                    Value = State == MinWeighTestState.ReadyToFinish
                        ? Text.TestResultPassed
                        : Text.TestResultFailed
                });
                // Save the results
                _recordService.AppendPart(results);
            }
            catch
            {
                // Ignored
            }
            // Runs even after a failure above, so a started record is always finished.
            _recordService.FinishRecord();
        }
    }
}
