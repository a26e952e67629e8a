using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// 定义维护流程Chapter类型
    /// The chapter type of the maintenance workflow's chapters. Its result is the chapter's own
    /// (Chapter.Result: the worst result of the mandatory steps, Failed before Attention, and a
    /// step not run yet keeps the chapter from counting as passed); Chapter.Result is not
    /// overridable and the framework's results have no "prepared"/"working" states, so the
    /// former override that ranked those is not kept.
    /// </summary>
    public class AquariusMaintenanceChapter : Chapter
    {
    }
}
