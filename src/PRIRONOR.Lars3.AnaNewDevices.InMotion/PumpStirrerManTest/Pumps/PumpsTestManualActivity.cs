/*
 * Runs a manual checklist that tests up to six pumps on a connected device, then writes the
 * outcome to a record. OnInitializeAsync checks which pumps are present and which report the
 * Spr200 capability, preselects pump types and sets every speed to 50. OnReset then turns the
 * HasPumpN flags into one checklist item per present pump. Each Start or Stop method first stores
 * its started state in ActPumpsTestState, and RunPumpTestAsync switches on that state to pick the
 * device method, so the state must be set before the call. DoTestAsync runs the method on a
 * background task through ExecuteMethod, collects non-zero error codes in ErrorList, and
 * CreateRecord and AppendChecklistTable build the report from the checklist, the selected types,
 * the speeds and those errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using InMotionText = PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties.InMotionText;
using inMotionService;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.Localization;
using EInMotionPump = inMotionService.EInMotionPump;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PumpStirrerManTest.Pumps
{
	/// <summary>
	/// Checklist activity created in the Started state; it needs a connected core to activate and
	/// returns the mechanics to rest on both Proceed and cancel.
	/// </summary>
	public class PumpsTestManualActivity : ChecklistActivity
	{
		public readonly ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
		/// <summary>
		/// Device errors gathered by AddToErrorList, one entry per call with a non-zero code;
		/// CreateRecord prints them under a device error title.
		/// </summary>
		public readonly ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();
		/// <summary>
		/// Every PumpTypes value, read once when the activity is built and offered as the choices
		/// for the SelectedPumpType properties.
		/// </summary>
		public readonly ObservableCollection<PumpTypes> PumpTypeCollection = new ObservableCollection<PumpTypes>(Enum.GetValues(typeof(PumpTypes)).Cast<PumpTypes>().ToList());
        private readonly ICore _core;
		/// <summary>
		/// Holds the most recently added error entry; each AddToErrorList call with a non-zero code
		/// replaces it.
		/// </summary>
		private IInMotionTestError ErrorData;

		/// <summary>
		/// Built by OnReset and null until it first runs, so Checklist, DeleteResult and the report
		/// code all need that call to have happened.
		/// </summary>
		private ChecklistItem[] _items;
		private readonly IInMotionCommunication _inMotionCommunication;
		private IRecordService _recordService;
		private InMotionInstrumentInfo _instrumentInfo;

		/// <summary>
		/// Presence flags set by OnInitializeAsync; they decide which checklist items OnReset
		/// builds and whether the Spr200 check runs for a slot.
		/// </summary>
		private bool _hasPump1;
		private bool _hasPump2;
		private bool _hasPump3;
		private bool _hasPump4;
		private bool _hasPump5;
		private bool _hasPump6;

		/// <summary>
		/// True when the slot reports the Spr200 capability; only such pumps accept speeds other
		/// than 0, 50 and 100 in the speed setters.
		/// </summary>
		private bool _hasSpr200Pump1;
		private bool _hasSpr200Pump2;
		private bool _hasSpr200Pump3;
		private bool _hasSpr200Pump4;
		private bool _hasSpr200Pump5;
		private bool _hasSpr200Pump6;

		/// <summary>
		/// Pump type per slot, printed in the report; cleared to TypeNotDefined at initialization
		/// and set automatically only for Spr200 pumps.
		/// </summary>
		private PumpTypes _selectedPumpType1;
		private PumpTypes _selectedPumpType2;
		private PumpTypes _selectedPumpType3;
		private PumpTypes _selectedPumpType4;
		private PumpTypes _selectedPumpType5;
		private PumpTypes _selectedPumpType6;

		private string _deviceMessage;
		/// <summary>
		/// Starts in ReadyState; the Start and Stop methods overwrite it, and RunPumpTestAsync
		/// reads it instead of a parameter to choose the device method.
		/// </summary>
		private PumpsTestState _actPumpsTestState = PumpsTestState.ReadyState;

		/// <summary>
		/// Builds a new option array on every read, so callers never share option objects with the
		/// checklist items.
		/// </summary>
		public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

		public override string Name => InMotionText.PumpTestTitleManual;

		public override IEnumerable<IChecklistItem> Checklist => _items;

		/// <summary>
		/// Pass, fail and not-available choices, with not available checked by default. OnReset
		/// calls this once per item, so every item gets its own option objects and checking one
		/// item's option leaves the others alone.
		/// </summary>
		private static IChecklistItemOption[] CreateOptions()
		{
			return new[]
			{
				new ChecklistItemOption
				{
					Name = Text.ChecklistResultPass,
					RelatedResult = ExecutorResult.Passed
				},
				new ChecklistItemOption
				{
					Name = Text.ChecklistResultFail,
					RelatedResult = ExecutorResult.Failed
				},
				new ChecklistItemOption
				{
					Name = Text.NA,
					RelatedResult = ExecutorResult.NotAvailable,
					IsChecked = true
				}
			};
		}

		/// <summary>
		/// Text from the device after a failed step, built in DoTestAsync as the message, a space,
		/// then the detail.
		/// </summary>
		public string DeviceMessage
		{
			get { return _deviceMessage; }
			set
			{
				_deviceMessage = value;
				RaisePropertyChanged(nameof(DeviceMessage));
			}
		}

		/// <summary>
		/// Private setter so only this class moves the test through its states; each change raises
		/// a notification for bindings.
		/// </summary>
		public PumpsTestState ActPumpsTestState
		{
			get { return _actPumpsTestState; }
			private set
			{
				_actPumpsTestState = value;
				RaisePropertyChanged(nameof(ActPumpsTestState));
			}
		}

		/// <summary>
		/// Type chosen for pump 1; GetKeyString reads all six selections by slot position when the
		/// report is built.
		/// </summary>
		public PumpTypes SelectedPumpType1
		{
			get { return _selectedPumpType1; }
			set
			{
				_selectedPumpType1 = value;
				RaisePropertyChanged(nameof(SelectedPumpType1));
			}
		}

		public PumpTypes SelectedPumpType2
		{
			get { return _selectedPumpType2; }
			set
			{
				_selectedPumpType2 = value;
				RaisePropertyChanged(nameof(SelectedPumpType2));
			}
		}

		public PumpTypes SelectedPumpType3
		{
			get { return _selectedPumpType3; }
			set
			{
				_selectedPumpType3 = value;
				RaisePropertyChanged(nameof(SelectedPumpType3));
			}
		}

		public PumpTypes SelectedPumpType4
		{
			get { return _selectedPumpType4; }
			set
			{
				_selectedPumpType4 = value;
				RaisePropertyChanged(nameof(SelectedPumpType4));
			}
		}

		public PumpTypes SelectedPumpType5
		{
			get { return _selectedPumpType5; }
			set
			{
				_selectedPumpType5 = value;
				RaisePropertyChanged(nameof(SelectedPumpType5));
			}
		}

		public PumpTypes SelectedPumpType6
		{
			get { return _selectedPumpType6; }
			set
			{
				_selectedPumpType6 = value;
				RaisePropertyChanged(nameof(SelectedPumpType6));
			}
		}

		public bool HasPump2
		{
			get { return _hasPump2; }
			private set
			{
				_hasPump2 = value;
				RaisePropertyChanged(nameof(HasPump2));
			}
		}

		public bool HasPump3
		{
			get { return _hasPump3; }
			private set
			{
				_hasPump3 = value;
				RaisePropertyChanged(nameof(HasPump3));
			}
		}

		public bool HasPump4
		{
			get { return _hasPump4; }
			private set
			{
				_hasPump4 = value;
				RaisePropertyChanged(nameof(HasPump4));
			}
		}

		public bool HasPump5
		{
			get { return _hasPump5; }
			private set
			{
				_hasPump5 = value;
				RaisePropertyChanged(nameof(HasPump5));
			}
		}

		public bool HasPump6
		{
			get { return _hasPump6; }
			private set
			{
				_hasPump6 = value;
				RaisePropertyChanged(nameof(HasPump6));
			}
		}

		public bool HasSpr200Pump1
		{
			get { return _hasSpr200Pump1; }
			private set
			{
				_hasSpr200Pump1 = value;
				RaisePropertyChanged(nameof(HasSpr200Pump1));
			}
		}

		public bool HasSpr200Pump2
		{
			get { return _hasSpr200Pump2; }
			private set
			{
				_hasSpr200Pump2= value;
				RaisePropertyChanged(nameof(HasSpr200Pump2));
			}
		}

		public bool HasSpr200Pump3
		{
			get { return _hasSpr200Pump3; }
			private set
			{
				_hasSpr200Pump3= value;
				RaisePropertyChanged(nameof(HasSpr200Pump3));
			}
		}

		public bool HasSpr200Pump4
		{
			get { return _hasSpr200Pump4; }
			private set
			{
				_hasSpr200Pump4 = value;
				RaisePropertyChanged(nameof(HasSpr200Pump4));
			}
		}

		public bool HasSpr200Pump5
		{
			get { return _hasSpr200Pump5; }
			private set
			{
				_hasSpr200Pump5 = value;
				RaisePropertyChanged(nameof(HasSpr200Pump5));
			}
		}

		public bool HasSpr200Pump6
		{
			get { return _hasSpr200Pump6; }
			private set
			{
				_hasSpr200Pump6 = value;
				RaisePropertyChanged(nameof(HasSpr200Pump6));
			}
		}

		public bool HasPump1
		{
			get { return _hasPump1; }
			private set
			{
				_hasPump1 = value;
				RaisePropertyChanged(nameof(HasPump1));
			}
		}

		/// <summary>
		/// Marks the activity ready to finish, returns the mechanics to rest, then finishes.
		/// ResetMechanicsAsync swallows its own exceptions, so Finish is still reached when the
		/// reset fails.
		/// </summary>
		public async Task Proceed()
		{
			// The state changes before the reset starts, so the activity already reports
			// ReadyToFinish while the mechanics move.
			State = ChecklistActivityState.ReadyToFinish;
			await ResetMechanicsAsync();
			await Finish();
		}

		/// <summary>
		/// Speed for pump 1 in percent; null until OnInitializeAsync sets it to 50.
		/// </summary>
		private uint? pump1Speed;

		public uint? Pump1Speed
		{
			get { return pump1Speed; }

			set
			{
				// The range check runs first, so null and values above 100 are rejected before the
				// pump-type rule. Example: 101 fails with MaxValueIs100; 75 passes here but is
				// rejected below unless HasSpr200Pump1 is true; 50 is accepted for any pump.
				TestPumpSpeed(value);

				if (!HasSpr200Pump1)
				{
					if (value != 0 && value != 50 && value != 100)
					{
						throw new ArgumentException(InMotionText.ThisPumpSuportsOnlyThreeValues);
					}
				}

				// Stored only after both checks pass; a rejected value throws and leaves the
				// previous speed in place.
				pump1Speed = value;
				RaisePropertyChanged(nameof(Pump1Speed));
			}
		}

		private uint? pump2Speed;

		public uint? Pump2Speed
		{
			get { return pump2Speed; }

			set
			{
				TestPumpSpeed(value);

				if (!HasSpr200Pump2)
				{
					if (value != 0 && value != 50 && value != 100)
					{
						throw new ArgumentException(InMotionText.ThisPumpSuportsOnlyThreeValues);
					}
				}

				pump2Speed = value;
				RaisePropertyChanged(nameof(Pump2Speed));
			}
		}

		private uint? pump3Speed;

		public uint? Pump3Speed
		{
			get { return pump3Speed; }

			set
			{
				TestPumpSpeed(value);

				if (!HasSpr200Pump3)
				{
					if (value != 0 && value != 50 && value != 100)
					{
						throw new ArgumentException(InMotionText.ThisPumpSuportsOnlyThreeValues);
					}
				}

				pump3Speed = value;
				RaisePropertyChanged(nameof(Pump3Speed));
			}
		}

		private uint? pump4Speed;

		public uint? Pump4Speed
		{
			get { return pump4Speed; }

			set
			{
				TestPumpSpeed(value);

				if (!HasSpr200Pump4)
				{
					if (value != 0 && value != 50 && value != 100)
					{
						throw new ArgumentException(InMotionText.ThisPumpSuportsOnlyThreeValues);
					}
				}

				pump4Speed = value;
				RaisePropertyChanged(nameof(Pump4Speed));
			}
		}

		private uint? pump5Speed;

		public uint? Pump5Speed
		{
			get { return pump5Speed; }

			set
			{
				TestPumpSpeed(value);

				if (!HasSpr200Pump5)
				{
					if (value != 0 && value != 50 && value != 100)
					{
						throw new ArgumentException(InMotionText.ThisPumpSuportsOnlyThreeValues);
					}
				}

				pump5Speed = value;
				RaisePropertyChanged(nameof(Pump5Speed));
			}
		}

		private uint? pump6Speed;

		public uint? Pump6Speed
		{
			get { return pump6Speed; }

			set
			{
				TestPumpSpeed(value);

				if (!HasSpr200Pump6)
				{
					if (value != 0 && value != 50 && value != 100)
					{
						throw new ArgumentException(InMotionText.ThisPumpSuportsOnlyThreeValues);
					}
				}

				pump6Speed = value;
				RaisePropertyChanged(nameof(Pump6Speed));
			}
		}

		/// <summary>
		/// Shared check for all six speed setters: rejects null and anything above 100. Because
		/// uint? cannot be negative, the accepted range is 0 to 100.
		/// </summary>
		private void TestPumpSpeed(uint? value)
		{
			if (value == null)
			{
				throw new ArgumentException(InMotionText.CannotBeEmptyOrHaveADecimalPlace);
			}

			if (value > 100)
			{
				throw new ArgumentException(InMotionText.MaxValueIs100);
			}
		}

		/// <summary>
		/// Rebuilds the checklist from the presence flags, one item per detected pump, each with
		/// new options. The labels "0" to "5" and "PumpNTest" must match what RunPumpTestAsync
		/// passes to DeleteResult and what the report parses into slot positions.
		/// </summary>
		protected override void OnReset()
		{
			var processedItems = new List<ChecklistItem>();

			if (HasPump1)
			{
				processedItems.Add(new ChecklistItem("0", @"Pump1Test", @"InMotion:Pump1CheckIfYouCanNotifyThePumpActivity", CreateOptions()));
			}

			if (HasPump2)
			{
				processedItems.Add(new ChecklistItem("1", @"Pump2Test", @"InMotion:Pump2CheckIfYouCanNotifyThePumpActivity", CreateOptions()));
			}

			if (HasPump3)
			{
				processedItems.Add(new ChecklistItem("2", @"Pump3Test", @"InMotion:Pump3CheckIfYouCanNotifyThePumpActivity", CreateOptions()));
			}

			if (HasPump4)
			{
				processedItems.Add(new ChecklistItem("3", @"Pump4Test", @"InMotion:Pump4CheckIfYouCanNotifyThePumpActivity", CreateOptions()));
			}

            if (HasPump5)
            {
                processedItems.Add(new ChecklistItem("4", @"Pump5Test", @"InMotion:Pump5CheckIfYouCanNotifyThePumpActivity", CreateOptions()));
            }

            if (HasPump6)
            {
                processedItems.Add(new ChecklistItem("5", @"Pump6Test", @"InMotion:Pump6CheckIfYouCanNotifyThePumpActivity", CreateOptions()));
            }


            // Replaces any earlier list entirely, so a pump missing since the last reset loses its
            // item and its checked result.
            _items = processedItems.ToArray();
			
			base.OnReset();
		}

		/// <summary>
		/// Keeps the core for connection checks and per-call communication, the injected
		/// communication for checking pumps, and the record service for the report.
		/// </summary>
		public PumpsTestManualActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication) : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            _recordService = recordService;
        }

		/// <summary>
		/// The mechanics are reset before the base cancel runs; because the reset never throws, the
		/// base cancellation always follows.
		/// </summary>
		protected override async Task OnCancelAsync()
		{
			await ResetMechanicsAsync();
			await base.OnCancelAsync();
		}

        /// <summary>
        /// Waits one second with the caller's token, checks the six pump slots, reads instrument
        /// info, then sets pump types and speeds. The presence checks use the activity's
        /// CancellationTokenSource, while the delay and the info call use the token passed in.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await Task.Delay(1000, cancellationToken);

            HasPump1 = await _inMotionCommunication.IsNormalPumpPresentAsync(CancellationTokenSource.Token, EInMotionPump.EInMotionPump1);
            HasPump2 = await _inMotionCommunication.IsNormalPumpPresentAsync(CancellationTokenSource.Token, EInMotionPump.EInMotionPump2);
            HasPump3 = await _inMotionCommunication.IsNormalPumpPresentAsync(CancellationTokenSource.Token, EInMotionPump.EInMotionPump3);
            HasPump4 = await _inMotionCommunication.IsNormalPumpPresentAsync(CancellationTokenSource.Token, EInMotionPump.EInMotionPump4);
            HasPump5 = await _inMotionCommunication.IsNormalPumpPresentAsync(CancellationTokenSource.Token, EInMotionPump.EInMotionPump5);
            HasPump6 = await _inMotionCommunication.IsNormalPumpPresentAsync(CancellationTokenSource.Token, EInMotionPump.EInMotionPump6);

            // Kept for CreateRecord, which prints its software version.
            _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);
            
            // Types are cleared before the Spr200 checks, so a repeated initialization does not
            // keep an earlier automatic choice.
            SelectedPumpType1 = PumpTypes.TypeNotDefined;
            SelectedPumpType2 = PumpTypes.TypeNotDefined;
            SelectedPumpType3 = PumpTypes.TypeNotDefined;
            SelectedPumpType4 = PumpTypes.TypeNotDefined;
            SelectedPumpType5 = PumpTypes.TypeNotDefined;
            SelectedPumpType6 = PumpTypes.TypeNotDefined;

            //auto-selection of pump type Spr200
            if (HasPump1)
            {
                // The Spr200 check takes a 0-based slot number, 0 for pump 1 up to 5 for pump 6,
                // unlike the enum used for presence. Absent pumps skip the check and keep their
                // current Spr200 flag.
                HasSpr200Pump1 = await _inMotionCommunication.IsSpr200PumpAvailable(CancellationTokenSource.Token,0);

                if (HasSpr200Pump1)
                {
                    SelectedPumpType1 = PumpTypes.SPR200;
                }
            }

            if (HasPump2)
            {
                HasSpr200Pump2 = await _inMotionCommunication.IsSpr200PumpAvailable(CancellationTokenSource.Token,1);

                if (HasSpr200Pump2)
                {
                    SelectedPumpType2 = PumpTypes.SPR200;
                }
            }

            if (HasPump3)
            {
                HasSpr200Pump3 = await _inMotionCommunication.IsSpr200PumpAvailable(CancellationTokenSource.Token,2);

                if (HasSpr200Pump3)
                {
                    SelectedPumpType3 = PumpTypes.SPR200;
                }
            }

            if (HasPump4)
            {
                HasSpr200Pump4 = await _inMotionCommunication.IsSpr200PumpAvailable(CancellationTokenSource.Token,3);

                if (HasSpr200Pump4)
                {
                    SelectedPumpType4 = PumpTypes.SPR200;
                }
            }

            if (HasPump5)
            {
                HasSpr200Pump5 = await _inMotionCommunication.IsSpr200PumpAvailable(CancellationTokenSource.Token,4);

                if (HasSpr200Pump5)
                {
                    SelectedPumpType5 = PumpTypes.SPR200;
                }
            }

            if (HasPump6)
            {
                HasSpr200Pump6 = await _inMotionCommunication.IsSpr200PumpAvailable(CancellationTokenSource.Token,5);

                if (HasSpr200Pump6)
                {
                    SelectedPumpType6 = PumpTypes.SPR200;
                }
            }

            // Speeds are set after the Spr200 flags. Since 50 is one of the three values every
            // pump accepts, these assignments pass the setter checks whatever the pump type.
            Pump1Speed = 50;
			Pump2Speed = 50;
			Pump3Speed = 50;
			Pump4Speed = 50;
			Pump5Speed = 50;
			Pump6Speed = 50;
         
			await base.OnInitializeAsync(cancellationToken);
		}

		protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
		{
			await base.OnActivatedAsync(cancellationToken);
		}

		/// <summary>
		/// Refuses to activate unless the core reports Connected, throwing
		/// ConnectionRequiredException before the base activation runs.
		/// </summary>
		protected override async Task OnActivateAsync(CancellationToken cancellationToken)
		{
			if (_core.CoreState != CoreState.Connected)
			{
				throw new ConnectionRequiredException();
			}

			await base.OnActivateAsync(cancellationToken);
		}

		/// <summary>
		/// Runs one device method and maps its outcome to a state. Run and stop methods return a
		/// bool, turned into error code 0 for true and 1 for false; any other method must return
		/// InMotionPumpResults, whose error is used as is. Code 0 leads to ReadyState; a non-zero
		/// code sets DeviceMessage and errorState.
		/// </summary>
		private async Task DoTestAsync(PumpsTestState state, string errorText, InMotionMethods method, PumpsTestState errorState, uint? speed = 0)
		{
			// one shot test
			ActPumpsTestState = state;
			// Holds the running state for 300 ms before the call. The delay uses the activity
			// token, so a requested cancellation ends the step with an exception here.
			await Task.Delay(300, CancellationTokenSource.Token);

			var error = new InMotionError();

			if (method == InMotionMethods.RunPump1Cw ||
			    method == InMotionMethods.RunPump2Cw ||
			    method == InMotionMethods.RunPump3Cw ||
			    method == InMotionMethods.RunPump4Cw ||
			    method == InMotionMethods.RunPump5Cw ||
                method == InMotionMethods.RunPump6Cw ||

                method == InMotionMethods.RunPump1Ccw ||
			    method == InMotionMethods.RunPump2Ccw ||
			    method == InMotionMethods.RunPump3Ccw ||
			    method == InMotionMethods.RunPump4Ccw ||
                method == InMotionMethods.RunPump5Ccw ||
                method == InMotionMethods.RunPump6Ccw ||

                method == InMotionMethods.StopPump1 ||
			    method == InMotionMethods.StopPump2 ||
			    method == InMotionMethods.StopPump3 ||
			    method == InMotionMethods.StopPump4 ||
			    method == InMotionMethods.StopPump5 ||
			    method == InMotionMethods.StopPump6)
			{
				// Example: a run call returning false yields error code 1, so AddToErrorList
				// records it and the state becomes errorState.
				var result = (bool)await ExecuteMethod(method, speed);
				error.errorCode = result ? 0 : (uint)1;
			}
			else
			{
				// Also reached for Idle, which RunPumpTestAsync passes when the current state
				// matches none of its cases.
				var result = (InMotionPumpResults)await ExecuteMethod(method, speed);
				error = result.error;
			}
			
			// Called for every outcome; AddToErrorList itself ignores code 0.
			AddToErrorList(errorText, error);

			if (error.errorCode == 0)
			{
				ActPumpsTestState = PumpsTestState.ReadyState;
			}
			else
			{
				// Set only on failure, so after a later success it still shows the previous
				// failure text.
				DeviceMessage = error.errorMessage + ' ' + error.errorDetail;
				ActPumpsTestState = errorState;
			}
		}

		#region Start Pump Cw cCw Test
		/// <summary>
		/// Each start method stores its own started state first because RunPumpTestAsync reads that
		/// state to choose the pump and direction; the pump's current speed is passed along.
		/// </summary>
		public async Task StartPump1CwTestAsync()
        {
            ActPumpsTestState = PumpsTestState.Pump1CwTestStartedState;
            await RunPumpTestAsync(Pump1Speed);
        }

        public async Task StartPump2CwTestAsync()
        {
            ActPumpsTestState = PumpsTestState.Pump2CwTestStartedState;
            await RunPumpTestAsync(Pump2Speed);
        }

        public async Task StartPump3CwTestAsync()
        {
            ActPumpsTestState = PumpsTestState.Pump3CwTestStartedState;
            await RunPumpTestAsync(Pump3Speed);
        }

        public async Task StartPump4CwTestAsync()
        {
            ActPumpsTestState = PumpsTestState.Pump4CwTestStartedState;
            await RunPumpTestAsync(Pump4Speed);
        }

        public async Task StartPump5CwTestAsync()
        {
            ActPumpsTestState = PumpsTestState.Pump5CwTestStartedState;
            await RunPumpTestAsync(Pump5Speed);
        }

        public async Task StartPump6CwTestAsync()
        {
            ActPumpsTestState = PumpsTestState.Pump6CwTestStartedState;
            await RunPumpTestAsync(Pump6Speed);
        }

        public async Task StartPump1CcwTestAsync()
        {
            ActPumpsTestState = PumpsTestState.Pump1CcwTestStartedState;
            await RunPumpTestAsync(Pump1Speed);
        }

        public async Task StartPump2CcwTestAsync()
        {
            ActPumpsTestState = PumpsTestState.Pump2CcwTestStartedState;
            await RunPumpTestAsync(Pump2Speed);
        }

        public async Task StartPump3CcwTestAsync()
        {
            ActPumpsTestState = PumpsTestState.Pump3CcwTestStartedState;
            await RunPumpTestAsync(Pump3Speed);
        }

        public async Task StartPump4CcwTestAsync()
        {
            ActPumpsTestState = PumpsTestState.Pump4CcwTestStartedState;
            await RunPumpTestAsync(Pump4Speed);
        }

        public async Task StartPump5CcwTestAsync()
        {
            ActPumpsTestState = PumpsTestState.Pump5CcwTestStartedState;
            await RunPumpTestAsync(Pump5Speed);
        }

        public async Task StartPump6CcwTestAsync()
        {
            ActPumpsTestState = PumpsTestState.Pump6CcwTestStartedState;
            await RunPumpTestAsync(Pump6Speed);
        }

        #endregion
        #region Stop Pump 1-6 Test
        /// <summary>
        /// Stop methods send speed 0 and leave the checklist choice untouched, because their switch
        /// cases call no DeleteResult.
        /// </summary>
        public async Task StopPump1Async()
        {
            ActPumpsTestState = PumpsTestState.StopPump1StartedState;
            await RunPumpTestAsync(0);
        }

        public async Task StopPump2Async()
        {
            ActPumpsTestState = PumpsTestState.StopPump2StartedState;
            await RunPumpTestAsync(0);
        }

        public async Task StopPump3Async()
        {
            ActPumpsTestState = PumpsTestState.StopPump3StartedState;
            await RunPumpTestAsync(0);
        }

        public async Task StopPump4Async()
        {
            ActPumpsTestState = PumpsTestState.StopPump4StartedState;
            await RunPumpTestAsync(0);
        }

        public async Task StopPump5Async()
        {
            ActPumpsTestState = PumpsTestState.StopPump5StartedState;
            await RunPumpTestAsync(0);
        }

        public async Task StopPump6Async()
        {
            ActPumpsTestState = PumpsTestState.StopPump6StartedState;
            await RunPumpTestAsync(0);
        }
		#endregion

		/// <summary>
		/// Translates the started state set by the caller into a device method. Run cases also
		/// reset the pump's checklist choice to not available through DeleteResult, so every new
		/// run needs a fresh pass or fail. Cw and Ccw for one pump share an identifier and
		/// therefore one checklist item.
		/// </summary>
		private async Task RunPumpTestAsync(uint? speed = 0)
		{
			string identifier;
			// Stays Idle when the current state matches no case, for example if this is called
			// while the state is ReadyState.
			var executorMethod = InMotionMethods.Idle;
			switch (ActPumpsTestState)
			{
				case PumpsTestState.Pump1CwTestStartedState:
					identifier = "Pump1Test";
					DeleteResult(identifier);
					executorMethod = InMotionMethods.RunPump1Cw;
					break;
				case PumpsTestState.Pump2CwTestStartedState:
					identifier = "Pump2Test";
					DeleteResult(identifier);
					executorMethod = InMotionMethods.RunPump2Cw;
					break;
				case PumpsTestState.Pump3CwTestStartedState:
					identifier = "Pump3Test";
					DeleteResult(identifier);
					executorMethod = InMotionMethods.RunPump3Cw;
					break;
				case PumpsTestState.Pump4CwTestStartedState:
					identifier = "Pump4Test";
					DeleteResult(identifier);
					executorMethod = InMotionMethods.RunPump4Cw;
					break;
                case PumpsTestState.Pump5CwTestStartedState:
                    identifier = "Pump5Test";
                    DeleteResult(identifier);
                    executorMethod = InMotionMethods.RunPump5Cw;
                    break;
                case PumpsTestState.Pump6CwTestStartedState:
                    identifier = "Pump6Test";
                    DeleteResult(identifier);
                    executorMethod = InMotionMethods.RunPump6Cw;
                    break;
                case PumpsTestState.Pump1CcwTestStartedState:
					identifier = "Pump1Test";
					DeleteResult(identifier);
					executorMethod = InMotionMethods.RunPump1Ccw;
					break;
				case PumpsTestState.Pump2CcwTestStartedState:
					identifier = "Pump2Test";
					DeleteResult(identifier);
					executorMethod = InMotionMethods.RunPump2Ccw;
					break;
				case PumpsTestState.Pump3CcwTestStartedState:
					identifier = "Pump3Test";
					DeleteResult(identifier);
					executorMethod = InMotionMethods.RunPump3Ccw;
					break;
				case PumpsTestState.Pump4CcwTestStartedState:
					identifier = "Pump4Test";
					DeleteResult(identifier);
					executorMethod = InMotionMethods.RunPump4Ccw;
					break;
                case PumpsTestState.Pump5CcwTestStartedState:
                    identifier = "Pump5Test";
                    DeleteResult(identifier);
                    executorMethod = InMotionMethods.RunPump5Ccw;
                    break;
                case PumpsTestState.Pump6CcwTestStartedState:
                    identifier = "Pump6Test";
                    DeleteResult(identifier);
                    executorMethod = InMotionMethods.RunPump6Ccw;
                    break;


				case PumpsTestState.StopPump1StartedState:
					executorMethod = InMotionMethods.StopPump1;
					break;
				case PumpsTestState.StopPump2StartedState:
					executorMethod = InMotionMethods.StopPump2;
					break;
				case PumpsTestState.StopPump3StartedState:
					executorMethod = InMotionMethods.StopPump3;
					break;
				case PumpsTestState.StopPump4StartedState:
					executorMethod = InMotionMethods.StopPump4;
					break;
				case PumpsTestState.StopPump5StartedState:
					executorMethod = InMotionMethods.StopPump5;
					break;
				case PumpsTestState.StopPump6StartedState:
					executorMethod = InMotionMethods.StopPump6;
					break;
			}
			
			// Every step uses the same running state, failure state and message text, whatever
			// pump was chosen.
			await DoTestAsync(PumpsTestState.PumpTestRunningState, InMotionText.MessageFromDevice, executorMethod, PumpsTestState.PumpTestFailedState, speed);
		}
		
		/// <summary>
		/// Returns the mechanics to rest and always ends in ReadyState, whether the call succeeds
		/// or throws; Proceed and OnCancelAsync rely on it never throwing.
		/// </summary>
		public async Task ResetMechanicsAsync()
		{
			// one shot test without failure state checks
			try
			{
				// Set first so bindings show the reset while the device call runs.
				ActPumpsTestState = PumpsTestState.ResetMechanicsState;
				var errorText = InMotionText.ResetMechanics;

				// The ResetMechanics result is cast straight to InMotionError. Any exception,
				// including a failed cast or a cancellation, is swallowed. In that case the state
				// also returns to ReadyState.
				var result = await ExecuteMethod(InMotionMethods.ResetMechanics, 0);

				AddToErrorList(errorText, (InMotionError)result);
				ActPumpsTestState = PumpsTestState.ReadyState;
			}
			catch (Exception)
			{
				// this is a silent run - like a ping command - no nothing - we don't care
				ActPumpsTestState = PumpsTestState.ReadyState;
			}
		}

		/// <summary>
		/// Runs the device method on the thread pool and returns its raw result as object; callers
		/// cast it to bool, InMotionPumpResults or InMotionError according to the method. The token
		/// passed to Task.Run only prevents the start when cancellation is already requested.
		/// </summary>
		private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod, uint? speed = 0)
		{
			return await Task.Run(async () =>
			{
				// Builds a new SynchronousExecutor and a new communication object over the core
				// for every call, separate from the injected communication used during
				// initialization.
				return await new SynchronousExecutor(new InMotionCommunication(_core), inMotionMethod, CancellationTokenSource).Execute(speed);
			},CancellationTokenSource.Token);
		}

		/// <summary>
		/// For every item with a matching identifier, sets the option named not available to
		/// checked; it changes no other option. The checklist must already have been built by
		/// OnReset.
		/// </summary>
		private void DeleteResult(string testIdentifier)
		{
			foreach (var checklistItem in Checklist)
			{
				if (checklistItem.Identifier == testIdentifier)
				{
					foreach (var option in checklistItem.Options)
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
		/// Turns a non-zero device error into a five-column entry: test text, code, then message,
		/// source and detail, each replaced by "-" when empty. Code 0 adds nothing.
		/// </summary>
		private void AddToErrorList(string test, InMotionError error)
		{
			if (error.errorCode == 0)
			{
				return;
			}

			ErrorData = new InMotionTestError();

			ErrorData.ItemText1 = test;
			ErrorData.ItemText2 =  error.errorCode.ToString();
			ErrorData.ItemText2 =  error.errorCode.ToString();
			ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
			ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
			ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";
			ErrorList.Add(ErrorData);
		}

		

		/// <summary>
		/// Writes the report: software version, a results table with one row per checklist item
		/// giving its text, pump type, speed and checked option, then remarks and the device
		/// errors. It needs _instrumentInfo from OnInitializeAsync and the checklist from OnReset.
		/// </summary>
		protected override void CreateRecord()
		{
			_recordService.StartRecord(GetType().FullName);

			var formattedResult = new FormattedResult();
			formattedResult.AppendTableRow(new TableRow {Values = new[] {InMotionText.SwVersion, _instrumentInfo.softwareVersion}});


            formattedResult.AppendTitle(new Title() { Key = "Base:Results" });
			formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidth
			{
				Keys = new[]
				{
					"InMotion:Test",
					"InMotion:PumpModel",
					"InMotion:SpeedPercent",
					"InMotion:PassedFailed"
				}
			});

			foreach (var result in Checklist)
			{
				// Items without options are left out. First requires a checked option; new items
				// start with not available checked, which satisfies it.
				if (result.Options.Any())
				{
					formattedResult.AppendTableRow(new TableRowFixedEqualWidth
					{
						Values = new[] {result.TextKey, GetKeyString(int.Parse(result.Index)), GetSpeedString(result.Index), result.Options.First(option => option.IsChecked).NameKey}
                    });
                }
			}

			AppendRemarks(formattedResult);

			// The error section appears only when errors were collected. Any exception while
			// adding its rows is swallowed, and rows already added stay.
			if (ErrorList.Count > 0)
			{
                formattedResult.AppendTitle(new Title() { Key = "InMotion:DeviceErrorStatus" });
				try
				{
				    foreach (var result in ErrorList)
				    {
				        formattedResult.AppendTableRow(new TableRow
				        {
				            Values = new[]
				            {
				                result.ItemText1, $"{InMotionText.Code}: {result.ItemText2}", 
				                $"{InMotionText.Message}: {result.ItemText3}",
				                $"{InMotionText.Source}: {result.ItemText4}", $"{InMotionText.Detail}: {result.ItemText5}"
				            }
				        });
				    }
				}
				catch (Exception)
				{
				}
			}

			// The part is appended and the record finished even when the error rows stopped early.
			_recordService.AppendPart(formattedResult);
			_recordService.FinishRecord();
		}

        /// <summary>
        /// Maps a 0-based index to that slot's selected type; index 2 picks SelectedPumpType3.
        /// There is no guard, so an index outside 0 to 5 throws.
        /// </summary>
        private string GetKeyString(int index)
        {
            List<PumpTypes> pumpTypes = new List<PumpTypes>{ SelectedPumpType1,SelectedPumpType2, SelectedPumpType3, SelectedPumpType4, SelectedPumpType5, SelectedPumpType6 };
                
            return pumpTypes[index].GetKey();
        }

        /// <summary>
        /// Same slot mapping for speeds, but the index arrives as a string and any parse or range
        /// failure returns an empty string instead of throwing. Example: "4" gives Pump5Speed,
        /// which is "50" after initialization; a null speed also gives an empty string.
        /// </summary>
        private string GetSpeedString(string index)
        {
            try
            {
                List<uint?> pumpSpeed = new List<uint?> { Pump1Speed, Pump2Speed, Pump3Speed, Pump4Speed, Pump5Speed, Pump6Speed };
                return pumpSpeed[int.Parse(index)].ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Checklist parameters for the base report: each item with options gets its text, the type
        /// key and the speed joined with no separator, and the name of its checked option.
        /// </summary>
        protected override void AppendChecklistTable(FormattedResult formattedResult)
		{
			foreach (var result in Checklist)
			{
				if (result.Options.Any())
				{
						formattedResult.AppendParameter(new ChecklistWithAdditionalTextParameter
						{
							Key = result.TextKey,
							KeyAdditional = $"{GetKeyString(int.Parse(result.Index))}{GetSpeedString(result.Index)}",
							Value = result.Options.First(option => option.IsChecked).NameKey
						});
									
				}
				
			}
		}
	}
}
