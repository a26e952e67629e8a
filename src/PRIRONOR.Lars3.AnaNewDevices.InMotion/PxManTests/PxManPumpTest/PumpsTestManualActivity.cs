/*
 * Manual checklist activity for the fill, rinse and dry pumps of an InMotion device: the user sets
 * a speed for each pump, starts and stops it, and marks each checklist item Pass, Fail or N/A.
 * Each Start or Stop method first sets ActPumpsTestState to a per-pump state. RunPumpTestAsync
 * maps that state to an InMotionMethods value, and DoTestAsync runs it through a
 * SynchronousExecutor on a worker thread. DoTestAsync then settles the state on ReadyState or
 * PumpTestFailedState. Device errors with a nonzero code collect in ErrorList, and CreateRecord
 * writes them together with the software version read during initialization. Cancel and Proceed
 * both reset the mechanics before the base class continues.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManPumpTest
{
   using System;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.ComponentModel.DataAnnotations;
   using System.Linq;
   using System.Runtime.CompilerServices;
   using System.Threading;
   using System.Threading.Tasks;

   using inMotionService;

   using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
   using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
   using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
   using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
   using PRIRONOR.Lars3.Activity.Checklist;
   using PRIRONOR.Lars3.Balance.Properties;
   using PRIRONOR.Lars3.Record;

   public class PumpsTestManualActivity : InMotionChecklistBaseActivity
   {
      private readonly ICore _core;
      /// <summary>
      /// Holds only the most recent entry built by AddToErrorList; every entry is also added to
      /// ErrorList.
      /// </summary>
      private IInMotionTestError ErrorData;

      /// <summary>
      /// Starts at ReadyState, which the grid converters map to an enabled, visible grid before any
      /// test runs.
      /// </summary>
      private PumpsTestState _actPumpsTestState = PumpsTestState.ReadyState;

      /// <summary>
      /// Filled by OnReset with one item per pump; until then Checklist returns null.
      /// </summary>
      private ChecklistItem[] _items;

      private readonly IRecordService _recordService;

      private readonly IInMotionCommunication _inMotionCommunication;

      private InMotionInstrumentInfo _instrumentInfo;
      public readonly ObservableCollection<IInMotionTestStepResult> ResultsList =
         new ObservableCollection<IInMotionTestStepResult>();
      /// <summary>
      /// Filled by AddToErrorList only for nonzero error codes and read by CreateRecord; nothing in
      /// this class clears it.
      /// </summary>
      public readonly ObservableCollection<IInMotionTestError> ErrorList =
         new ObservableCollection<IInMotionTestError>();

      /// <summary>
      /// Builds new option objects on each call, with N/A checked by default, so each checklist
      /// item gets its own options and checking one item's option leaves the others untouched.
      /// </summary>
      private static IChecklistItemOption[] CreateOptions()
      {
         return new IChecklistItemOption[]
                  {
                     new ChecklistItemOption
                        {
                           Name = Text.ChecklistResultPass, RelatedResult = ExecutorResult.Passed
                        },
                     new ChecklistItemOption
                        {
                           Name = Text.ChecklistResultFail, RelatedResult = ExecutorResult.Failed
                        },
                     new ChecklistItemOption
                        {
                           Name = Text.NA, RelatedResult = ExecutorResult.NotAvailable, IsChecked = true
                        }
                  };
      }

      private string _deviceMessage;

      /// <summary>
      /// Each read returns a freshly built array, not the options held by the checklist items.
      /// </summary>
      public override IEnumerable<IChecklistItemOption> ChecklistOptions
      {
         get { return CreateOptions(); }
      }
      
      public override string Name
      {
         get { return InMotionText.PumpTestTitleManual; }
      }

      public override IEnumerable<IChecklistItem> Checklist
      {
         get { return _items; }
      }

      public string DeviceMessage
      {
         get { return _deviceMessage; }

         set
         {
            _deviceMessage = value;
            RaisePropertyChanged("DeviceMessage");
         }
      }

      /// <summary>
      /// Only this class sets the state. Raising PropertyChanged lets the state-based converters
      /// re-evaluate after each transition.
      /// </summary>
      public PumpsTestState ActPumpsTestState
      {
         get
         {
            return _actPumpsTestState;
         }

         private set
         {
            _actPumpsTestState = value;
            RaisePropertyChanged("ActPumpsTestState");
         }
      }

      /// <summary>
      /// Order matters: the checklist is marked ReadyToFinish, the mechanics are reset, and only
      /// then does Finish run.
      /// </summary>
      public async Task Proceed()
      {
         State = ChecklistActivityState.ReadyToFinish;

         await ResetMechanicsAsync();

         await Finish();
      }

      /// <summary>
      /// Null until set. OnInitializeAsync sets all three to 100, which passes TestPumpSpeed.
      /// </summary>
      private uint? fillPumpSpeed;
      private uint? rinsePumpSpeed;
      private uint? dryPumpSpeed;

      /// <summary>
      /// TestPumpSpeed runs before the field is written, so an invalid value throws
      /// ArgumentException and the stored speed stays unchanged. The same holds for the rinse and
      /// dry setters.
      /// </summary>
      public uint? FillPumpSpeed
      {
         get
         {
            return fillPumpSpeed;
         }
         set
         {
            TestPumpSpeed(value);
            this.fillPumpSpeed = value;
            RaisePropertyChanged("FillPumpSpeed");
         }
      }

      public uint? RinsePumpSpeed
      {
         get
         {
            return this.rinsePumpSpeed;
         }
         set
         {
            TestPumpSpeed(value);
            this.rinsePumpSpeed = value;
            RaisePropertyChanged("RinsePumpSpeed");
         }
      }
      
      public uint? DryPumpSpeed
      {
         get
         {
            return this.dryPumpSpeed;
         }
         set
         {
            TestPumpSpeed(value);
            this.dryPumpSpeed = value;
            RaisePropertyChanged("DryPumpSpeed");
         }
      }

      /// <summary>
      /// Accepts 0 to 100: null throws with the empty/decimal message, and 101 or more throws with
      /// the max-value message. uint cannot be negative, so no lower bound is checked.
      /// </summary>
      private void TestPumpSpeed(uint? value)
      {
         if (value.HasValue == false)
            throw new ArgumentException(InMotionText.CannotBeEmptyOrHaveADecimalPlace);
         else if (value > 100)
            throw new ArgumentException(InMotionText.MaxValueIs100);
      }
      
      /// <summary>
      /// Rebuilds the three pump items with new options each time. DeleteResult finds them by
      /// Identifier using the strings "FillPumpTest", "RinsePumpTest" and "DryPumpTest".
      /// </summary>
      protected override void OnReset()
      {
         List<ChecklistItem> items = new List<ChecklistItem>();
         items.Add(new ChecklistItem("0", "FillPumpTest", "InMotion:FillPumpCheck", CreateOptions(), true));
         items.Add(new ChecklistItem("1", "RinsePumpTest", "InMotion:RinsePumpCheck", CreateOptions(), true));
         items.Add(new ChecklistItem("2", "DryPumpTest", "InMotion:DryPumpCheck", CreateOptions(), true));

         _items = items.ToArray();

         base.OnReset();
      }

      /// <summary>
      /// The base starts in ChecklistActivityState.Started; the record service goes to the base and
      /// is also kept for CreateRecord.
      /// </summary>
      public PumpsTestManualActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication) 
         : base(ChecklistActivityState.Started, recordService)
      {
         _core = core;
         _recordService = recordService;
         _inMotionCommunication = inMotionCommunication;
      }

      /// <summary>
      /// The mechanics are reset before the base cancel logic runs; ResetMechanicsAsync does not
      /// throw, so the base call is always reached.
      /// </summary>
      protected override async Task OnCancelAsync()
      {
         await ResetMechanicsAsync();
         

         await base.OnCancelAsync();
      }

      /// <summary>
      /// Steps run in order: a cancellable one-second wait, default speeds, instrument info, then
      /// tower A moved home. Cancelling during the wait throws and skips everything after it.
      /// </summary>
      protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
      {
         // wait for InMotion Viewman
         await Task.Delay(1000, cancellationToken);

         FillPumpSpeed = 100;
         RinsePumpSpeed = 100;
         DryPumpSpeed = 100;

         // Kept for CreateRecord, which reads softwareVersion from it, so the record depends on
         // this call having completed.
         _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);

         await _inMotionCommunication.MoveTowerToPosition(EInMotionTowerPositionLARS.towerPos_Home, EInMotionTower.eInMotionTower_TowerA, cancellationToken);

         await base.OnInitializeAsync(cancellationToken);
      }

      //-----------------------------------------------------------------------
      protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
      {
         await base.OnActivatedAsync(cancellationToken);
      }

      protected override async Task OnActivateAsync(CancellationToken cancellationToken)
      {
         // Activation is refused unless the core reports Connected.
         if (_core.CoreState != CoreState.Connected)
            throw new ConnectionRequiredException(); 

         await base.OnActivateAsync(cancellationToken);
      }
      
      //----------------------------------------------------------------------------
      private async Task DoTestAsync(PumpsTestState state, string errorText, InMotionMethods method, PumpsTestState errorState, uint? speed = 0)
      {
         // The running state covers the whole call. After a cancellable 300 ms wait, the device
         // method runs and any error is logged. The state then becomes ReadyState for error code
         // 0, or errorState with the device text in DeviceMessage otherwise.
         ActPumpsTestState = state;

         await Task.Delay(300, CancellationTokenSource.Token);

         // The executor result is treated as an InMotionError, and errorCode 0 counts as success.
         var error = (InMotionError)await ExecuteMethod(method, speed);
         AddToErrorList(errorText, error);

         if (error.errorCode == 0)
         {
            ActPumpsTestState = PumpsTestState.ReadyState;
         }
         else
         {
            // DeviceMessage is set only on failure; a later successful run leaves the old text in
            // place.
            DeviceMessage = error.errorMessage + " " + error.errorDetail;
            ActPumpsTestState = errorState;
         }
      }

      /// <summary>
      /// The per-pump state must be set first, because RunPumpTestAsync chooses the device method
      /// and the speed from ActPumpsTestState, not from its argument.
      /// </summary>
      public async Task StartFillPumpTestAsync()
      {
         ActPumpsTestState = PumpsTestState.FillPumpTestStartedState;

         await RunPumpTestAsync(FillPumpSpeed);
      }

      public async Task StartRinsePumpTestAsync()
      {
         ActPumpsTestState = PumpsTestState.RinsePumpTestStartedState;

         await RunPumpTestAsync(RinsePumpSpeed);
      }

      public async Task StartDryPumpTestAsync()
      {
         ActPumpsTestState = PumpsTestState.DryPumpTestStartedState;

         await RunPumpTestAsync(DryPumpSpeed);
      }

      /// <summary>
      /// Stop calls pass no speed, so the default 0 reaches the executor.
      /// </summary>
      public async Task StopFillPumpTestAsync()
      {
         ActPumpsTestState = PumpsTestState.FillPumpStopState;

         await RunPumpTestAsync();
      }

      public async Task StopRinsePumpTestAsync()
      {
         ActPumpsTestState = PumpsTestState.RinsePumpStopState;

         await RunPumpTestAsync();
      }

      public async Task StopDryPumpTestAsync()
      {
         ActPumpsTestState = PumpsTestState.DryPumpStopState;

         await RunPumpTestAsync();
      }

      /// <summary>
      /// A start state resets that pump's checklist item to N/A and takes the speed from the
      /// matching property. A stop state keeps the given speed. Any other state leaves test as
      /// Idle, which is still executed.
      /// </summary>
      private async Task RunPumpTestAsync(uint? speed = 0)
      {
         string testIdentifier = null;
         InMotionMethods test = InMotionMethods.Idle;

         switch (ActPumpsTestState)
         {
            case  PumpsTestState.FillPumpTestStartedState:
               testIdentifier = "FillPumpTest";
               DeleteResult(testIdentifier);
               test = InMotionMethods.StartFillPump;
               speed = FillPumpSpeed;
               break;
            case PumpsTestState.RinsePumpTestStartedState:
               testIdentifier = "RinsePumpTest";
               DeleteResult(testIdentifier);
               test = InMotionMethods.StartRinsePump;
               speed = RinsePumpSpeed;
               break;
            case PumpsTestState.DryPumpTestStartedState:
               testIdentifier = "DryPumpTest";
               DeleteResult(testIdentifier);
               test = InMotionMethods.StartDryPump;
               speed = DryPumpSpeed;
               break;
            case PumpsTestState.FillPumpStopState:
               test = InMotionMethods.StopFillPump;
               break;
            case PumpsTestState.RinsePumpStopState:
               test = InMotionMethods.StopRinsePump;
               break;
            case PumpsTestState.DryPumpStopState:
               test = InMotionMethods.StopDryPump;
               break;
         }

         // Every pump start or stop logs its errors under the same MessageFromDevice label, and
         // failures end in PumpTestFailedState.
         await DoTestAsync(PumpsTestState.PumpTestRunningState, InMotionText.MessageFromDevice, test, PumpsTestState.PumpTestFailedState, speed);
      }

      /// <summary>
      /// Any exception is caught so that Proceed and OnCancelAsync still reach their later steps.
      /// If it throws, the state returns to ReadyState.
      /// </summary>
      public async Task ResetMechanicsAsync()
      {
         try
         {
            // IsGridVisibleConverter maps this state to Collapsed, so the pump grid is hidden
            // while the reset runs.
            ActPumpsTestState = PumpsTestState.ResetMechanicsState;
            //Reset mechanics to home position for the next step
            var errorMessage = InMotionText.ResetMechanics;
            var error = await ExecuteMethod(InMotionMethods.ResetMechanics);
            AddToErrorList(errorMessage, (InMotionError)error);
            ActPumpsTestState = PumpsTestState.ReadyState;
         }
         catch (Exception ex)
         {
            ActPumpsTestState = PumpsTestState.ReadyState;
         }
      }
      
      /// <summary>
      /// Runs on a thread-pool thread with a new InMotionCommunication built on _core for each
      /// call, not the injected instance. The activity's CancellationTokenSource goes to the
      /// executor, and its token also cancels Task.Run before it starts.
      /// </summary>
      private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod, uint? speed = 0)
      {
         return await Task.Run(async () =>
         {
            var inMotionCommunication = new InMotionCommunication(_core);
            SynchronousExecutor sE = new SynchronousExecutor(inMotionCommunication, inMotionMethod, CancellationTokenSource);
            sE.UintValue = speed; // Pump Start/Stop speed

            return await sE.Execute();
         }, CancellationTokenSource.Token);
      }

      /// <summary>
      /// Undoes an earlier Pass or Fail choice by checking the matching item's option whose name
      /// equals Text.NA; other options are not changed here. An identifier with no matching item
      /// changes nothing.
      /// </summary>
      private void DeleteResult(string testIdentifier)
      {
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
      /// Results with errorCode 0 are ignored. Empty message, source or detail strings become "-"
      /// so record rows have no blank cells; for example, code 5 with an empty source gives
      /// ItemText4 "-".
      /// </summary>
      private void AddToErrorList(string test, InMotionError error)
      {
         if (error.errorCode != 0)
         {
            ErrorData = new InMotionTestError();
            ErrorData.ItemText1 = test;
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText2 = error.errorCode.ToString();
            ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
            ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
            ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";

            ErrorList.Add(ErrorData);
         }
      }

      /// <summary>
      /// Writes one record part in order: a software version row, the checklist table, remarks,
      /// then one labelled row per collected device error. StartRecord must come before AppendPart
      /// and FinishRecord. Reading _instrumentInfo assumes OnInitializeAsync completed.
      /// </summary>
      protected override void CreateRecord()
      {
         //Start record part
         _recordService.StartRecord(GetType().FullName);

         FormattedResult recordPart = new FormattedResult();

         // Is being used for SW Version
         recordPart.AppendTableRow(new TableRow { Values = new[] { InMotionText.SwVersion, _instrumentInfo.softwareVersion } });

         recordPart.AppendTitle(new Record.Title { Key = "Base:Results" });
         AppendChecklistTable(recordPart);
         AppendRemarks(recordPart);

         if (ErrorList.Count > 0)
         {
            recordPart.AppendTitle(new Record.Title { Key = "InMotion:DeviceErrorStatus" });

            // If building an error row throws, the remaining error rows are skipped, but the part
            // is still appended and the record finished.
            try
            {
               foreach (IInMotionTestError data in ErrorList)
               {
                  recordPart.AppendTableRow(new TableRow
                  {
                     Values = new[]
                        {
                             data.ItemText1,
                              InMotionText.Code + ": " + data.ItemText2,
                              InMotionText.Message + ": " + data.ItemText3,
                              InMotionText.Source + ": " + data.ItemText4,
                              InMotionText.Detail + ": " + data.ItemText5,
                        }
                  });
               }
            }
            catch (Exception ex)
            {
            }
         }


         _recordService.AppendPart(recordPart);

         // The customer report entry is created only after the record is finished.
         _recordService.FinishRecord();

         // analytix
         CreateCustomerReportEntry();


      }
   }
}
