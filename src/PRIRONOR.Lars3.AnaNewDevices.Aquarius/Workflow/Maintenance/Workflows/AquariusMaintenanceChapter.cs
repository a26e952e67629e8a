using System.Linq;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// 定义维护流程Chapter类型
    /// </summary>
    public class AquariusMaintenanceChapter : Chapter
    {
        /// <summary>
        /// 执行结果
        /// </summary>
        public override ExecutorResult Result
        {
            // Precedence is Failed, then NoInfo (a step not yet run or still running). So one failed
            // step of any kind fails the chapter, and a chapter with a step not yet run is never
            // reported as passed.
            get
            {
                if (Items.Any(item => item.Result == ExecutorResult.Failed))
                {
                    return ExecutorResult.Failed;
                }

                if (Items.Any(item => item.Result == ExecutorResult.NoInfo))
                {
                    return ExecutorResult.NoInfo;
                }

                // Also reached when Items is empty, so a chapter with no steps counts as
                // passed.
                return ExecutorResult.Passed;
            }
        }
    }
}
