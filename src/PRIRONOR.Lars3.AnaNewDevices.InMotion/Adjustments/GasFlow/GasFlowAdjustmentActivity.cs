/*
 * Drives a two-point gas flow adjustment on a connected device as a checklist activity, advancing
 * a GasFlowAdjustmentState machine one phase per call to Proceed. Each phase goes through
 * DoFunctionAsync, which sets an in-progress state, sends the device command through ExecuteMethod
 * on a pool thread, and then moves to an end or error state depending on the returned error code.
 * ExecuteMethod reads that current state to decide whether to attach the target flow rate with
 * IntValue 1 or 2, so the state has to be set before the call. While in a stabilisation state, a
 * background loop polls the device for errors and the live flow rate. Cancelling stops further
 * phases, and Finish writes a record of the software version and the collected device errors.
 */
using inMotionService;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Executor.SynchronousExecutor;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Record;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.GasFlow
{
  public class GasFlowAdjustmentActivity : ChecklistActivity
  {
    /// <summary>
    /// Only its CoreState is read, so that activation can be refused unless the core is connected.
    /// </summary>
    private readonly ICore _core;
    /// <summary>
    /// Shared by Proceed, DoFunctionAsync, ExecuteMethod, OnCancelAsync and the background poller,
    /// which all branch on it.
    /// </summary>
    private GasFlowAdjustmentState _actGasFlowAdjustmentState;
    /// <summary>
    /// Each AddToErrorList call replaces this with a new instance before adding it to ErrorList.
    /// </summary>
    private IInMotionTestError ErrorData;
    private readonly IRecordService _recordService;
    /// <summary>
    /// Filled by OnInitializeAsync and read by CreateRecord for the software version row.
    /// </summary>
    private InMotionInstrumentInfo _instrumentInfo;
    public readonly ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();
    /// <summary>
    /// Filled both from the step logic and, through the captured UI context, from the poller; every
    /// entry goes into the record.
    /// </summary>
    public readonly ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();
    private ChecklistItem[] _items;
    private readonly IInMotionCommunication _inMotionCommunication;
    private string _deviceMessage;
    private float actGasFlowRate;
    /// <summary>
    /// Null until a value is entered, and cleared after every first set-point attempt, so the
    /// second point has to be entered again.
    /// </summary>
    private float? targetFlowRate;

    /// <summary>
    /// Builds new option objects on every access, so no two callers share the same checked flags.
    /// </summary>
    public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

    public override string Name => InMotionText.GasFlowAdjustmentTitle;

    public override IEnumerable<IChecklistItem> Checklist => this._items;

    /// <summary>
    /// Pass and Fail map to executor results, and N/A starts checked.
    /// </summary>
    private static IChecklistItemOption[] CreateOptions() => new IChecklistItemOption[3]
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

    public string DeviceMessage
    {
      get => this._deviceMessage;
      set
      {
        this._deviceMessage = value;
        this.RaisePropertyChanged(nameof (DeviceMessage));
      }
    }

    public float ActGasFlowRate
    {
      get => this.actGasFlowRate;
      set
      {
        this.actGasFlowRate = value;
        this.RaisePropertyChanged(nameof (ActGasFlowRate));
      }
    }

    public float? TargetFlowRate
    {
      get => this.targetFlowRate;
      set
      {
        // The value is stored and announced only after every check has passed.
        if (!value.HasValue)
          throw new ArgumentException(InMotionText.InputMustBeANumber);
        // The decimal scale sits in bits 16 to 23 of the flags word, which is byte 2 on a
        // little-endian host. For example, 45.25 has scale 2 and is rejected, while 45.5 has scale
        // 1 and passes.
        if (BitConverter.GetBytes(decimal.GetBits((Decimal) value.Value)[3])[2] > 1)
          throw new ArgumentException(string.Format(Text.MaxDecimalPlacesAllowed, 1));
        // The range depends on the phase: 30 to 70 in the first stabilisation and 180 to 220 in
        // the second. For example, 75 throws while stabilising at the first point but is accepted
        // in the init state, where only the null and decimal checks apply.
        if (this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentStabilisationState && (value < 30f || value > 70f))
          throw new ArgumentException(string.Format(InMotionText.GasFlowMustBeBetween, 30, 70));
        if (this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentStabilisationTwoState && (value < 180.0 || value > 220.0))
          throw new ArgumentException(string.Format(InMotionText.GasFlowMustBeBetween, 180.0, 220.0));
        this.targetFlowRate = value;
        this.RaisePropertyChanged(nameof (TargetFlowRate));
      }
    }

    public GasFlowAdjustmentState ActGasFlowAdjustmentState
    {
      get => this._actGasFlowAdjustmentState;
      set
      {
        this._actGasFlowAdjustmentState = value;
        this.RaisePropertyChanged(nameof (ActGasFlowAdjustmentState));
      }
    }

    public async Task Proceed()
    {
      // Each call advances one phase at most. Error, saved, ready and cancel states all fall to
      // the last branch on the next call, so the same call that reports a failure's follow-up also
      // ends the activity.
      if (this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentInitState)
        await this.StartGasFlowAdjustmentAsync();
      else if (this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentStabilisationState)
      {
        await this.PerformGasFlowAdjustmentValue1();
        // Assigned through the field because the setter throws on null; no change notification is
        // raised.
        this.targetFlowRate = new float?();
        // The state is unchanged only if the first set point succeeded, since a failure moves to
        // GasFlowAdjustmentSetFlowFailedState and a cancel to ReadyToFinishState.
        if (this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentStabilisationState)
          await this.StartGasFlowAdjustmentPartTwoAsync();
      }
      else if (this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentStabilisationTwoState)
      {
        await this.PerformGasFlowAdjustmentValue2();
        // The adjustment is only saved when the device accepted the second set point.
        if (this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentSaveState)
          await this.SaveGasFlowAdjustmentAsync();
      }
      else
      {
        this.ActGasFlowAdjustmentState = GasFlowAdjustmentState.FinishedState;
        this.State = ChecklistActivityState.Finished;
        await this.Finish();
      }
    }

    /// <summary>
    /// The activity starts in the Started checklist state. The record service is kept here for
    /// CreateRecord and is also passed to the base.
    /// </summary>
    public GasFlowAdjustmentActivity(
      IRecordService recordService,
      ICore core,
      IInMotionCommunication inMotionCommunication)
      : base(ChecklistActivityState.Started, recordService)
    {
      this._core = core;
      this._recordService = recordService;
      this._inMotionCommunication = inMotionCommunication;
    }

    protected override async Task OnCancelAsync()
    {
      // Setting ReadyToFinishState first makes a DoFunctionAsync that is in flight stop before it
      // can apply its end state.
      this.ActGasFlowAdjustmentState = GasFlowAdjustmentState.ReadyToFinishState;
      await this.ResetMechanicsAsync();
      // Set again because ResetMechanicsAsync leaves the state at ReadyState, or at
      // ResetMechanicsState if its command threw.
      this.ActGasFlowAdjustmentState = GasFlowAdjustmentState.ReadyToFinishState;
      await base.OnCancelAsync();
    }

    protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
    {
      // Started without awaiting; it runs until the token is cancelled or the activity reaches
      // Finished.
      this.BackgroundWorker(500, cancellationToken);
      await base.OnActivatedAsync(cancellationToken);
    }

    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
      this._instrumentInfo = await this._inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);
      await base.OnInitializeAsync(cancellationToken);
    }

    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
      // Activation is refused unless the core reports a connection.
      if (this._core.CoreState != CoreState.Connected)
        throw new ConnectionRequiredException();
      await base.OnActivateAsync(cancellationToken);
    }

    protected override void OnReset()
    {
      // Rebuilds a single checklist item with freshly created options on every reset.
      this._items = new List<ChecklistItem>()
      {
        new ChecklistItem("", "", InMotionText.CheckIfTheMovement, CreateOptions(), true, null)
      }.ToArray();
      base.OnReset();
    }

    private async Task DoFunctionAsync(
      GasFlowAdjustmentState state,
      string errorText,
      InMotionMethods method,
      GasFlowAdjustmentState errorState,
      GasFlowAdjustmentState endState)
    {
      // Once a cancel has set ReadyToFinishState, every later step does nothing.
      if (this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.ReadyToFinishState)
        return;
      // Must be set before ExecuteMethod runs, because it reads this state to pick the parameters
      // for set point one or two.
      this.ActGasFlowAdjustmentState = state;
      InMotionError err;
      // Only the four gas flow commands are accepted. Any other method, or an exception from the
      // device call, ends in GasFlowAdjustmentFailedState without setting Result.
      switch (method)
      {
        case InMotionMethods.StartGasFlowAdjustment:
        case InMotionMethods.PerformGasFlowAdjustment:
        case InMotionMethods.SaveGasFlowAdjustment:
        case InMotionMethods.StartGasFlowAdjustmentPartTwo:
          try
          {
            err = (InMotionError) await this.ExecuteMethod(method);
            break;
          }
          catch (Exception)
          {
            this.ActGasFlowAdjustmentState = GasFlowAdjustmentState.GasFlowAdjustmentFailedState;
            return;
          }
        default:
          this.ActGasFlowAdjustmentState = GasFlowAdjustmentState.GasFlowAdjustmentFailedState;
          return;
      }
      // Error code 0 means success and adds nothing to ErrorList; any other code is listed and
      // makes Result Failed.
      this.AddToErrorList(errorText, err);
      this.Result = err.errorCode == 0U ? ExecutorResult.Passed : ExecutorResult.Failed;
      if (err.errorCode == 0U)
      {
        // If a cancel happened during the awaited call, ReadyToFinishState is kept instead of
        // being overwritten by the end state.
        if (this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.ReadyToFinishState)
          return;
        this.ActGasFlowAdjustmentState = endState;
      }
      else
      {
        this.DeviceMessage = err.errorMessage + " " + err.errorDetail;
        this.ActGasFlowAdjustmentState = errorState;
      }
    }

    /// <summary>
    /// The five step helpers differ only in their in-progress, error and end states. The first set
    /// point returns to stabilisation so the poller resumes, and the second moves on to
    /// GasFlowAdjustmentSaveState.
    /// </summary>
    private async Task StartGasFlowAdjustmentAsync() => await this.DoFunctionAsync(GasFlowAdjustmentState.GasFlowAdjustmentStartedState, "", InMotionMethods.StartGasFlowAdjustment, GasFlowAdjustmentState.GasFlowAdjustmentFailedState, GasFlowAdjustmentState.GasFlowAdjustmentStabilisationState);

    private async Task StartGasFlowAdjustmentPartTwoAsync() => await this.DoFunctionAsync(GasFlowAdjustmentState.GasFlowAdjustmentStartedState, "", InMotionMethods.StartGasFlowAdjustmentPartTwo, GasFlowAdjustmentState.GasFlowAdjustmentFailedState, GasFlowAdjustmentState.GasFlowAdjustmentStabilisationTwoState);

    private async Task SaveGasFlowAdjustmentAsync() => await this.DoFunctionAsync(GasFlowAdjustmentState.GasFlowAdjustmentSaveState, "", InMotionMethods.SaveGasFlowAdjustment, GasFlowAdjustmentState.GasFlowAdjustmentSaveFailedState, GasFlowAdjustmentState.GasFlowAdjustmentSavedState);

    private async Task PerformGasFlowAdjustmentValue1() => await this.DoFunctionAsync(GasFlowAdjustmentState.GasFlowAdjustmentSetFlowOneState, "", InMotionMethods.PerformGasFlowAdjustment, GasFlowAdjustmentState.GasFlowAdjustmentSetFlowFailedState, GasFlowAdjustmentState.GasFlowAdjustmentStabilisationState);

    private async Task PerformGasFlowAdjustmentValue2() => await this.DoFunctionAsync(GasFlowAdjustmentState.GasFlowAdjustmentSetFlowTwoState, "", InMotionMethods.PerformGasFlowAdjustment, GasFlowAdjustmentState.GasFlowAdjustmentSetFlowFailedState, GasFlowAdjustmentState.GasFlowAdjustmentSaveState);

    /// <summary>
    /// Called on cancel. Any exception is swallowed and leaves the state at ResetMechanicsState,
    /// while a nonzero device code is only added to the list.
    /// </summary>
    public async Task ResetMechanicsAsync()
    {
      try
      {
        this.ActGasFlowAdjustmentState = GasFlowAdjustmentState.ResetMechanicsState;
        string err = InMotionText.ResetMechanics;
        // Sent without flow values, because ExecuteMethod adds them only in the two set-flow
        // states.
        InMotionError errCheck = (InMotionError) await this.ExecuteMethod(InMotionMethods.ResetMechanics);
        this.AddToErrorList(err, errCheck);
        this.ActGasFlowAdjustmentState = GasFlowAdjustmentState.ReadyState;
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Returns null when the activity is ready to finish; otherwise it runs the command on the
    /// thread pool with the activity's cancellation token. For example, in
    /// GasFlowAdjustmentSetFlowTwoState with TargetFlowRate 200, the executor gets FloatValue 200
    /// and IntValue 2.
    /// </summary>
    private async Task<object> ExecuteMethod(InMotionMethods inMotionMethod)
    {
      object result;
      if (this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.ReadyToFinishState)
        result = null;
      else if (this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentSetFlowOneState)
      {
        result = await Task.Run<object>(async () => await new SynchronousExecutor(this._inMotionCommunication, inMotionMethod, this.CancellationTokenSource)
        {
          FloatValue = this.TargetFlowRate,
          IntValue = 1
        }.Execute(new uint?(0U)), this.CancellationTokenSource.Token);
      }
      else
      {
        // Every state other than the two set-flow states sends the command without values.
        if (this.ActGasFlowAdjustmentState != GasFlowAdjustmentState.GasFlowAdjustmentSetFlowTwoState)
          return await Task.Run<object>(async () => await new SynchronousExecutor(this._inMotionCommunication, inMotionMethod, this.CancellationTokenSource).Execute(new uint?(0U)), this.CancellationTokenSource.Token);
        result = await Task.Run<object>(async () => await new SynchronousExecutor(this._inMotionCommunication, inMotionMethod, this.CancellationTokenSource)
        {
          FloatValue = this.TargetFlowRate,
          IntValue = 2
        }.Execute(new uint?(0U)), this.CancellationTokenSource.Token);
      }
      return result;
    }

    /// <summary>
    /// Setting Finished also ends the poller loop at its next check. The record is written after
    /// completion is raised.
    /// </summary>
    public override Task Finish()
    {
      this.State = ChecklistActivityState.Finished;
      this.RaiseCompleted();
      this.CreateRecord();
      return Task.FromResult<int>(0);
    }

    protected override void CreateRecord()
    {
      try
      {
        // The record is keyed by this type's full name.
        this._recordService.StartRecord(this.GetType().FullName);
        this._recordService.AddConversionDictionary(RecordHelper.ConversionDictionary);
        FormattedResult formattedResult = new FormattedResult();
        formattedResult.AppendTableRow(new TableRow()
        {
          Values = new string[2]
          {
            InMotionText.SwVersion,
            this._instrumentInfo.softwareVersion
          }
        });
        formattedResult.AppendTitle(new Title()
        {
          Key = "InMotion:GasFlowAdjustmentTitle"
        });
        formattedResult.AppendParameter(new Parameter()
        {
          Key = "InMotion:GasFlowAdjustmentTitle",
          Value = InMotionText.Done
        });
        // The error section is written only when at least one device error was collected, with one
        // five-column row per error.
        if (this.ErrorList.Count > 0)
        {
          formattedResult.AppendTitle(new Title()
          {
            Key = "InMotion:DeviceErrorStatus"
          });
          try
          {
            foreach (IInMotionTestError error in this.ErrorList)
            {
              formattedResult.AppendTableRow(new TableRow()
              {
                Values = new string[5]
                {
                  error.ItemText1,
                  InMotionText.Code + ": " + error.ItemText2,
                  InMotionText.Message + ": " + error.ItemText3,
                  InMotionText.Source + ": " + error.ItemText4,
                  InMotionText.Detail + ": " + error.ItemText5
                }
              });
            }
          }
          catch (Exception)
          {
          }
        }
        // An exception while building the part skips AppendPart, but FinishRecord below still
        // runs.
        this._recordService.AppendPart(formattedResult);
      }
      catch
      {
      }
      this._recordService.FinishRecord(null);
    }

    private void BackgroundWorker(int milliseconds, CancellationToken token)
    {
      // Captured on the calling thread so that ErrorList is changed on that context rather than on
      // the pool thread.
      SynchronizationContext uiContext = SynchronizationContext.Current;
      Task.Run(async () =>
      {
        // The loop polls only in the two stabilisation states and otherwise idles in 50 ms waits.
        // With the 500 ms interval from OnActivatedAsync, a reading lands about every 550 ms.
        while (!token.IsCancellationRequested && this.State != ChecklistActivityState.Finished)
        {
          try
          {
            if (this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentStabilisationState || this.ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentStabilisationTwoState)
            {
              InMotionError actErrorState = await this._inMotionCommunication.GetLastError(this.CancellationTokenSource.Token);
              // A device error sets the message, lists the error, marks the state failed and
              // leaves the loop, so this loop does not poll again.
              if (actErrorState.errorCode != 0U)
              {
                DeviceMessage = actErrorState.errorMessage + " " + actErrorState.errorDetail;
                InMotionError state = actErrorState;
                // Send blocks until the captured context has added the error.
                uiContext.Send(x =>
                {
                  this.AddToErrorList("", state);
                }, null);
                this.ActGasFlowAdjustmentState = GasFlowAdjustmentState.GasFlowAdjustmentFailedState;
                break;
              }
              // Item2 of the device reply is published through ActGasFlowRate.
              ActGasFlowRate = (await this._inMotionCommunication.GetActGasFlowRate(token)).Item2;
              await Task.Delay(TimeSpan.FromMilliseconds(milliseconds), token);
            }
          }
          catch (Exception)
          {
          }
          // This wait is outside the try, so a cancelled token ends the task here with an
          // exception rather than another pass.
          await Task.Delay(50, token);
        }
      }, token);
    }

    private void AddToErrorList(string test, InMotionError error)
    {
      // Success codes are ignored, so only device errors reach the list and the record.
      if (error.errorCode == 0U)
        return;
      this.ErrorData = new InMotionTestError();
      this.ErrorData.ItemText1 = test;
      this.ErrorData.ItemText2 = error.errorCode.ToString();
      this.ErrorData.ItemText2 = error.errorCode.ToString();
      // Empty message, source or detail strings are stored as "-"; for example, an empty
      // errorSource becomes "-".
      this.ErrorData.ItemText3 = error.errorMessage.Length > 0 ? error.errorMessage : "-";
      this.ErrorData.ItemText4 = error.errorSource.Length > 0 ? error.errorSource : "-";
      this.ErrorData.ItemText5 = error.errorDetail.Length > 0 ? error.errorDetail : "-";
      this.ErrorList.Add(this.ErrorData);
    }
  }
}
