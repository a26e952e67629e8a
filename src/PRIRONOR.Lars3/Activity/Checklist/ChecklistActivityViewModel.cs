/*
 * Presents a ChecklistActivity to a view by passing through its name, items, options and remark,
 * and by turning its State into enabled commands, a label and an instruction. The activity's
 * PropertyChanged events for "State", "Checklist", "Remark" or an empty name are raised again as
 * view-model changes, and the affected commands are re-queried. Proceed starts the activity while
 * it awaits start and finishes it when it is ready to finish. Reset asks for confirmation through
 * CancelConfirmationRequest only when there is unsaved data. Validation errors on the view model
 * block Proceed at ReadyToFinish.
 */
using PRIRONOR.Lars3.Activity;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.Style.Controls;
using Text = PRIRONOR.Lars3.Properties.Text;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Activity.Checklist
{
  public abstract class ChecklistActivityViewModel : ValidatableObservableObject, IViewModel
  {
    /// <summary>
    /// The command checks read the activity's State when called, so the view only sees new
    /// enablement after the handlers below raise CanExecuteChanged.
    /// </summary>
    private readonly ChecklistActivity _activity;
    private static readonly ILogger Logger = new Logger();

    public abstract Instruction Instruction { get; }

    public string Name
    {
      get { return _activity.Name; }
    }

    public InteractionRequest<IConfirmation> CancelConfirmationRequest { get; }

    public string Remark
    {
      get { return GetProperty<string>("Remark"); }
      set { SetProperty("Remark", value); }
    }

    public string RemarkTitle
    {
      get { return _activity.IsRemarkForInternalUseOnly ? Text.RemarksTitleInternalUseOnly : Text.RemarksTitle; }
    }

    public bool CanEdit
    {
      // Items are editable only in Started and ReadyToFinish; CanCheckAll returns this same value.
      get { return (_activity.State == ChecklistActivityState.Started || _activity.State == ChecklistActivityState.ReadyToFinish); }
    }

    public virtual bool CanProceed()
    {
      // Proceed is allowed to start in AwaitingStart, or to finish in ReadyToFinish while no
      // validation error exists; every other state disables it.
      return _activity.State == ChecklistActivityState.AwaitingStart ||
        (_activity.State == ChecklistActivityState.ReadyToFinish && !HasErrors);
    }

    public bool CanReset()
    {
      return _activity.State == ChecklistActivityState.Started || _activity.State == ChecklistActivityState.ReadyToFinish;
    }

    public bool CanRepeat()
    {
      return _activity.State == ChecklistActivityState.ReadyToFinish || _activity.State == ChecklistActivityState.Finished;
    }

    public IEnumerable<IChecklistItem> Checklist
    {
      get { return _activity.Checklist; }
    }
    
    public IEnumerable<IChecklistItemOption> ChecklistOptions
    {
      get { return _activity.ChecklistOptions; }
    }

    public DelegateCommand ProceedCommand { get; }

    public DelegateCommand ResetCommand { get; }

    public DelegateCommand RepeatCommand { get; }
    
    public DelegateCommand<IChecklistItemOption> CheckAllCommand { get; }

    public ChecklistActivityViewModel(ChecklistActivity activity)
    {
      if (activity == null)
      {
        throw new ArgumentNullException("activity");
      }

      _activity = activity;
      // Neither handler is unsubscribed, so the activity keeps a reference to this view model for
      // as long as it lives.
      _activity.PropertyChanged += _activity_PropertyChanged;
      // The second handler is an empty virtual hook that derived classes override to react to
      // activity changes for the context control.
      _activity.PropertyChanged += _activity_ContextControl1PropertyChanged;

      ProceedCommand = new DelegateCommand(Proceed, CanProceed);
      ResetCommand = new DelegateCommand(Reset, CanReset);
      RepeatCommand = new DelegateCommand(Repeat, CanRepeat);
      CheckAllCommand = new DelegateCommand<IChecklistItemOption>(CheckAll, CanCheckAll);
      ContextControl1Command = new DelegateCommand(Control1Command, CanControl1Command);
      CancelConfirmationRequest = new InteractionRequest<IConfirmation>();
      
      // HasErrors feeds CanProceed, so every change in errors re-queries ProceedCommand.
      ErrorsChanged += ChecklistActivityViewModel_ErrorsChanged;

      RegisterProperty<string>(_activity, "Remark");
    }

    private void ChecklistActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
    {
      ProceedCommand.RaiseCanExecuteChanged();
    }

    private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // An empty property name means that all properties changed, so it runs every refresh below.
      if (e.PropertyName == "State" || e.PropertyName == "")
      {
        // Instruction, ProceedLabel and CanEdit all depend on State.
        RaisePropertyChanged("Instruction");
        RaisePropertyChanged("ProceedLabel");
        RaisePropertyChanged("CanEdit");
        ProceedCommand.RaiseCanExecuteChanged();
        ResetCommand.RaiseCanExecuteChanged();
        RepeatCommand.RaiseCanExecuteChanged();
        CheckAllCommand.RaiseCanExecuteChanged();
      }
      
      if (e.PropertyName == "Checklist" || e.PropertyName == "")
      {
        RaisePropertyChanged("Checklist");
      }

      if (e.PropertyName == "Remark" || e.PropertyName == "")
      {
        RaisePropertyChanged("Remark");
      }
    }

    /// <summary>
    /// async void lets no exception reach the caller, so all of them are caught here: cancellation
    /// is ignored and anything else is logged. States other than the two below do nothing.
    /// </summary>
    public virtual async void Proceed()
    {
      try
      {
        switch (_activity.State)
        {
          case ChecklistActivityState.AwaitingStart:
            await _activity.StartAsync();
            break;
          case ChecklistActivityState.ReadyToFinish:
            await _activity.Finish();
            break;
        }
      }
      catch (OperationCanceledException)
      {
        // Nothing to do
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }
    }
    
    private void Reset()
    {
      try
      {
        // Only unsaved data needs the user's consent; without it the reset runs straight away.
        if (_activity.HasUnsavedData)
        {
          CancelConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.Confirmation)
          {
            Title = Text.CancelConfirmationTitle,
            Content = Text.CancelConfirmationMessage
          },
          (IConfirmation r) =>
          {
            // Declining leaves both the activity and the view model unchanged.
            if (r.Confirmed)
            {
              _activity.Reset();
              // The view model's own values are reset only after the activity has been reset.
              ResetToModelValues();
            }
          });
        }
        else
        {
          _activity.Reset();
          ResetToModelValues();
        }
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }
    }

    private void Repeat()
    {
      _activity.Repeat();
    }

    public virtual string ProceedLabel
    {
      // The label reads "Start" only while the activity awaits start and "Finish" in every other
      // state.
      get { return _activity.State == ChecklistActivityState.AwaitingStart ? Text.Start : Text.Finish; }
    }

    /// <summary>
    /// Example: for an option named "OK", each editable item gets its "OK" option checked, and
    /// non-editable items keep their answers. Each editable item must have exactly one option with
    /// that name, or Single throws.
    /// </summary>
    public virtual void CheckAll(IChecklistItemOption option)
    {
      foreach (IChecklistItem item in this.Checklist)
      {
        if (item.IsEditable)
        {
          item.Options.Single(o => o.Name == option.Name).IsChecked = true;
        }
      }
    }

    public bool CanCheckAll(IChecklistItemOption option)
    {
      return CanEdit;
    }
    
    // View helpers
    public bool HasMultipleItems
    {
      // Count() enumerates the activity's checklist each time the view reads this.
      get { return Checklist.Count() > 1; }
    }


    public DelegateCommand ContextControl1Command { get; }

    public virtual bool CanControl1Command()
    {
      return _activity.CanControl1Command();
    }

    /// <summary>
    /// Follows the same pattern as Proceed: cancellation is ignored and other errors are logged
    /// through a new Logger.
    /// </summary>
    public virtual async void Control1Command()
    {
      try
      {
        await _activity.Control1Command();
      }
      catch (OperationCanceledException)
      {
        // Nothing to do
      }
      catch (Exception e)
      {
        ((ILogger)new Logger()).Error(e);
      }
    }

    public virtual string ContextControl1Visibility
    {
      get
      {
        // Returns WPF Visibility names as strings, so the control shows only while the activity
        // allows the command.
        return _activity.CanControl1Command() ? "Visible" : "Collapsed";
      }
    }

    protected virtual void _activity_ContextControl1PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

    public virtual string ContextControl1Label
    {
      // Derived classes override this; the base returns fixed text.
      get
      {
        return "<Label>";
      }
    }
  }
}
