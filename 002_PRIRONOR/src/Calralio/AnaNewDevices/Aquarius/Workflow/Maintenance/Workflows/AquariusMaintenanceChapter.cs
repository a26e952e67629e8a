using System.Linq;
using PRIRONOR.Calralio.Workflow;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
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
            // Precedence is ERROR, then FAILED, then PREPARED, then WORKING. So one ERROR step
            // outweighs any number of failures, and a chapter with any step not yet run or still
            // running is never reported as success.
            get
            {
                if (Items.Any(item => item.Result == ExecutorResult.ERROR))
                {
                    return ExecutorResult.ERROR;
                }

                if (Items.Any(item => item.Result == ExecutorResult.FAILED))
                {
                    return ExecutorResult.FAILED;
                }

                if (Items.Any(item => item.Result == ExecutorResult.PREPARED))
                {
                    return ExecutorResult.PREPARED;
                }

                if (Items.Any(item => item.Result == ExecutorResult.WORKING))
                {
                    return ExecutorResult.WORKING;
                }

                // Also reached when Items is empty, so a chapter with no steps counts as
                // succeeded.
                return ExecutorResult.SUCCESSED;
            }
        }
    }
}
