/*
 * Extends the base maintenance sequence with an optional load-min-weigh chapter. The constructor
 * only lists its name in UpcomingChapters, right after the service data entry. The chapter itself
 * joins Chapters when the service data workflow completes and can finish, in the same handler that
 * closes the as-left and service data steps and appends the create record and final steps
 * chapters. The chapter is closed when its item passes and again when final steps complete, and
 * the protected virtual hooks let subclasses change where it is listed and inserted.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.Workflow
{
  using System;
  using System.Linq;
  using PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh;
  using PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance;
  using PRIRONOR.Lars3.Balance.Workflow;
  using PRIRONOR.Lars3.Balance.Workflow.CleaningAndInspection;
  using PRIRONOR.Lars3.Balance.Workflow.Maintenance;
  using PRIRONOR.Lars3.DSM;
  using PRIRONOR.Lars3.Record;
  using PRIRONOR.Lars3.Workflow;

  public class MaintenanceExecutable : MaintenanceBaseExecutable
  {
    private readonly ActivityWorkflowItem _loadMinWeighWorkflowItem;

    protected IBalance Balance { get; }

    public MaintenanceExecutable(IRecordService recordService, IActivityFactory activityFactory, ICleaningAndInspectionWorkflow cleaningAndInspectionWorkflow,
      PRIRONOR.Lars3.Balance.Workflow.AsFoundTest.IAsFoundTestWorkflow asFoundTestWorkflow,
      PRIRONOR.Lars3.Balance.Workflow.AsLeftTest.IAsLeftTestWorkflow asLeftTestWorkflow,
      PRIRONOR.Lars3.Balance.Workflow.ServiceData.IServiceDataWorkflow serviceDataWorkflow, ICore core,
      IDsmService dsmService, IMediaManager mediaManager, IBalance balance, bool hasCreateRecordActivity = false)
      : base(recordService, activityFactory, cleaningAndInspectionWorkflow, asFoundTestWorkflow, asLeftTestWorkflow, serviceDataWorkflow, hasCreateRecordActivity)
    {
      if (balance == null) throw new ArgumentNullException("balance");
      Balance = balance;

      // A virtual hook is called from the constructor, so an override runs before the constructor
      // body of any derived class and cannot use fields that body sets.
      InitializeState();

      Chapter loadMinWeighChapter = new Chapter()
      {
        Name = activityFactory.GetActivityDisplayName(ActivityType)
      };

      _loadMinWeighWorkflowItem = new ActivityWorkflowItem(activityFactory, ActivityType, loadMinWeighChapter)
      {
        IsMandatory = false
      };
      loadMinWeighChapter.AddItem(_loadMinWeighWorkflowItem);
      _loadMinWeighWorkflowItem.Completed += LoadMinWeighWorkflowItem_Completed;

      // UpcomingChapters holds chapter names. If the service data name is at index 3, the new name
      // goes to index 4; if that name is not listed, IndexOf gives -1 and the insert lands at
      // index 0.
      int loadMinWeighIndex = UpcomingChapters.IndexOf(_serviceDataWorkflow.Name);

      // insert load min weight chapter after service data in upcoming chapters
      InsertUpcomingChapter(loadMinWeighIndex + 1, _loadMinWeighWorkflowItem.Name);


      DashBoard = new MaintenanceActivity(this, core, dsmService, mediaManager, Balance);
    }

    private void InitializeState()
    {
      InitializeLoadMinWeighDataState();
    }

    protected virtual void InitializeLoadMinWeighDataState() { }

    private Type ActivityType => LoadMinWeighActivityType;

    private Type LoadMinWeighActivityType => typeof(LoadMinWeighActivity);

    private void InsertUpcomingChapter(int index, string item)
    {
      InsertLoadMinWeighDataUpcomingChapter(index, item);
    }

    protected virtual void InsertLoadMinWeighDataUpcomingChapter(int index, string item)
    {
      UpcomingChapters.Insert(index, item);
    }

    protected virtual void SetChaptersIsOpenByIndex()
    {
      Chapters[Chapters.IndexOf(_loadMinWeighWorkflowItem.Chapter)].IsOpen = true;
    }

    protected override void _serviceDataWorkflow_Completed(object sender, EventArgs e)
    {
      if (_serviceDataWorkflow.CanFinish)
      {
        CloseChaptersForWorkflow(_asLeftTestWorkflow);
        _activeSubWorkflows.Remove(_asLeftTestWorkflow);

        // The as-left workflow's first item is marked final only when it is a
        // CertificateWorkflowItem; otherwise the cast yields null and this step is skipped.
        var certificateActivity = _asLeftTestWorkflow.Chapters.First().Items.First() as CertificateWorkflowItem;
        if (certificateActivity != null)
          certificateActivity.IsFinal = true;

        Chapters[Chapters.Count - 1].IsOpen = false;
        _activeSubWorkflows.Remove(_serviceDataWorkflow);

        // The chapter is inserted only while its name is still listed as upcoming, so a subclass
        // that never lists it never gets it in Chapters.
        if (UpcomingChapters.IndexOf(_loadMinWeighWorkflowItem.Name) != -1)
        {
          InsertLoadMinWeighDataChapter();
        }

        if (_hasCreateRecordActivity)
        {
          Chapter createRecordChapter = new Chapter()
          {
            Name = _activityFactory.GetActivityDisplayName(CreateRecordActivity)
          };
          _createCustomerReportItem = new ActivityWorkflowItem(_activityFactory, CreateRecordActivity, createRecordChapter)
          {
            IsMandatory = false
          };
          _createCustomerReportItem.Completed += _createCustomerReport_Completed;

          createRecordChapter.AddItem(_createCustomerReportItem);
          Chapters.Add(createRecordChapter);

          Chapter finalStepsChapter = new Chapter()
          {
            Name = _activityFactory.GetActivityDisplayName(typeof(PRIRONOR.Lars3.Balance.Checklist.FinalSteps.FinalStepsActivity))
          };
          _finalStepsItem = new ActivityWorkflowItem(_activityFactory, typeof(PRIRONOR.Lars3.Balance.Checklist.FinalSteps.FinalStepsActivity), finalStepsChapter)
          {
            IsMandatory = true
          };
          _finalStepsItem.Completed += _finalStepsActivity_Completed;
          finalStepsChapter.AddItem(_finalStepsItem);
          Chapters.Add(finalStepsChapter);

          // Two upcoming entries are removed from the front to match the two chapters just
          // appended; the branch below appends one chapter and removes one entry.
          UpcomingChapters.RemoveAt(0);
          UpcomingChapters.RemoveAt(0);
        }
        else
        {
          Chapter finalStepsChapter = new Chapter()
          {
            Name = _activityFactory.GetActivityDisplayName(typeof(PRIRONOR.Lars3.Balance.Checklist.FinalSteps.FinalStepsActivity))
          };
          _finalStepsItem = new ActivityWorkflowItem(_activityFactory, typeof(PRIRONOR.Lars3.Balance.Checklist.FinalSteps.FinalStepsActivity), finalStepsChapter)
          {
            IsMandatory = true
          };
          _finalStepsItem.Completed += _finalStepsActivity_Completed;
          finalStepsChapter.AddItem(_finalStepsItem);
          Chapters.Add(finalStepsChapter);

          UpcomingChapters.RemoveAt(0);
        }
      }
    }

    protected virtual void InsertLoadMinWeighDataChapter()
    {
      // Removes the first upcoming entry, then places the chapter directly after the service data
      // workflow's first chapter as found in Chapters. If that chapter is not there, IndexOf gives
      // -1 and the chapter goes to position 0.
      UpcomingChapters.RemoveAt(0);

      var indexOfLastServiceDataChapter = Chapters.IndexOf(_serviceDataWorkflow.Chapters.First());
      Chapters.Insert(indexOfLastServiceDataChapter + 1, _loadMinWeighWorkflowItem.Chapter);
    }

    private void LoadMinWeighWorkflowItem_Completed(object sender, EventArgs e)
    {
      if (_loadMinWeighWorkflowItem != null)
      {
        // Only a Passed result closes the chapter, which is found by matching its name to the
        // item's name; Failed leaves it open.
        if (_loadMinWeighWorkflowItem.Result == ExecutorResult.Passed)
        {
          Chapters.First(X => X?.Name == _loadMinWeighWorkflowItem.Name).IsOpen = false;
        }
      }
    }

    protected override void _finalStepsActivity_Completed(object sender, EventArgs e)
    {
      base._finalStepsActivity_Completed(sender, e);
      SetChaptersIsOpenByName();
    }

    protected virtual void SetChaptersIsOpenByName()
    {
      // First throws InvalidOperationException when no chapter has this name, so the
      // load-min-weigh chapter must be in Chapters by the time final steps complete.
      Chapters.First(x => x.Name == _loadMinWeighWorkflowItem.Name).IsOpen = false;
    }

    public override bool CanStartItem(IWorkflowItem item)
    {
      if (_loadMinWeighWorkflowItem != null && _loadMinWeighWorkflowItem.Name == item.Name)
      {
        // The item is matched by Name, not by reference. Until it has Passed or Failed, it may
        // start only while the maintenance cannot yet finish: a NotAvailable result with CanFinish
        // true gives false. After Passed or Failed, the base rules decide.
        if (_loadMinWeighWorkflowItem.Result != ExecutorResult.Passed && _loadMinWeighWorkflowItem.Result != ExecutorResult.Failed)
        {
          return CanFinish ? false : true;
        }
        else
        {
          return base.CanStartItem(item);
        }
      }
      else
      {
        return base.CanStartItem(item);
      }
    }

  }
}
