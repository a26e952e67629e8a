/*
 * A workflow named Cleaning that gets its chapters from the injected cleaning chapter factory. A
 * fresh run uses the factory's fixed list, and a run rebuilt from finished results uses the
 * results-based chapter; both wrap a single chapter in a new list.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data {
  public class CleaningWorkflow : DefinableModulesWorkflow, ISingleModuleCleaningWorkflow {
    /// <summary>
    /// The same factory is also handed to the base constructor.
    /// </summary>
    private readonly ISingleModuleCleaningTestChapterFactory _testChapterFactory;

    public
    CleaningWorkflow( ISingleModuleCleaningTestChapterFactory testChapterFactory )
      : base( testChapterFactory ) {
      _testChapterFactory = testChapterFactory;
    }

    /// <summary>
    /// Requests the Full chapter type for a fresh run.
    /// </summary>
    protected override List<Chapter> CreateChapters() =>
      new List<Chapter>( new[] { _testChapterFactory.CreateTestChapter( TestChapterType.Full ) } );

    /// <summary>
    /// Activities without an entry in finishedResults are left out of the rebuilt chapter.
    /// </summary>
    protected override List<Chapter> CreateChapters( Dictionary<object, ExecutorResult> finishedResults ) =>
      new List<Chapter>( new[] { _testChapterFactory.CreateTestChapter( finishedResults ) } );

    public override string Name => Text.Cleaning;
  }
}
