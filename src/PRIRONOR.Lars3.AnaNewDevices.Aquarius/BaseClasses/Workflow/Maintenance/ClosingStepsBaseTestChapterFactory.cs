/*
 * Builds the workflow chapters for the closing steps of a maintenance run. Each method takes an
 * activity type, creates a chapter named after that activity's display name from the activity
 * factory, and adds one item for the type through the inherited GetWorkflowItem. The entry chapter
 * is a plain Chapter created with the flag true. The wear and spare parts, service date and
 * recommendations chapters are AquariusMaintenanceChapter instances created with false. Derived
 * classes supply the report chapter, and rebuilding from finished results gives an empty chapter.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceDate;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.WearAndSpareParts;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance
{
  public abstract class ClosingStepsBaseTestChapterFactory : AquariusBaseTestChapterFactory, IClosingStepsBaseTestChapterFactory
  {
    #region Fields

    /// <summary>
    /// The same factory is also passed to the base constructor; this copy is used here to look up
    /// activity display names.
    /// </summary>
    private readonly IActivityFactory _activityFactory;

    #endregion


    #region Construction
    public ClosingStepsBaseTestChapterFactory(IActivityFactory activityFactory) : base(activityFactory)
    {
      _activityFactory = activityFactory;
    }
    #endregion


    #region IWorkflowTestChapterBaseFactory Members
    /// <summary>
    /// The testChapterType argument is not read, so every call returns a chapter holding a single
    /// ClosingStepsActivity item.
    /// </summary>
    public override Chapter CreateTestChapter(TestChapterType testChapterType)
    {
      var type = typeof(ClosingStepsActivity);

      var chapter = new Chapter()
      {
        Name = _activityFactory.GetActivityDisplayName(type)
      };

      // The item is built against the chapter it is added to, with true as the third argument,
      // where the three closing sub-chapters below pass false.
      chapter.AddItem(GetWorkflowItem(type, chapter, true, null));
      return chapter;
    }


    /// <summary>
    /// The finished results are ignored, so restoring from earlier results gives a chapter with no
    /// items.
    /// </summary>
    public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
    {
      return new Chapter();
    }

    #endregion



    #region IClosingStepsTestChapterFactory Members
    /// <summary>
    /// Unlike the entry chapter, this and the two chapters below use AquariusMaintenanceChapter
    /// rather than a plain Chapter.
    /// </summary>
    public Chapter CreateWearAndSparePartsChapter()
    {
      var type = typeof(WearAndSparePartsActivity);

      var chapter = new AquariusMaintenanceChapter()
      {
        Name = _activityFactory.GetActivityDisplayName(type)
      };

      chapter.AddItem(GetWorkflowItem(type, chapter, false, null));
      return chapter;
    }

    public Chapter CreateServiceDataChapter()
    {
      var type = typeof(ServiceDateActivity);

      var chapter = new AquariusMaintenanceChapter()
      {
        Name = _activityFactory.GetActivityDisplayName(type)
      };

      chapter.AddItem(GetWorkflowItem(type, chapter, false, null));
      return chapter;
    }

    public Chapter CreateRecommendationsChapter()
    {
      var type = typeof(Aquarius.Workflow.Maintenance.Recommendations.RecommendationsActivity);

      var chapter = new AquariusMaintenanceChapter()
      {
        Name = _activityFactory.GetActivityDisplayName(type)
      };

      chapter.AddItem(GetWorkflowItem(type, chapter, false, null));
      return chapter;
    }

    /// <summary>
    /// Left abstract, so each derived factory decides how the report chapter is built.
    /// </summary>
    public abstract Chapter CreateCreateReportChapter();

    #endregion


  }
}
