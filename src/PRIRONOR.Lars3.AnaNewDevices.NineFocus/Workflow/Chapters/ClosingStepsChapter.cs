/*
 * Supplies the closing-steps activity of a chapter with its configuration. A workflow handle that
 * is a MaintenanceWorkflow gets a five-item closing checklist, built once in the constructor; any
 * other handle gets a default ClosingStepsRemarkConfiguration. When the framework asks for an
 * activity's configuration, the stored object replaces an incoming ClosingStepsRemarkConfiguration
 * for ClosingStepsRemarkActivity, and everything else passes through unchanged.
 */
using System;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.Maintenance;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdChapter;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.Chapters
{
    public class ClosingStepsChapter : SingleActivityChapter
    {
        /// <summary>
        /// Built once per chapter and handed out by reference on every matching request, so all
        /// callers share the same instance.
        /// </summary>
        private ClosingStepsRemarkConfiguration _config;
        
        #region constructor

        public ClosingStepsChapter(string chapterName, IActivityFactory factory, IWorkflowBaseProHandle workflowhandle, string ActivityTitle, bool isMandory = true)
            : base(chapterName, factory, workflowhandle, typeof(ClosingStepsRemarkActivity), ActivityTitle, isMandory)
        {
            // The type of the handle picks the content. A handle of any other workflow type leaves
            // the instruction and the checklist at the configuration's defaults.
            if (workflowhandle is MaintenanceWorkflow)
            {
                _config = new ClosingStepsRemarkConfiguration()
                {
                    InstructionsTitle =  NineFocusText.FinishMaintenanceAsDescribedBelow,
                    ClosingStepsInstruction = new Instruction(NineFocusText.FinishMaintenanceAsDescribedBelow, NineFocusText.ConfirmFinalSteps),
                    Items = new[]
                    {
                        new Activity.Checklist.ChecklistItem("A", "AllItemsAreInPlaceAndTestEquipmentIsRemoved", "WorkflowBase:AllItemsAreInPlaceAndTestEquipmentIsRemoved"),
                        new Activity.Checklist.ChecklistItem("B", "MakeSureDeviceIsCleanAndReadyToUse", "WorkflowBase:MakeSureDeviceIsCleanAndReadyToUse"),
                        new Activity.Checklist.ChecklistItem("C", "MakeSureWorkEnvironmentIsClean", "WorkflowBase:MakeSureWorkEnvironmentIsClean"),
                        new Activity.Checklist.ChecklistItem("D", "InformCustomerAboutAnyDeviations", "WorkflowBase:InformCustomerAboutAnyDeviations"),
                        new Activity.Checklist.ChecklistItem("E", "CompletePrintServiceReport", "WorkflowBase:CompletePrintServiceReport")
                    }
                };
            }
            
            else _config = new ClosingStepsRemarkConfiguration();

           
        }


        #endregion

        public override object GetActivityConfiguration(IWorkflowItem workflowItem, Type activityType, object activityConfiguration)
        {
            // Rejects requests for items that this chapter does not own; the exception message
            // carries this chapter's Name.
            if (!Items.Contains(workflowItem))
            {
                throw new Exception("Error: WorkflowItem not a part of the chapter " + Name);
            }


            if (typeof(ClosingStepsRemarkActivity) == activityType)
            {
                var closingStepsRemarkActivity = activityConfiguration as ClosingStepsRemarkConfiguration;
                // The incoming object must already be a ClosingStepsRemarkConfiguration. If it is
                // null or of another type, matching the activity type is not enough, and the
                // original argument is returned unchanged.
                if (closingStepsRemarkActivity != null)
                {
                  
                    return _config;
                }
            }
            return activityConfiguration;
        }
    }
}
