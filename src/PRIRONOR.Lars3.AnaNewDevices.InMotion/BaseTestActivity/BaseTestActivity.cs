/*
 * Runs a checklist of basic instrument checks (LED/buzzer status, USB, power supply and, on PX Pro
 * or PX Max models, barcode) and writes the outcome into a report record. A Start*Async method
 * resets one checklist item to N/A and sets a "started" state. Proceed then reads that state, runs
 * the matching Run*Async test and moves ActBaseTestState on to ready or failed. Each test runs an
 * instrument method through ExecuteMethod, logs any nonzero error in ErrorList and ticks Pass or
 * Fail on its item. CreateRecord later reads _instrumentInfo from activation, the checklist,
 * ErrorList and PowerSupplyTestResults.
 */
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel; 
using inMotionService;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseTestActivity
{
    public class BaseTestActivity : InMotionChecklistBaseActivity
    {
        #region private properties
        /// <summary>
        /// Current step of the test flow; Proceed dispatches on it, and any checklist item change
        /// while it is LedBuzzerTestSelectResultState returns it to ReadyState.
        /// </summary>
        private BaseTestState _actBaseTestState;
        private IRecordService _recordService;
        /// <summary>
        /// Scratch reference reassigned to a fresh InMotionTestError in each AddToErrorList call,
        /// so entries already in ErrorList are not changed by later errors.
        /// </summary>
        private IInMotionTestError ErrorData;
        #region services
        /// <summary>
        /// Filled by OnActivateAsync; CreateRecord reads softwareVersion from it, so a record made
        /// before activation would find it null.
        /// </summary>
        private InMotionInstrumentInfo _instrumentInfo;
        
        private readonly IInMotionCommunication _inMotionCommunication;
        #endregion
        /// <summary>
        /// Built by OnReset and possibly shortened by OnActivateAsync; exposed as Checklist and
        /// searched by identifier in SetResult and DeleteResult.
        /// </summary>
        private ChecklistItem[] _items;
        private ICore _core;
        private string _deviceMessage;

        #region administration
        /// <summary>
        /// Builds a new option set on every call with N/A preselected, so each checklist item owns
        /// its own options and checking one item's option leaves the others untouched.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new[]
            {
                new ChecklistItemOption {Name = Text.ChecklistResultPass, RelatedResult = ExecutorResult.Passed},
                new ChecklistItemOption {Name = Text.ChecklistResultFail, RelatedResult = ExecutorResult.Failed},
                new ChecklistItemOption {Name = Text.NA, RelatedResult = ExecutorResult.NotAvailable, IsChecked = true},
            };
        }

        #endregion administration
        #endregion

        #region public properties

        /// <summary>
        /// Returns a freshly built option set on each read, not the options attached to the items.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        public override string Name => InMotionText.BasicTestsTitle;

        public override IEnumerable<IChecklistItem> Checklist => _items;

        public ObservableCollection<IInMotionTestStepResult> ResultsList = new  ObservableCollection<IInMotionTestStepResult>();
        public readonly ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();
        /// <summary>
        /// Cleared at the start of each power test and read by CreateRecord for the raw data
        /// section.
        /// </summary>
        public ObservableCollection<PowerSupplyTestResult> PowerSupplyTestResults = new ObservableCollection<PowerSupplyTestResult>();
        /// <summary>
        /// Set to the instrument's error message and detail when the USB or barcode test fails,
        /// with a change notification for bound views.
        /// </summary>
        public string DeviceMessage
        {
            get => _deviceMessage; set
            {
                _deviceMessage = value;
                RaisePropertyChanged("DeviceMessage");
            }

        }

        /// <summary>
        /// Public backing field; OnActivateAsync reads it directly right after assigning the
        /// property.
        /// </summary>
        public bool isPxProOrMax = false;
        public bool IsPxProOrMax
        {
            get { return isPxProOrMax; }
            set
            {
                isPxProOrMax = value;
                RaisePropertyChanged("IsPxProOrMax");
            }
        }

        /// <summary>
        /// Only this class can change the step, and every change raises a notification so views can
        /// follow the flow.
        /// </summary>
        public BaseTestState ActBaseTestState
        {
            private set
            {
                _actBaseTestState = value;
                RaisePropertyChanged(nameof(ActBaseTestState));
            }
            get => _actBaseTestState;
        }

		
		/// <summary>
		/// Runs the test selected by a Start*Async call and returns. In any other state, including
		/// ReadyState and the failed states, it marks the activity ReadyToFinish and finishes.
		/// Example: StartUsbTestAsync, then Proceed runs the USB test and leaves ReadyState; a
		/// second Proceed then finishes the activity.
		/// </summary>
		public async Task Proceed()
        {
            if (ActBaseTestState == BaseTestState.UsbTestStartedState)
            {
                await RunUsbTestAsync();
	            return;
            }        
            if (ActBaseTestState == BaseTestState.LedBuzzerTestStartedState)
            {
                await RunStatusTestAsync();
	            return;
            }
            if (ActBaseTestState == BaseTestState.BarcodeTestStartedState)
            {
                await RunBarcodeTestAsync();
	            return;
            }

            State = ChecklistActivityState.ReadyToFinish;
            await Finish();
        }

        /// <summary>
        /// While the LED/buzzer test waits for the user's verdict, the next property change on any
        /// item moves the flow back to ReadyState before the base handling runs.
        /// </summary>
        protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(ActBaseTestState == BaseTestState.LedBuzzerTestSelectResultState)
            {
                ActBaseTestState = BaseTestState.ReadyState;
            }
		    base.Item_PropertyChanged(sender, e);
        }


        protected override void OnReset()
        {
            // Four items A–D with identifiers matched by SetResult and DeleteResult; BarcodeTest
            // must stay last because OnActivateAsync drops the last element for other models.
            _items = new[]
            {
                new ChecklistItem("A","StatusTest" , "InMotion:LedIndicatorAndBuzzerCriterion" , CreateOptions() , true),
                new ChecklistItem("B", "UsbTest", "InMotion:UsbTestResultReturnedFromInstrument", CreateOptions() , false),
                new ChecklistItem("C", "PowerSupplyTest", "InMotion:PowerSupplyTestResultReturnedFromInstrument", CreateOptions() , false),
                new ChecklistItem("D", "BarcodeTest", "InMotion:BarcodeInterfaceIWorksProperly", CreateOptions() , false)


            };

            // The base reset runs after _items is rebuilt, so it sees the new item set.
            base.OnReset();
            
        }
        #endregion

        #region creation and initialization
        /// <summary>
        /// Starts the activity in the ChecklistActivityState.Started state and keeps the services
        /// for the test runs and the record.
        /// </summary>
        public BaseTestActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication) :base(ChecklistActivityState.Started, recordService)
        {
            _recordService = recordService;
            _core = core;
            _inMotionCommunication = inMotionCommunication;
        }

        protected override async Task OnCancelAsync()
        {
            await base.OnCancelAsync();
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);

        }

        /// <summary>
        /// Fetches instrument info, then detects the model by substring of its name. Example: a
        /// model name containing "PX Max" keeps all four items; any other name removes the last
        /// one, leaving three items without BarcodeTest. It reads _items, so OnReset must have
        /// built it first.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);
            IsPxProOrMax = _core.Connection.DeviceIdentification.ModelName.Contains("PX Pro") ||
                           _core.Connection.DeviceIdentification.ModelName.Contains("PX Max");
            if (!isPxProOrMax&&_items.Length>0)
            {
                var items = _items.ToList();
                items.RemoveAt(items.Count - 1);
                _items = items.ToArray();
            }
            // The base activation runs after the item list is final.
            await base.OnActivateAsync(cancellationToken);

        }

        #endregion

        #region logic for activity itself
        #region other methods
        /// <summary>
        /// Unlike the other tests, this one sets no Pass or Fail itself. It ends in
        /// LedBuzzerTestSelectResultState, so the user judges the LED and buzzer and picks the
        /// result on the checklist.
        /// </summary>
        private async Task RunStatusTestAsync()
        {
            ActBaseTestState = BaseTestState.LedBuzzerTestRunningState;

            // execute led and buzzer test

            String title = InMotionText.LedStatusTest;
            // The executor result is returned as object and cast to the type this instrument
            // method yields; a different type would throw InvalidCastException.
            var error =
                (inMotionService.InMotionError)
                    await ExecuteMethod(InMotionMethods.LedAndBuzzerTest);
            AddToErrorList(title, error);
            ActBaseTestState = BaseTestState.LedBuzzerTestSelectResultState;
        }
        /// <summary>
        /// Public and not reached through Proceed; the caller starts it directly. It fills two
        /// raw-data rows (voltage, current), logs any error and ticks Pass or Fail from the error
        /// code, then returns to ReadyState.
        /// </summary>
        public async Task RunPowerTestAsync()
        {
            PowerSupplyTestResults.Clear();
            ActBaseTestState = BaseTestState.PowerSupplyTestState;
            var res = await ExecuteMethod(InMotionMethods.PowerTest);

            var result = (inMotionService.InMotionPowerSupplyResults) res;
	        // A beep is sent after the measurement, before the tolerances are read.
	        await ExecuteMethod(InMotionMethods.Beep);
            InMotionTolerances tolerances
                = await _inMotionCommunication.GetTolerances(CancellationTokenSource.Token);
            PowerSupplyTestResult powerSupplyTestResult = new PowerSupplyTestResult();
            
            // EN-1032 changing the string Volts to V.This new unit V is resourced.
            powerSupplyTestResult.ParameterDescription = InMotionText.PowerSupplyVoltage;
            // Voltage comes in thousandths of the displayed unit and is shown with one decimal.
            // Example: 12340 × 0.001 = 12.34, formatted "12.3" followed by the volt unit; the
            // min/max tolerances are scaled the same way.
            powerSupplyTestResult.ValueString = String.Format("{0:0.0}",(result.voltage*0.001))+" "+InMotionText.VoltUnit;
            powerSupplyTestResult.ToleranceCriterionString = String.Format("{0:0.0}", tolerances.supplyVoltage_min * 0.001)+" ... "+String.Format("{0:0.0}", tolerances.supplyVoltage_max * 0.001)
                                                             +" "+InMotionText.VoltUnit;
            powerSupplyTestResult.PastFailedStatus = result.voltage_success;
            this.PowerSupplyTestResults.Add(powerSupplyTestResult);
            //=========================================================
            powerSupplyTestResult.ParameterDescription = InMotionText.PowerSupplyCurrent;
            // Current and its tolerances are shown unscaled with one decimal, followed by the
            // milliampere unit.
            powerSupplyTestResult.ValueString = String.Format("{0:0.0}",result.current)+" "+ InMotionText.MilliAmpereUnit;
            powerSupplyTestResult.ToleranceCriterionString = String.Format("{0:0.0}", tolerances.supplyCurrent_min)+" ... "
                + String.Format("{0:0.0}", tolerances.supplyCurrent_max)+" "+ InMotionText.MilliAmpereUnit;
            powerSupplyTestResult.PastFailedStatus = result.current_success;
            this.PowerSupplyTestResults.Add(powerSupplyTestResult);
            //=================================================================
            AddToErrorList(InMotionText.PowerSupplyTest, result.error);
            // Pass or fail follows only the instrument's error code, not the per-parameter success
            // flags.
            SetResult(result.error.errorCode == 0 ? ExecutorResult.Passed : ExecutorResult.Failed,
                    "PowerSupplyTest"); 

	        ActBaseTestState = BaseTestState.ReadyState;
        }

        /// <summary>
        /// Runs the USB check on the instrument, logs any error, ticks Pass or Fail and beeps. It
        /// ends in ReadyState on success, or in UsbTestFailedState with DeviceMessage set.
        /// </summary>
        private async Task RunUsbTestAsync()
        {
            ActBaseTestState = BaseTestState.UsbTestState;

	        // execute usb test
            var res = await ExecuteMethod(InMotionMethods.UsbTest);

            var result = (inMotionService.InMotionUsbResults) res;
            AddToErrorList(InMotionText.UsbTest,result.error);
            SetResult(result.error.errorCode == 0 ? ExecutorResult.Passed : ExecutorResult.Failed,
                    "UsbTest"); 
            await ExecuteMethod(InMotionMethods.Beep);

            
            if (result.error.errorCode == 0)
            {
                ActBaseTestState = BaseTestState.ReadyState;
            }
            else
            {
                // The message is set before the state changes, so anything reacting to the failed
                // state already finds the text.
                DeviceMessage = result.error.errorMessage + " " + result.error.errorDetail;
                ActBaseTestState = BaseTestState.UsbTestFailedState;
            }
            
        }
        /// <summary>
        /// Same pattern as the USB test without the beep; on models without the barcode item,
        /// SetResult finds no "BarcodeTest" and ticks nothing.
        /// </summary>
        private async Task RunBarcodeTestAsync()
        {
            ActBaseTestState = BaseTestState.BarcodeTestState;
            
            var res = await ExecuteMethod(InMotionMethods.RunBarcodePxTest);
            var result = (inMotionService.InMotionDataOptionResults) res;

            AddToErrorList(InMotionText.BarcodeTest, result.error);
             SetResult(result.error.errorCode == 0 ? ExecutorResult.Passed : ExecutorResult.Failed,
                    "BarcodeTest");
            if (result.error.errorCode == 0)
            {
                ActBaseTestState = BaseTestState.ReadyState;
            }
            else
            { 
                DeviceMessage = result.error.errorMessage+" "+ result.error.errorDetail;
                ActBaseTestState = BaseTestState.BarcodeTestFailedState;
            }
        }
        /// <summary>
        /// Any exception from the instrument call is swallowed, so the state always returns to
        /// ReadyState; only an error reported by the instrument is logged.
        /// </summary>
        public async Task ResetMechanicsAsync()
        {
             ActBaseTestState = BaseTestState.RestMechanicsState;

             try
             {
                 string title = InMotionText.ResetMechanics;

                 var error = (inMotionService.InMotionError) await ExecuteMethod(InMotionMethods.ResetMechanics);
                 AddToErrorList(title, error);
             }
             catch (Exception e)
             {
                 //ignored
             }

             ActBaseTestState = BaseTestState.ReadyState;

        }

        /// <summary>
        /// Re-checks N/A on the item and arms Proceed to run the test; the awaited completed task
        /// only lets the method finish synchronously.
        /// </summary>
        public async Task StartUsbTestAsync()
        {
            DeleteResult("UsbTest");

	        ActBaseTestState = BaseTestState.UsbTestStartedState;
            await Task.FromResult(0);
        }
        public async Task StartStatusTestAsync()
        {
            DeleteResult("StatusTest");

	        ActBaseTestState = BaseTestState.LedBuzzerTestStartedState;
            await Task.FromResult(0);
        }
        public async Task StartBarcodeTestAsync()
        {
            DeleteResult("BarcodeTest");

	        ActBaseTestState = BaseTestState.BarcodeTestStartedState;
            await Task.FromResult(0);
        }
        #endregion other methods

        #region executor
        /// <summary>
        /// Creates a task that executes a method with the inMotionService synchronously
        /// </summary>
        /// <param name="inMotionMethod"></param>
        /// <returns></returns>
        private async Task<Object> ExecuteMethod(InMotionMethods inMotionMethod)
        {
            // Runs the call on the thread pool with a new InMotionCommunication around _core, not
            // the injected instance, and shares the activity's CancellationTokenSource. If that
            // token is already cancelled before the work starts, awaiting this throws a
            // cancellation exception.
            return await Task.Run(async () =>
            {                
                    var synchronousExecutor
                        = new SynchronousExecutor(new InMotionCommunication(_core)
                                                    , inMotionMethod
                                                    , CancellationTokenSource);
                    var result = await synchronousExecutor.Execute(0);
                return result;

            }, CancellationTokenSource.Token);
        }
        #endregion executor

        /// <summary>
        /// Walks the current checklist and checks the option whose RelatedResult equals the given
        /// result on the item with the matching identifier. An unknown identifier changes nothing.
        /// </summary>
        private void SetResult(ExecutorResult result, String testIdentifier)
        {
            foreach (var item in Checklist)
            {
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
        /// Finds the N/A option by its display name rather than by RelatedResult, and checks it to
        /// show the test as not yet done.
        /// </summary>
        private void DeleteResult(String testIdentifier)
        {
            foreach (var item in Checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (var option in item.Options)
                    {
                        if (option.Name == Text.NA )
                        {
                            option.IsChecked = true;
                        }
                    }
                }
            }
        }

        private void AddToErrorList(String test, InMotionError error)
        {
            // A zero code means success and adds no entry.
            if (error.errorCode == 0) { return; }
            ErrorData = new InMotionTestError();
            ErrorData.ItemText1 = test;
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText2 = error.errorCode.ToString();
            // Empty message, source or detail strings are shown as "-". Example: code 5 with an
            // empty message gives ItemText2 "5" and ItemText3 "-".
            ErrorData.ItemText3 = error.errorMessage.Length>0 ? error.errorMessage : "-";
            ErrorData.ItemText4 = error.errorSource.Length>0 ? error.errorSource : "-";
            ErrorData.ItemText5 = error.errorDetail.Length>0 ? error.errorDetail : "-";
            ErrorList.Add(this.ErrorData);
            
        }

        #endregion logic for activity itself

        /// <summary>
        /// Called by baseClass to create report entry to customer report.
        /// Don't delete!!
        /// </summary>
        protected override void CreateRecord()
        {
            // The record is keyed by this class's full type name and needs _instrumentInfo from
            // activation for the software version row.
            _recordService.StartRecord(this.GetType().FullName);

            var mainCaption = new FormattedResult();
            mainCaption.AppendTableRow(new TableRow()
                    {
                       Values = new string[]
                         {
                           InMotionText.SwVersion, _instrumentInfo.softwareVersion
                       } 
                    });
            mainCaption.AppendTitle(new Title {Key = "Base:Results"});
            this.AppendChecklistTable(mainCaption);

            this.AppendRemarks(mainCaption);
            // The device error section and its title appear only when at least one error was
            // logged.
            if (ErrorList.Count > 0)
            {
                mainCaption.AppendTitle(new Title { Key = "InMotion:DeviceErrorStatus" });
                // Exceptions while building error rows are ignored so the record is still appended
                // and finished.
                try
                {
                    foreach (var item in ErrorList)
                    {
                        mainCaption.AppendTableRow(new TableRow()
                        {
                            Values = new string[]
                            {
                                item.ItemText1,//test
                                InMotionText.Code+": "+ item.ItemText2,
                                InMotionText.Message+": "+ item.ItemText3,
                                InMotionText.Source+": "+ item.ItemText4,
                                InMotionText.Detail+": "+item.ItemText5
                            }
                        });
                    }
                }
                catch (Exception e)
                {
                    // ignored
                }
            }

            try
            {
                // The raw data title is always written, even when no power test has run and the
                // list is empty.
                mainCaption.AppendTitle(new Title {Key = "InMotion:RawData"});
                foreach (var item in PowerSupplyTestResults)
                {
                    mainCaption.AppendTableRow(new TableRow()
                    {
                        Values = new string[]
                        {
                            InMotionText.Parameter+": "+item.ParameterDescription,
                            InMotionText.MeasuredValue+": "+item.ValueString,
                            InMotionText.CriterionTolerance+": "+ item.ToleranceCriterionString,
                            InMotionText.Passed+": "+item.PastFailedStatus
                        }
                    });
                }
            }
            catch (Exception e)
            {
                //ignored
            }
            
            // The assembled part is appended before the record is finished, then the customer
            // report entry is created.
            _recordService.AppendPart(mainCaption);
            _recordService.FinishRecord();
            CreateCustomerReportEntry();
        }
    }
}
