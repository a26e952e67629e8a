/*
 * Runs a guided XY adjustment of the arms and rack on an InMotion device as a checklist activity.
 * One state value, ActArmRackAdjustmentState, records the current step. Proceed moves it forward,
 * and the public step, rotate and check methods pass their device command to DoFunctionAsync,
 * which turns the returned InMotionError into an end state or an error state and logs nonzero
 * codes in ErrorList. Every device call goes through ExecuteMethod on a worker thread.
 * Initialization reads arm availability, the function board flag and the instrument info, and
 * CreateRecord later uses that info, the checklist and ErrorList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using inMotionService;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.ArmRack
{
    /// <summary>
    /// Moves between ArmRackAdjustmentState values and publishes each change with
    /// RaisePropertyChanged, so bound views can follow the current step.
    /// </summary>
    public class ArmRackAdjustmentActivity : InMotionChecklistBaseActivity
    {
        #region fields

        private readonly ICore _core;

        /// <summary>
        /// Starts in ReadyState, so the first Proceed call starts the XY adjustment.
        /// </summary>
        private ArmRackAdjustmentState _actArmRackAdjustmentState = ArmRackAdjustmentState.ReadyState;

        public ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
        public ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();
        /// <summary>
        /// Holds the entry AddToErrorList built most recently; ErrorList holds every entry.
        /// </summary>
        private IInMotionTestError ErrorData;
        private IRecordService _recordService;
        // common values
        private ChecklistItem[] _items;
        private readonly IInMotionCommunication _inMotionCommunication;
        private bool _hasArmA;
        private bool _hasArmB;
        private InMotionInstrumentInfo _instrumentInfo;
        private string _deviceMessage;

        #endregion

        #region Constructor

        /// <summary>
        /// The base activity starts in ChecklistActivityState.Started and gets the same record
        /// service that is kept here for CreateRecord.
        /// </summary>
        public ArmRackAdjustmentActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication)
            : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            _recordService = recordService;
        }

        #endregion

        #region common

        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            // Builds new option objects on each read, so checks set on one returned set do not
            // show up in another.
            get { return CreateOptions(); }
        }

        public override string Name
        {
            get { return InMotionText.ArmRackAdjustmentTitle; }
        }

        public override IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }

        private static IChecklistItemOption[] CreateOptions()
        {
            // NA is pre-checked, so a test counts as not available until the user picks Pass or
            // Fail.
            return new[]
            {
                new ChecklistItemOption{Name=Text.ChecklistResultPass,RelatedResult=ExecutorResult.Passed},
                new ChecklistItemOption{Name=Text.ChecklistResultFail,RelatedResult=ExecutorResult.Failed},
                new ChecklistItemOption{Name=Text.NA,RelatedResult=ExecutorResult.NotAvailable, IsChecked =true}
            };
        }

        public string DeviceMessage
        {
            get { return _deviceMessage; }
            set
            {
                _deviceMessage = value;
                RaisePropertyChanged(nameof(DeviceMessage));
            }
        }

        public bool HasArmA
        {
            get { return _hasArmA; }
            private set
            {
                _hasArmA = value;
                RaisePropertyChanged(nameof(HasArmA));
            }
        }

        public bool HasArmB
        {
            get { return _hasArmB; }
            private set
            {
                _hasArmB = value;
                RaisePropertyChanged(nameof(HasArmB));
            }
        }

        public bool IsKfDevice { get; private set; }

        public ArmRackAdjustmentState ActArmRackAdjustmentState
		{ 
			get { return _actArmRackAdjustmentState; }
			private set
			{ 
				_actArmRackAdjustmentState = value;
				RaisePropertyChanged(nameof(ActArmRackAdjustmentState));
			}
		}

        /// <summary>
        /// Picks the action from the current state. From ReadyState it starts the adjustment
        /// (DoAdjustStepState on success), from DoAdjustStepState it saves (TestAdjustmentState on
        /// success), and from MovingRackDoneState it returns to ReadyState. In any other state it
        /// resets the mechanics and finishes the activity.
        /// </summary>
        public async Task Proceed()
		{
			if (ActArmRackAdjustmentState == ArmRackAdjustmentState.ReadyState)
			{
				await StartXyAdjustmentAsync();
			}
            else
            if (ActArmRackAdjustmentState == ArmRackAdjustmentState.DoAdjustStepState)
			{
				await SaveXyAdjustmentAsync();
			}
            else
            if (ActArmRackAdjustmentState == ArmRackAdjustmentState.MovingRackDoneState)
			{
				ActArmRackAdjustmentState = ArmRackAdjustmentState.ReadyState;
			}
            else
            {
                // The mechanics are reset before the activity is marked Finished and Finish runs.
                await ResetMechanicsAsync();
				State = ChecklistActivityState.Finished;
                await Finish();
            }
        }

        protected override void OnReset()
        {
            // The identifiers OppositePosTest and LastPosTest are the keys that
            // CheckOppositeBeakerPositionAsync and CheckLastBeakerPositionAsync pass to
            // DeleteResult.
            _items = new List<ChecklistItem>
            {
                new ChecklistItem("Opposit", "OppositePosTest", "InMotion:OppositePositionTestResult", CreateOptions(), true),
                new ChecklistItem("LastPos", "LastPosTest", "InMotion:LastPositionTestResult", CreateOptions(), true)
            }.ToArray();

            base.OnReset();
        }

        /// <summary>
        /// Rebuilds the checklist by position. Each existing item keeps its identifier and options,
        /// gets an empty first argument and the matching result name, and is enabled by the flag at
        /// the same index. For example, { false, true } disables the opposite-position item and
        /// enables the last-position item.
        /// </summary>
        private void RefreshList(Collection<bool> isEnabled)
        {
            var keys = new Collection<string> {"OppositTest", "LastPosTest" };
            Collection<string> checklistItemName = new Collection<string>
                {
                    "InMotion:OppositePositionTestResult",
                    "InMotion:LastPositionTestResult"
                };

            var items = new List<ChecklistItem>();
            // Returns with no change unless exactly two flags are given, one for each result name.
            if (keys.Count != isEnabled.Count) return;
            foreach (var c in Checklist.Select((value, i) => new { i, value }))
            {
                var identifier = c.value.Identifier;
                var u = c.i;
                items.Add(new ChecklistItem("", identifier, checklistItemName[u], c.value.Options, isEnabled[u]));
            }
            _items = items.ToArray();
            base.OnActivateAsync(CancellationTokenSource.Token);
            RaisePropertyChanged(nameof(Checklist));
            // Calls the base reset directly rather than this class's OnReset, which would replace
            // the rebuilt items with the two defaults.
            base.OnReset();
        }

        #endregion

        #region Checklist states

        /// <summary>
        /// The mechanics are reset before the base cancel logic runs.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            await ResetMechanicsAsync();
			await base.OnCancelAsync();
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Both towers are queried, and the HasArmA and HasArmB flags raise property
                // changes for the view.
                HasArmA = await _inMotionCommunication.IsArmAvailable(CancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA);
                HasArmB = await _inMotionCommunication.IsArmAvailable(CancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB);
                // IsKfDevice decides whether StartXyAdjustmentAsync sends a beep.
                IsKfDevice = await _inMotionCommunication.HasKfFunctionBoardAsync(cancellationToken);
                // CreateRecord reads the software version from this info, so initialization must
                // run before a record is created.
                _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);

				await base.OnInitializeAsync(cancellationToken);
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Activation needs a connected core and throws ConnectionRequiredException otherwise.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            await base.OnActivateAsync(cancellationToken);
        }
		#endregion

		#region call inMotion functionality

		/// <summary>
		/// Sets the in-progress state first and then runs the device method. A zero errorCode leads
		/// to endState. A nonzero code leads to errorState, puts the message and detail into
		/// DeviceMessage and adds an ErrorList entry. For example, a save that returns code 5 ends
		/// in SaveXyAdjustmentFailedState. Methods outside the two groups return and leave the
		/// in-progress state in place.
		/// </summary>
		private async Task DoFunctionAsync(ArmRackAdjustmentState state, string errorText, InMotionMethods method, ArmRackAdjustmentState errorState, ArmRackAdjustmentState endState)
        {
            ActArmRackAdjustmentState = state;
			if (method == InMotionMethods.StartXyAdjustment)
			{
                // Before starting, the rack type is read. If it is Type_AdjTopRack, the state
                // becomes MountRackState and no start command is sent. A failure while reading the
                // rack type ends the call back in ReadyState, so the start can be tried again.
                try
                {
                    var rackType = await ExecuteMethod(InMotionMethods.GetRackType);
                    // A rack type of None sets MountRackState and returns before the start command
                    // is sent.
                    if ((EModernTimes_RackType)rackType == EModernTimes_RackType.eModernTimes_RackType_None)
                    {
                        ActArmRackAdjustmentState = ArmRackAdjustmentState.MountRackState;
                        return;
                    }
				}
                catch (Exception)
                {
                    ActArmRackAdjustmentState = ArmRackAdjustmentState.ReadyState;
                    return;
                }
				
			}
			InMotionError methodResult;
			switch (method)
			{
				case InMotionMethods.StartXyAdjustment:
				case InMotionMethods.SaveXyAdjustment:
				case InMotionMethods.ResetXyAdjustment:
                case InMotionMethods.CheckOppositeBeakerPosition:
				case InMotionMethods.CheckLastBeakerPosition:
				{
					try
					{
						// Start, save, reset and the beaker checks return an InMotionError
						// directly. The cast would throw for any other result type, and that
						// exception ends the call.
						methodResult = (InMotionError)await ExecuteMethod(method);
						if (method == InMotionMethods.SaveXyAdjustment)
						{
							// short pause on saving
							await Task.Delay(1000);
						}
					}						
					catch (Exception)
					{
						// Returns without changing the state again, so it stays at the in-progress
						// value set at the top of the method.
						return;
					}
				}
                    break;
                case InMotionMethods.ArmAAdjustmentStepIn:
                case InMotionMethods.ArmAAdjustmentStepOut:
                case InMotionMethods.ArmBAdjustmentStepIn:
                case InMotionMethods.ArmBAdjustmentStepOut:
				case InMotionMethods.RotateRackCw:
				case InMotionMethods.RotateRackCcw:
					{
						try
						{
							// Arm steps and rack turns return FinalInspectionMotorAdjustmentResults,
							// and only its error field is used here.
							var detailResult = (FinalInspectionMotorAdjustmentResults)await ExecuteMethod(method);
							methodResult = detailResult.error;
						}
						catch (Exception)
						{
                            // exit
							ActArmRackAdjustmentState = ArmRackAdjustmentState.ReadyState;
							return;
						}
					}
					break;
				// Any other method gets no result to map, so the call stops here.
				default:
					return;
			}
            // AddToErrorList ignores a zero code, so it only records failures.
            AddToErrorList(errorText, methodResult);
            if (methodResult.errorCode == 0)
			{
				ActArmRackAdjustmentState = endState;
			}
			else
			{
				DeviceMessage = methodResult.errorMessage + " " + methodResult.errorDetail;
				ActArmRackAdjustmentState = errorState;
			}

			// Reaching one of the wait-result states enables only the checklist item for the check
			// that just ran.
			if (ActArmRackAdjustmentState == ArmRackAdjustmentState.CheckLastBeakerPositionWaitResultState)
			{
				// LastPos can test
				RefreshList(new Collection<bool> { false, true });
			}

			if (ActArmRackAdjustmentState == ArmRackAdjustmentState.CheckOppositeBeakerPositionWaitResultState)
			{
				// OppositePos can test
				RefreshList(new Collection<bool> { true, false });
			}
        }

        /// <summary>
        /// Picking an option while a beaker check waits for its result moves the state to
        /// TestAdjustmentState. After that, DoFunctionAsync has to run again to re-enter a wait
        /// state.
        /// </summary>
        protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
			if (ActArmRackAdjustmentState == ArmRackAdjustmentState.CheckLastBeakerPositionWaitResultState || ActArmRackAdjustmentState == ArmRackAdjustmentState.CheckOppositeBeakerPositionWaitResultState)
			{
				ActArmRackAdjustmentState = ArmRackAdjustmentState.TestAdjustmentState;
			}
            base.Item_PropertyChanged(sender, e);
        }

        private async Task StartXyAdjustmentAsync()
        {
            await DoFunctionAsync(ArmRackAdjustmentState.StartXyAdjustmentState, "",
                InMotionMethods.StartXyAdjustment, ArmRackAdjustmentState.StartXyAdjustmentFailedState, ArmRackAdjustmentState.DoAdjustStepState);
            // The beep runs after the adjustment call, whatever its outcome, but only when the
            // device has no KF function board.
            if (!IsKfDevice)
			{
				await ExecuteMethod(InMotionMethods.Beep);
			}
		}

        private async Task SaveXyAdjustmentAsync()
        {
            await DoFunctionAsync(ArmRackAdjustmentState.SaveXyAdjustmentState, "",
                InMotionMethods.SaveXyAdjustment, ArmRackAdjustmentState.SaveXyAdjustmentFailedState, ArmRackAdjustmentState.TestAdjustmentState);
        }

        public async Task CheckOppositeBeakerPositionAsync()
		{
			// The earlier result is set back to NA before the check runs, so a stale Pass or Fail
			// does not stay on the item.
			DeleteResult("OppositePosTest");
            await DoFunctionAsync(ArmRackAdjustmentState.CheckOppositeBeakerPosition, "",
                InMotionMethods.CheckOppositeBeakerPosition, ArmRackAdjustmentState.CheckOppositeBeakerPositionFailedState, ArmRackAdjustmentState.CheckOppositeBeakerPositionWaitResultState);
			await ExecuteMethod(InMotionMethods.Beep);
		}

        public async Task CheckLastBeakerPositionAsync()
        {
			DeleteResult("LastPosTest");
            await DoFunctionAsync(ArmRackAdjustmentState.CheckLastBeakerPosition, "",
                InMotionMethods.CheckLastBeakerPosition, ArmRackAdjustmentState.CheckLastBeakerPositionFailedState, ArmRackAdjustmentState.CheckLastBeakerPositionWaitResultState);
			await ExecuteMethod(InMotionMethods.Beep);
		}

		/// <summary>
		/// Every arm step and rack rotation ends in DoAdjustStepState on success, so Proceed then
		/// saves the adjustment.
		/// </summary>
		public async Task ArmAAdjustmentStepIn()
		{
			await DoFunctionAsync(ArmRackAdjustmentState.MoveDeviceState, "",
				InMotionMethods.ArmAAdjustmentStepIn, ArmRackAdjustmentState.MoveDeviceFailedSate, ArmRackAdjustmentState.DoAdjustStepState);
		}
		public async Task ArmBAdjustmentStepIn()
        {
            await DoFunctionAsync(ArmRackAdjustmentState.MoveDeviceState, "",
                InMotionMethods.ArmBAdjustmentStepIn, ArmRackAdjustmentState.MoveDeviceFailedSate, ArmRackAdjustmentState.DoAdjustStepState);
        }
        public async Task ArmAAdjustmentStepOut()
        {
            await DoFunctionAsync(ArmRackAdjustmentState.MoveDeviceState, "",
                InMotionMethods.ArmAAdjustmentStepOut, ArmRackAdjustmentState.MoveDeviceFailedSate, ArmRackAdjustmentState.DoAdjustStepState);
        }
        public async Task ArmBAdjustmentStepOut()
        {
            await DoFunctionAsync(ArmRackAdjustmentState.MoveDeviceState, "",
                InMotionMethods.ArmBAdjustmentStepOut, ArmRackAdjustmentState.MoveDeviceFailedSate, ArmRackAdjustmentState.DoAdjustStepState);
        }
        public async Task RotateRackCw()
        {
            await DoFunctionAsync(ArmRackAdjustmentState.MoveDeviceState, "",
                InMotionMethods.RotateRackCw, ArmRackAdjustmentState.MoveDeviceFailedSate, ArmRackAdjustmentState.DoAdjustStepState);
        }
        public async Task RotateRackCcw()
        {
            await DoFunctionAsync(ArmRackAdjustmentState.MoveDeviceState, "",
                InMotionMethods.RotateRackCcw, ArmRackAdjustmentState.MoveDeviceFailedSate, ArmRackAdjustmentState.DoAdjustStepState);
        }


        /// <summary>
        /// Puts the state at ResetMechanicsState while the command runs and at ReadyState
        /// afterwards. Any exception is swallowed, and the state then stays at ResetMechanicsState.
        /// </summary>
        public async Task ResetMechanicsAsync()
        {
            try
            {
                ActArmRackAdjustmentState = ArmRackAdjustmentState.ResetMechanicsState;
                string errorText = InMotionText.ResetMechanics;
				var methodResult = (InMotionError)await ExecuteMethod(InMotionMethods.ResetMechanics);
                AddToErrorList(errorText, methodResult);
                ActArmRackAdjustmentState = ArmRackAdjustmentState.ReadyState;
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// On success the state returns to ReadyState. A failure code leads to
		/// ResetXyAdjustmentFailedSate.
		/// </summary>
		public async Task ResetXyAdjustmentAsync()
		{
			try
			{
				await DoFunctionAsync(ArmRackAdjustmentState.ResetXyAdjustmentSate, "",
					InMotionMethods.ResetXyAdjustment, ArmRackAdjustmentState.ResetXyAdjustmentFailedSate, ArmRackAdjustmentState.ReadyState);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Runs a new SynchronousExecutor for the given method on the thread pool and returns its
		/// raw result. Callers cast that result to the type their method returns. Cancelling the
		/// shared source cancels both the task and the executor.
		/// </summary>
		private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
		{
			return await Task.Run(async () =>
			{
				var executor = new SynchronousExecutor(_inMotionCommunication, inMotionMethod, CancellationTokenSource);
				var result = await executor.Execute(0);
				return result;
			}, CancellationTokenSource.Token);
		}
		
		/// <summary>
		/// Only the option named NA is checked here; the other options of the item are left as they
		/// are.
		/// </summary>
		private void DeleteResult(
			string testIdentifier)
		{
			// delete (set to NA) Result of actual test
			foreach (var item in Checklist)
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
		/// Codes of zero are skipped. Empty message, source and detail strings are stored as "-" so
		/// the record table has no blank cells.
		/// </summary>
		private void AddToErrorList(string test, InMotionError error)
		{
			if (error.errorCode == 0)
			{
				return;
			}
			ErrorData = new InMotionTestError();
			ErrorData.ItemText1 = test;
			ErrorData.ItemText2 = error.errorCode.ToString();
			ErrorData.ItemText2 = error.errorCode.ToString();
			ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
			ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
			ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail: "-";
			ErrorList.Add(ErrorData);
		}

		/// <summary>
		/// Writes the software version, the results title, the checklist table and the remarks,
		/// followed by a device error table only when ErrorList has entries, inside one StartRecord
		/// and FinishRecord pair.
		/// </summary>
		protected override void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);

            var data = new FormattedResult();
            data.AppendTableRow(new TableRow { Values = new[] { InMotionText.SwVersion, _instrumentInfo.softwareVersion } });
            data.AppendTitle(new Title { Key = "Base:Results" });

            AppendChecklistTable(data);
            AppendRemarks(data);

            // Each error row shows the test text followed by labelled code, message, source and
            // detail values.
            if (ErrorList.Count > 0)
            {
                data.AppendTitle(new Title { Key = "InMotion:DeviceErrorStatus" });
                try
                {
                    foreach (var list in ErrorList)
                    {
                        data.AppendTableRow(new TableRow
                        {
                            Values = new[]
                            {
                                list.ItemText1,
                                InMotionText.Code + ": " + list.ItemText2,
                                InMotionText.Message +": "+ list.ItemText3,
                                InMotionText.Source+ ": "+ list.ItemText4,
                                InMotionText.Detail + ": "+ list.ItemText5
                            }
                        });
                    }
                }
                catch (Exception)
                {
                }
            }

            _recordService.AppendPart(data);
            _recordService.FinishRecord();

            // The customer report entry is added after the record is finished.
            CreateCustomerReportEntry();
        }

        #endregion
    }
}
