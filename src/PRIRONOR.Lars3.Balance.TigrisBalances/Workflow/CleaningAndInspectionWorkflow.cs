/*
 * Builds one chapter, titled with the localized workflow name, holding a mandatory cleaning item
 * followed by a mandatory inspection item. Subclasses append further items to that same chapter in
 * their own constructors, which run after this one. Every item's completion goes through
 * Activity_Completed, which notifies CanFinish and HasUnsavedData and then raises Completed. Start
 * and finish rules treat Passed, Failed and NotAvailable alike as done.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.Workflow
{
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;
  using PRIRONOR.Lars3.Balance.Checklist.Cleaning;
  using PRIRONOR.Lars3.Balance.Checklist.Inspection;
  using PRIRONOR.Lars3.Balance.Properties;
  using PRIRONOR.Lars3.Balance.Workflow.CleaningAndInspection;
  using PRIRONOR.Lars3.Workflow;

  public abstract class CleaningAndInspectionWorkflow : ObservableObject, ICleaningAndInspectionWorkflow
  {
    public event EventHandler Completed;

    public string Name
    {
      get { return Text.CleaningAndInspectionWorkflowTitle; }
    }

    protected IWorkflowItem InspectionWorkflowItem
    {
      get { return _inspectionWorkflowItem; }
    }

    public ObservableCollection<Chapter> Chapters { get; } = new ObservableCollection<Chapter>();

    public CleaningAndInspectionWorkflow(IActivityFactory activityFactory)
    {
      Chapter chapter1 = new Chapter
      {
        Name = Name
      };

      _cleaningWorkflowItem = new ActivityWorkflowItem(activityFactory, typeof(CleaningActivity), chapter1)
      {
        IsMandatory = true
      };
      _cleaningWorkflowItem.Completed += Activity_Completed;
      chapter1.AddItem(_cleaningWorkflowItem);

      _inspectionWorkflowItem = new ActivityWorkflowItem(activityFactory, typeof(InspectionActivity), chapter1)
      {
        IsMandatory = true
      };
      _inspectionWorkflowItem.Completed += Activity_Completed;
      chapter1.AddItem(_inspectionWorkflowItem);

      Chapters.Add(chapter1);
    }

    /// <summary>
    /// Protected so subclasses can attach it to their own items; it ignores sender, so any item's
    /// completion has the same effect.
    /// </summary>
    protected void Activity_Completed(object sender, EventArgs e)
    {
      RaisePropertyChanged("CanFinish");
      RaisePropertyChanged("HasUnsavedData");

      RaiseCompleted();
    }

    public System.Threading.Tasks.Task InitializeAsync()
    {
      // Nothing needs loading, so an already completed task is returned.
      return System.Threading.Tasks.Task.FromResult(0);
    }

    public virtual bool CanFinish
    {
      // Both items must have one of the three done results; any other result of either item blocks
      // finishing.
      get { return (_cleaningWorkflowItem.Result == ExecutorResult.Passed || _cleaningWorkflowItem.Result == ExecutorResult.NotAvailable || _cleaningWorkflowItem.Result == ExecutorResult.Failed) && (_inspectionWorkflowItem.Result == ExecutorResult.Passed || _inspectionWorkflowItem.Result == ExecutorResult.NotAvailable || _inspectionWorkflowItem.Result == ExecutorResult.Failed); }
    }

    public virtual bool CanStartItem(IWorkflowItem item)
    {
      if (item == _cleaningWorkflowItem)
      {
        // Cleaning is the first step and has no precondition.
        return true;
      }
      if (item == _inspectionWorkflowItem)
      {
        return _cleaningWorkflowItem.Result == ExecutorResult.Passed || _cleaningWorkflowItem.Result == ExecutorResult.Failed || _cleaningWorkflowItem.Result == ExecutorResult.NotAvailable;
      }
      // Any item other than the two created here is rejected, so subclasses must handle their own
      // items before calling this method.
      throw new InvalidOperationException();
    }

    private void RaiseCompleted()
    {
      if (Completed != null)
        Completed(this, EventArgs.Empty);
    }

    public bool HasUnsavedData
    {
      // Scans every item in every chapter, so items added by subclasses count too.
      get { return Chapters.Any(chapter => chapter.Items.Any(item => item.HasUnsavedData)); }
    }


    private readonly ActivityWorkflowItem _cleaningWorkflowItem;
    private readonly ActivityWorkflowItem _inspectionWorkflowItem;
  }
}
