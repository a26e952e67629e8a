/*
 * Assembles the performance verification workflow. It first sets the workflow instruction and
 * registers a media instruction under the PerformanceVerificationWorkInstructionNumber key. It
 * then adds four chapters in order: preparation, a single-activity chapter running
 * TestWithSlidesActivity, certificate report creation, and closing steps.
 * CreatePreparationConfiguration runs inline while the preparation chapter is constructed. It
 * reuses the same document-number string that the media instruction registration uses.
 */
using Lars3 = PRIRONOR.Lars3;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.PerformanceVerification
{
    public class PerformanceVerificationWorkflow : Lars3.WorkflowBase.WorkflowPro.WorkflowBasePro
    {
        public PerformanceVerificationWorkflow(string workflowName, Lars3.IActivityFactory activityFactory,
            Lars3.IMediaManager mediaManager) :
            base(workflowName, activityFactory, mediaManager)
        {
            // _workflowInstruction is not declared in this class, so it is inherited from
            // WorkflowBasePro.
            _workflowInstruction = new Lars3.Style.Controls.Instruction(Properties.CellulaText.PerformanceVerificationWorkflowInstruction);
            // The literal key here must stay identical to the MediaDocumentNumber set in
            // CreatePreparationConfiguration, because both refer to the same work instruction
            // document.
            AddMediaInstruction(Properties.CellulaText.PerformanceVerificationWorkInstructionDocTitle,
                "PerformanceVerificationWorkInstructionNumber", true, false);

            AddChapter(new WorkflowBase.WorkflowPro.StdChapter.StdPreparationChapter(Properties.CellulaText.Preparation,
                activityFactory, this, Properties.CellulaText.Preparation, CreatePreparationConfiguration()));

            // This chapter receives the activity as a Type rather than as an instance.
            AddChapter(new Lars3.WorkflowBase.WorkflowPro.StdChapter.SingleActivityChapter(Properties.CellulaText.PerformanceVerification,
                    activityFactory, this, typeof(Cellula.PerformanceTests.TestWithSlides.TestWithSlidesActivity),
                    Properties.CellulaText.PerformanceVerification, true));

            // No CreateReportActivityConfiguration is passed here, unlike the functional test
            // workflow, which passes one that shows the service date.
            AddChapter(new Lars3.WorkflowBase.WorkflowPro.StdChapter.StdCreateReportChapter(Properties.CellulaText.CreatePVKCertificate,
                    activityFactory, this, Properties.CellulaText.CreatePVKCertificate));

            AddChapter(new Chapter.CellulaClosingStepChapter(Lars3.WorkflowBase.Properties.WorkflowBaseText.ClosingSteps,
                    activityFactory, this,
                    Lars3.WorkflowBase.Properties.WorkflowBaseText.ClosingSteps));
        }

        /// <summary>
        /// Builds a new configuration on each call. Name, InstructionsTitle and ChecklistOptions
        /// are never assigned here, so they keep whatever defaults PreparationConfiguration has.
        /// </summary>
        private Lars3.WorkflowBase.StdWfActivities.Preparation.PreparationConfiguration CreatePreparationConfiguration()
        {
            Lars3.WorkflowBase.StdWfActivities.Preparation.PreparationConfiguration configuration =
                new Lars3.WorkflowBase.StdWfActivities.Preparation.PreparationConfiguration();
            configuration.PreparationInstruction = new Lars3.Style.Controls.Instruction(Properties.CellulaText.PerformanceVerificationPreparationInstruction);
            configuration.MediaInstructionTitle = Properties.CellulaText.PerformanceVerificationWorkInstructionDocName;
            // This must match the key passed to AddMediaInstruction in the constructor.
            configuration.MediaDocumentNumber = "PerformanceVerificationWorkInstructionNumber";

            // The checklist has three items keyed A to C, all with the WorkflowBase prefix. The
            // spare-parts item from the functional test checklist is left out.
            Lars3.Activity.Checklist.ChecklistItem tmpItem =
                new Lars3.Activity.Checklist.ChecklistItem("A", "TalkToCustomerIfThereAreProblems",
                "WorkflowBase:TalkToCustomerIfThereAreProblems");
            Lars3.Activity.Checklist.ChecklistItem tmpItem2 =
               new Lars3.Activity.Checklist.ChecklistItem("B", "InformCustomerAboutTheWOrk",
               "WorkflowBase:InformCustomerAboutTheWork");
            Lars3.Activity.Checklist.ChecklistItem tmpItem3 =
                new Lars3.Activity.Checklist.ChecklistItem("C", "MakeSureServiceToolsArePrepared",
                "WorkflowBase:MakeSureServiceToolsArePrepared");
            configuration.Items = new Lars3.Activity.Checklist.ChecklistItem[] {
                tmpItem,tmpItem2,tmpItem3};

            return configuration;
        }

    }
}
