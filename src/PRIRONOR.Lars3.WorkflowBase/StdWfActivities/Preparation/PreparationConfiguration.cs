/*
 * Default settings for a preparation step: titles, a media document reference, an instruction pair
 * and a four-item checklist. The constructor fills them all through resetToDefault, and calling it
 * again restores them.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.WorkflowBase.Properties;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.Preparation
{
    public class PreparationConfiguration
    {
        #region Public Methods - Constructor

        public PreparationConfiguration()
        {
            this.resetToDefault();
        }

        #endregion Public Methods - Constructor

        #region Public Methods

        public void resetToDefault()
        {
            this.Name = WorkflowBaseText.PreparationTitle;
            this.InstructionsTitle = WorkflowBaseText.InstructionsTitle;
            this.MediaInstructionTitle = WorkflowBaseText.ViewMaintenanceSopDocument;
            // Unlike the other texts, this is a literal string rather than a resource value.
            this.MediaDocumentNumber = "ServiceManualDocumentNumber";
            this.PreparationInstruction = new Instruction(WorkflowBaseText.PreparationInstruction, WorkflowBaseText.ClickFinishInstruction);
            // Four items keyed A to D. Each takes a short key, a name and a third argument in
            // WorkflowBase:Name form.
            this.Items = new ChecklistItem[]
            {
                new ChecklistItem("A", "TalkToCustomerIfThereAreProblems", "WorkflowBase:TalkToCustomerIfThereAreProblems"),
                new ChecklistItem("B", "InformCustomerAboutTheWOrk", "WorkflowBase:InformCustomerAboutTheWork"),
                new ChecklistItem("C", "PrepareWearAndSpareParts", "WorkflowBase:PrepareWearAndSpareParts"),
                new ChecklistItem("D", "MakeSureServiceToolsArePrepared", "WorkflowBase:MakeSureServiceToolsArePrepared"),
            };
            // Set to an empty array rather than null, so callers can enumerate the options without
            // a null check.
            ChecklistOptions = new IChecklistItemOption[0];
        }

        #endregion Public Methods

        #region Properties

        public string Name;

        public string MediaInstructionTitle;
        public string MediaDocumentNumber;
        public string InstructionsTitle;
        public Instruction PreparationInstruction;

        public ChecklistItem[] Items;

        /// <summary>
        /// Typed as a sequence, so any enumerable of options can be assigned in place of the
        /// default array.
        /// </summary>
        public IEnumerable<IChecklistItemOption> ChecklistOptions;
        #endregion Methods
    }
}
