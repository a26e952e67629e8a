/*
 * Runs a manual mechanics checklist for an InMotion instrument. On initialize it asks the device
 * which arms, towers, function boards and rack drive are present, and OnReset builds checklist
 * items only for the parts found. The public ManOp and StopRack methods are called from outside.
 * They run one device command each through a SynchronousExecutor on a pool thread, add failures to
 * ErrorList, tick checklist options and move ActMechanicsTestState. A polling loop started on
 * activation reads the device's last error while the rack is turning and marks that rack test
 * failed. Mechanics are reset on activate, cancel and proceed, and CreateRecord writes the
 * software version, checklist, remarks and device errors to the record service.
 */
using inMotionService;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.MechanicsTestActivity
{
  public class MechanicsTestActivity : ChecklistActivity
  {
    private readonly ICore _core;
    /// <summary>
    /// Holds only the most recent error entry; each AddToErrorList overload replaces it before
    /// adding it to ErrorList.
    /// </summary>
    private IInMotionTestError ErrorData;
    private MechanicsTestState _actMechanicsTestState = MechanicsTestState.ReadyState;
    /// <summary>
    /// Last error read by the polling loop; it is written on the background task and then read
    /// inside the uiContext.Send callbacks.
    /// </summary>
    private InMotionError actErrorState = new InMotionError();
    /// <summary>
    /// Rebuilt from the availability flags on every OnReset; Checklist returns null until the first
    /// reset.
    /// </summary>
    private ChecklistItem[] _items;
    private readonly IInMotionCommunication _inMotionCommunication;
    private IRecordService _recordService;


    private InMotionInstrumentInfo _instrumentInfo;

    public readonly ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
    /// <summary>
    /// Collects device errors from every test of this activity. Only non-zero error codes, or a
    /// false result from the stop command, are added, and CreateRecord prints them all.
    /// </summary>
    public readonly ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();

    /// <summary>
    /// Each access builds new option objects, so checked state is never shared between calls.
    /// </summary>
    public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

    public override string Name => InMotionText.MechanicalManualTestTitle;

    public override IEnumerable<IChecklistItem> Checklist => _items;

    public MechanicsTestActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication) : base(ChecklistActivityState.Started, recordService)
    {
      _core = core;
      _inMotionCommunication = inMotionCommunication;
      _recordService = recordService;
    }

    /// <summary>
    /// The device is reset before the base cancel runs, and any reset exception is swallowed, so
    /// cancelling always continues.
    /// </summary>
    protected override async Task OnCancelAsync()
    {
      await ResetMechanicsAsync();
      await base.OnCancelAsync();
    }

    /// <summary>
    /// The polling loop is started without being awaited and runs until this token is cancelled; it
    /// captures the caller's SynchronizationContext.
    /// </summary>
    protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
    {
      BackgroundWorker(500, cancellationToken);
      await base.OnActivatedAsync(cancellationToken);
    }

    /// <summary>
    /// Throws before any device command if the core is not Connected; otherwise the mechanics are
    /// reset before the base activation.
    /// </summary>
    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
      if (_core.CoreState != CoreState.Connected)
      {
        throw new ConnectionRequiredException();
      }
      await ResetMechanicsAsync();
      await base.OnActivateAsync(cancellationToken);
    }

    /// <summary>
    /// The probes are awaited one after another and use the activity's own token source; only
    /// GetInstrumentInfoAsync uses the passed token. The two function-board flags are private and
    /// only affect the rack check in DoTestAsync.
    /// </summary>
    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
      HasArmA = await _inMotionCommunication.IsArmAvailable(base.CancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA);
      HasArmB = await _inMotionCommunication.IsArmAvailable(base.CancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB);
      HasTowerA = await _inMotionCommunication.IsTowerAvailable(base.CancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerA);
      HasTowerB = await _inMotionCommunication.IsTowerAvailable(base.CancellationTokenSource.Token, EInMotionTower.eInMotionTower_TowerB);
      HasKfFunctionBoard = await _inMotionCommunication.HasKfFunctionBoardAsync(base.CancellationTokenSource.Token);
      HasPxFunctionBoard = await _inMotionCommunication.HasPxFunctionBoardAsync(base.CancellationTokenSource.Token);
      HasRack = await _inMotionCommunication.IsRackDriveAvailable(base.CancellationTokenSource.Token);


      _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);

      await base.OnInitializeAsync(cancellationToken);
    }

    /// <summary>
    /// N/A is pre-checked, so an item that was never run shows N/A. Each call returns new
    /// instances, so every checklist item owns its own options.
    /// </summary>
    private static IChecklistItemOption[] CreateOptions()
    {
      return new IChecklistItemOption[]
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
    /// Any change to a checklist item while the state is RackTestDoneState first returns the state
    /// to ReadyState, then runs the base handling.
    /// </summary>
    protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ActMechanicsTestState == MechanicsTestState.RackTestDoneState)
      {
        ActMechanicsTestState = MechanicsTestState.ReadyState;
      }
      base.Item_PropertyChanged(sender, e);
    }

    private string _deviceMessage;

    /// <summary>
    /// Holds the text for the latest failure: the device error message and detail, joined by a
    /// space.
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

    public bool HasArmA
    {
      get { return _hasArmA; }
      private set
      {
        _hasArmA = value;
        RaisePropertyChanged("HasArmA");
      }
    }

    public bool HasArmB
    {
      get { return _hasArmB; }
      private set
      {
        _hasArmB = value;
        RaisePropertyChanged("HasArmB");
      }
    }

    public bool HasTowerA
    {
      get { return _hasTowerA; }
      private set
      {
        _hasTowerA = value;
        RaisePropertyChanged("HasTowerA");
      }
    }

    public bool HasTowerB
    {
      get { return _hasTowerB; }
      private set
      {
        _hasTowerB = value;
        RaisePropertyChanged("HasTowerB");
      }
    }

    private bool _hasArmA;
    private bool _hasArmB;
    private bool _hasTowerA;
    private bool _hasTowerB;
    private bool HasKfFunctionBoard;
    private bool HasPxFunctionBoard;
    public bool HasRack
    {
      get { return _hasRack; }
      private set
      {
        _hasRack = value;
        RaisePropertyChanged(nameof(HasRack));
      }
    }
    private bool _hasRack;


    /// <summary>
    /// Only this class sets the state; every change raises PropertyChanged so observers can react.
    /// </summary>
    public MechanicsTestState ActMechanicsTestState
    {
      get { return _actMechanicsTestState; }
      private set
      {
        _actMechanicsTestState = value;
        RaisePropertyChanged("ActMechanicsTestState");
      }
    }

    /// <summary>
    /// Works in two steps: from RackTestDoneState the first call only returns to ReadyState. In any
    /// other state it resets the mechanics, sets Finished and calls Finish.
    /// </summary>
    public async Task Proceed()
    {
      if (ActMechanicsTestState == MechanicsTestState.RackTestDoneState)
      {
        ActMechanicsTestState = MechanicsTestState.ReadyState;
        return;
      }
      await ResetMechanicsAsync();
      State = ChecklistActivityState.Finished;
      await Finish();
    }

    /// <summary>
    /// Items are added in this order: rack CCW, rack CW, tower A, tower B, arm A, arm B. Rack items
    /// pass true as the last argument and the others pass false. For example, a device with a rack
    /// and only tower B gives three items. The flags are read at reset time and are all false until
    /// OnInitializeAsync sets them.
    /// </summary>
    protected override void OnReset()
    {
      List<ChecklistItem> items = new List<ChecklistItem>();
      if (HasRack)
      {
        items.Add(new ChecklistItem("", "RackCcwTest", "InMotion:TheRackIsTurningCcwWithoutProblems", CreateOptions(), true));
        items.Add(new ChecklistItem("", "RackCwTest", "InMotion:TheRackIsTurningCwWithoutProblems", CreateOptions(), true));
      }
      if (HasTowerA)
      {
        items.Add(new ChecklistItem("", "TowerATest", "InMotion:TowerATestResultReturnedFromInstrument", CreateOptions(), false));
      }

      if (HasTowerB)
      {
        items.Add(new ChecklistItem("", "TowerBTest", "InMotion:TowerBTestResultReturnedFromInstrument", CreateOptions(), false));
      }

      if (HasArmA)
      {
        items.Add(new ChecklistItem("", "ArmATest", "InMotion:ArmATestResultReturnedFromInstrument", CreateOptions(), false));
      }

      if (HasArmB)
      {
        items.Add(new ChecklistItem("", "ArmBTest", "InMotion:ArmBTestResultReturnedFromInstrument", CreateOptions(), false));
      }

      _items = items.ToArray();
      base.OnReset();
    }

    /// <summary>
    /// Sets the item back to N/A, enters the running state, then asks for the rack type. If a rack
    /// is present and neither function board exists, the method stops in RemoveRackState without
    /// running the test. If the rack-type query throws, it returns quietly and stays in the running
    /// state. Otherwise it runs the command, logs any error, and ticks Passed for code 0 or Failed
    /// for any other code.
    /// </summary>
    private async Task DoTestAsync(MechanicsTestState state, string test, string errorText, InMotionMethods method, MechanicsTestState errorState)
    {
      DeleteResult(test);
      ActMechanicsTestState = state;

      try
      {
        // ExecuteMethod returns object, so this cast expects GetRackType to yield the rack-type
        // enum.
        var rackType = (EModernTimes_RackType)await ExecuteMethod(InMotionMethods.GetRackType);

        if (rackType != EModernTimes_RackType.eModernTimes_RackType_None && HasKfFunctionBoard == false && HasPxFunctionBoard == false)
        {  
          ActMechanicsTestState = MechanicsTestState.RemoveRackState;
          return;
        }
      }
      catch (Exception)
      {
        return;
      }

      // Exceptions from the test command itself are not caught here and reach the caller.
      var error = (InMotionError)await ExecuteMethod(method);
      AddToErrorList(errorText, error);
      SetResult(error.errorCode == 0 ? ExecutorResult.Passed : ExecutorResult.Failed, test);

      if (error.errorCode == 0)
      {
        ActMechanicsTestState = ActMechanicsTestState = MechanicsTestState.TestDoneState;
      }
      else
      {
        DeviceMessage = error.errorMessage + " " + error.errorDetail;
        ActMechanicsTestState = errorState;
      }
    }

    /// <summary>
    /// Each of the four wrappers supplies, for one tower or arm, the running state, checklist
    /// identifier, error label, device command and failure state.
    /// </summary>
    public async Task ManOpTowerAAsync()
    {
      await DoTestAsync(MechanicsTestState.TowerATestState, "TowerATest", InMotionText.TowerATest, InMotionMethods.ManOpTowerA, MechanicsTestState.TowerATestFailedState);
    }

    public async Task ManOpTowerBAsync()
    {
      await DoTestAsync(MechanicsTestState.TowerBTestState, "TowerBTest", InMotionText.TowerBTest, InMotionMethods.ManOpTowerB, MechanicsTestState.TowerBTestFailedState);
    }

    public async Task ManOpArmAAsync()
    {
      await DoTestAsync(MechanicsTestState.ArmATestState, "ArmATest", InMotionText.ArmATest, InMotionMethods.ManOpArmA, MechanicsTestState.ArmATestFailedState);
    }

    public async Task ManOpArmBAsync()
    {
      await DoTestAsync(MechanicsTestState.ArmBTestState, "ArmBTest", InMotionText.ArmBTest, InMotionMethods.ManOpArmB, MechanicsTestState.ArmBTestFailedState);
    }


    /// <summary>
    /// Unlike the tower and arm tests, success sets no checklist result. It only enters
    /// RackIsTurningCcwState, where the polling loop watches for device errors while the rack
    /// turns.
    /// </summary>
    public async Task ManOpRackCcwAsync()
    {
      DeleteResult("RackCcwTest");
      var error = (InMotionError)await ExecuteMethod(InMotionMethods.ManOpRackCCW);
      AddToErrorList(InMotionText.RotateRack, error);

      if (error.errorCode == 0)
      {
        this.ActMechanicsTestState = ActMechanicsTestState = MechanicsTestState.RackIsTurningCcwState;
      }
      else
      {
        DeviceMessage = error.errorMessage + " " + error.errorDetail;
        ActMechanicsTestState = MechanicsTestState.RackCcwFailedTestState;
      }
    }

    /// <summary>
    /// Mirrors ManOpRackCcwAsync for clockwise rotation, with the RackCwTest item and the clockwise
    /// states.
    /// </summary>
    public async Task ManOpRackCwAsync()
    {
      DeleteResult("RackCwTest");
      var error = (InMotionError)await ExecuteMethod(InMotionMethods.ManOpRackCW);
      AddToErrorList(InMotionText.RotateRack, error);

      if (error.errorCode == 0)
      {
        ActMechanicsTestState = ActMechanicsTestState = MechanicsTestState.RackIsTurningCwState;
      }
      else
      {
        DeviceMessage = error.errorMessage + " " + error.errorDetail;
        ActMechanicsTestState = MechanicsTestState.RackCwFailedTestState;
      }
    }


    /// <summary>
    /// The state moves to ReadyState before the stop command, so polling stops at once. The command
    /// returns a bool, and false is logged with code "1".
    /// </summary>
    public async Task StopRackAsync()
    {
      ActMechanicsTestState = MechanicsTestState.ReadyState;
      string rotate = InMotionText.StopRack;
      bool error = (bool)await ExecuteMethod(InMotionMethods.StopRackDrive);

      AddToErrorList(rotate, error);
    }


    /// <summary>
    /// Called from OnActivateAsync, OnCancelAsync and Proceed, so every entry into and exit from
    /// the activity puts the device back into its reset position.
    /// </summary>
    public async Task ResetMechanicsAsync()
    {
      try
      {
        // Any exception is swallowed so that cancel, activate and proceed still continue; in that
        // case the state returns to ReadyState.
        ActMechanicsTestState = MechanicsTestState.ResetMechanicsState;
        string rotate = InMotionText.ResetMechanics;
        var error = (InMotionError)await ExecuteMethod(InMotionMethods.ResetMechanics);

        AddToErrorList(rotate, error);
        ActMechanicsTestState = MechanicsTestState.ReadyState;
      }
      catch(Exception)
      { ActMechanicsTestState = MechanicsTestState.ReadyState; }
    }

    /// <summary>
    /// Each call creates a new InMotionCommunication over _core and a new SynchronousExecutor, then
    /// runs Execute(0u) on the thread pool. It returns the untyped result, which callers cast to
    /// the type that command gives. Cancelling the activity's token source cancels both the task
    /// and the executor.
    /// </summary>
    private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
    {
      return await Task.Run(async () => await new SynchronousExecutor(new InMotionCommunication(_core), inMotionMethod, base.CancellationTokenSource).Execute(0u), base.CancellationTokenSource.Token);
    }

    /// <summary>
    /// For every item with this identifier, checks the option whose RelatedResult matches; an
    /// unknown identifier changes nothing.
    /// </summary>
    private void SetResult(ExecutorResult result, string testIdentifier)
    {
      foreach (var testStep in this.Checklist)
      {
        if (testStep.Identifier == testIdentifier)
        {
          foreach (var option in testStep.Options)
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
    /// Returns the item to N/A by matching the option Name against Text.NA, not by RelatedResult.
    /// </summary>
    private void DeleteResult(string testIdentifier)
    {
      foreach (var testStep in this.Checklist)
      {
        if (testStep.Identifier == testIdentifier)
        {
          foreach (var option in testStep.Options)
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
    /// Code 0 means no error and adds nothing. Empty message, source or detail fields become "-".
    /// For example, code 12 with an empty source gives ItemText2 "12" and ItemText4 "-".
    /// </summary>
    private void AddToErrorList(string test, InMotionError error)
    {
      if (error.errorCode == 0)
      {
        return;
      }

      this.ErrorData = new InMotionTestError();

      this.ErrorData.ItemText1 = test;
      this.ErrorData.ItemText2 = error.errorCode.ToString();
      this.ErrorData.ItemText2 = error.errorCode.ToString();
      this.ErrorData.ItemText3 = (error.errorMessage.Length > 0) ? error.errorMessage : "-";
      this.ErrorData.ItemText4 = (error.errorSource.Length > 0) ? error.errorSource : "-";
      this.ErrorData.ItemText5 = (error.errorDetail.Length > 0) ? error.errorDetail : "-";

      this.ErrorList.Add(this.ErrorData);
    }

    /// <summary>
    /// Here true means success and is ignored; false adds an entry with code "1" and dashes in the
    /// text fields.
    /// </summary>
    private void AddToErrorList(string test, bool error)
    {
      if (error == true)
      {
        return;
      }

      this.ErrorData = new InMotionTestError();

      this.ErrorData.ItemText1 = test;
      this.ErrorData.ItemText2 = "1";
      this.ErrorData.ItemText3 = "-";
      this.ErrorData.ItemText4 = "-";
      this.ErrorData.ItemText5 = "-";
      this.ErrorList.Add(this.ErrorData);
    }

    /// <summary> Background worker polls the device error while the rack is turning </summary>
    private void BackgroundWorker(int milliseconds, CancellationToken token)
    {
      // Captured on the calling thread so that ErrorList additions run there through Send, while
      // the loop itself runs on the pool.
      SynchronizationContext uiContext = SynchronizationContext.Current;
      Task.Run(async () =>
      {
        while (!token.IsCancellationRequested)
        {
          try
          {
            // Only the two turning states are polled; in any other state the loop just waits.
            if (ActMechanicsTestState == MechanicsTestState.RackIsTurningCwState || ActMechanicsTestState == MechanicsTestState.RackIsTurningCcwState)
            {
              
              var error = await _inMotionCommunication.GetLastError(CancellationTokenSource.Token);
              actErrorState = error;
              if (actErrorState.errorCode != 0)
              {
                DeviceMessage = actErrorState.errorMessage + " " + actErrorState.errorDetail;
                // The direction comes from the current state. Moving to a failed state ends
                // polling for that run, so each rack failure is recorded once.
                if (ActMechanicsTestState == MechanicsTestState.RackIsTurningCwState)
                {
                  uiContext.Send(x => AddToErrorList("RackCwTest", actErrorState), null);
                  SetResult(ExecutorResult.Failed, "RackCwTest");
                  ActMechanicsTestState = MechanicsTestState.RackCwFailedTestState;
                }
                else
                {
                  uiContext.Send(x => AddToErrorList("RackCcwTest", actErrorState), null);
                  SetResult(ExecutorResult.Failed, "RackCcwTest");
                  ActMechanicsTestState = MechanicsTestState.RackCcwFailedTestState;
                }
              }
            }
          }
          catch (Exception) { }

          // When the token is cancelled, Task.Delay throws outside the try block, which ends the
          // background task.
          await Task.Delay(TimeSpan.FromMilliseconds(milliseconds), token);
        }
      }, token);
    }

    /// <summary>
    /// Layout: a software-version row, the Results title, the checklist table and the remarks, then
    /// a device-error section only when ErrorList has entries. _instrumentInfo must already have
    /// been set by OnInitializeAsync.
    /// </summary>
    protected override void CreateRecord()
    {
      _recordService.StartRecord(GetType().FullName);

      var assessmentResult = new FormattedResult();

      assessmentResult.AppendTableRow(new TableRow {Values = new[] {InMotionText.SwVersion, _instrumentInfo.softwareVersion } });
      assessmentResult.AppendTitle(new Title { Key = "Base:Results" });
      this.AppendChecklistTable(assessmentResult);
      this.AppendRemarks(assessmentResult);



      if (ErrorList.Count > 0)
      {
        assessmentResult.AppendTitle(new Title { Key = "InMotion:DeviceErrorStatus" });
        try {
          foreach (var item in ErrorList)
          {
            // Each row has five columns: the test label, followed by the labelled code, message,
            // source and detail.
            assessmentResult.AppendTableRow(new TableRow
            {
              Values = new[] { item.ItemText1, InMotionText.Code + ": " + item.ItemText2, InMotionText.Message + ": " + item.ItemText3, InMotionText.Source + ": " + item.ItemText4, InMotionText.Detail + ": " + item.ItemText5 }
            });
          }
        }
        catch (Exception){}
      }

      // The record is finished with null right after its only part is appended.
      _recordService.AppendPart(assessmentResult);
      _recordService.FinishRecord(null);
    }
  }
}
