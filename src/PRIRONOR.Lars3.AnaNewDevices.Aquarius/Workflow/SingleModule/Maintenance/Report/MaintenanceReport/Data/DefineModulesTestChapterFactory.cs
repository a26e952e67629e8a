/*
 * Builds the define-modules chapter: one item for the define-modules activity, with the chapter
 * named by the display name the activity factory returns for it. Both overloads produce the same
 * shape. The results-based overload reads nothing from the dictionary and marks its item Passed.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.DefineModules;
using PRIRONOR.Lars3.Workflow;
using System.Collections.Generic;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data {
  public class DefineModulesTestChapterFactory : AquariusBaseTestChapterFactory, ISingleModuleDefineModulesTestChapterFactory {
    private readonly IActivityFactory _activityFactory;

    /// <summary>
    /// An expression-bodied property that returns the same activity type on every access; it is
    /// used for both the name lookup and the item.
    /// </summary>
    private System.Type _activityType => typeof( DefineModulesActivity );

    public
    DefineModulesTestChapterFactory( IActivityFactory activityFactory )
      : base( activityFactory ) {
      _activityFactory = activityFactory;
    }

    public override Chapter CreateTestChapter( TestChapterType testChapterType ) {
      var chapter = new AquariusChapter { Name = _activityFactory.GetActivityDisplayName( _activityType ) };
      chapter.AddItem( GetWorkflowItem( _activityType, chapter, true ) );
      return chapter;
    }

    public override Chapter CreateTestChapter( Dictionary<object, ExecutorResult> finishedResults ) {
      var chapter = new AquariusChapter { Name = _activityFactory.GetActivityDisplayName( _activityType ) };
      // The item is marked Passed whatever finishedResults contains, including when it is empty.
      chapter.AddItem( GetWorkflowItem( _activityType, chapter, true, ExecutorResult.Passed ) );
      return chapter;
    }
  }
}
