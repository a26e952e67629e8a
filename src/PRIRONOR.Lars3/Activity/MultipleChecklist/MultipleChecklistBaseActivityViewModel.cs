using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Text = PRIRONOR.Lars3.Properties.Text;

namespace PRIRONOR.Lars3.Activity.MultipleChecklist
{
  /// <summary>
  /// Base view model of a multiple checklist: its sections, remark, the finish and reset commands,
  /// the link to the service manual and the optional context control. Subclasses supply the
  /// instruction text and the document of the link.
  /// </summary>
  public abstract class MultipleChecklistBaseActivityViewModel : ValidatableObservableObject, IViewModel
  {
    private static readonly ILogger Logger = new Logger();
    private readonly MultipleChecklistBaseActivity _activity;
    private readonly IMediaManager _mediaManager;

    protected MultipleChecklistBaseActivityViewModel(MultipleChecklistBaseActivity activity, IMediaManager mediaManager)
    {
      if (activity == null)
      {
        throw new ArgumentNullException(nameof(activity));
      }

      _activity = activity;
      _mediaManager = mediaManager;
      _activity.PropertyChanged += _activity_PropertyChanged;
      _activity.PropertyChanged += _activity_ContextControl1PropertyChanged;

      ProceedCommand = new DelegateCommand(Proceed, CanProceed);
      ResetCommand = new DelegateCommand(_activity.Reset, CanReset);
      LinkCommand = new DelegateCommand(Link);
      ContextControl1Command = new DelegateCommand(Control1Command, CanControl1Command);
    }

    protected abstract string InstructionText { get; }

    /// <summary>
    /// Document number of the service manual the link opens.
    /// </summary>
    protected abstract string ChecklistServiceManualNumber { get; }

    public string Name
    {
      get { return _activity.Name; }
    }

    public virtual Instruction Instruction
    {
      get { return new Instruction(InstructionText); }
    }

    public IEnumerable<ISingleBaseChecklist> ChecklistList
    {
      get { return _activity.ChecklistList; }
    }

    public string Remark
    {
      get { return _activity.Remark; }
      set { _activity.Remark = value; }
    }

    public string RemarkTitle
    {
      get { return _activity.IsRemarkForInternalUseOnly ? Text.RemarksTitleInternalUseOnly : Text.RemarksTitle; }
    }

    public bool CanEdit
    {
      get { return _activity.State == ChecklistActivityState.Started || _activity.State == ChecklistActivityState.ReadyToFinish; }
    }

    public string ProceedLabel
    {
      get { return Text.Finish; }
    }

    public DelegateCommand ProceedCommand { get; }

    public DelegateCommand ResetCommand { get; }

    public DelegateCommand LinkCommand { get; }

    public bool HasLink
    {
      get { return _mediaManager != null && _mediaManager.IsDocumentAvailable(ChecklistServiceManualNumber); }
    }

    public DelegateCommand ContextControl1Command { get; }

    public virtual string ContextControl1Label
    {
      get { return "<Label>"; }
    }

    public virtual string ContextControl1Visibility
    {
      get { return _activity.CanControl1Command() ? "Visible" : "Collapsed"; }
    }

    public virtual bool CanProceed()
    {
      return _activity.State == ChecklistActivityState.ReadyToFinish && !HasErrors;
    }

    public bool CanReset()
    {
      return CanEdit;
    }

    public virtual bool CanControl1Command()
    {
      return _activity.CanControl1Command();
    }

    /// <summary>
    /// Failures are logged; a cancellation is ignored.
    /// </summary>
    public virtual async void Proceed()
    {
      try
      {
        await _activity.Finish();
      }
      catch (OperationCanceledException)
      {
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }
    }

    public virtual async void Control1Command()
    {
      try
      {
        await _activity.Control1Command();
      }
      catch (OperationCanceledException)
      {
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }
    }

    /// <summary>
    /// Hook for subclasses that expose a context control.
    /// </summary>
    protected virtual void _activity_ContextControl1PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

    private void Link()
    {
      _mediaManager.OpenDocument(ChecklistServiceManualNumber);
    }

    private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(MultipleChecklistBaseActivity.State) || string.IsNullOrEmpty(e.PropertyName))
      {
        RaisePropertyChanged(nameof(Instruction));
        RaisePropertyChanged(nameof(CanEdit));
        RaisePropertyChanged(nameof(ContextControl1Visibility));
        ProceedCommand.RaiseCanExecuteChanged();
        ResetCommand.RaiseCanExecuteChanged();
        ContextControl1Command.RaiseCanExecuteChanged();
      }

      if (e.PropertyName == nameof(MultipleChecklistBaseActivity.ChecklistList) || string.IsNullOrEmpty(e.PropertyName))
      {
        RaisePropertyChanged(nameof(ChecklistList));
      }

      if (e.PropertyName == nameof(MultipleChecklistBaseActivity.Remark) || string.IsNullOrEmpty(e.PropertyName))
      {
        RaisePropertyChanged(nameof(Remark));
      }
    }
  }
}
