using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Activity.MultipleChecklist
{
  /// <summary>
  /// A checklist of several sections, one per group of the given multiple checklist. It can be
  /// finished once every section is answered; Finish writes the record, and the report entry where a
  /// report file handler is set, and completes the activity.
  /// </summary>
  public abstract class MultipleChecklistBaseActivity : StartableActivity
  {
    private static readonly ILogger Logger = new Logger();
    private readonly IMultipleBaseChecklist _checklistItems;
    private readonly IRecordService _recordService;
    private List<ISingleBaseChecklist> _checklistList = new List<ISingleBaseChecklist>();
    private ChecklistActivityState _state = ChecklistActivityState.Started;
    private string _remark = "";
    private ICustomerReportFileHandler _customerReportFileHandler;

    protected MultipleChecklistBaseActivity(IMultipleBaseChecklist checklistItems, IRecordService recordService)
    {
      if (recordService == null)
      {
        throw new ArgumentNullException(nameof(recordService));
      }

      _checklistItems = checklistItems;
      _recordService = recordService;
    }

    public IEnumerable<ISingleBaseChecklist> ChecklistList
    {
      get { return _checklistList; }
    }

    public ChecklistActivityState State
    {
      get { return _state; }
      protected set
      {
        if (value != _state)
        {
          _state = value;
          RaisePropertyChanged(nameof(State));
        }
      }
    }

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
        }
      }
    }

    public override bool HasUnsavedData
    {
      get { return State != ChecklistActivityState.Finished && (_checklistList.Any(list => list.HasUnsavedData) || !string.IsNullOrEmpty(Remark)); }
    }

    public bool CanFinish
    {
      get { return _checklistList.All(list => list.CanFinish); }
    }

    public void Reset()
    {
      foreach (var list in _checklistList)
      {
        list.Reset();
      }
      _remark = "";
      Result = ExecutorResult.NoInfo;
      State = ChecklistActivityState.Started;
      UpdateState();
      RaisePropertyChanged(nameof(Remark));
    }

    public virtual Task Finish()
    {
      return FinishChecklist();
    }

    public virtual bool CanControl1Command()
    {
      return false;
    }

    public virtual Task Control1Command()
    {
      return Task.FromResult(0);
    }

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

    /// <summary>
    /// By default one section per group of the multiple checklist, named after the group's title.
    /// </summary>
    protected virtual Task<List<ISingleBaseChecklist>> GetInitializedChecklist(CancellationToken cancellationToken)
    {
      var list = new List<ISingleBaseChecklist>();
      int index = 1;
      foreach (var items in _checklistItems?.ChecklistList ?? Enumerable.Empty<IChecklistItems>())
      {
        list.Add(new SingleChecklist(GetType().Name + index++, items, "", "", items.TitleNameKey, Localization.LocalizationManager.Translate(items.TitleNameKey), true));
      }
      return Task.FromResult(list);
    }

    /// <summary>
    /// Finishes with the device connected again: a device that is not connected is reconnected
    /// first. A failed reconnection is logged and the checklist is finished all the same.
    /// </summary>
    protected async Task ReconnectionAndFinish(ICore core)
    {
      if (core != null && core.CoreState != CoreState.Connected)
      {
        try
        {
          await core.ReconnectAsync(CancellationToken.None);
        }
        catch (Exception e)
        {
          Logger.Error("Reconnection before finishing " + Name + " failed", e);
        }
      }

      await FinishChecklist();
    }

    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
      await base.OnInitializeAsync(cancellationToken);

      foreach (var list in _checklistList)
      {
        list.PropertyChanged -= SingleChecklist_PropertyChanged;
      }
      _checklistList = await GetInitializedChecklist(cancellationToken) ?? new List<ISingleBaseChecklist>();
      foreach (var list in _checklistList)
      {
        list.PropertyChanged += SingleChecklist_PropertyChanged;
      }

      Reset();
      RaisePropertyChanged(nameof(ChecklistList));
    }

    protected override Task RunAsync(CancellationToken cancellationToken)
    {
      State = ChecklistActivityState.Started;
      UpdateState();
      return Task.FromResult(0);
    }

    protected override async Task OnCancelAsync()
    {
      if (State != ChecklistActivityState.Finished)
      {
        Result = ExecutorResult.Canceled;
      }
      await base.OnCancelAsync();
    }

    /// <summary>
    /// The service record: a results title, one entry per answered item of every section and the
    /// remark.
    /// </summary>
    protected virtual void CreateRecord()
    {
      _recordService.StartRecord(GetType().FullName);

      var formattedResult = new FormattedResult();
      formattedResult.AppendTitle(new Title { Key = "Base:Results" });
      foreach (var list in _checklistList)
      {
        foreach (var item in list.Checklist ?? Enumerable.Empty<IChecklistItem>())
        {
          var option = item.Options?.FirstOrDefault(o => o.IsChecked);
          if (option != null)
          {
            formattedResult.AppendParameter(new TranslatableParameter { Key = item.TextKey, Value = option.NameKey });
          }
        }
      }
      formattedResult.AppendParameter(new Parameter { Key = "Base:RemarksTitle", Value = Remark });

      _recordService.AppendPart(formattedResult);
      _recordService.FinishRecord();
    }

    private Task FinishChecklist()
    {
      State = ChecklistActivityState.Finishing;
      Result = ChecklistEvaluation.Combine(_checklistList.Select(list => list.GetExecutorResult()).ToList());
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

    private void SingleChecklist_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      UpdateState();
      RaisePropertyChanged(nameof(HasUnsavedData));
    }

    private void UpdateState()
    {
      if (State == ChecklistActivityState.Started || State == ChecklistActivityState.ReadyToFinish)
      {
        State = CanFinish ? ChecklistActivityState.ReadyToFinish : ChecklistActivityState.Started;
      }
      RaisePropertyChanged(nameof(CanFinish));
    }
  }
}
