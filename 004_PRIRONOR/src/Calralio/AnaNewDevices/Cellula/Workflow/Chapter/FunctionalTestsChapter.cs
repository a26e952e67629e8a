using PRIRONOR.Calralio.AnaNewDevices.Cellula.Checklist.FunctionalChecks;
using PRIRONOR.Calralio.AnaNewDevices.Cellula.FunctionalTests.DiagnosticsTests;
using PRIRONOR.Calralio.AnaNewDevices.Cellula.FunctionalTests.InterfaceTests;
using PRIRONOR.Calralio.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Calralio.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Calralio.WorkflowBase.WorkflowPro;

namespace PRIRONOR.Calralio.AnaNewDevices.Cellula.Workflow.Chapter
{
    internal class FunctionalTestsChapter : ChapterBasePro
    {
        /// <summary>
        /// Standard Chapter Construktor
        /// </summary>
        /// <param name="chapterName">Chapter name</param>
        /// <param name="factory">Activity Factory</param>
        /// <param name="workflowhandle">handle for workflow</param>
        public FunctionalTestsChapter(string chapterName, IActivityFactory factory, IWorkflowBaseProHandle workflowhandle) : base(chapterName, factory, workflowhandle)
        {
            AddActivityWorkflowItem(typeof(InterfaceTestsActivity), true, CellulaText.InterfaceTestsTitle);
            AddActivityWorkflowItem(typeof(DiagnosticsActivity), true, CellulaText.DiagnosticsTestsTitle);
            AddActivityWorkflowItem(typeof(FunctionalChecksActivity), true, CommonBaseClassesText.OperationalChecksTitle);
        }
    }
}
