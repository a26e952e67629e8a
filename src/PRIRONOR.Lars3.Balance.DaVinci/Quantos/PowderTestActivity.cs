/*
 * Drives a powder dosing test as a state machine held in the State property. Activation checks the
 * connection, unit and balance mode and homes the motor devices. Each Proceed call then advances
 * State: it reads the dosing head over RFID, locks the head and moves the lift, and finally
 * dispenses the requested number of doses. Each dose arrives as a SICS response through
 * OnNewResponse, and CreateResult turns it into a dosage row and recomputes mean, standard
 * deviation, minimum, maximum and average dose time. After the last dose CreatePowderTestResults
 * builds the pass/fail table, and Finish writes a record when the run ended in ReadyToFinish.
 * Motor and RFID controller events also rewrite State while those devices work, so State can
 * change outside Proceed.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using DaVinciText = PRIRONOR.Lars3.Balance.DaVinci.Properties.DaVinciText;

#endregion

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
public class PowderTestActivity : Activity.BaseActivity
{
	#region private members

	private readonly ISicsClient          _sicsClient;
	private readonly IDraftShieldDoors    _draftShieldDoors;
	/// <summary>
	/// Current step of the workflow. Proceed, Repeat, DoDose and the device event handlers all
	/// switch on it or assign it through the State property.
	/// </summary>
	private          PowderTestState      _state = PowderTestState.IdleState;
	private          Ionizer              _selectedIonizerSetting;
	private          DosingLift           _selectedDosingLiftEndPositionSetting;
	private          IBalanceModeManager  _balanceModeManager;
	private readonly ITestSpecificationProvider _testSpecificationProvider;
	private          int                  _remainingDosages;
	private readonly IModularBalance      _modularBalance;
	private          bool                 _dataChanged;
	/// <summary>
	/// Number of counted doses in the current run. CreateResult increments it per response, and the
	/// DoDose loop stops once it reaches PowderTestRepeats.
	/// </summary>
	private          int                  _actDosageCounter;
	private readonly ICore                _core;
	private          MotorDevicesCtrl     _motorDevicesCtrl;
	private          RfIdCtrl             _rfIdCtrl;
	/// <summary>
	/// TestPowderTestHead compares the head type read from the dosing module's RFID tag with this
	/// string; any other head type stops preparation.
	/// </summary>
	private const    string               XmAllowedHeadType = "QA075-P";
	/// <summary>
	/// Every value of the enum is offered for selection; the property setter can replace the list.
	/// </summary>
	private IList<DosingLift> _dosingLiftEndPositionList =
		Enum.GetValues(typeof(DosingLift)).Cast<DosingLift>().ToList();
	private IList<Ionizer>     _ionizerList = Enum.GetValues(typeof(Ionizer)).Cast<Ionizer>().ToList();
	private readonly ObservableCollection<IPowderTestDosage> _powderTestDosages =
		new ObservableCollection<IPowderTestDosage>();
	private readonly ObservableCollection<IPowderTestResults> _powderTestResults =
		new ObservableCollection<IPowderTestResults>();
	/// <summary>
	/// State saved when the motor controller reports Running and restored when it reports Ready, so
	/// State shows MotorMoving only while a move is in progress.
	/// </summary>
	private PowderTestState         _storedTestState;
	private ITestSpecification      _testSpecification;
	/// <summary>
	/// True when the head reported zero dosages at the last RefreshDosages. CreateResult consumes
	/// it on the first dose that follows.
	/// </summary>
	private bool                    _isUnusedHead;
	private readonly IRecordService _recordService;
	/// <summary>
	/// Balance status captured in OnActivateAsync and appended first to the record in CreateRecord.
	/// </summary>
	private NamedRecordPart                _balanceStartStatus;
	/// <summary>
	/// Target mass per dose in milligrams, so 50 mg is 0.05 g. CreateResult and the mean-weight row
	/// both build their target from it.
	/// </summary>
	private decimal                 _targetWeight = 50m;

	protected static readonly PRIRONOR.Lars3.Logging.ILogger Logger = new PRIRONOR.Lars3.Logging.Logger();

	#endregion

	#region public members

	public override string Name => DaVinciText.PowderDosingTest;

	#endregion

	#region Observable Public properties

	public ReadOnlyObservableCollection<IPowderTestDosage> PowderTestDosages { get; }

	public ReadOnlyObservableCollection<IPowderTestResults> PowderTestResults { get; }

	/// <summary>
	/// Unit for every weight string. Setting it does not reformat strings already produced, so
	/// OnActivatedAsync assigns it before ResetStatistics.
	/// </summary>
	public Balance.Weighing.Unit DsmUnit
	{
		get => _dsmUnit;
		set
		{
			_dsmUnit = value;
			RaisePropertyChanged();
		}
	}
	private Unit _dsmUnit = Unit.Gram;

	public PowderTestState State
	{
		get => _state;
		set
		{
			// Notifies only on an actual change, so assigning the same state again raises no
			// event.
			if (value != _state)
			{
				_state = value;
				RaisePropertyChanged();
			}
		}
	}

	public IList<DosingLift> DosingLiftEndPositionList
	{
		get => _dosingLiftEndPositionList;
		set
		{
			_dosingLiftEndPositionList = value;
			RaisePropertyChanged();
		}
	}

	public string DeviceMessage
	{
		get => _deviceMessage;
		set
		{
			_deviceMessage = value;
			RaisePropertyChanged();
		}
	}
	private string _deviceMessage;

	public string TargetWeightStr
	{
		get => _targetWeightStr;
		set
		{
			_targetWeightStr = value;
			RaisePropertyChanged();
		}
	}
	private string _targetWeightStr;

	public string AverageDoseTimeStr
	{
		get => _averageDoseTimeStr;
		set
		{
			_averageDoseTimeStr = value;
			RaisePropertyChanged();
		}
	}
	private string _averageDoseTimeStr;

	public IList<Ionizer> IonizerList
	{
		get => _ionizerList;
		set
		{
			_ionizerList = value;
			RaisePropertyChanged();
		}
	}

	public Ionizer SelectedIonizerSetting
	{
		get => _selectedIonizerSetting;
		set
		{
			// The value is sent as an integer argument of the dosing command. SetAsChanged marks
			// unsaved data only while in EnterPowderTestData.
			_selectedIonizerSetting = value;
			RaisePropertyChanged();
			SetAsChanged();
		}
	}

	public DosingLift SelectedDosingLiftEndPositionSetting
	{
		get => _selectedDosingLiftEndPositionSetting;
		set
		{
			_selectedDosingLiftEndPositionSetting = value;
			RaisePropertyChanged();
			SetAsChanged();
		}
	}

	/// <summary>
	///    The Settings.
	/// </summary>
	private decimal _powderTestTolerance = 5.0m;
	public decimal PowderTestTolerance
	{
		get => _powderTestTolerance;
		set
		{
			// The value is checked before it is stored. An out-of-range value is not set and the
			// ArgumentException propagates.
			TestDecimalValue(value, 0.1m, 40.0m, 1);
			_powderTestTolerance = value;
			RaisePropertyChanged();
			SetAsChanged();
		}
	}
	private int _powderTestRepeats = 1;
	public int PowderTestRepeats
	{
		get => _powderTestRepeats;
		set
		{
			// The upper bound is the current RemainingDosages, so that must be set first. For
			// example, with 5 remaining, assigning 10 throws and the old value stays.
			TestIntValue(value, 1, RemainingDosages,
			             DaVinciText.InputValueMustBeGreaterOrEqual,
			             DaVinciText.SelectionCannotExceedRemainingDoses);
			_powderTestRepeats = value;
			RaisePropertyChanged();
			SetAsChanged();
		}
	}

	/// <summary>
	///    The Doses.
	/// </summary>
	public int DoseTimeLimit
	{
		get => _doseTimeLimit;
		set
		{
			// Seconds. CreateResult flags any dose whose reported duration exceeds this limit,
			// which the constructor sets to 70.
			_doseTimeLimit = value;
			RaisePropertyChanged();
		}
	}
	private int _doseTimeLimit;

	public int RemainingDosages
	{
		get => _remainingDosages;
		set
		{
			// RefreshDosages sets this as the tag's limit minus its used count. It bounds
			// PowderTestRepeats, but assigning it does not recheck the current repeat count.
			_remainingDosages = value;
			RaisePropertyChanged();
		}
	}

	private bool _hasAutoSampler;
	public bool HasAutoSampler
	{
		get => _hasAutoSampler;
		// Raises no change notification. DoDose and OnActivatedAsync read it to decide whether to
		// open and close the middle and right draft shield doors.
		set => _hasAutoSampler = value;
	}

	/// <summary>
	///    The Calculated Values.
	/// </summary>
	public Weighing.Weight Average
	{
		get => _average;
		set
		{
			_average = value;
			RaisePropertyChanged();
			// Each statistic setter refreshes its string form in DsmUnit, so the displayed text
			// follows the value without a separate update.
			AverageString = CreateWeightString(Average, DsmUnit);
		}
	}
	private Weighing.Weight _average;

	public string AverageString
	{
		get => _averageString;
		set
		{
			_averageString = value;
			RaisePropertyChanged();
		}
	}
	private string _averageString;

	public string StandardDeviationString
	{
		get => _standardDeviationString;
		set
		{
			_standardDeviationString = value;
			RaisePropertyChanged();
		}
	}
	private string _standardDeviationString;

	public Weighing.Weight StandardDeviation
	{
		get => _standardDeviation;
		set
		{
			_standardDeviation = value;
			RaisePropertyChanged();
			StandardDeviationString = CreateWeightString(StandardDeviation, DsmUnit);
		}
	}
	private Weighing.Weight _standardDeviation;

	public string MinValueString
	{
		get => _minValueString;
		set
		{
			_minValueString = value;
			RaisePropertyChanged();
		}
	}
	private string _minValueString;

	public Weight MinValue
	{
		get => _minValue;
		set
		{
			_minValue = value;
			RaisePropertyChanged();
			MinValueString = CreateWeightString(MinValue, DsmUnit);
		}
	}
	private Weight _minValue;

	public string MaxValueString
	{
		get => _maxValueString;
		set
		{
			_maxValueString = value;
			RaisePropertyChanged();
		}
	}
	private string _maxValueString;

	public Weight MaxValue
	{
		get => _maxValue;
		set
		{
			_maxValue = value;
			RaisePropertyChanged();
			MaxValueString = CreateWeightString(MaxValue, DsmUnit);
		}
	}
	private Weight _maxValue;

	public Weight DosedValue
	{
		get => _dosedValue;
		set
		{
			_dosedValue = value;
			RaisePropertyChanged();
		}
	}
	private Weight _dosedValue;

	#endregion

	#region Change tracking

	private void SetAsChanged()
	{
		// Only edits made during data entry count as unsaved. Values set by the constructor, by
		// TestPowderTestHead or in any other state leave the flag alone.
		if (State == PowderTestState.EnterPowderTestData)
		{
			_dataChanged = true;
		}
	}

	public override bool HasUnsavedData => _dataChanged;

	#endregion

	#region Workflow

	public async Task Proceed()
	{
		// Each call moves one step forward from the current State. States not listed, such as
		// DosingState, MotorMoving or IdleState, throw ArgumentOutOfRangeException.
		switch (State)
		{
			case PowderTestState.EnterPowderTestData:
				// When DoDose returns without throwing, it has set WrongUnitState,
				// SetZeroErrorState, ErrorState or ReadyToFinish.
				State = PowderTestState.DosingState;
				await DoDose(CancellationTokenSource.Token);
				break;

			case PowderTestState.TestHeadDataAndMoveState:
			case PowderTestState.InDosagesLess10State:
			case PowderTestState.DoorProblemsState:
				State = PowderTestState.EnterPowderTestData;
				break;

			case PowderTestState.WrongUnitState:
				// This checks only whether the display unit is supported, not whether it equals
				// DsmUnit as activation required.
				if (await BalanceUnitIsSupportedAsync(CancellationTokenSource.Token))
				{
					State = PowderTestState.InPreparationState;
				}
				else
				{
					State = PowderTestState.WrongUnitState;
				}
				break;

			case PowderTestState.InPreparationState:
			case PowderTestState.InWrongHeadTypeState:
			case PowderTestState.InNoDosagesAvailableState:
			case PowderTestState.NoVialFoundState:
				// The head is checked first. On a false result, the state TestPowderTestHead chose
				// is kept and the head is unlocked before returning.
				State = PowderTestState.TestHeadDataAndMoveState;
				if (!await TestPowderTestHead())
				{
					await _motorDevicesCtrl.UnlockHead();
					return;
				}

				await _motorDevicesCtrl.LockHead();
				await _motorDevicesCtrl.MoveLiftToSafePos();
				// A VialRequested controller state after the move sends the lift home and sets
				// NoVialFoundState. The next Proceed from there repeats the head check and lift
				// move.
				if (_motorDevicesCtrl.MotorDevicesCtrlState == MotorDevicesCtrlState.VialRequested)
				{
					await _motorDevicesCtrl.MoveLiftToHomePos();
					State = PowderTestState.NoVialFoundState;
					return;
				}

				if (_motorDevicesCtrl.MotorDevicesCtrlState == MotorDevicesCtrlState.Error)
				{
					State = PowderTestState.ErrorState;
				}
				break;

			case PowderTestState.ErrorState:
			// Finish writes a record only from ReadyToFinish; from the two error states it just
			// homes the devices and completes.
			case PowderTestState.ReadyToFinish:
			case PowderTestState.SetZeroErrorState:
				await Finish();
				break;

			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private async Task<bool> TestPowderTestHead()
	{
		try
		{
			// The head type must match exactly. The read goes through the RFID controller, whose
			// state events can also change State while it runs.
			if (await _rfIdCtrl.GetRfIdStringParameter(_rfIdCtrl.DosingModulRfIdReaderId,
			                                           RfIdParameters.HeadType) != XmAllowedHeadType)
			{
				State = PowderTestState.InWrongHeadTypeState;
				return false;
			}

			// RefreshDosages sets RemainingDosages before PowderTestRepeats is assigned below,
			// because the repeats setter validates against it.
			await RefreshDosages();
			if (RemainingDosages == 0)
			{
				State = PowderTestState.InNoDosagesAvailableState;
				return false;
			}

			// With fewer than 10 doses left, the repeats are capped to what remains. The head is
			// still usable, so the caller locks it; Proceed from InDosagesLess10State then goes
			// straight to data entry.
			if (RemainingDosages < 10)
			{
				PowderTestRepeats = RemainingDosages;
				State             = PowderTestState.InDosagesLess10State;
				return true;
			}
		}
		catch (Exception)
		{
			// This catches a failing RFID read as well as the repeats setter's ArgumentException.
			// For example, a limit of 100 with 105 recorded dosages gives -5 remaining, and
			// capping repeats to -5 fails the minimum of 1.
			State = PowderTestState.ErrorState;
			return false;
		}

		// Reached only with at least 10 remaining, so the default of 10 passes validation.
		// Clearing the flag afterwards keeps this automatic value from counting as unsaved data.
		PowderTestRepeats = 10;
		_dataChanged      = false;
		return true;
	}

	public void Repeat()
	{
		// Only the two error states can restart. Statistics and tables are cleared, and the next
		// Proceed repeats head preparation.
		switch (State)
		{
			case PowderTestState.ErrorState:
			case PowderTestState.SetZeroErrorState:
				ResetStatistics();
				State = PowderTestState.InPreparationState;
				break;

			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private void OnMotorStateChanged(object sender, EventArgs e)
	{
		switch (_motorDevicesCtrl.MotorDevicesCtrlState)
		{
			// The state before the move is kept and restored on Ready, so a move started within a
			// workflow step returns to that step.
			case MotorDevicesCtrlState.Running:
				DeviceMessage    = "";
				_storedTestState = State;
				State            = PowderTestState.MotorMoving;
				break;

			case MotorDevicesCtrlState.Ready:
				DeviceMessage = "";
				State         = _storedTestState;
				break;

			case MotorDevicesCtrlState.Error:
				// Only the Error case copies the controller's message; WrongParameter sets
				// ErrorState and leaves DeviceMessage unchanged.
				DeviceMessage = _motorDevicesCtrl.DeviceMessage;
				State         = PowderTestState.ErrorState;
				break;

			case MotorDevicesCtrlState.WrongParameter:
				State = PowderTestState.ErrorState;
				break;

			// Test states leave State untouched.
			case MotorDevicesCtrlState.TestRunning:
			case MotorDevicesCtrlState.TestPassed:
			case MotorDevicesCtrlState.TestFailed:
				break;
		}
	}

	private void OnRfIdStateChanged(object sender, EventArgs e)
	{
		switch (_rfIdCtrl.RfIdCtrlState)
		{
			case RfIdCtrlState.Running:
				DeviceMessage = "";
				// State shows RfIdDataReading while the RFID controller reads. Ready always
				// switches to EnterPowderTestData, whatever the state was before the read.
				State         = PowderTestState.RfIdDataReading;
				break;

			case RfIdCtrlState.Ready:
				DeviceMessage = "";
				State         = PowderTestState.EnterPowderTestData;
				break;

			case RfIdCtrlState.Error:
				DeviceMessage = _rfIdCtrl.DeviceMessage;
				State         = PowderTestState.ErrorState;
				break;

			case RfIdCtrlState.WrongParameter:
				State = PowderTestState.ErrorState;
				break;
		}
	}

	#endregion

	#region Constructor

	/// <summary>
	///    Initializes a new instance of the <see cref="PowderTestActivity" /> class.
	/// </summary>
	/// <param name="sicsClient"> The SICS client. </param>
	/// <param name="modularBalance"> The balance. </param>
	/// <param name="core"> The core. </param>
	/// <param name="testSpecificationProvider"> The Test Specification provider. </param>
	/// <param name="balanceModeManager"> The Balance Mode Manager. </param>
	/// <param name="draftShieldDoors"> The Draft Shield Doors. </param>
	/// <param name="recordService"> The Record Service. </param>
	public PowderTestActivity(ISicsClient          sicsClient,
	                          IModularBalance      modularBalance,
	                          ICore                core,
	                          ITestSpecificationProvider testSpecificationProvider,
	                          IBalanceModeManager  balanceModeManager,
	                          IDraftShieldDoors    draftShieldDoors,
	                          IRecordService recordService)
	{
		// Setters run here in a required order. RemainingDosages is set to 1 before
		// PowderTestRepeats, so the repeats check accepts 1. State is still IdleState, so none of
		// these assignments marks unsaved data.
		_recordService = recordService;
		_sicsClient             = sicsClient;
		_modularBalance         = modularBalance;
		_testSpecificationProvider      = testSpecificationProvider;
		_core                   = core;
		_balanceModeManager     = balanceModeManager;
		_draftShieldDoors   = draftShieldDoors;

		// Overrides the field default of 5.0; 1.0 passes the 0.1 to 40.0 range and the one-decimal
		// check.
		PowderTestTolerance = 1.0m;

		DoseTimeLimit    = 70;
		RemainingDosages = 1;
		PowderTestRepeats      = 1;

		AverageDoseTimeStr   = "0 " + Text.SecondUnit;

		PowderTestDosages  = new ReadOnlyObservableCollection<IPowderTestDosage>(_powderTestDosages);
		PowderTestResults    = new ReadOnlyObservableCollection<IPowderTestResults>(_powderTestResults);
		Result               = ExecutorResult.Passed;

		// Both controllers share the activity's CancellationTokenSource, and their state events
		// drive State through the handlers above.
		_motorDevicesCtrl = new MotorDevicesCtrl(sicsClient, modularBalance, CancellationTokenSource);
		_motorDevicesCtrl.MotorStateChanged += OnMotorStateChanged;

		_rfIdCtrl = new RfIdCtrl(sicsClient, CancellationTokenSource);
		_rfIdCtrl.RfIdStateChanged += OnRfIdStateChanged;
	}

	/// <summary>
	///    The on activate async.
	/// </summary>
	/// <param name="cancellationToken"> The cancellation token. </param>
	/// <returns>
	///    The <see cref="Task" />.
	/// </returns>
	protected override async Task OnActivateAsync(CancellationToken cancellationToken)
	{
		// Activation fails outright when the core is not connected.
		if (_core.CoreState != CoreState.Connected)
		{
			throw new ConnectionRequiredException();
		}
		try
		{
			// The repeatability specification is read only to detect an unsupported unit, which is
			// rethrown as InvalidOperationException with a localized message. The result itself is
			// discarded.
			await _testSpecificationProvider.GetRepeatabilitySpecification(cancellationToken);
		}
		catch (UnsupportedUnitException e)
		{
			throw new InvalidOperationException(Text.UnitDefinedInDsmNotSupported, e);
		}

		// The default ionizer selection follows the hardware. It is written to the field directly,
		// so it neither raises a change notification nor marks unsaved data.
		if (await _modularBalance.HasIonizer(CancellationTokenSource.Token))
		{
			_selectedIonizerSetting = Ionizer.WithIonizer;
		}
		else
		{
			_selectedIonizerSetting = Ionizer.WithoutIonizer;
		}

		try
		{
			// A failing lookup is ignored. _testSpecification then stays null, and later unit
			// choices fall back to milligrams.
			_testSpecification = await _testSpecificationProvider.GetSpecification(cancellationToken);
		}
		catch (Exception)
		{
		}
		// convert this to test spec unit
		var targetWeight = new Weighing.Weight(0.05m, Unit.Gram)
								   .ToString(_testSpecification?.Unit ?? Unit.Milligram, true);
		// The 0.05 g shown here is the same 50 mg target held in _targetWeight.
		TargetWeightStr = targetWeight;

		//set balance start status
		_balanceStartStatus = await RecordHelper.GetBalanceStatusAtStartAsync(_modularBalance, cancellationToken);

		await base.OnActivateAsync(cancellationToken);
	}

	/// <summary>
	///    called when activity is activated.
	/// </summary>
	/// <param name="cancellationToken"> The cancellation token. </param>
	/// <returns>
	///    The <see cref="Task" />.
	/// </returns>
	protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
	{
		// DsmUnit is set before ResetStatistics so the zeroed statistics are formatted in the
		// specification's unit.
		DsmUnit = _testSpecification?.Unit ?? Unit.Milligram;

		ResetStatistics();

		try
		{
			// The callback maps the mode switch outcome to IdleState or ErrorState. An exception
			// leaves whatever State the callback set.
			await _balanceModeManager.EnsureModeAsync(BalanceMode.Normal,
			                                          state => State = state == BalanceModeManagerState.Succeeded
				                                                           ? PowderTestState.IdleState
				                                                           : PowderTestState.ErrorState,
			                                          cancellationToken);
		}
		catch (Exception)
		{
			// Keep State for LED hint.
		}

		try
		{
			// Homing failures are ignored here, but the motor controller's events may still put
			// State into ErrorState.
			await _motorDevicesCtrl.MoveAllDevicesToHome();
		}
		catch (Exception)
		{
		}

		try
		{
			// When the display unit differs from DsmUnit, WaitForCorrectUnitAsync polls until it
			// matches. Cancellation makes Task.Delay throw, which skips the assignment of
			// InPreparationState.
			if (await _modularBalance.GetDisplayUnitAsync(cancellationToken) != DsmUnit)
			{
				State = PowderTestState.WrongUnitState;
				await WaitForCorrectUnitAsync(cancellationToken);
			}

			// This is also reached after the mode callback set ErrorState, so preparation begins
			// whenever the unit check finishes without an exception.
			State = PowderTestState.InPreparationState;
		}
		catch (Exception)
		{
		}

		try
		{
			// If the query throws, HasAutoSampler keeps its previous value, false on a new
			// instance, and the doors below are opened.
			HasAutoSampler = await _modularBalance.HasAutoSampler(cancellationToken);
		}
		catch (Exception)
		{
		}

		if (!HasAutoSampler)
		{
			// Without an autosampler the middle and right doors are opened. DoDose closes them for
			// dosing and opens them again afterwards.
			await _draftShieldDoors.Open(DraftShieldDoor.Middle, cancellationToken);
			await _draftShieldDoors.Open(DraftShieldDoor.Right, cancellationToken);
		}

		await base.OnActivatedAsync(cancellationToken);
	}

	private async Task<bool> BalanceUnitIsSupportedAsync(CancellationToken cancellationToken)
	{
		// IsSupported judges the display unit alone and does not compare it with DsmUnit.
		return (await _modularBalance.GetDisplayUnitAsync(cancellationToken)).IsSupported();
	}

	private async Task RefreshDosages()
	{
		// Both counters come from the dosing head's RFID tag. For example, a limit of 100 with 95
		// recorded dosages leaves 5. A count of 0 marks the head as unused, so CreateResult gives
		// its next dose the P prefix and leaves it out of the statistics.
		var dosingLimit = await _rfIdCtrl.GetRfIdIntParameter(_rfIdCtrl.DosingModulRfIdReaderId,
		                                                         RfIdParameters.DosingLimit);
		var numberOfDosages = await _rfIdCtrl.GetRfIdIntParameter(_rfIdCtrl.DosingModulRfIdReaderId,
		                                                             RfIdParameters.NumberOfDosages);
		_isUnusedHead  = numberOfDosages == 0;
		RemainingDosages = dosingLimit - numberOfDosages;
	}

	protected override async Task OnCancelAsync()
	{
		// Result is marked Canceled before any cleanup, so it holds even if homing fails.
		Result = ExecutorResult.Canceled;

		_motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
		_rfIdCtrl.RfIdStateChanged          -= OnRfIdStateChanged;

		//Reset _motorDevicesCtrl to kill all Queued Commands
		_motorDevicesCtrl = null;
		// The fresh controller is not subscribed to OnMotorStateChanged, so homing during
		// cancellation does not change State. Its failures are ignored.
		_motorDevicesCtrl = new MotorDevicesCtrl(_sicsClient, _modularBalance, CancellationTokenSource);

		try
		{
			await _motorDevicesCtrl.MoveAllDevicesToHome();
		}
		catch (Exception)
		{
		}

		// Both controllers are null afterwards, and nothing in this class creates new ones, so the
		// public motor commands and Proceed cannot use them again.
		_motorDevicesCtrl = null;
		_rfIdCtrl         = null;

		await base.OnCancelAsync();
	}

	/// <summary>
	///    Exits the page.
	/// </summary>
	/// <returns>
	///    The <see cref="Task" />.
	/// </returns>
	private async Task Finish()
	{
		try
		{
			// Homing runs before the record is written; a failure keeps the current State.
			await _motorDevicesCtrl.MoveAllDevicesToHome();
		}
		catch (Exception)
		{
			// Keep old State for LED hint.
		}

		if (State == PowderTestState.ReadyToFinish)
		{
			// The record is written only for a completed run, so this check must come before State
			// is set to Finished.
			await CreateRecord(CancellationTokenSource.Token);
		}

		State = PowderTestState.Finished;

		//Reset _motorDevicesCtrl to KILL all Queued Commands
		_motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
		// Only the motor handler is removed here. The field is then null, so OnDeactivate skips
		// its own unsubscription.
		_motorDevicesCtrl                   = null;

		base.RaiseCompleted();
	}

	private void ResetStatistics()
	{
		// Zeroes every statistic and clears both tables. DoDose clears only the tables, so
		// statistics from an earlier run remain until the next dose recomputes them.
		Average          = new Weighing.Weight(0.0m);
		StandardDeviation  = new Weighing.Weight(0.0m);
		MinValue         = new Weighing.Weight(0.0m);
		MaxValue         = new Weighing.Weight(0.0m);
		DosedValue       = new Weighing.Weight(0.0m);
		_powderTestDosages.Clear();
		_powderTestResults.Clear();
	}

	private void CreateResult(IReadOnlyList<string> data)
	{
		// The counter is advanced first and then undone for the first dose of an unused head, so
		// that dose does not count toward PowderTestRepeats in the DoDose loop.
		_actDosageCounter++;

		var aDosage = new PowderTestDosage();
		// The response carries the value in field 1, its unit in field 2 and the duration in field
		// 3; field 0 is not used here. The value is parsed with invariant culture.
		aDosage.DosedValue          =
			Weighing.Weight.FromString(data[1] + " " + data[2],
			                            CultureInfo.InvariantCulture);
		aDosage.DosedValueString    = aDosage.DosedValue.ToString(DsmUnit, true);
		aDosage.DosageDurationString  = data[3];
		// The timestamp is local time in the current culture's long time pattern.
		aDosage.DosageTimestamp      = DateTime.Now.ToString("T");

		if (_isUnusedHead)
		{
			// Only this dose gets the P prefix. Statistics, counts and the result table skip any
			// index containing P, and plain counter indices never contain it.
			aDosage.DosageIndexString     = "P " + _actDosageCounter.ToString();
			_actDosageCounter--;
			_isUnusedHead = false;
		}
		else
		{
			aDosage.DosageIndexString     = _actDosageCounter.ToString();
		}

		var targetWeight = new Weighing.Weight(_targetWeight, Unit.Milligram);
		// Deviation from the 50 mg target in grams, keeping the dosed value's decimals. For
		// example, 0.0512 g gives 0.0012 g.
		aDosage.Deviation       = new Weighing.Weight(aDosage.DosedValue.Gram - targetWeight.Gram, aDosage.DosedValue.Decimals);
		aDosage.DeviationString = aDosage.Deviation.ToString(_dsmUnit, true);

		// The upper bound is the target plus the tolerance percentage of 0.05 g; the lower bound
		// is the target itself. With a tolerance of 1.0 the band is 0.0500 g to 0.0505 g, so
		// 0.0503 g passes while 0.0499 g and 0.0506 g are flagged.
		var bMass = new Weighing.Weight(0.05m * PowderTestTolerance * 0.01m + targetWeight.Gram, Unit.Gram);

		if (aDosage.DosedValue.Gram > bMass.Gram || aDosage.DosedValue.Gram < targetWeight.Gram)
		{
			aDosage.IsDosedValueNotInTolerance = true;
		}
		else
		{
			aDosage.IsDosedValueNotInTolerance = false;
		}

		// int.Parse uses the current culture and throws on a non-integer duration. With the
		// default limit of 70, a duration of 71 is flagged and 70 is not.
		aDosage.IsDosageTimeNotInTolerance =
			(int.Parse(aDosage.DosageDurationString) > DoseTimeLimit);

		_powderTestDosages.Add(aDosage);

		var doseTimeSum = 0;
		var aList           = new List<Weighing.Weight>();
		// All statistics are recomputed over every counted dose after each response, so the
		// figures are current after each dose.
		foreach (var aDose in _powderTestDosages)
		{
			if (!aDose.DosageIndexString.Contains("P"))
			{
				aList.Add(aDose.DosedValue);
				doseTimeSum = doseTimeSum + int.Parse(aDose.DosageDurationString);
			}
		}

		if (aList.Count > 0)
		{
			Average = aList.Average();
			// A standard deviation needs at least two values. With one counted dose,
			// StandardDeviation keeps its earlier value.
			if (aList.Count > 1)
			{
				StandardDeviation = aList.StandardDeviation();
			}

			MinValue  = aList.Min();
			MaxValue  = aList.Max();

			// Averages over counted doses only, to one decimal with the current culture's
			// separator. For example, durations 50 and 61 give 55.5 followed by the seconds unit.
			AverageDoseTimeStr =
				string.Format("{0:0.0}", doseTimeSum / (double)aList.Count) + " " + Text.SecondUnit;
		}
	}

	private string CreateWeightString(Weighing.Weight weight, Unit unit)
	{
		return weight.ToString(unit, true);
	}

	private async Task WaitForCorrectUnitAsync(CancellationToken cancellationToken)
	{
		// Polls every 500 ms. The loop ends when the units match or the activity's own token is
		// cancelled; cancelling the passed token makes Task.Delay throw instead.
		while (!CancellationTokenSource.Token.IsCancellationRequested &&
		       (await _modularBalance.GetDisplayUnitAsync(cancellationToken) != DsmUnit))
		{
			await Task.Delay(500, cancellationToken);
		}
	}
	#endregion

	#region Powder Test Command

	private async Task DoDose(CancellationToken cancellationToken)
	{
		// Each run starts as Passed, with empty dosage and result tables and a zero dose counter.
		Result = ExecutorResult.Passed;

		_actDosageCounter = 0;
		_powderTestDosages.Clear();
		_powderTestResults.Clear();

		// An unconnected core throws ConnectionRequiredException to the caller of Proceed.
		if (_core.CoreState != CoreState.Connected)
		{
			throw new ConnectionRequiredException();
		}

		if (_core.CoreState != CoreState.Connected)
		{
			State  = PowderTestState.ErrorState;
			Result = ExecutorResult.Failed;
			return;
		}

		// An unsupported display unit sends the workflow to WrongUnitState, where Proceed rechecks
		// the unit.
		if (!(await BalanceUnitIsSupportedAsync(cancellationToken)))
		{
			State  = PowderTestState.WrongUnitState;
			return;
		}

		if (!HasAutoSampler)
		{
			// The doors are closed before zeroing and stay closed for all doses.
			await _draftShieldDoors.Close(DraftShieldDoor.Middle, CancellationTokenSource.Token);
			await _draftShieldDoors.Close(DraftShieldDoor.Right, CancellationTokenSource.Token);
		}
		try
		{
			State = PowderTestState.InZeroingState;
			// A failed zero ends the run in SetZeroErrorState, from which Proceed finishes and
			// Repeat restarts preparation. The doors are not reopened on this path.
			await _modularBalance.SetBalanceToZeroAsync(cancellationToken);
		}
		catch (Exception)
		{
			State = PowderTestState.SetZeroErrorState;
			return;
		}

		// CreateResult advances the counter through OnNewResponse. The loop also stops when a
		// device event has set ErrorState.
		while (_actDosageCounter < PowderTestRepeats && State != PowderTestState.ErrorState)
		{
			try
			{
				State = PowderTestState.DosingState;

				// Each iteration sends one list-read command whose responses go to OnNewResponse.
				// The 500000 ms timeout allows up to 500 seconds per command.
				SicsCommand sicsCommand = new ListReadCommand(_sicsClient, OnNewResponse, "XM0059", null)
				{
					TimeoutMs = 500000
				};

				// Tolerance is sent in invariant culture, so the decimal point does not depend on
				// the UI language. The two selections go as their enum integers.
				await sicsCommand
					.AddArgumentNoQuotes(" ")
					.AddArgument(PowderTestTolerance.ToString(CultureInfo.InvariantCulture))
					.AddArgument((int)SelectedIonizerSetting)
					.AddArgument((int)SelectedDosingLiftEndPositionSetting)
					.AddArgument(1)
					.ExecuteAsync(cancellationToken, true);
			}
			catch (Exception ex)
			{
				// Any failure of a command ends the run in ErrorState before the doors are opened
				// again.
				DeviceMessage = ex.Message;
				State         = PowderTestState.ErrorState;
				Result        = ExecutorResult.Failed;
				return;
			}
			// Marks unsaved data after each completed command, whatever the state.
			_dataChanged = true;
		}

		if (!HasAutoSampler)
		{
			await _draftShieldDoors.Open(DraftShieldDoor.Middle, CancellationTokenSource.Token);
			await _draftShieldDoors.Open(DraftShieldDoor.Right, CancellationTokenSource.Token);
		}

		if (State != PowderTestState.ErrorState)
		{
			try
			{
				await _motorDevicesCtrl.MoveAllDevicesToHome();
			}
			catch (Exception ex)
			{
				DeviceMessage = ex.Message;
				State         = PowderTestState.ErrorState;
				Result        = ExecutorResult.Failed;
			}

			// A homing failure, thrown or reported by the motor controller, ends the test in
			// ErrorState without results or record.
			if (State == PowderTestState.ErrorState)
			{
				Result = ExecutorResult.Failed;
				return;
			}

			// The limit is the tolerance percentage of 0.05 g, so 1.0 gives 0.0005 g. A larger
			// deviation sets Result to Attention rather than Failed, while the result table still
			// marks that row as failed.
			var maxErrorLimit = new Weighing.Weight(0.05m * PowderTestTolerance * 0.01m, Unit.Gram);
			Result = StandardDeviation > maxErrorLimit
						 ? ExecutorResult.Attention
				         : ExecutorResult.Passed;

			// Results are built before ReadyToFinish, so the next Proceed, which calls Finish,
			// finds them when writing the record.
			CreatePowderTestResults();
			State = PowderTestState.ReadyToFinish;
		}
	}

	private void CreatePowderTestResults()
	{
		var aDosingResult = new PowderTestResults();

		// Doses with the P prefix are left out of both counters.
		var timeLimitCounter = 0;
		var doseLimitCounter  = 0;
		var overallFail         = false;
		foreach (var i in _powderTestDosages)
		{
			if (!i.DosageIndexString.Contains("P"))
			{
				if (i.IsDosedValueNotInTolerance)
				{
					doseLimitCounter++;
				}

				if (i.IsDosageTimeNotInTolerance)
				{
					timeLimitCounter++;
				}
			}
		}

		//Dosages Standarddeviation Test
		aDosingResult.ParameterText     = Text.StandardDeviation;
		aDosingResult.ValueString                = StandardDeviationString;

		// The limit uses the same tolerance formula, 0.0005 for a tolerance of 1.0, built with the
		// standard deviation's decimals. It serves both the standard deviation row and the mean
		// row.
		var maxErrorLimit = new Weighing.Weight(0.05m * PowderTestTolerance * 0.01m,
		                                        StandardDeviation.Decimals);

		aDosingResult.ToleranceLimitString = CreateWeightString(maxErrorLimit, DsmUnit);
		aDosingResult.HasError      = StandardDeviation > maxErrorLimit;
		if (aDosingResult.HasError)
		{
			overallFail = true;
		}

		aDosingResult.PassedNotPassedString = aDosingResult.HasError
			                                      ? Text.ChecklistResultFail
			                                      : Text.ChecklistResultPass;
		_powderTestResults.Add(aDosingResult);

		//Mean Weight Test
		aDosingResult             = new PowderTestResults();
		aDosingResult.ParameterText = DaVinciText.MeanDosedWeight;
		aDosingResult.ToleranceLimitString      = CreateWeightString(maxErrorLimit, DsmUnit);
		var mTarget = new Weighing.Weight(_targetWeight, Unit.Milligram);
		aDosingResult.ValueString                = CreateWeightString(Average, DsmUnit);
		// The mean row fails when the rounded average is further from the 50 mg target than the
		// rounded limit.
		aDosingResult.HasError      = (Math.Abs(mTarget.RoundedValue - Average.RoundedValue) >
		                               maxErrorLimit.RoundedValue);
		if (aDosingResult.HasError)
		{
			overallFail = true;
		}

		aDosingResult.PassedNotPassedString = aDosingResult.HasError
			                                      ? Text.ChecklistResultFail
			                                      : Text.ChecklistResultPass;
		_powderTestResults.Add(aDosingResult);

		//Mass Deviation Test
		aDosingResult             = new PowderTestResults();
		aDosingResult.ParameterText = DaVinciText.DosesOutsideTargetTolerance;
		// Any dose outside the target band fails this row; the limit shown is zero doses.
		aDosingResult.ToleranceLimitString      = "0";
		aDosingResult.ValueString                = doseLimitCounter.ToString();
		if (doseLimitCounter > 0)
		{
			aDosingResult.PassedNotPassedString = Text.ChecklistResultFail;
			aDosingResult.HasError    = true;
			overallFail               = true;
		}
		else
		{
			aDosingResult.PassedNotPassedString = Text.ChecklistResultPass;
		}

		_powderTestResults.Add(aDosingResult);
		//Dosage Time Test
		aDosingResult             = new PowderTestResults();
		aDosingResult.ParameterText = DaVinciText.DosesOutsideTimeLimit;
		aDosingResult.ToleranceLimitString      = "0";
		// Same rule as the previous row, applied to doses over DoseTimeLimit.
		aDosingResult.ValueString                = timeLimitCounter.ToString();
		if (timeLimitCounter > 0)
		{
			aDosingResult.PassedNotPassedString = Text.ChecklistResultFail;
			aDosingResult.HasError    = true;
			overallFail               = true;
		}
		else
		{
			aDosingResult.PassedNotPassedString = Text.ChecklistResultPass;
		}

		_powderTestResults.Add(aDosingResult);

		//Empty Row
		aDosingResult = new PowderTestResults();
		// This blank separator row sets no fields.
		_powderTestResults.Add(aDosingResult);

		//Overall Fail?
		aDosingResult              = new PowderTestResults();
		aDosingResult.ParameterText  = DaVinciText.OverallPassFail;
		// The overall row fails when any of the four rows above failed.
		aDosingResult.HasError     = overallFail;
		aDosingResult.PassedNotPassedString = overallFail
			                                      ? Text.ChecklistResultFail
			                                      : Text.ChecklistResultPass;
		_powderTestResults.Add(aDosingResult);
	}

	private void TestDecimalValue(decimal value, decimal minValue, decimal maxValue, int maxDecimalPlaces)
	{
		if (value < minValue)
		{
			// Bounds are shown with the current culture's decimal separator, so 0.1 becomes 0,1
			// under a culture that uses a comma.
			var minValueStr = minValue.ToString(CultureInfo.InvariantCulture)
			                          .Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			throw new ArgumentException(string.Format(DaVinciText.InputValueMustBeGreaterOrEqual, minValueStr));
		}

		if (value > maxValue)
		{
			var maxValueStr = maxValue.ToString(CultureInfo.InvariantCulture)
			                          .Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			throw new ArgumentException(string.Format(DaVinciText.InputValueMustBeSmallerOrEqual, maxValueStr));
		}

		// Reads the decimal's stored scale, the byte holding bits 16 to 23 of the flags element
		// from Decimal.GetBits. With one allowed place, 1.5 passes and 1.25 fails. The scale
		// counts stored trailing zeros, so 1.50 also fails.
		if (BitConverter.GetBytes(Decimal.GetBits(value)[3])[2] > maxDecimalPlaces)
		{
			throw new ArgumentException(string.Format(Text.MaxDecimalPlacesAllowed, maxDecimalPlaces.ToString(CultureInfo.InvariantCulture)));
		}
	}

	private void TestIntValue(int value, int minValue, int maxValue, string toLow, string toHigh)
	{
		if (value < minValue)
		{
			// The messages are format strings filled with the violated bound, for example the
			// remaining dosage count for PowderTestRepeats.
			throw new ArgumentException(string.Format(toLow, minValue));
		}

		if (value > maxValue)
		{
			throw new ArgumentException(string.Format(toHigh, maxValue));
		}
	}

	#endregion

	#region SICS Response Handler

	private void OnNewResponse(IReadOnlyList<string> data)
	{
		// A single-field response ends the list. A dose line must have exactly four fields, or
		// ResponseParsingException is thrown from this handler.
		if (data.Count == 1)
		{
			// Done message
			return;
		}
		if (data.Count != 4)
		{
			throw new ResponseParsingException();
		}
		CreateResult(data);
	}
	#endregion

	#region Observable Commands
	//command to manual head lock

	public async Task LockHead()
	{
		// These commands call the motor controller directly; the field is null after Finish or
		// OnCancelAsync.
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

	public async Task MoveLiftToSafePosition()
	{
		await _motorDevicesCtrl.MoveLiftToSafePos();
	}

	#endregion

	#region Private class functions

	protected override void OnDeactivate()
	{
		// The field is already null after Finish or OnCancelAsync, which unsubscribe themselves.
		if (_motorDevicesCtrl != null)
		{
			_motorDevicesCtrl.MotorStateChanged -= OnMotorStateChanged;
		}

		base.OnDeactivate();
	}

	#endregion

	#region clear record
	private async Task CreateRecord(CancellationToken cancellationToken)
	{
		try
		{
			// Parts are appended in a fixed order: start status, end status, then one formatted
			// part holding the settings, the dose table, the overall figures and the result table.
			_recordService.StartRecord(GetType().FullName);
			_recordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
			_recordService.AppendPart(_balanceStartStatus);
			_recordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(_modularBalance, cancellationToken));

			var testParameters = new FormattedResult();
			testParameters.AppendTitle(new Title { Key = "Balance:TestSettingsTitle" });
			testParameters.AppendParameter(new Parameter { Key = "DaVinci:DoseTargetWeight",    Value = TargetWeightStr });
			testParameters.AppendParameter(new Parameter { Key = "DaVinci:RemainingDosages",    Value = RemainingDosages.ToString() });
			testParameters.AppendParameter(new Parameter { Key = "DaVinci:PowderTestRepeats",   Value = PowderTestRepeats.ToString() });
			// Tolerance is written in the current culture here, unlike the invariant form sent to
			// the balance.
			testParameters.AppendParameter(new Parameter { Key = "DaVinci:PowderTestTolerance", Value = PowderTestTolerance.ToString(CultureInfo.CurrentCulture) + " " + Text.Percent });
			testParameters.AppendParameter(new Parameter { Key = "DaVinci:Ionizer",         Value = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(SelectedIonizerSetting)) });
			testParameters.AppendParameter(new Parameter { Key = "DaVinci:DoseTimeLimit",       Value = DoseTimeLimit.ToString() + " " + Text.SecondUnit });
			testParameters.AppendTitle(new Title         { Key = "Balance:MeasurementResults" });
			testParameters.AppendTableHeader(new TableHeader
			{
				Keys =
				new[]
				{
					"Balance:Measurement",
					"DaVinci:DosedWeight",
					"Balance:Deviation",
					"DaVinci:DoseTime",
					"Balance:Timestamp"
				}
			});

			// Every dose, including one with the P prefix, gets a row; only the statistics leave
			// that dose out.
			foreach (var dosage in _powderTestDosages)
			{
				testParameters.AppendTableRow(new TableRow
				{
					Values = new[]
					{
						dosage.DosageIndexString,
						dosage.DosedValueString,
						dosage.DeviationString,
						dosage.DosageDurationString,
						dosage.DosageTimestamp
					}
				});
			}
			testParameters.AppendTitle(new Title { Key = "Balance:OverallResultsTitle" });
			testParameters.AppendParameter(new Parameter { Key = "Balance:Mean",                  Value = AverageString });
			testParameters.AppendParameter(new Parameter { Key = "Balance:Min",          Value = MinValueString });
			testParameters.AppendParameter(new Parameter { Key = "Balance:Max",          Value = MaxValueString });
			testParameters.AppendParameter(new Parameter { Key = "DaVinci:AverageDoseTime", Value = AverageDoseTimeStr });

			testParameters.AppendTitle(new Title { Key = "" });
			testParameters.AppendTableHeader(new TableHeader
			{
				Keys =
				new[]
				{
					"DaVinci:Parameter",
					"DaVinci:Value",
					"DaVinci:ToleranceLimit",
					"DaVinci:Result"
				}
			});
			// The test result is failed when any row has HasError, and that includes the overall
			// row itself.
			var anyErrors = false;
			foreach (var dosingResult in _powderTestResults)
			{
				if (dosingResult.HasError)
				{
					anyErrors = true;
				}

				testParameters.AppendTableRow(new TableRow
				{
					Values = new[]
					{
						dosingResult.ParameterText,
						dosingResult.ValueString,
						dosingResult.ToleranceLimitString,
						dosingResult.PassedNotPassedString
					}
				});
			}

			testParameters.AppendParameter(new TranslatableParameter { Key = "Balance:TestResult", Value = anyErrors == false ? Text.TestResultPassed : Text.TestResultFailed });
			
			_recordService.AppendPart(testParameters);
		}
		catch
		{
			// ignored, we gotta continue our job
		}
		// FinishRecord is called even when building a part threw.
		_recordService.FinishRecord();
	}
	#endregion
}
}
