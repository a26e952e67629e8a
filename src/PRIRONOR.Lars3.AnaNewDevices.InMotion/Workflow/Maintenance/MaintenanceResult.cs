using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Workflow.Maintenance
{
    /// <summary>
    /// The results a suspended maintenance report holds, per phase, keyed by the
    /// <see cref="CustomerReportXmlGenerators.InMotionActivity"/> each step is written under.
    /// </summary>
    public class MaintenanceResult
    {
        public Dictionary<object, ExecutorResult> InspectionCleaningAndPartsResults { get; } = new Dictionary<object, ExecutorResult>();
        public Dictionary<object, ExecutorResult> FunctionalTestsResults { get; } = new Dictionary<object, ExecutorResult>();
        public Dictionary<object, ExecutorResult> AdjustmentsResults { get; } = new Dictionary<object, ExecutorResult>();
        public Dictionary<object, ExecutorResult> TestsAfterAdjustmentResults { get; } = new Dictionary<object, ExecutorResult>();
        public Dictionary<object, ExecutorResult> ClosingStepsResults { get; } = new Dictionary<object, ExecutorResult>();
    }
}
