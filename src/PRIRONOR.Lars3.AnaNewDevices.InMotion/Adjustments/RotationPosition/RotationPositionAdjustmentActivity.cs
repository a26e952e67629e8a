/*
 * Runs a one-item checklist activity that adjusts a rotation position on an InMotion instrument,
 * tracked through the bindable ActRotationPositionAdjustmentState. Proceed and the public step,
 * check and reset methods mostly go through DoFunctionAsync. DoFunctionAsync moves to a "busy"
 * state and runs the device method on a background task through ExecuteMethod, swapping in Px
 * variants when IsPxDevice is set. It then logs a nonzero error into ErrorList, sets Result and
 * moves to a success or error state. OnInitializeAsync fetches the Px flag and instrument info
 * that OnReset and CreateRecord read later. Once cancelling sets ReadyToFinishState,
 * DoFunctionAsync and ExecuteMethod return without contacting the device.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.RotationPosition
{
  public class RotationPositionAdjustmentActivity : InMotionChecklistBaseActivity
  {
    private readonly ICore _core;
    private RotationPositionAdjustmentState _actRotationPositionAdjustmentState;

    public  readonly ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
    /// <summary>
    /// Filled only by AddToErrorList with failed device calls; CreateRecord writes each entry as
    /// one row of the error log.
    /// </summary>
    public  readonly ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();
    private IInMotionTestError ErrorData;

    #region Checklist Management

    /// <summary>
    /// Rebuilt by OnReset with a single item whose identifier "RotationPositionAdjustment" is the
    /// one DeleteResult looks for.
    /// </summary>
    private ChecklistItem[] _items;
    private readonly IInMotionCommunication _inMotionCommunication;
    private readonly IRecordService _recordService;
    /// <summary>
    /// Set in OnInitializeAsync; CreateRecord reads its softwareVersion for the first record row.
    /// </summary>
    private inMotionService.InMotionInstrumentInfo _instrumentInfo;

    /// <summary>
    /// Builds a new option array on every read, so callers never share option objects.
    /// </summary>
    public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();


    public override string Name => Properties.InMotionText.RotationPositionAdjustmentTitle;

    public override IEnumerable<IChecklistItem> Checklist => _items;

    private bool isPxDevice;

    /// <summary>
    /// Set during initialization from whether a Px function board is present; it picks the
    /// checklist text and the Px device methods.
    /// </summary>
    public bool IsPxDevice
    {
      get => isPxDevice;
      private set
      {
        isPxDevice = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// Pass, Fail and NA options with NA checked, so an untouched item reports not available.
    /// </summary>
    private static IChecklistItemOption[] CreateOptions()
    {
      return new IChecklistItemOption[]
      {
        new ChecklistItemOption()
        {
          Name = Text.ChecklistResultPass,
          RelatedResult = ExecutorResult.Passed
        },
        new ChecklistItemOption()
        {
          Name = Text.ChecklistResultFail,
          RelatedResult = ExecutorResult.Failed
        },
        new ChecklistItemOption()
        {
          Name = Text.NA,
          RelatedResult = ExecutorResult.NotAvailable,
          IsChecked = true
        }
      };
    }

    #endregion Checklist Management

    private string _deviceMessage;

    /// <summary>
    /// Set only on a failed device call to the error message and detail joined by a space; a later
    /// success does not clear it.
    /// </summary>
    public string DeviceMessage
    {
      get => _deviceMessage;
      set
      {
        _deviceMessage = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// 设置当前状态
    /// </summary>
    public RotationPositionAdjustmentState ActRotationPositionAdjustmentState
    {
      get => _actRotationPositionAdjustmentState;
      set
      {
        _actRotationPositionAdjustmentState = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// 进入下一个状态方法,实现不同的状态执行不同的动作
    /// </summary>
    /// <returns></returns>
    public async Task Proceed()
    {
      // A repeat from the test state writes a record of the finished run before starting over.
      if (ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.RotationPositionAdjustmentTestRepeatState)
      {
        CreateRecord();
        await StartRotationPositionAdjustmentAsync();
        return;
      }

      if (ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.ReadyState)
      {
        await StartRotationPositionAdjustmentAsync();
        return;
      }

      if (ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.RotationPositionAdjustmentRunningState)
      {
        await SaveRotationPositionAdjustmentAsync();
        return;
      }

      // Any state other than the three above resets the mechanics and ends the activity. For
      // example, a successful save leaves TestState, so the next Proceed finishes.
      await ResetMechanicsAsync();
      State = ChecklistActivityState.ReadyToFinish;
      await Finish();
    }

    /// <summary>
    /// The base starts in ChecklistActivityState.Started.
    /// </summary>
    public RotationPositionAdjustmentActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication) : base(ChecklistActivityState.Started, recordService)
    {
      _core = core;
      _inMotionCommunication = inMotionCommunication;
      _recordService = recordService;
    }

    protected override async Task OnCancelAsync()
    {
      // Setting this first makes pending and later DoFunctionAsync and ExecuteMethod calls return
      // without touching the device.
      ActRotationPositionAdjustmentState = RotationPositionAdjustmentState.ReadyToFinishState;
      await base.OnCancelAsync();
    }

    protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
    {
      await base.OnActivatedAsync(cancellationToken);
    }

    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
      // The Px flag and instrument info are fetched before base initialization runs.
      IsPxDevice = await _inMotionCommunication.HasPxFunctionBoardAsync(cancellationToken);

      _instrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);

      await base.OnInitializeAsync(cancellationToken);
    }

    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
      if (_core.CoreState != CoreState.Connected)
      {
        // Activation fails unless the core reports a connected state.
        throw new ConnectionRequiredException();
      }

      await base.OnActivateAsync(cancellationToken);
    }

    protected override void OnReset()
    {
      var adjustmentChecks = new List<ChecklistItem>();

      // Uses the IsPxDevice value current when reset runs, so the item text matches the device
      // type found at initialization.
      if (IsPxDevice)
      {
        adjustmentChecks.Add(new ChecklistItem("", "RotationPositionAdjustment",
          Properties.InMotionText.CheckIfTheArmCanMove,
          CreateOptions(), true));
      }
      else
      {
        adjustmentChecks.Add(new ChecklistItem("", "RotationPositionAdjustment",
        Properties.InMotionText.CheckIfTheMovement,
        CreateOptions(), true));
      }

      _items = adjustmentChecks.ToArray();

      base.OnReset();
    }

    /// <summary>
    /// Runs one device method. state is shown while it runs, errorText labels a logged error,
    /// endState follows errorCode 0 and errorState follows any other code. Exceptions set a failed
    /// state and return without changing Result.
    /// </summary>
    private async Task DoFunctionAsync(RotationPositionAdjustmentState state, string errorText, InMotionMethods method, RotationPositionAdjustmentState errorState, RotationPositionAdjustmentState endState)
    {
      // Marks the item's NA option checked before each action.
      DeleteResult("RotationPositionAdjustment");

      // Nothing is sent once the activity is finishing.
      if (ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.ReadyToFinishState)
      {
        return;
      }

      ActRotationPositionAdjustmentState = state;
      inMotionService.InMotionError resError;

      switch (method)
      {
        case InMotionMethods.StartRotationAdjustment:
        case InMotionMethods.SaveRotationAdjustment:
        case InMotionMethods.CheckRotationAdjustment:
          try
          {

            // Start, save and the step methods have Px variants on Px devices; the check method is
            // sent unchanged.
            if (IsPxDevice && (method == InMotionMethods.StartRotationAdjustment))
            {
              method = InMotionMethods.StartPxRotationAdjustment;
            }

            if (IsPxDevice && (method == InMotionMethods.SaveRotationAdjustment))
            {
              method = InMotionMethods.SavePxRotationAdjustment;
            }

            // The Px save returns a result object wrapping the error, while the other methods here
            // return the error directly.
            if (method == InMotionMethods.SavePxRotationAdjustment)
            {
              var inMotionPxRotationAdjRes =
                (inMotionService.InMotionPXRotationAdjRes)await ExecuteMethod(method);

              resError = (inMotionPxRotationAdjRes).error;
            }
            else
            {
              resError = (inMotionService.InMotionError)await ExecuteMethod(method);
            }
          }
          catch (Exception)
          {
            ActRotationPositionAdjustmentState = RotationPositionAdjustmentState.RotationPositionAdjustmentFailedState;
            return;
          }

          break;

        case InMotionMethods.RotationAdjustmentStepUp:
        case InMotionMethods.RotationAdjustmentStepDown:
          try
          {
            if (IsPxDevice && (method == InMotionMethods.RotationAdjustmentStepUp))
            {
              method = InMotionMethods.PxRotationAdjustmentStepUp;
            }

            if (IsPxDevice && (method == InMotionMethods.RotationAdjustmentStepDown))
            {
              method = InMotionMethods.PxRotationAdjustmentStepDown;
            }

            // Step methods return motor adjustment results; only their error part is used.
            resError =
              ((inMotionService.FinalInspectionMotorAdjustmentResults)await ExecuteMethod(method)).error;
          }
          catch (Exception)
          {
            ActRotationPositionAdjustmentState = RotationPositionAdjustmentState.RotationPositionAdjustmentFailedState;
            return;
          }

          break;

        case InMotionMethods.ResetRotationAdjustment:
          try
          {
            resError = (inMotionService.InMotionError)await ExecuteMethod(method);
          }
          catch (Exception)
          {
            // Reset failures get their own state, unlike the other methods.
            ActRotationPositionAdjustmentState = RotationPositionAdjustmentState.ResetRotationAdjustmentFailedSate;
            return;
          }

          break;

        // Methods this switch does not handle end in the failed state without calling the device.
        default:
          ActRotationPositionAdjustmentState = RotationPositionAdjustmentState.RotationPositionAdjustmentFailedState;
          return;
      }

      AddToErrorList(errorText, resError);
      Result = resError.errorCode == 0 ? ExecutorResult.Passed : ExecutorResult.Failed;

      if (resError.errorCode == 0)
      {
        // A cancel arriving during the awaited call keeps ReadyToFinishState instead of the
        // success state.
        if (ActRotationPositionAdjustmentState != RotationPositionAdjustmentState.ReadyToFinishState)
        {
          ActRotationPositionAdjustmentState = endState;
        }
      }
      else
      {
        DeviceMessage = resError.errorMessage + " " + resError.errorDetail;
        ActRotationPositionAdjustmentState = errorState;
      }
    }

    /// <summary>
    /// Success leaves the running state, where the tower can be stepped or the position saved.
    /// </summary>
    private async Task StartRotationPositionAdjustmentAsync()
    {
      await DoFunctionAsync(
        RotationPositionAdjustmentState.RotationPositionAdjustmentStartedState, 
        "", 
        InMotionMethods.StartRotationAdjustment,
        RotationPositionAdjustmentState.RotationPositionAdjustmentFailedState, 
        RotationPositionAdjustmentState.RotationPositionAdjustmentRunningState);
    }

    /// <summary>
    /// Moves from the test-running state to the test state on success.
    /// </summary>
    public async Task CheckRotationPositionAdjustmentAsync()
    {
      await DoFunctionAsync(RotationPositionAdjustmentState.RotationPositionAdjustmentTestRunningState, "", InMotionMethods.CheckRotationAdjustment,
        RotationPositionAdjustmentState.RotationPositionAdjustmentFailedState, RotationPositionAdjustmentState.RotationPositionAdjustmentTestState);
    }

    /// <summary>
    /// Returns to the running state on success so stepping can repeat.
    /// </summary>
    public async Task MoveTowerStepUpAsync()
    {
      await DoFunctionAsync(RotationPositionAdjustmentState.TowerMovingState, "", InMotionMethods.RotationAdjustmentStepUp,
        RotationPositionAdjustmentState.RotationPositionAdjustmentFailedState, RotationPositionAdjustmentState.RotationPositionAdjustmentRunningState);
    }

    public async Task MoveTowerStepDownAsync()
    {
      await DoFunctionAsync(RotationPositionAdjustmentState.TowerMovingState, "", InMotionMethods.RotationAdjustmentStepDown,
        RotationPositionAdjustmentState.RotationPositionAdjustmentFailedState, RotationPositionAdjustmentState.RotationPositionAdjustmentRunningState);
    }

    /// <summary>
    /// Save failures use a dedicated state; success moves on to the test state.
    /// </summary>
    private async Task SaveRotationPositionAdjustmentAsync()
    {
      await DoFunctionAsync(RotationPositionAdjustmentState.RotationPositionAdjustmentSaveState, "", InMotionMethods.SaveRotationAdjustment,
        RotationPositionAdjustmentState.RotationPositionAdjustmentSaveFailedState, RotationPositionAdjustmentState.RotationPositionAdjustmentTestState);
    }

    /// <summary>
    /// Bypasses DoFunctionAsync, so Result is not changed. Any returned error is logged under the
    /// reset text, but the state goes back to ready whatever the code. An exception is swallowed
    /// and leaves ResetMechanicsState.
    /// </summary>
    public async Task ResetMechanicsAsync()
    {
      try
      {
        ActRotationPositionAdjustmentState = RotationPositionAdjustmentState.ResetMechanicsState;
        string startMessage = Properties.InMotionText.ResetMechanics;
        var result = await ExecuteMethod(InMotionMethods.ResetMechanics);

        AddToErrorList(startMessage, (inMotionService.InMotionError)result);
        ActRotationPositionAdjustmentState = RotationPositionAdjustmentState.ReadyState;
      }
      catch (Exception)
      {
        
      }
    }

    /// <summary>
    /// On success the activity returns to the ready state, ready for a new start.
    /// </summary>
    public async Task ResetRotationAdjustmentAsync()
    {
      try
      {
        await DoFunctionAsync(RotationPositionAdjustmentState.ResetRotationAdjustmentSate, Properties.InMotionText.ResetRotationAdjustment,
          InMotionMethods.ResetRotationAdjustment, RotationPositionAdjustmentState.ResetRotationAdjustmentFailedSate,
          RotationPositionAdjustmentState.ReadyState);
      }
      catch (Exception)
      {
       
      }
    }
    

    /// <summary>
    /// Returns null while finishing; otherwise it runs a new SynchronousExecutor on the thread
    /// pool, sharing the activity's CancellationTokenSource. Cancellation shows up as an exception
    /// that the callers catch.
    /// </summary>
    private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
    {
      if (ActRotationPositionAdjustmentState == RotationPositionAdjustmentState.ReadyToFinishState)
      {
        return null;
      }

      return await Task.Run(async () => await new SynchronousExecutor(_inMotionCommunication, inMotionMethod, CancellationTokenSource).Execute(), CancellationTokenSource.Token);
    }

    /// <summary>
    /// Resets the options of the given checklist item to NA
    /// </summary>
    /// <param name="testIdentifier"></param>
    private void DeleteResult(string testIdentifier)
    {
      // Requires OnReset to have filled the checklist before any device action runs.
      foreach (IChecklistItem item in Checklist)
      {
        if (item.Identifier == testIdentifier)
        {
          foreach (IChecklistItemOption option in item.Options)
          {
            if (option.Name == Text.NA)
            {
              option.IsChecked = true;
            }
          }
        }
      }
    }

    private void AddToErrorList(string test, inMotionService.InMotionError error)
    {
      // Successful calls are not logged.
      if (error.errorCode == 0)
      {
        return;
      }

      ErrorData = new InMotionTestError();
      ErrorData.ItemText1 = test;
      ErrorData.ItemText2 = error.errorCode.ToString();
      ErrorData.ItemText2 = error.errorCode.ToString();
      // Empty texts become "-" so no cell in the record's error table is blank.
      ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
      ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
      ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";
      ErrorList.Add(ErrorData);
    }

    /// <summary>
    /// Record order: software version row, results title, checklist table, remarks, then the error
    /// log only when errors exist. The record is appended and finished before the customer report
    /// entry is created.
    /// </summary>
    protected override void CreateRecord()
    {
      _recordService.StartRecord(GetType().FullName);

      var result = new FormattedResult();
      result.AppendTableRow(new TableRow { Values = new[] { InMotionText.SwVersion, _instrumentInfo.softwareVersion } });

      result.AppendTitle(new Title { Key = "Base:Results" });
      AppendChecklistTable(result);
      AppendRemarks(result);

      // Create Errorlog
      if (ErrorList.Count > 0)
      {
        // Each logged error becomes one row of five cells: the test label, then code, message,
        // source and detail, each prefixed with its caption.
        result.AppendTitle(new Title { Key = "InMotion:DeviceErrorStatus" });
        try
        {
          foreach (var item in ErrorList)
          {
            result.AppendTableRow(new TableRow
            {
              Values = new[]
              {
                item.ItemText1,
                InMotionText.Code + ": " + item.ItemText2,
                InMotionText.Message + ": " + item.ItemText3,
                InMotionText.Source + ": " + item.ItemText4,
                InMotionText.Detail + ": " + item.ItemText5
              }
            });
          }
        }
        catch (Exception)
        {
          // ignored
        }
      }

      _recordService.AppendPart(result);
      _recordService.FinishRecord();

      CreateCustomerReportEntry();
    }


  }
}
