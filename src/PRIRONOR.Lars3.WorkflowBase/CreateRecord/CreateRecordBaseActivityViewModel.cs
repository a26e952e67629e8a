/*
 * Presents CreateRecordBaseActivity to a view by mapping the activity's state to an instruction
 * text, a button label and a proceed command. It listens to the activity's PropertyChanged, and
 * when State changes it re-queries the command and announces the dependent properties, so the view
 * follows each transition ProceedAsync makes.
 */
namespace PRIRONOR.Lars3.WorkflowBase.CreateRecord
{
  using System;
  using PRIRONOR.Lars3.Style.Controls;
  using PRIRONOR.Lars3.WorkflowBase.Properties;
  using Text = PRIRONOR.Lars3.Properties.Text;
  using Prism.Commands;

  public class CreateRecordBaseActivityViewModel : ValidatableObservableObject, IViewModel
  {
    private readonly CreateRecordBaseActivity _activity;

    public string Name => _activity.Name;

    public bool IsInstructionVisible => _activity.State == CreateRecordState.WaitForCreating;

    /// <summary>
    /// Subclasses can swap the text shown before creation starts.
    /// </summary>
    protected virtual string WaitForCreationInstructionText => WorkflowBaseText.ClickNextToCreateTheReport;

    public virtual Instruction Instruction
    {
      get
      {
        switch (_activity.State)
        {
          case CreateRecordState.WaitForCreating:
            return new Instruction(WaitForCreationInstructionText);
          case CreateRecordState.Creating:
            return new Instruction(WorkflowBaseText.PleaseWait);
          case CreateRecordState.Created:
            return new Instruction(WorkflowBaseText.ReportIsSuccessfullySendToDsmMyWork, InstructionCharacter.Info);
          case CreateRecordState.CreatingFailed:
            return new Instruction(WorkflowBaseText.ReportCreationFailed, InstructionCharacter.Error);
          case CreateRecordState.Finished:
            return new Instruction("");
          // UserHasNoRights has no case here, so reading Instruction in that state throws.
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    public virtual string ProceedLabel
    {
      get
      {
        switch (_activity.State)
        {
          // In these two states the next proceed finishes the activity, hence the Finish label.
          case CreateRecordState.CreatingFailed:
          case CreateRecordState.Created:
            return Text.Finish;
          default:
            return Text.Next;
        }
      }
    }

    public DelegateCommand ProceedCommand { get; }

    public CreateRecordBaseActivityViewModel(CreateRecordBaseActivity activity)
    {
      _activity = activity;
      ProceedCommand = new DelegateCommand(Proceed, CanProceed);
      // This subscription ties state changes in the activity to the bindable properties of this
      // view model.
      _activity.PropertyChanged += _activity_PropertyChanged;
    }

    private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(CreateRecordBaseActivity.State))
      {
        ProceedCommand.RaiseCanExecuteChanged();
        RaisePropertyChanged(nameof(Instruction));
        RaisePropertyChanged(nameof(ProceedLabel));
        RaisePropertyChanged(nameof(IsInstructionVisible));
      }
    }

    /// <summary>
    /// The command cannot await this async void method; failures during report creation are already
    /// turned into CreatingFailed by the activity.
    /// </summary>
    private async void Proceed()
    {
      await _activity.ProceedAsync();
    }

    protected virtual bool CanProceed()
    {
      // Disabled while generation runs and after completion; in Created or CreatingFailed it stays
      // enabled so the user can finish.
      return (_activity.State != CreateRecordState.Finished) && !(_activity.State == CreateRecordState.Creating);
    }
  }
}
