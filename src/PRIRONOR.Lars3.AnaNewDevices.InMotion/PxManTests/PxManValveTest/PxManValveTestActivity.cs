/*
 * Drives a manual check of the eight PX valves: the operator opens and closes each valve through
 * IInMotionCommunication, and after every command the activity reads back all valve states and
 * publishes them as eight bindable bool properties. The operator records a pass, fail or N/A
 * verdict per valve in the checklist built by OnReset. Activation needs a connected core.
 * Initialization waits one second, reads the valve states and fetches the instrument info that
 * CreateRecord later writes as the software version. Proceeding and cancelling both run a
 * mechanics reset, whose nonzero error codes collect in ErrorList and are written to the record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManValveTest
{
    /// <summary>
    /// Represents the InMotion valve test.
    /// </summary>
    public class PxManValveTestActivity : InMotionChecklistBaseActivity
    {
        #region fields
        private readonly ICore _core;
        /// <summary>
        /// Holds only the entry last built by AddToErrorList; the collected entries live in
        /// ErrorList.
        /// </summary>
        private IInMotionTestError ErrorData;
        /// <summary>
        /// Built by OnReset; until the first reset it is null, so Checklist returns null.
        /// </summary>
        private ChecklistItem[] _items;
        private readonly IRecordService _recordService;
        /// <summary>
        /// Set in OnInitializeAsync and dereferenced by CreateRecord for the software version row,
        /// so the record must not be created before initialization has completed.
        /// </summary>
        private InMotionInstrumentInfo _instrumentInfo;
        private readonly IInMotionCommunication _inMotionCommunication;

        private bool valveStatusSample1 = false;
        private bool valveStatusSample2 = false;
        private bool valveStatusWaste = false;
        private bool valveStatusRinse1 = false;
        private bool valveStatusRinse2 = false;
        private bool valveStatusRinse3 = false;
        private bool valveStatusDry = false;
        private bool valveStatusRinseDry = false;
        private string _deviceMessage;
        #endregion fields

        #region constructor

        /// <summary>
        ///     Initialize instance with member
        /// </summary>
        /// <param name="recordService"></param>
        /// <param name="core"></param>
        /// <param name="inMotionCommunication"></param>
        public PxManValveTestActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication)
            : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            // Kept here for CreateRecord as well as being passed to the base constructor.
            _recordService = recordService;
        }

        #endregion constructor

        #region properties

        /// <summary>
        /// Both collections are readonly instances, so bindings and the view model can hold the
        /// same collection for the activity's lifetime.
        /// </summary>
        public readonly ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
        public readonly ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();
        /// <summary>
        /// Starts in ReadyState; ResetMechanicsAsync switches it to ResetMechanicsState for the
        /// duration of a reset, which IsGridVisibleConverter turns into Collapsed.
        /// </summary>
        private PxManValveState _actPxManValveState = PxManValveState.ReadyState;

        /// <summary>
        /// Replaced wholesale on each CheckValveStatus call by the dictionary returned from
        /// GetPxAllValveStates.
        /// </summary>
        private Dictionary<EInMotionPXValve, bool> _valveStates = new Dictionary<EInMotionPXValve, bool>();

        /// <summary>
        /// Each read builds a new option array through CreateOptions.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return CreateOptions(); }
        }


        public override string Name
        {
            get { return InMotionText.PxManualValveTestsTitle; }
        }

        public override IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }

        /// <summary>
        /// Three options in the order pass, fail, not available, with not available preselected; a
        /// fresh array on each call gives every checklist item its own option objects.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new[]
            {
                new ChecklistItemOption {Name = Balance.Properties.Text.ChecklistResultPass, RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = Balance.Properties.Text.ChecklistResultFail, RelatedResult = ExecutorResult.Failed},
                new ChecklistItemOption {Name = Balance.Properties.Text.NA, RelatedResult = ExecutorResult.NotAvailable, IsChecked = true},
            };
        }

        /// <summary>
        /// The eight ValveStatus properties are written only by CheckValveStatus, and each write
        /// raises PropertyChanged even when the value is unchanged.
        /// </summary>
        public bool ValveStatusSample1

        {
            get { return valveStatusSample1; }
            private set
            {
                valveStatusSample1 = value;
                RaisePropertyChanged("ValveStatusSample1");
            }
        }

        public bool ValveStatusSample2

        {
            get { return valveStatusSample2; }
            private set
            {
                valveStatusSample2 = value;
                RaisePropertyChanged("ValveStatusSample2");
            }
        }

        public bool ValveStatusWaste

        {
            get { return valveStatusWaste; }
            private set
            {
                valveStatusWaste = value;
                RaisePropertyChanged("ValveStatusWaste");
            }
        }

        public bool ValveStatusRinse1

        {
            get { return valveStatusRinse1; }
            private set
            {
                valveStatusRinse1 = value;
                RaisePropertyChanged("ValveStatusRinse1");
            }
        }

        public bool ValveStatusRinse2

        {
            get { return valveStatusRinse2; }
            private set
            {
                valveStatusRinse2 = value;
                RaisePropertyChanged("ValveStatusRinse2");
            }
        }

        public bool ValveStatusRinse3

        {
            get { return valveStatusRinse3; }
            private set
            {
                valveStatusRinse3 = value;
                RaisePropertyChanged("ValveStatusRinse3");
            }
        }

        public bool ValveStatusDry

        {
            get { return valveStatusDry; }
            private set
            {
                valveStatusDry = value;
                RaisePropertyChanged("ValveStatusDry");
            }
        }

        public bool ValveStatusRinseDry

        {
            get { return valveStatusRinseDry; }
            private set
            {
                valveStatusRinseDry = value;
                RaisePropertyChanged("ValveStatusRinseDry");
            }
        }

        public String DeviceMessage
        {
            get { return _deviceMessage; }
            set
            {
                _deviceMessage = value;
                RaisePropertyChanged(nameof(DeviceMessage));
            }
        }

        public PxManValveState ActPxManValveState
        {
            get
            {
                return _actPxManValveState;
            }
            set
            {
                _actPxManValveState = value;
                RaisePropertyChanged(nameof(ActPxManValveState));
            }
        }

        #endregion properties

        #region public async Methods

        /// <summary>
        /// Marks the activity ReadyToFinish before resetting the mechanics, then finishes; because
        /// ResetMechanicsAsync catches its own exceptions, Finish runs even if the reset failed.
        /// </summary>
        public async Task Proceed()
        {
            State = ChecklistActivityState.ReadyToFinish;
            await ResetMechanicsAsync();
            await Finish();
        }

        #endregion public async Methods

        #region protected async Overrides

        protected override void OnReset()
        {
            // Eight items, one per valve, in the same order as the ValveStatus properties; each
            // gets its own option set with N/A checked, so a valve the operator leaves untouched
            // stays N/A.
            var checklistItems = new List<ChecklistItem>
            {
                new ChecklistItem("", "Sample1ValveCheck", "InMotion:Sample1ValveCheckIfYouCanNotifyTheValveActivity", CreateOptions(), true, null),
                new ChecklistItem("", "Sample2ValveCheck", "InMotion:Sample2ValveCheckIfYouCanNotifyTheValveActivity", CreateOptions(), true, null),
                new ChecklistItem("", "WasteValveCheck", "InMotion:WasteValveCheckIfYouCanNotifyTheValveActivity", CreateOptions(), true, null),
                new ChecklistItem("", ":Rinse1ValveCheck", "InMotion:Rinse1ValveCheckIfYouCanNotifyTheValveActivity", CreateOptions(), true, null),
                new ChecklistItem("", ":Rinse2ValveCheck", "InMotion:Rinse2ValveCheckIfYouCanNotifyTheValveActivity", CreateOptions(), true, null),
                new ChecklistItem("", ":Rinse3ValveCheck", "InMotion:Rinse3ValveCheckIfYouCanNotifyTheValveActivity", CreateOptions(), true, null),
                new ChecklistItem("", "DryValveCheck", "InMotion:DryValveCheckIfYouCanNotifyTheValveActivity", CreateOptions(), true, null),
                new ChecklistItem("", "RinseDryValveCheck", "InMotion:RinseDryValveCheckIfYouCanNotifyTheValveActivity", CreateOptions(), true, null),
            };

            // make array from item list
            _items = checklistItems.ToArray();

            base.OnReset();
        }

        /// <summary>
        /// Resets the mechanics first; any reset failure is caught inside ResetMechanicsAsync, so
        /// the base cancellation still runs.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            await ResetMechanicsAsync();
            await base.OnCancelAsync();
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Fixed one-second pause before the first status query; cancelling the token during it
            // throws and skips the rest of initialization.
            await Task.Delay(1000, cancellationToken);
            // CheckValveStatus rethrows any failure, which aborts initialization before the
            // instrument info is read.
            await CheckValveStatus();
            _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Refuses activation with ConnectionRequiredException unless the core is Connected;
            // the base activation does not run in that case.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            await base.OnActivateAsync(cancellationToken);
        }

        #endregion protected async Overrides

        /// <summary>
        /// Each Open and Close method sends one valve command with the activity's cancellation
        /// token and then re-reads all eight valve states. A failed command throws before the
        /// refresh, leaving the ValveStatus properties at their last values.
        /// </summary>
        public async Task OpenSampleValve1Async()
        {
            await _inMotionCommunication.OpenPXValve(EInMotionPXValve.eInMotionPXValve_Sample1, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task OpenSampleValve2Async()
        {
            await _inMotionCommunication.OpenPXValve(EInMotionPXValve.eInMotionPXValve_Sample2, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task OpenWasteValveAsync()
        {
            await _inMotionCommunication.OpenPXValve(EInMotionPXValve.eInMotionPXValve_Waste, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task OpenRinseValve1Async()
        {
            await _inMotionCommunication.OpenPXValve(EInMotionPXValve.eInMotionPXValve_Rinse1, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task OpenRinseValve2Async()
        {
            await _inMotionCommunication.OpenPXValve(EInMotionPXValve.eInMotionPXValve_Rinse2, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task OpenRinseValve3Async()
        {
            await _inMotionCommunication.OpenPXValve(EInMotionPXValve.eInMotionPXValve_Rinse3, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task OpenDryValveAsync()
        {
            await _inMotionCommunication.OpenPXValve(EInMotionPXValve.eInMotionPXValve_Dry, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task OpenRinseDryValveAsync()
        {
            await _inMotionCommunication.OpenPXValve(EInMotionPXValve.eInMotionPXValve_RinseDry, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        /// <summary>
        /// The Close methods mirror the Open methods, calling ClosePXValve with the same valve
        /// identifiers.
        /// </summary>
        public async Task CloseSampleValve1Async()
        {
            await _inMotionCommunication.ClosePXValve(EInMotionPXValve.eInMotionPXValve_Sample1, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task CloseSampleValve2Async()
        {
            await _inMotionCommunication.ClosePXValve(EInMotionPXValve.eInMotionPXValve_Sample2, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task CloseWasteValveAsync()
        {
            await _inMotionCommunication.ClosePXValve(EInMotionPXValve.eInMotionPXValve_Waste, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task CloseRinseValve1Async()
        {
            await _inMotionCommunication.ClosePXValve(EInMotionPXValve.eInMotionPXValve_Rinse1, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task CloseRinseValve2Async()
        {
            await _inMotionCommunication.ClosePXValve(EInMotionPXValve.eInMotionPXValve_Rinse2, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task CloseRinseValve3Async()
        {
            await _inMotionCommunication.ClosePXValve(EInMotionPXValve.eInMotionPXValve_Rinse3, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task CloseDryValveAsync()
        {
            await _inMotionCommunication.ClosePXValve(EInMotionPXValve.eInMotionPXValve_Dry, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        public async Task CloseRinseDryValveAsync()
        {
            await _inMotionCommunication.ClosePXValve(EInMotionPXValve.eInMotionPXValve_RinseDry, CancellationTokenSource.Token);
            await CheckValveStatus();
        }

        /// <summary>
        /// Swallows every exception, so a failed reset returns the state to ReadyState and the
        /// caller continues as if it had succeeded.
        /// </summary>
        public async Task ResetMechanicsAsync()
        {
            try
            {
                // Set first so that bindings see ResetMechanicsState while the device command
                // runs.
                ActPxManValveState = PxManValveState.ResetMechanicsState;
                var testName = InMotionText.ResetMechanics;
                // ExecuteMethod returns object; the cast expects the executor to yield an
                // InMotionError for ResetMechanics, and any other type throws into the catch
                // below.
                var error = (InMotionError)await ExecuteMethod(BaseClasses.Executor.InMotionMethods.ResetMechanics);
                // Adds an entry only for a nonzero code; the valve states are refreshed afterwards
                // either way.
                AddToErrorList(testName, error);
                await CheckValveStatus();
                ActPxManValveState = PxManValveState.ReadyState;
            }
            catch (Exception)
            {
                ActPxManValveState = PxManValveState.ReadyState;
            }
        }

        #region private Methods
        /// <summary>
        /// Assigns by position in the returned dictionary's Values, so entries 0 to 7 must come in
        /// the order Sample1, Sample2, Waste, Rinse1, Rinse2, Rinse3, Dry, RinseDry. With fewer
        /// than eight entries ElementAt throws, and the exception is written to the console and
        /// rethrown. Properties assigned before the throw keep their new values.
        /// </summary>
        private async Task CheckValveStatus()
        {
            try
            {
                _valveStates = await _inMotionCommunication.GetPxAllValveStates(CancellationTokenSource.Token);
                ValveStatusSample1 = _valveStates.Values.ElementAt(0);
                ValveStatusSample2 = _valveStates.Values.ElementAt(1);
                ValveStatusWaste = _valveStates.Values.ElementAt(2);
                ValveStatusRinse1 = _valveStates.Values.ElementAt(3);
                ValveStatusRinse2 = _valveStates.Values.ElementAt(4);
                ValveStatusRinse3 = _valveStates.Values.ElementAt(5);
                ValveStatusDry = _valveStates.Values.ElementAt(6);
                ValveStatusRinseDry = _valveStates.Values.ElementAt(7);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Runs a SynchronousExecutor on the thread pool with a new InMotionCommunication over
        /// _core rather than the injected _inMotionCommunication, sharing the activity's
        /// CancellationTokenSource; speed defaults to 0 and is passed to Execute unchanged.
        /// </summary>
        private async Task<Object> ExecuteMethod(BaseClasses.Executor.InMotionMethods inMotionMethod, uint? speed = 0)
        {
            return await Task.Run(async () =>
                await new SynchronousExecutor(new InMotionCommunication(_core), inMotionMethod, CancellationTokenSource).Execute(speed), CancellationTokenSource.Token);
        }

        /// <summary>
        /// A zero error code means no error and adds nothing. Otherwise one entry is built: the
        /// test name, the code, then the message, source and detail, with empty strings shown as
        /// "-". For example, code 12 with an empty source gives ItemText4 "-".
        /// </summary>
        private void AddToErrorList(String test, InMotionError error)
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
            ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";
            ErrorList.Add(ErrorData);
        }
        #endregion private Methods


        protected override void CreateRecord()
        {
            // The record is keyed by this type's full name. The table rows follow in this order:
            // software version, results title, checklist results, remarks, then the device error
            // section only when ErrorList has entries.
            _recordService.StartRecord(this.GetType().FullName);


            // create new table
            var table = new FormattedResult();
            table.AppendTableRow(new TableRow { Values = new[] { InMotionText.SwVersion, _instrumentInfo.softwareVersion } });
            table.AppendTitle(new Title { Key = "Base:Results" });

            // create table with all checklist results
            this.AppendChecklistTable(table);
            this.AppendRemarks(table);
            if (ErrorList.Count > 0)
            {

                table.AppendTitle(new Title { Key = "InMotion:DeviceErrorStatus" });
                // A failure while appending error rows is ignored and keeps the rows added so far.
                try
                {
                    foreach (var row in ErrorList)
                    {
                        table.AppendTableRow(new TableRow { Values = new[] { row.ItemText1, InMotionText.Code + ": " + row.ItemText2, InMotionText.Message + ": " + row.ItemText3, InMotionText.Source + ": " + row.ItemText4, InMotionText.Detail + ": " + row.ItemText5 } });
                    }
                }
                catch (Exception)
                {

                }
            }
            // Appended and finished even if the error rows were cut short; the customer report
            // entry is created only after FinishRecord.
            _recordService.AppendPart(table);
            _recordService.FinishRecord(null);
            this.CreateCustomerReportEntry();
        }
    }
}
