/*
 * Holds a workflow as an ordered list of chapters and drives it forward, together with an
 * executable wrapper that connects it to the base workflow engine. WorkflowBasePro walks its
 * chapters in UpdateIsNext to finalize finished active chapters and activate the next upcoming
 * one. It also answers whether an item may start, writes start, pause and close markers to a
 * report bin file, and hands per-activity and shared configuration to chapters.
 * WorkflowBaseProExecutable owns a WorkflowBasePro and forwards item starts, start checks and
 * unsaved-data queries to it. When an item starts, it substitutes the chapter-provided activity
 * configuration, and it finalizes the workflow once UpdateIsNext reports completion; a certificate
 * property change triggers a fresh UpdateIsNext.
 */
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro
{
  //#########################################################################################
  //#########################################################################################
  //#########################################################################################
  //#########################################################################################
  public abstract class WorkflowBasePro:  ObservableObject ,IWorkflowBaseProHandle
  {
    protected IMediaManager _MediaManager;
    /// <summary>
    /// Built in the constructor from _MediaManager; the MediaItems, title and visibility properties
    /// read straight from it, and the AddMediaInstruction and Set...Title helpers write into it.
    /// </summary>
    protected MediaItemList _MediaItemList;

    /// <summary>
    /// Chapters in running order. The index searches and CanStartItem throw if an entry is not a
    /// ChapterBasePro, while InitializeAfterRestart, TriggerAllNotFinishedChapters and the closing
    /// loop in WorkflowItemIsStarted skip such entries.
    /// </summary>
    public ObservableCollection<Chapter> Chapters { get; } = new ObservableCollection<Chapter>();

    private string _name;

    protected string _workflowTitle;
    protected Instruction _workflowInstruction;

    /// <summary>
    /// The instruction actually exposed by WorkflowInstruction. updateWorkflowInstruction can
    /// replace it, and rollbackWorkflowInstruction resets it to _workflowInstruction whenever
    /// UpdateIsNext turns to an upcoming chapter.
    /// </summary>
    protected Instruction _workflowInstructionUpdate;

    /// <summary>
    /// The report id is the workflow name itself, so two workflows with the same name share a
    /// report id.
    /// </summary>
    protected string _ReportId { get { return Name; } }

    /// <summary>
    /// Toggled only by writeWorkflowStateInBinFile, where it keeps repeated start or repeated
    /// pause/close requests from writing duplicate bin sections.
    /// </summary>
    private bool _isReportStarted;

    private ExecutorResult _result;
    public ExecutorResult Result
    {
      get { return _result; }
      // Only derived classes set the result; each assignment raises PropertyChanged for Result.
      protected set
      {
        _result = value;
        RaisePropertyChanged(() => this.Result);
      }
    }
    public bool IsReportStarted { get { return _isReportStarted; } }


    public IReadOnlyList<IMediaItem> MediaItems { get { return _MediaItemList.MediaItems; } }
    public string MediaInstructionTitle { get { return _MediaItemList.MediaInstructionTitle; } }
    public bool IsMediaItemsListVisible { get { return _MediaItemList.IsVisibleList; } }
    public string WorkflowTitle { get { return _workflowTitle; } }

    public string Name { get { return _name; } }
    public string ReportId { get { return _ReportId; } }

    public Instruction WorkflowInstruction { get { return _workflowInstructionUpdate; } }

    /// <summary>
    /// Starts as Text.Finish. updateProceedButton replaces it, for example with Text.Cancel when
    /// UpdateIsNext finds no permission to execute.
    /// </summary>
    protected string _proceedLabel = Text.Finish;
    public virtual string ProceedLabel { get { return _proceedLabel; } }
    public event EventHandler Completed;

    /// <summary>
    /// Starts true and can only be cleared, through SetNoPermissionToCreateFinalResult. It also
    /// serves as the default answer of HasPermissionToExecuteWorkflow.
    /// </summary>
    private bool _hasPermissionToCreateFinalResult = true;

    /// <summary>
    /// Title defaults to the name, and the instruction defaults to the step-by-step text until a
    /// derived class calls AddWorkflowInstruction.
    /// </summary>
    public WorkflowBasePro(string Name, IActivityFactory activityFactory, IMediaManager mediaManager)
    {
      _name = Name;
      _workflowTitle = Name;
      _activityFactory = activityFactory;
      _MediaManager = mediaManager;
      _MediaItemList = new MediaItemList(_MediaManager);
      _workflowInstruction = new Instruction(Text.PerformTasksStepByStep);
      _WorkflowConfigurationObjects = new Dictionary<int, object>();
      // Copies the default instruction into the exposed one; without it WorkflowInstruction would
      // return null until AddWorkflowInstruction runs.
      rollbackWorkflowInstruction();
    }

    protected void AddMediaInstruction(string documentName, string documentKey, bool isVisible = true, bool isOnlyVisibleIfHyperLinkIsPresent = false)
    {
      _MediaItemList.AddMediaItem(new MediaItem(documentName, documentKey, _MediaManager, isVisible, isOnlyVisibleIfHyperLinkIsPresent));
    }
    protected void SetMediaInstructionTitle(string title)
    {
      _MediaItemList.SetMediaInstructionTitle(title);
    }

    protected void SetMediaInstructionsTitle(string title)
    {
      _MediaItemList.SetMediaInstructionsTitle(title);
    }

    protected void AddChapter(ChapterBasePro chapter)
    {
      this.Chapters.Add(chapter);
    }

    /// <summary>
    /// Sets both the baseline and the shown instruction, so later rollbacks return to this one.
    /// </summary>
    protected void AddWorkflowInstruction(Instruction workflowInstruction)
    {
      _workflowInstruction = workflowInstruction;
      _workflowInstructionUpdate = workflowInstruction;
    }

    private void rollbackWorkflowInstruction()
    {
      _workflowInstructionUpdate = _workflowInstruction;
    }

    public bool CanFinish => false;

    /// <summary>
    /// Stops at the first item whose producer reports unsaved data; with no chapters or no items
    /// the answer is false. Each item is treated as an IDataProducer.
    /// </summary>
    public bool HasUnsavedData
    {
      get
      {
        foreach (Chapter chapter in this.Chapters)
        {
          foreach (IWorkflowItem wfItem in chapter.Items)
          {
            
            IDataProducer producer = wfItem as IDataProducer;
            if (producer.HasUnsavedData)
              return true;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Only chapters that are neither finalized nor upcoming are searched, and the first such
    /// chapter holding the item decides. An item found only in finalized or upcoming chapters
    /// cannot start.
    /// </summary>
    public virtual bool CanStartItem(IWorkflowItem item)
    {
      foreach (Chapter chapter in this.Chapters)
      {
        ChapterBasePro chapterBasePro = chapter as ChapterBasePro;
        if (chapterBasePro == null) throw new InvalidOperationException("WorkflowBasePro can only handles BaseChapters");

        if (chapterBasePro.IsFinalized == false && chapterBasePro.IsUpcomingChapter == false)
        {
          if (chapterBasePro.HasItem(item) == true)
          {
            return chapterBasePro.CanStartItem(item);
          }
        }
      }
      return false;
    }


    /// <summary>
    /// Searches strictly after lastIndex; anything below -1 is clamped so the search starts at
    /// index 0. Example: with five chapters and only index 3 active, lastIndex 1 returns 3, and
    /// lastIndex 3 returns -1.
    /// </summary>
    private int getIndexOfNextActiveChapter(int lastIndex = NO_CHAPTER_INDEX)
    {
      if(lastIndex<NO_CHAPTER_INDEX)
        lastIndex=NO_CHAPTER_INDEX;

      lastIndex++;
      for (; lastIndex < this.Chapters.Count; lastIndex++)
      {
        ChapterBasePro chapterBasePro = this.Chapters[lastIndex] as ChapterBasePro;
        if (chapterBasePro == null) throw new InvalidOperationException("WorkflowBasePro with a none ChapterBasePro");

        if (chapterBasePro.IsActiveChapter == true)
        {
          return lastIndex;
        }
      }
      return NO_CHAPTER_INDEX;
    }

    /// <summary>
    /// Always scans from index 0, so it finds the earliest upcoming chapter even if later chapters
    /// are already active.
    /// </summary>
    private int getIndexFirstUpcomingChapter()
    {
      for (int chapterIndex = 0; chapterIndex < this.Chapters.Count; chapterIndex++)
      {
        ChapterBasePro chapterBasePro = this.Chapters[chapterIndex] as ChapterBasePro;
        if (chapterBasePro == null) throw new InvalidOperationException("WorkflowBasePro with a none ChapterBasePro");

        if (chapterBasePro.IsUpcomingChapter == true)
        {
          return chapterIndex;
        }
      }
      return NO_CHAPTER_INDEX;
    }

    /// <summary>
    /// Returns true when the workflow counts as completed, which makes the executable call
    /// FinalizeWorkflow. Every return passes through UpdateIsNext_Postprocess with the open chapter
    /// index, or -1, whether a chapter was activated, and the completion flag.
    /// </summary>
    public virtual bool UpdateIsNext()
    {
      bool activeChapterBeforeActivation = false;
      // Without execute permission the proceed label becomes Cancel and the workflow is reported
      // as completed at once.
      if(HasPermissionToExecuteWorkflow() == false)
      {
        updateProceedButton(Text.Cancel, false);
        return UpdateIsNext_Postprocess(NO_CHAPTER_INDEX, false, true);
      }

      if (0 >= this.Chapters.Count)
      {
        return UpdateIsNext_Postprocess(NO_CHAPTER_INDEX, false, true);  //workflow completed - no chapters exist
      }

      int indexOfNextActiveChapter = getIndexOfNextActiveChapter(NO_CHAPTER_INDEX);//if one or more active chapters exist  
      int indexOfFirstUpcomingChapter = getIndexFirstUpcomingChapter();

      // Neither an active nor an upcoming chapter remains, so the workflow is completed.
      if (NO_CHAPTER_INDEX == indexOfNextActiveChapter && NO_CHAPTER_INDEX == indexOfFirstUpcomingChapter)
      {
        return UpdateIsNext_Postprocess(NO_CHAPTER_INDEX, false, true); //workflow completed - all chapters are finialized
      }

      // No chapter is active yet, so the earliest upcoming one is activated. If it opens, the call
      // ends there. If activation returns false but the chapter is active anyway, the walk below
      // starts from it. Any other result throws.
      if (NO_CHAPTER_INDEX == indexOfNextActiveChapter)
      {
        ChapterBasePro firstUpcomingChapter = this.Chapters[indexOfFirstUpcomingChapter] as ChapterBasePro;
        if (firstUpcomingChapter == null) throw new InvalidOperationException("WorkflowBasePro with a none ChapterBasePro");

        indexOfNextActiveChapter = indexOfFirstUpcomingChapter;
        rollbackWorkflowInstruction();
        if (firstUpcomingChapter.ActivateAndOpen() == true)
        {
          return UpdateIsNext_Postprocess(indexOfFirstUpcomingChapter, true, false);  //new chapter activated, workflow isn't completed
        }
        else if(firstUpcomingChapter.IsActiveChapter == true)
        {
          // Remembered so that, if this chapter turns out to be the one left open, the postprocess
          // hook is told a chapter was activated in this call.
          activeChapterBeforeActivation = true;
        }
        else
        {
          throw new InvalidOperationException("WorkflowBasePro could not activate the ChapterBasePro");
        }
      }

      // Walk the active chapters in index order. A chapter reporting true from
      // ActiveChapter_UpdateIsNext is finalized once all its open tasks are done, and the walk
      // moves on. The first chapter still in progress ends the call with the workflow not
      // completed.
      do
      {
        ChapterBasePro activeChapter = this.Chapters[indexOfNextActiveChapter] as ChapterBasePro;
        if (activeChapter == null) throw new InvalidOperationException("WorkflowBasePro with a none ChapterBasePro");

        if (ActiveChapter_UpdateIsNext(activeChapter) == true) //continue with next chapter
        {
          // A chapter that reports ready while tasks are still open is not finalized here, but the
          // walk still moves past it.
          if (activeChapter.AllOpenTasksDone == true )
            activeChapter.finalize();// => makes ActiveChapter_UpdateIsNext to true

          // Only the chapter activated above may carry the activation flag; chapters reached later
          // in the walk were already active.
          activeChapterBeforeActivation = false;
          indexOfNextActiveChapter = getIndexOfNextActiveChapter(indexOfNextActiveChapter);
        }
        else
        {
          return UpdateIsNext_Postprocess(indexOfNextActiveChapter, activeChapterBeforeActivation, false); //no new chapter activated, Workflow not finish
        }
      } while (NO_CHAPTER_INDEX != indexOfNextActiveChapter);

      // Once no active chapter holds the call, upcoming chapters are tried from the front. The
      // loop returns when one is activated and opened, throws when one can't become active,
      // repeats when activation fails but the chapter is already active, and breaks to completion
      // when none is upcoming.
      do
      {
        // Each newly activated chapter starts from the baseline instruction rather than one left
        // by an earlier chapter.
        rollbackWorkflowInstruction();
        indexOfFirstUpcomingChapter = getIndexFirstUpcomingChapter();
        if (NO_CHAPTER_INDEX == indexOfFirstUpcomingChapter)
        {
          break;  //no more chapter are available, workflow is completed
        }

        ChapterBasePro firstUpcomingChapter = this.Chapters[indexOfFirstUpcomingChapter] as ChapterBasePro;
        if (firstUpcomingChapter == null) throw new InvalidOperationException("WorkflowBasePro with a none ChapterBasePro");

        indexOfNextActiveChapter = indexOfFirstUpcomingChapter;
        if (firstUpcomingChapter.ActivateAndOpen() == true)
        {
          return UpdateIsNext_Postprocess(indexOfNextActiveChapter, true, false);  //new chapter activated, workflow not completed
        }
        else if(firstUpcomingChapter.IsActiveChapter == false)
        {
          throw new InvalidOperationException("WorkflowBasePro could not activate next chapter");
        }
      } while (true); // in this case the chapter was already active -> need for restart
      return UpdateIsNext_Postprocess(NO_CHAPTER_INDEX, false, true);  //no activted chapter, workflow completed
    }
    /// <summary>
    /// Hook for derived workflows. Its return value becomes UpdateIsNext's result, so an override
    /// can change whether the workflow counts as completed.
    /// </summary>
    protected virtual bool UpdateIsNext_Postprocess(int indexOfOpenChapter, bool chapterWasactivated, bool workflowIsCompleted)
    {
      return workflowIsCompleted;
    }
    /// <summary>
    /// Hook that lets derived workflows decide whether an active chapter is done before the walk
    /// moves on; by default the chapter's own UpdateIsNext decides.
    /// </summary>
    protected virtual bool ActiveChapter_UpdateIsNext(ChapterBasePro activeChapter)
    {
      return activeChapter.UpdateIsNext();
    }
    /// <summary>
    /// Returns the following index, or -1 past the end. Example: with three chapters, a closed
    /// index 1 gives 2, and a closed index 2 gives -1.
    /// </summary>
    protected virtual int getIndexOfNextChapter(int IndexOfClosedChapter)
    {
      int index = IndexOfClosedChapter + 1;
      if (index > this.Chapters.Count - 1)
        return NO_CHAPTER_INDEX;
      return index;
    }

    /// <summary>
    /// Changes only the shown instruction, so the next rollback in UpdateIsNext restores the
    /// baseline.
    /// </summary>
    public void updateWorkflowInstruction(Instruction workflowInstruction)
    {
      _workflowInstructionUpdate = workflowInstruction;
    }

    public void updateProceedButton(string label, bool status)
    {
      _proceedLabel = label;
    }
    /// <summary>
    /// itemIndex must be a valid position in chapter.Items. The event fires only for certificate
    /// items, and the executable reacts to this property name by running UpdateIsNext again.
    /// </summary>
    public void raiseCertificateItemUpdate(ChapterBasePro chapter, int itemIndex)
    {
      CertificateWorkflowItem certificateItem = chapter.Items[itemIndex] as CertificateWorkflowItem;
      if (certificateItem != null)
        RaisePropertyChanged(Text.CalibrationCertificatePerformed);
    }


    /// <summary>
    /// Initialize Chapters with the last used Activity which are closed. 
    /// </summary>
    /// <param name="CustomerReportFileHandler"></param>
    public void InitializeAfterRestart(IWorkflowProCustomerReportFileHandler CustomerReportFileHandler)
    {
      foreach (Chapter chapter in this.Chapters)
      {
        ChapterBasePro chapterBasePro = chapter as ChapterBasePro;
        if (chapterBasePro != null)
        {
          // Chapters of other types are skipped.
          chapterBasePro.InitializeAfterRestart(CustomerReportFileHandler);
        }
      }
    }

    /// <summary>
    /// Default does nothing; derived workflows override it for asynchronous setup.
    /// </summary>
    public virtual async Task InitializeAsync()
    {
      await Task.CompletedTask;
    }

    /// <summary>
    /// Before an item's chapter has started its report, every earlier chapter not yet finalized is
    /// finalized and the chapter writes a Started state. Example: an item in the chapter at index 2
    /// finalizes chapters 0 and 1 if needed. The chapter is told about the item in every case, and
    /// items whose chapter is not a ChapterBasePro are ignored.
    /// </summary>
    public virtual void WorkflowItemIsStarted(IWorkflowItem item, IWorkflowProCustomerReportFileHandler customerReportFileHandler)
    {
      ChapterBasePro chapterBasePro = item.Chapter as ChapterBasePro;
      if (chapterBasePro != null)
      {
        if (!chapterBasePro.IsReportStarted)
        {
          // If the chapter is not in Chapters, IndexOf gives -1 and no earlier chapter is closed.
          int indexOfNewActiveChapter = this.Chapters.IndexOf(item.Chapter);

          for (int indexOfChapterWhichShouldClose = 0; indexOfNewActiveChapter > indexOfChapterWhichShouldClose; indexOfChapterWhichShouldClose++)
          {
            ChapterBasePro chapter = this.Chapters[indexOfChapterWhichShouldClose] as ChapterBasePro;
            if (chapter != null && chapter.IsFinalized == false)
            {
              chapter.finalize();
            }
          }
          chapterBasePro.writeChapterStateInBinFile(customerReportFileHandler, BinSectionState.Started);
        }
        chapterBasePro.WorkflowItemIsStarted(item, customerReportFileHandler);
      }
    }

    /// <summary>
    /// maps configurations from workflow
    /// </summary>
    /// <param name="workflowItem"></param>
    /// <param name="activityType"></param>
    /// <param name="activityConfiguration"></param>
    /// <returns></returns>
    public virtual object GetActivityConfiguration(IWorkflowItem workflowItem, Type activityType, object activityConfiguration)
    {
      // The item's chapter supplies the configuration; for a chapter of another type the result is
      // null.
      ChapterBasePro chapterBasePro = workflowItem.Chapter as ChapterBasePro;
      if (chapterBasePro != null)
      {
        return chapterBasePro.GetActivityConfiguration(workflowItem, activityType, activityConfiguration);
      }

      return null;
    }

    /// <summary>
    /// Keeps the bin file from getting repeated markers. Closed or Paused is written only while
    /// started, and any other state only while not started. Example: Started, Started, Paused
    /// writes one Started and one Paused section. The flag changes even when no handler is given.
    /// </summary>
    public virtual void writeWorkflowStateInBinFile(IWorkflowProCustomerReportFileHandler customerReportFileHandler, BinSectionState state)
    {
      if (BinSectionState.Closed == state || BinSectionState.Paused == state)
      {
        if (customerReportFileHandler != null && _isReportStarted)
        {
          customerReportFileHandler.AddDataToBinFile(new BinSection(this, state));
        }
        _isReportStarted = false;
      }
      else
      {
        if (customerReportFileHandler != null && !_isReportStarted)
        {
          customerReportFileHandler.AddDataToBinFile(new BinSection(this, state));
        }
        _isReportStarted = true;
      }
    }

    public bool HasPermissionToCreateFinalResult()
    {
      return _hasPermissionToCreateFinalResult;
    }

    public void SetNoPermissionToCreateFinalResult()
    {
      _hasPermissionToCreateFinalResult = false;
    }

    /// <summary>
    /// By default, clearing the final-result permission also stops UpdateIsNext from advancing,
    /// unless a derived class overrides this.
    /// </summary>
    protected virtual bool HasPermissionToExecuteWorkflow()
    {
      return _hasPermissionToCreateFinalResult;
    }

    //####################################################

    public const int NO_CHAPTER_INDEX = -1;

    private const int WF_REQ_ID_STD_BEFORE_CHAPTER_ACTIVATED_ = 0;
    public int WF_REQ_ID_STD_BEFORE_CHAPTER_ACTIVATED()
    {
      return WF_REQ_ID_STD_BEFORE_CHAPTER_ACTIVATED_;
    }

    /// <summary>
    /// Key under which UpdateWorkflowConfiguration stores the newest configuration, so each update
    /// replaces the previous one.
    /// </summary>
    private const int WF_REQ_ID_LAST_ADDED_WF_CONFIG_ = int.MaxValue;
    public int WF_REQ_ID_LAST_ADDED_WF_CONFIG()
    {
      return WF_REQ_ID_LAST_ADDED_WF_CONFIG_;
    }

    protected IActivityFactory _activityFactory;


    /// <summary>
    /// Shared configuration objects keyed by request id; chapters read them through
    /// GetWorkflowConfigurationObject.
    /// </summary>
    protected Dictionary<int, object> _WorkflowConfigurationObjects;
    /// <summary>
    /// Hands out an object only to a chapter of this workflow and only for a stored id; otherwise
    /// returns null.
    /// </summary>
    public virtual object GetWorkflowConfigurationObject(ChapterBasePro ChapterWhichRequestObject, int requestID)
    {
      if(this.Chapters.Contains(ChapterWhichRequestObject) &&  _WorkflowConfigurationObjects.ContainsKey(requestID) )
        return _WorkflowConfigurationObjects[requestID];
      return null;
    }

    /// <summary>
    /// Stores the configuration, then notifies the chapters with the same request id so they can
    /// fetch it.
    /// </summary>
    public virtual void UpdateWorkflowConfiguration(object workflowConfiguration)
    {
      _WorkflowConfigurationObjects[WF_REQ_ID_LAST_ADDED_WF_CONFIG()] = workflowConfiguration;

      TriggerAllNotFinishedChapters(WF_REQ_ID_LAST_ADDED_WF_CONFIG());
    }

    protected virtual void TriggerAllNotFinishedChapters(int WorkflowUpdateRequestID)
    {
      // Every ChapterBasePro is called, so any filtering by chapter state happens inside
      // TriggerNotFinishedChapter.
      foreach (Chapter chapter in this.Chapters)
      {
        ChapterBasePro chapterBasePro = chapter as ChapterBasePro;
        if (chapterBasePro != null)
        {
          chapterBasePro.TriggerNotFinishedChapter(WorkflowUpdateRequestID);
        }
      }
    }
  }


  //#########################################################################################
  //#########################################################################################
  //#########################################################################################
  //#########################################################################################
  public abstract class WorkflowBaseProExecutable : WorkflowExecutable
  {
    /// <summary>
    /// The factory passed to this executable; the workflow keeps its own factory reference from its
    /// constructor.
    /// </summary>
    protected readonly IActivityFactory _activityFactory;

    protected WorkflowBasePro _workflow;
    protected bool _workflowIsFinish;

    /// <summary>
    /// Must be set before UpdateIsNext, CanStartItem or HasUnsavedWorkflowData run, because they
    /// throw without it, and the forwarding properties below read through it. Setting it also
    /// subscribes to the workflow's property changes and exposes its chapters as this executable's
    /// Chapters.
    /// </summary>
    protected WorkflowBasePro Workflow
    {
      get
      {
        return _workflow;
      }
      set
      {
        _workflow = value;
        _workflow.PropertyChanged += _workflow_PropertyChanged;
        Chapters = _workflow.Chapters;
      }
    }

    /// <summary>
    /// A certificate item update raised by raiseCertificateItemUpdate reruns the chapter walk;
    /// other property names are ignored.
    /// </summary>
    private void _workflow_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {

      if (e.PropertyName.Equals(Text.CalibrationCertificatePerformed))
        UpdateIsNext();

    }

    public override string Name { get; }
    protected string _ReportId { get { return Name; } }

    public string ReportId { get { return _ReportId; } }
    public string WorkflowTitle { get { return this.Workflow.WorkflowTitle; } }

    public string MediaInstructionTitle { get { return this.Workflow.MediaInstructionTitle; } }
    public IReadOnlyList<IMediaItem> MediaItems { get { return this.Workflow.MediaItems; } }
    public bool IsMediaItemsListVisible { get { return this.Workflow.IsMediaItemsListVisible; } }

    public Instruction WorkflowInstruction { get { return this.Workflow.WorkflowInstruction; } }
    public virtual string ProceedLabel { get { return this.Workflow.ProceedLabel; } }

    public override bool HasUnsavedData => HasUnsavedWorkflowData();

    protected WorkflowBaseProExecutable(string WorkFlowName, IRecordService recordService, IActivityFactory activityFactory) : base(recordService)
    {

      Name = WorkFlowName;

      _activityFactory = activityFactory;
    }

    /// <summary>
    /// When the workflow reports completion, FinalizeWorkflow's answer becomes CanFinish. Otherwise
    /// the flag keeps its previous value.
    /// </summary>
    protected override void UpdateIsNext()
    {
      if (this.Workflow != null)
      {
        if (this.Workflow.UpdateIsNext() == true)
        {
          _workflowIsFinish = FinalizeWorkflow();
        }
      }
      else
        throw new InvalidOperationException("No Workflow exist");
    }
    /// <summary>
    /// DashBoard must be assigned before initialization continues in the base class.
    /// </summary>
    public override async Task InitializeAsync()
    {
      if (DashBoard == null)
        throw new ArgumentNullException(nameof(DashBoard));

      await base.InitializeAsync();
    }

    /// <summary>
    /// Hook for derived workflows; the default accepts completion, so CanFinish becomes true.
    /// </summary>
    protected virtual bool FinalizeWorkflow()
    {
      return true;
    }

    public override bool CanStartItem(IWorkflowItem item)
    {
      if (item == null)
        throw new InvalidOperationException("No WorkflowItem exist");
      if (this.Workflow != null)
        return this.Workflow.CanStartItem(item);
      else
        throw new InvalidOperationException("No Workflow exist");
    }

    public virtual bool HasUnsavedWorkflowData()
    {
      if (this.Workflow != null)
        return this.Workflow.HasUnsavedData;
      else
        throw new InvalidOperationException("No Workflow exist");
    }

    public override bool CanFinish
    {
      get
      {
        return this._workflowIsFinish;
      }
      protected set
      {
        this._workflowIsFinish = value;
      }
    }
    /// <summary>
    /// Forwards with no report file handler, so only the configuration mapping and workflow
    /// bookkeeping run with a null handler.
    /// </summary>
    public override void StartItem(IWorkflowItem item)
    {
      // die basse StartItem wird aufgerufen. Hier wird ein Activity ermittelt und diese wird dann gestartet.
      base.StartItem(item);
      WorkflowItemIsStarted(item, null); // call if workflow is started without report
    }
    public virtual void StartItem(IWorkflowItem item, IWorkflowProCustomerReportFileHandler customerReportFileHandler)
    {
      // die basse StartItem wird aufgerufen. Hier wird ein Activity ermittelt und diese wird dann gestartet.
      base.StartItem(item);

      WorkflowItemIsStarted(item, customerReportFileHandler);
    }

    /// <summary>
    /// Runs after base.StartItem, which this relies on to set CurrentActivity. A null activity
    /// configuration is left untouched. Otherwise the workflow's mapping replaces it before the
    /// workflow records the start.
    /// </summary>
    private void WorkflowItemIsStarted(IWorkflowItem item, IWorkflowProCustomerReportFileHandler customerReportFileHandler)
    {
      object config = base.CurrentActivity.GetConfiguration();

      if (config != null)
      {
        object newconfig = this.Workflow.GetActivityConfiguration(item, base.CurrentActivity.GetType(), config);
        base.CurrentActivity.SetConfiguration(newconfig);
      }

      this.Workflow.WorkflowItemIsStarted(item, customerReportFileHandler);
    }


  }

}
