/*
 * Extends the certificate test chapter factory with a chapter for setting the service date, built
 * around a single step for the service date activity.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Workflow
{
    using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Data.ServiceDate;
    using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Properties;
    using PRIRONOR.Lars3.Workflow;
    using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

    public abstract class SevenDirectBaseTestChapterFactory : CertificateTestChapterFactory
    {
        public SevenDirectBaseTestChapterFactory(IActivityFactory activityFactory)
            : base(activityFactory)
        {
        }

        #region Setup ServiceDate

        public Chapter CreateServiceDateChapter()
        {
            var chapter = new Chapter();
            chapter.Name = AnaSevenText.SetServiceDate;
            // GetWorkflowItem creates the step for ServiceDateActivity and is handed the chapter.
            // The step is then added, so the returned chapter carries this one step under the
            // service date title.
            var step1 = this.GetWorkflowItem(typeof(ServiceDateActivity), chapter);
            chapter.AddItem(step1);
            return chapter;
        }

        #endregion
    }
}
