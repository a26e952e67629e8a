using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Activity.Checklist
{
  /// <summary>
  /// Base of the checklist activities. A reset puts the activity into its initial state:
  /// AwaitingStart waits for StartAsync, Started lets the items be answered at once. Once every
  /// editable item is answered the state is ReadyToFinish; Finish writes the record, and the
  /// report entry where a report file handler is set, and completes the activity.
  /// </summary>
  public abstract class ChecklistActivity : StartableActivity
  {
    private readonly IRecordService _recordService;
    private readonly ChecklistActivityState _initialState;
    private readonly List<IChecklistItemOption> _subscribedOptions = new List<IChecklistItemOption>();
    private ChecklistActivityState _state;
    private string _remark = "";
    private bool _isStarted;
    private ICustomerReportFileHandler _customerReportFileHandler;

    protected ChecklistActivity(ChecklistActivityState initialState, IRecordService recordService)
    {
      if (recordService == null)
      {
        throw new ArgumentNullException(nameof(recordService));
      }

      _recordService = recordService;
      _initialState = initialState;
      _state = initialState;
      PropertyChanged += ChecklistActivity_PropertyChanged;
    }

    public ChecklistActivityState State
    {
      get { return _state; }
      set
      {
        if (value != _state)
        {
          _state = value;
          RaisePropertyChanged(nameof(State));
        }
      }
    }

    public abstract IEnumerable<IChecklistItem> Checklist { get; }

    public abstract IEnumerable<IChecklistItemOption> ChecklistOptions { get; }

    public virtual string Remark
    {
      get { return _remark; }
      set
      {
        CheckInputValue(value, 300);
        if (value != _remark)
        {
          _remark = value;
          RaisePropertyChanged(nameof(Remark));
          RaisePropertyChanged(nameof(HasUnsavedData));
        }
      }
    }

    /// <summary>
    /// Answers or a remark count as unsaved until the checklist is finished.
    /// </summary>
    public override bool HasUnsavedData
    {
      get { return State != ChecklistActivityState.Finished && (ChecklistEvaluation.AnyOptionChecked(Checklist) || !string.IsNullOrEmpty(Remark)); }
    }

    public void Reset()
    {
      OnReset();
    }

    /// <summary>
    /// Repeating starts the checklist over.
    /// </summary>
    public void Repeat()
    {
      OnReset();
    }

    public virtual Task Finish()
    {
      return FinishChecklist();
    }

    /// <summary>
    /// The context control is offered only by checklists that override these.
    /// </summary>
    public virtual bool CanControl1Command()
    {
      return false;
    }

    public virtual Task Control1Command()
    {
      return Task.FromResult(0);
    }

    /// <summary>
    /// The handler is used by the report activities among the checklists.
    /// </summary>
    public virtual void SetCustomerReportFileHandler(ICustomerReportFileHandler customerReportFileHandler)
    {
      _customerReportFileHandler = customerReportFileHandler;
    }

    /// <summary>
    /// Writes the report entry of the checklist; called on Finish when a handler is set.
    /// </summary>
    protected virtual void AddReportBinEntry(ICustomerReportFileHandler customerReportFileHandler)
    {
    }

    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
      await base.OnInitializeAsync(cancellationToken);
      Reset();
    }

    /// <summary>
    /// Subclasses build their items first and then call this: it follows the options of the new
    /// items, clears remark and result and returns to the initial state.
    /// </summary>
    protected virtual void OnReset()
    {
      SubscribeOptions();
      _remark = "";
      _isStarted = false;
      Result = ExecutorResult.NoInfo;
      State = _initialState;
      UpdateState();
      RaisePropertyChanged(nameof(Checklist));
      RaisePropertyChanged(nameof(Remark));
      RaisePropertyChanged(nameof(HasUnsavedData));
    }

    protected override async Task RunAsync(CancellationToken cancellationToken)
    {
      State = ChecklistActivityState.Started;
      UpdateState();
      _isStarted = true;
      await OnStartAsync(cancellationToken);
    }

    /// <summary>
    /// Runs when the checklist starts: on StartAsync, or on its first activation when it starts
    /// in Started.
    /// </summary>
    protected virtual Task OnStartAsync(CancellationToken cancellationToken)
    {
      return Task.FromResult(0);
    }

    protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
    {
      await base.OnActivatedAsync(cancellationToken);
      if (!_isStarted && (State == ChecklistActivityState.Started || State == ChecklistActivityState.ReadyToFinish))
      {
        _isStarted = true;
        await OnStartAsync(cancellationToken);
      }
    }

    /// <summary>
    /// The configuration may replace the items after the reset, so they are followed again here.
    /// </summary>
    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
      await base.OnActivateAsync(cancellationToken);
      SubscribeOptions();
      UpdateState();
    }

    protected override async Task OnCancelAsync()
    {
      if (State != ChecklistActivityState.Finished)
      {
        Result = ExecutorResult.Canceled;
      }
      await base.OnCancelAsync();
    }

    protected override void OnDeinitialize()
    {
      UnsubscribeOptions();
      base.OnDeinitialize();
    }

    /// <summary>
    /// Called when an option changes. Checking an option unchecks the other options of its item.
    /// </summary>
    protected virtual void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var option = sender as IChecklistItemOption;
      if (option != null && option.IsChecked)
      {
        ChecklistEvaluation.UncheckOtherOptions(Checklist, option);
      }
      UpdateState();
      RaisePropertyChanged(nameof(HasUnsavedData));
    }

    /// <summary>
    /// The service record: a results title, one entry per answered item and the remark.
    /// </summary>
    protected virtual void CreateRecord()
    {
      _recordService.StartRecord(GetType().FullName);

      var formattedResult = new FormattedResult();
      formattedResult.AppendTitle(new Title { Key = "Base:Results" });
      AppendChecklistTable(formattedResult);
      AppendRemarks(formattedResult);

      _recordService.AppendPart(formattedResult);
      _recordService.FinishRecord();
    }

    protected virtual void AppendChecklistTable(FormattedResult formattedResult)
    {
      foreach (var item in Checklist ?? Enumerable.Empty<IChecklistItem>())
      {
        var option = item.Options?.FirstOrDefault(o => o.IsChecked);
        if (option != null)
        {
          formattedResult.AppendParameter(new TranslatableParameter { Key = item.TextKey, Value = option.NameKey });
        }
      }
    }

    protected virtual void AppendRemarks(FormattedResult formattedResult)
    {
      formattedResult.AppendParameter(new Parameter { Key = "Base:RemarksTitle", Value = Remark });
    }

    private Task FinishChecklist()
    {
      State = ChecklistActivityState.Finishing;
      Result = ChecklistEvaluation.GetResult(Checklist);
      CreateRecord();
      if (_customerReportFileHandler != null)
      {
        AddReportBinEntry(_customerReportFileHandler);
      }
      State = ChecklistActivityState.Finished;
      RaisePropertyChanged(nameof(HasUnsavedData));
      RaiseCompleted();
      return Task.FromResult(0);
    }

    /// <summary>
    /// While the items can be edited, the state follows the answers.
    /// </summary>
    private void UpdateState()
    {
      if (State == ChecklistActivityState.Started || State == ChecklistActivityState.ReadyToFinish)
      {
        State = ChecklistEvaluation.AllItemsAnswered(Checklist) ? ChecklistActivityState.ReadyToFinish : ChecklistActivityState.Started;
      }
    }

    private void SubscribeOptions()
    {
      UnsubscribeOptions();
      foreach (var item in Checklist ?? Enumerable.Empty<IChecklistItem>())
      {
        foreach (var option in item.Options ?? new IChecklistItemOption[0])
        {
          option.PropertyChanged += Option_PropertyChanged;
          _subscribedOptions.Add(option);
        }
      }
    }

    private void UnsubscribeOptions()
    {
      foreach (var option in _subscribedOptions)
      {
        option.PropertyChanged -= Option_PropertyChanged;
      }
      _subscribedOptions.Clear();
    }

    private void Option_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      Item_PropertyChanged(sender, e);
    }

    /// <summary>
    /// Whoever replaces the items (a reset, a configuration) raises Checklist: the options of the
    /// items shown are followed and the state follows their answers.
    /// </summary>
    private void ChecklistActivity_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(Checklist))
      {
        SubscribeOptions();
        UpdateState();
      }
    }
  }
}
