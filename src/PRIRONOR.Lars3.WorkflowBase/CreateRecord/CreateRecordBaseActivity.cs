/*
 * Drives a one-shot report creation step as a small state machine. The first ProceedAsync from
 * WaitForCreating generates the report through the file handler and lands in Created (Passed) or
 * CreatingFailed (Failed). The next ProceedAsync moves to Finished and raises completion. Every
 * state change goes out through PropertyChanged for the view model.
 */
namespace PRIRONOR.Lars3.WorkflowBase.CreateRecord
{
  using System;
  using System.Threading.Tasks;
  using Activity;
  using PRIRONOR.Lars3.WorkflowBase.Properties;

  public enum CreateRecordState
  {
    WaitForCreating,
    Creating,
    Created,
    CreatingFailed,
    UserHasNoRights,
    Finished
  }

  public class CreateRecordBaseActivity : BaseActivity
  {
    /// <summary>
    /// Starts as WaitForCreating, the enum's first (zero) value.
    /// </summary>
    private CreateRecordState _state;
    private readonly ICustomerReportFileHandler _customerReportFileHandler;
 
    public override string Name => WorkflowBaseText.CreateSmartCheckReport;

    public CreateRecordBaseActivity(ICustomerReportFileHandler customerReportFileHandler)
    {
      _customerReportFileHandler = customerReportFileHandler;
    }

    public CreateRecordState State
    {
      get => _state;
      set
      {
        // Setting the same value again raises no notification.
        if (value != _state)
        {
          _state = value;
          RaisePropertyChanged();
        }
      }
    }

    private void Finish()
    {
      RaiseCompleted();
    }

    private async Task CreateReportAsync()
    {
      await _customerReportFileHandler.CreateDefReportXmlAsync();
      // Holds the Creating state for two more seconds after the report has been generated.
      await Task.Delay(2000);
    }

    public virtual async Task ProceedAsync()
    {
      // Any other state, such as Creating, Finished or UserHasNoRights, makes ProceedAsync do
      // nothing.
      switch (State)
      {
        case CreateRecordState.WaitForCreating:
        {
          try
          {
            State = CreateRecordState.Creating;
            await CreateReportAsync();
            State = CreateRecordState.Created;
            Result = ExecutorResult.Passed;
          }
          catch (Exception)
          {
            State = CreateRecordState.CreatingFailed;
            Result = ExecutorResult.Failed;
          }

          break;
        }

        case CreateRecordState.CreatingFailed:
        case CreateRecordState.Created:
        {
          State = CreateRecordState.Finished;
          Finish();
          break;
        }
      }
    }

    protected override async Task OnCancelAsync()
    {
      await base.OnCancelAsync();
    }

    /// <summary>
    /// Cancelling is blocked only while the report is being generated.
    /// </summary>
    public bool CanCancel => !(State == CreateRecordState.Creating);
  }
}
