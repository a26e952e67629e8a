using PRIRONOR.Lars3.AnaNewDevices.Cellula.Checklist.FunctionalChecks;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.FunctionalTests.DiagnosticsTests;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.FunctionalTests.InterfaceTests;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.Chapter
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
