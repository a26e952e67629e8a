/*
 * Builds a closing-steps chapter around one ClosingStepsRemarkActivity and hands that activity a
 * checklist chosen from the runtime type of the owning workflow. The constructor chooses once:
 * preventive maintenance gets items A to G, performance verification gets A to F, and any other
 * workflow, such as the functional test report workflow, gets a default configuration. The result
 * is stored in _config. When the framework later asks for this activity's configuration,
 * GetActivityConfiguration returns _config instead of the configuration it was given.
 */
using System;
using System.Linq;
using Lars3 = PRIRONOR.Lars3;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.Chapter
{
    /// <summary>
    /// Closing steps chapter whose checklist depends on the type of the workflow that owns it.
    /// </summary>
    public class CellulaClosingStepChapter : Lars3.WorkflowBase.WorkflowPro.StdChapter.SingleActivityChapter
    {
        /// <summary>
        /// Assigned on every constructor branch and only read afterwards; GetActivityConfiguration
        /// returns this same reference on every call, so all callers share one object.
        /// </summary>
        private Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark.ClosingStepsRemarkConfiguration _config;

        /// <summary>
        /// The activity type passed to the base is the same type GetActivityConfiguration compares
        /// against, so the override applies to this chapter's own activity.
        /// </summary>
        public CellulaClosingStepChapter(string chapterName, Lars3.IActivityFactory factory,
            Lars3.WorkflowBase.WorkflowPro.IWorkflowBaseProHandle workflowhandle, string ActivityTitle, bool isMandory = true) :
            base(chapterName, factory, workflowhandle, typeof(Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark.ClosingStepsRemarkActivity), ActivityTitle, isMandory)
        {
            // Preventive maintenance gets seven items; the last, G, asks for a performance
            // verification certificate after maintenance.
            if (workflowhandle is PreventiveMaintenance.PreventiveMaintenanceWorkflow)
            {
                _config = new Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark.ClosingStepsRemarkConfiguration();
                _config.InstructionsTitle = "";
                // The first text is specific to maintenance; the confirmation text is shared with
                // the performance verification branch.
                _config.ClosingStepsInstruction = new Style.Controls.Instruction(Properties.CellulaText.FinishMaintenanceAsDescribedBelow,
                    Properties.CellulaText.ConfirmClosingStepsByClickFinish);
                // Each item takes a letter, a key and a text id with the Cellula prefix. Items A
                // to F are identical in both branches but live in separate arrays, so editing one
                // list leaves the other unchanged.
                _config.Items = new[]{
                        new Lars3.Activity.Checklist.ChecklistItem("A", "AllItemsAreInPlaceAndTestEquipmentIsRemoved", "Cellula:AllItemsAreInPlaceAndTestEquipmentIsRemoved"),
                        new Lars3.Activity.Checklist.ChecklistItem("B", "MakeSureDeviceIsCleanAndReadyToUse", "Cellula:MakeSureDeviceIsCleanAndReadyToUse"),
                        new Lars3.Activity.Checklist.ChecklistItem("C", "MakeSureWorkEnvironmentIsClean", "Cellula:MakeSureWorkEnvironmentIsClean"),
                        new Lars3.Activity.Checklist.ChecklistItem("D", "ApplyTheServiceStickers", "Cellula:ApplyTheServiceStickers"),
                        new Lars3.Activity.Checklist.ChecklistItem("E", "InformCustomerAboutAnyDeviations", "Cellula:InformCustomerAboutAnyDeviations"),
                        new Lars3.Activity.Checklist.ChecklistItem("F", "CompletePrintServiceReport", "Cellula:CompletePrintServiceReport"),
                        new Lars3.Activity.Checklist.ChecklistItem("G", "MakeSurePVCertificateIsCreatedAfterPm", "Cellula:MakeSurePVCertificateIsCreatedAfterPm")
                    };
            }

            else if (workflowhandle is PerformanceVerification.PerformanceVerificationWorkflow)
            {
                // This branch differs from preventive maintenance only in its instruction text and
                // in lacking item G.
                _config = new Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark.ClosingStepsRemarkConfiguration();
                _config.InstructionsTitle = "";
                _config.ClosingStepsInstruction = new Style.Controls.Instruction(Properties.CellulaText.FinishPVAsDescribedBelow,
                    Properties.CellulaText.ConfirmClosingStepsByClickFinish);
                // These six items match A to F of the preventive maintenance list.
                _config.Items = new[]{
                        new Lars3.Activity.Checklist.ChecklistItem("A", "AllItemsAreInPlaceAndTestEquipmentIsRemoved", "Cellula:AllItemsAreInPlaceAndTestEquipmentIsRemoved"),
                        new Lars3.Activity.Checklist.ChecklistItem("B", "MakeSureDeviceIsCleanAndReadyToUse", "Cellula:MakeSureDeviceIsCleanAndReadyToUse"),
                        new Lars3.Activity.Checklist.ChecklistItem("C", "MakeSureWorkEnvironmentIsClean", "Cellula:MakeSureWorkEnvironmentIsClean"),
                        new Lars3.Activity.Checklist.ChecklistItem("D", "ApplyTheServiceStickers", "Cellula:ApplyTheServiceStickers"),
                        new Lars3.Activity.Checklist.ChecklistItem("E", "InformCustomerAboutAnyDeviations", "Cellula:InformCustomerAboutAnyDeviations"),
                        new Lars3.Activity.Checklist.ChecklistItem("F", "CompletePrintServiceReport", "Cellula:CompletePrintServiceReport")
                    };
            }

            else
            {
                // Any other workflow gets an empty default configuration, so _config is never null
                // after construction.
                _config = new Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark.ClosingStepsRemarkConfiguration();
            }
        }
        


        /// <summary>
        /// Replaces the configuration only for the closing steps activity; other activity types
        /// pass through unchanged.
        /// </summary>
        public override object GetActivityConfiguration(Lars3.Workflow.IWorkflowItem workflowItem,
            Type activityType, object activityConfiguration)
        {
            // Throws for an item owned by another chapter, so a configuration is never handed to a
            // foreign activity.
            if (!this.Items.Contains(workflowItem))
            {
                // A plain Exception carrying the chapter Name; callers cannot catch it by a more
                // specific type.
                throw new Exception("Error: WorkflowItem not a part of the chapter " + this.Name);
            }

            // This is an exact type comparison, so a subclass of ClosingStepsRemarkActivity does
            // not match and its configuration passes through unchanged.
            if (typeof(Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark.ClosingStepsRemarkActivity) == activityType)
            {
                // The as cast gives null for a null argument or a configuration of another type
                // instead of throwing.
                Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark.ClosingStepsRemarkConfiguration tmp =
                    activityConfiguration as Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark.ClosingStepsRemarkConfiguration;

                // The prepared configuration is returned only when the incoming one is a
                // ClosingStepsRemarkConfiguration; null or another type is returned as given.
                if (tmp != null)
                {
                    // The incoming configuration's contents are discarded. For example, a
                    // functional test workflow that receives a filled configuration gets back the
                    // default one built in the constructor.
                    return _config;
                }
            }

            // Reached for every other activity type and for a closing-steps call whose argument
            // failed the cast.
            return activityConfiguration;
        }
    }
}
