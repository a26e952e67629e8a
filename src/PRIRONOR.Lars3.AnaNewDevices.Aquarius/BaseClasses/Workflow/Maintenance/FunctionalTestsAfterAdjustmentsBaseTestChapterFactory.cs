/*
 * Builds the chapter of functional tests that follow adjustments: a DDrive test and a generator
 * electrode test. The DDrive test type comes from GetDDriveTestType, given whether the firmware is
 * V2 or above. That is asked of the firmware checker synchronously on each call that needs it. The
 * generator electrode test type comes from an abstract property a derived class supplies. A
 * chapter can be created fresh, rebuilt from finished results keyed by fixed strings, or derived
 * from an adjustment item, where the adjustment's name picks the test and items with a name
 * already present are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDrive.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance
{
  public abstract class FunctionalTestsAfterAdjustmentsBaseTestChapterFactory : AquariusBaseTestChapterFactory, IFunctionalTestsAfterAdjustmentsBaseTestChapterFactory
  {
    #region Fields
    private readonly IFirmwareChecker _firmwareChecker;
    #endregion


    #region Properties
    /// <summary>
    /// Derived classes supply the activity type used for the generator electrode test item.
    /// </summary>
    protected abstract Type GetGeneratorElectrodeTestType
    {
      get;
    }
    #endregion


    #region Construction
    public FunctionalTestsAfterAdjustmentsBaseTestChapterFactory(IActivityFactory activityFactory, IFirmwareChecker firmwareChecker) : base(activityFactory)
    {
      // Fails at construction, so every later firmware check has a checker to call.
      if (firmwareChecker == null) throw new ArgumentNullException("firmwareChecker");
      _firmwareChecker = firmwareChecker;
    }
    #endregion


    public override Chapter CreateTestChapter(TestChapterType testChapterType)
    {
      var chapter = new AquariusMaintenanceChapter()
                    {
                      Name = AquariusText.FunctionalTestsAfterAdjustmentsWorkflowTitle
                    };
      // A fresh chapter picks the DDrive test type from the firmware
      // version.
      chapter.AddItem(GetWorkflowItem(GetDDriveTestType(FirmwareIsV2AndAbove()), chapter, true, null));
      return chapter;
    }

    /// <summary>
    /// Firmware is checked once up front even if neither key is found. Only the keys "DDrive
    /// AfterAdj" and "GeneratorElectrode AfterAdj" are read, and any other entry is ignored. An
    /// empty dictionary gives a chapter with no items. Each found result is handed to
    /// GetWorkflowItem with its item.
    /// </summary>
    public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
    {
      var firmwareV2AndAbove = FirmwareIsV2AndAbove();
      var chapter = new AquariusMaintenanceChapter() { IsFilteredList = false, Name = AquariusText.FunctionalTestsAfterAdjustmentsWorkflowTitle};
      ExecutorResult executorResult;
      if (finishedResults.TryGetValue("DDrive AfterAdj", out executorResult))
        chapter.AddItem(GetWorkflowItem(GetDDriveTestType(firmwareV2AndAbove), chapter, true, executorResult));

      if (finishedResults.TryGetValue("GeneratorElectrode AfterAdj", out executorResult))
        chapter.AddItem(GetWorkflowItem(GetGeneratorElectrodeTestType, chapter, true, executorResult));
      return chapter;
    }

    /// <summary>
    /// Starts from an empty chapter, so the result holds at most one item.
    /// </summary>
    public Chapter CreateTestChapterFromAdjustment(IWorkflowItem workflowItem)
    {
      var chapter = new AquariusMaintenanceChapter() { IsFilteredList = false, Name = AquariusText.FunctionalTestsAfterAdjustmentsWorkflowTitle };
      AddFunctionalTestItemFromAdjustment(chapter, workflowItem);
      return chapter;
    }

    /// <summary>
    /// Piston home position, spindle compensation and piston force adjustment lead to the DDrive
    /// test. Generator interface leads to the generator electrode test. Any other adjustment name
    /// adds nothing, though the firmware check still runs first.
    /// </summary>
    public void AddFunctionalTestItemFromAdjustment(Chapter chapter, IWorkflowItem workflowItem)
    {
      var firmwareIsV2AndAbove = FirmwareIsV2AndAbove();
      if (workflowItem.Name == AquariusText.PistonHomePositionTitle ||
           workflowItem.Name == AquariusText.SpindleCompensationTitle ||
           workflowItem.Name == AquariusText.PistonForceAdjustmentTitle)
      {
        var item = GetWorkflowItem(GetDDriveTestType(firmwareIsV2AndAbove), chapter, true, null);
        // Duplicates are detected by item name. For example, calling this for piston home position
        // and then spindle compensation on the same chapter adds the DDrive test only once.
        if (chapter.Items.All(x => x.Name != item.Name))
          chapter.AddItem(item);
      }
      else if (workflowItem.Name == AquariusText.GeneratorInterfaceTitle)
      {
        var item = GetWorkflowItem(GetGeneratorElectrodeTestType, chapter, true, null);
        if (chapter.Items.All(x => x.Name != item.Name))
          chapter.AddItem(item);
      }
    }

    /// <summary>
    /// Task.Run moves the async check onto a thread-pool thread, so its continuation does not need
    /// the caller's synchronization context while Wait blocks the calling thread. If the check
    /// faults, Wait throws an AggregateException.
    /// </summary>
    private bool FirmwareIsV2AndAbove()
    {
      var task = Task.Run(async () => await _firmwareChecker.FirmwareIsV2AndAbove(CancellationToken.None));

      task.Wait();

      return task.Result;
    }
  }
}
