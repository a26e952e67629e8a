/*
 * Assembles the functional test workflow from four chapters, added in this order: preparation,
 * functional tests, report creation with the service date shown, and closing steps.
 * GetPreparationConfiguration runs first because the preparation chapter takes its result as a
 * constructor argument. That configuration has no media instruction and a four-item checklist, and
 * its checklist options are empty.
 */
using Lars3 = PRIRONOR.Lars3;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.FunctionalTestReport
{
    /// <summary>
    /// Defines the workflow of functional Test
    /// </summary>
    public class FunctionalTestReportWorkflow : Lars3.WorkflowBase.WorkflowPro.WorkflowBasePro
    {
        /// <summary>
        /// Functional Test Workflow constructor
        ///
        /// <param="workflowName">Name of Workflow</param>
        /// <param="activityFactory">Lars framework activity factory</param> 
        /// </summary>
        public FunctionalTestReportWorkflow(string workflowName, Lars3.IActivityFactory activityFactory, Lars3.IMediaManager mediaManager) :
            base(workflowName, activityFactory, mediaManager)
        {

            // The configuration is built before any chapter exists because StdPreparationChapter
            // takes it in its constructor.
            Lars3.WorkflowBase.StdWfActivities.Preparation.PreparationConfiguration preparationConfiguration = this.GetPreparationConfiguration();
            this.AddChapter(new Lars3.WorkflowBase.WorkflowPro.StdChapter.StdPreparationChapter(Properties.CellulaText.Preparation, activityFactory, this, Properties.CellulaText.Preparation, preparationConfiguration));
            this.AddChapter(new Chapter.FunctionalTestsChapter(Properties.CellulaText.FunctionalTestsTitle, activityFactory, this));
            // The object initializer sets IsServiceDateVisible to true. The performance
            // verification workflow passes no configuration to its report chapter at all.
            this.AddChapter(new WorkflowBase.WorkflowPro.StdChapter.StdCreateReportChapter(Properties.CellulaText.ReportCreation, activityFactory, this, Properties.CellulaText.ReportCreation, new WorkflowBase.StdWfActivities.CreateReport.CreateReportActivityConfiguration() {IsServiceDateVisible=true }));
            // The closing chapter uses the WorkflowBase ClosingSteps text for both its name and
            // its title argument.
            this.AddChapter(new Chapter.CellulaClosingStepChapter(Lars3.WorkflowBase.Properties.WorkflowBaseText.ClosingSteps, activityFactory, this, Lars3.WorkflowBase.Properties.WorkflowBaseText.ClosingSteps));
        }






        /// <summary>
        ///     Sets up preparation step configuration
        /// </summary>        
        /// 
        private Lars3.WorkflowBase.StdWfActivities.Preparation.PreparationConfiguration GetPreparationConfiguration()
        {
            // Every call creates a new configuration object, so each workflow instance gets its
            // own copy.
            Lars3.WorkflowBase.StdWfActivities.Preparation.PreparationConfiguration preparationConfiguration =
                new Lars3.WorkflowBase.StdWfActivities.Preparation.PreparationConfiguration();

            preparationConfiguration.Name = Lars3.WorkflowBase.Properties.WorkflowBaseText.PreparationTitle;
            preparationConfiguration.InstructionsTitle = Lars3.WorkflowBase.Properties.WorkflowBaseText.InstructionsTitle;
            // The media title and document number are both empty strings. The performance
            // verification workflow sets both of them.
            preparationConfiguration.MediaInstructionTitle = string.Empty;
            preparationConfiguration.MediaDocumentNumber = string.Empty;
            preparationConfiguration.PreparationInstruction = new Lars3.Style.Controls.Instruction(Properties.CellulaText.FunctionalTestPreparationInstruction);
            // Each item takes a letter key, an identifier, and a text key of the form Prefix:Name.
            // Only item A uses the Cellula prefix; items B to D use WorkflowBase.
            preparationConfiguration.Items = new[]
            {
                new Lars3.Activity.Checklist.ChecklistItem("A", "TalkToCustomerIfThereAreProblemsDuringServiceVisit", "Cellula:TalkToCustomerIfThereAreProblemsDuringServiceVisit"),
                 new Lars3.Activity.Checklist.ChecklistItem("B", "InformCustomerAboutTheWOrk", "WorkflowBase:InformCustomerAboutTheWork"),
                 new Lars3.Activity.Checklist.ChecklistItem("C", "PrepareWearAndSpareParts", "WorkflowBase:PrepareWearAndSpareParts"),
                 new Lars3.Activity.Checklist.ChecklistItem("D", "MakeSureServiceToolsArePrepared", "WorkflowBase:MakeSureServiceToolsArePrepared"),
            };

            // An empty array is assigned explicitly, so the property holds an empty array rather
            // than whatever default the class has.
            preparationConfiguration.ChecklistOptions = new Lars3.Activity.Checklist.IChecklistItemOption[] { };

            return preparationConfiguration;
        }




    }
}
