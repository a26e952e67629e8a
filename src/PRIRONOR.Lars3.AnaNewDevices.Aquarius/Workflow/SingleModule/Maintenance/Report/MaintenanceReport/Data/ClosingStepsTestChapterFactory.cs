/*
 * Builds the create-report chapter for the closing steps. The chapter takes its name from the
 * display name the activity factory returns for the report activity. It holds that single activity
 * as its only item.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.CreateReport;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data {
  public class ClosingStepsTestChapterFactory : ClosingStepsBaseTestChapterFactory, ISingleModuleClosingStepsTestChapterFactory {
    /// <summary>
    /// The same factory is passed to the base constructor and kept here to look up the display
    /// name.
    /// </summary>
    private readonly IActivityFactory _activityFactory;

    public
    ClosingStepsTestChapterFactory( IActivityFactory activityFactory )
      : base( activityFactory ) {
      _activityFactory = activityFactory;
    }

    public override Chapter CreateCreateReportChapter() {
      var workflowType = typeof( CreateReportActivity );
      // The chapter name and its one item both come from workflowType, so changing that type
      // renames the chapter too.
      var chapter      = new AquariusMaintenanceChapter { Name = _activityFactory.GetActivityDisplayName( workflowType ) };
      chapter.AddItem( GetWorkflowItem( workflowType,
                                        chapter,
                                        true ) );
      return chapter;
    }
  }
}
