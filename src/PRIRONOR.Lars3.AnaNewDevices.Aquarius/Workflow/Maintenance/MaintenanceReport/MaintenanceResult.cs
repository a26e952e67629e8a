using System.Collections.Generic;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport
{
    /// <summary>
    /// 维护结果
    /// </summary>
    public class MaintenanceResult
    {
        /// <summary>
        /// 日志列表
        /// </summary>
        public Dictionary<object, ExecutorResult> List { get; set; }
        /// <summary>
        /// summary列表
        /// </summary>
        public Dictionary<string, ExecutorResult> SummaryList { get; set; }
        /// <summary>
        /// 下一步定义计数
        /// </summary>
        public int DefineNextStepCount { get; set; }
    }
}
