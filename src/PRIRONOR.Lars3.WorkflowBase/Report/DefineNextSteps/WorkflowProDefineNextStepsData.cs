using PRIRONOR.Lars3.Activity.Checklist;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.WorkflowBase.Properties;

namespace PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps
{
    /// <summary>
    /// Contains options to select test option
    /// </summary>    
    public enum FinishTestOption
    {
        /// <summary>
        /// None option
        /// </summary>
        [Display(ResourceType = typeof(WorkflowBaseText), Name = nameof(WorkflowBaseText.SelectOption))]
        None,

        /// <summary>
        /// As found test option
        /// </summary>
        [Display(ResourceType = typeof(Text), Name = nameof(Text.AsFound))]
        AsFoundTest,

        /// <summary>
        /// As left test option
        /// </summary>
        [Display(ResourceType = typeof(Text), Name = nameof(Text.AsLeft))]
        AsLeftTest,

        /// <summary>
        /// Finish without cleaning, repair or adjustment
        /// </summary>
        NoCleaningRepairOrAdjustment
    }

    /// <summary>
    /// Supplies the checklist used for choosing the next step, together with the options each
    /// checklist item can take.
    /// </summary>
    public interface IDefineNextStepsList
    {
        /// <summary>
        /// Items shown to the user when deciding how the workflow continues.
        /// </summary>
        IEnumerable<IChecklistItem> Checklist { get; }

        /// <summary>
        /// Builds the option set for the checklist items; each call returns a new array.
        /// </summary>
        IChecklistItemOption[] CreateOptions();
    }

    /// <summary>
    /// Contains next step result options
    /// </summary>    
    public enum NextStepResult
    {
        /// <summary>
        /// None option
        /// </summary>
        [Display(ResourceType = typeof(WorkflowBaseText), Name = nameof(WorkflowBaseText.SelectOption))]
        None,

        /// <summary>
        /// Contains Suspend option
        /// </summary>
        [Display(ResourceType = typeof(WorkflowBaseText), Name = nameof(WorkflowBaseText.Suspend))]
        Suspend,

        /// <summary>
        /// Contains Next step option
        /// </summary>
        [Display(ResourceType = typeof(WorkflowBaseText), Name = nameof(WorkflowBaseText.Continue))]
        Continue,

        /// <summary>
        /// Contains finish option
        /// </summary>
        [Display(ResourceType = typeof(Text), Name = nameof(Text.Finish))]
        Finish,

        /// <summary>
        /// Finish without any mantenance
        /// </summary>
        FinishWithoutMaintenance,

        /// <summary>
        /// Do another adjustment process
        /// </summary>
        RepeatAdjustment
    }
}
