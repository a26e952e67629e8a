/*
 * A workflow titled with the define-modules text that delegates chapter creation to the injected
 * define-modules chapter factory. Each overload wraps the single chapter the factory returns in a
 * new list.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data
{
  public class DefineModulesWorkflow : AquariusBaseWorkflow, ISingleModuleDefineModulesWorkflow
  {
    /// <summary>
    /// The same factory is also handed to the base constructor.
    /// </summary>
    private readonly ISingleModuleDefineModulesTestChapterFactory _testChapterFactory;

    public override string Name => AquariusText.DefineModulesWorkflowTItle;

    public DefineModulesWorkflow( ISingleModuleDefineModulesTestChapterFactory testChapterFactory ) : base( testChapterFactory )
    {
      _testChapterFactory = testChapterFactory;
    }

    protected override List<Chapter> CreateChapters() =>
      new List<Chapter>( new[] { _testChapterFactory.CreateTestChapter( TestChapterType.Full ) } );

    /// <summary>
    /// With the factory shown, the rebuilt chapter always shows its activity as Passed.
    /// </summary>
    protected override List<Chapter> CreateChapters( Dictionary<object, ExecutorResult> finishedResults ) =>
      new List<Chapter>( new[] { _testChapterFactory.CreateTestChapter( finishedResults ) } );
  }
}
