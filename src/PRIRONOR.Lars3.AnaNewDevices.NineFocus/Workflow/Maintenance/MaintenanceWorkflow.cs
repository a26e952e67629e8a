/*
 * Builds the maintenance workflow in two stages. The constructor adds only a module-selection
 * chapter and registers empty configuration slots. Once a module selection arrives through
 * UpdateWorkflowConfiguration with a Passed result, the preparation, inspection, functional-test,
 * service-data, report and closing chapters are appended for the selected modules. Tool
 * configurations arrive separately, are merged into one stored object and announced to unfinished
 * chapters. Chapters read that object back through GetWorkflowConfigurationObject.
 */
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.ServiceDate;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.ModuleSelection;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.Chapters;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.WorkflowHelpers;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdChapter;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.Maintenance
{
  public class MaintenanceWorkflow : WorkflowBasePro
  {
    public MaintenanceWorkflow(string Name, IActivityFactory activityFactory, IMediaManager mediaManager)
      : base(Name, activityFactory, mediaManager)
    {
      this._workflowInstruction = new Instruction(Text.PerformTasksStepByStep);
      this.AddMediaInstruction(NineFocusText.MaintenanceWorkflowInstructionDocName, "MaintenanceWorkflowInstructionDocNumber");
      this.AddChapter(new SingleActivityChapter(NineFocusText.DefineModules, activityFactory, this, typeof (ModuleSelectionActivity), NineFocusText.DefineModules));
      // Each request id starts with a null slot. GetWorkflowConfigurationObject answers only ids
      // registered here, and the tools slot stays null until the first tool configuration arrives.
      this._WorkflowConfigurationObjects.Add(this.WF_REQ_ID_STD_BEFORE_CHAPTER_ACTIVATED(), null);
      this._WorkflowConfigurationObjects.Add(NineFocusWorkflowHelper.NINEFOCUS_WF_REQ_ID_MODUL_ALL, null);
      this._WorkflowConfigurationObjects.Add(NineFocusWorkflowHelper.NINEFOCUS_WF_REQ_ID_MODUL_SELECTION, null);
      this._WorkflowConfigurationObjects.Add(NineFocusWorkflowHelper.NINEFOCUS_WF_REQ_ID_TOOLS, null);
      this._WorkflowConfigurationObjects.Add(this.WF_REQ_ID_LAST_ADDED_WF_CONFIG(), null);
    }

    /// <summary>
    /// Appends the remaining chapters after module selection in this fixed order. The selected
    /// modules go to the preparation, inspection and functional-test chapters.
    /// </summary>
    private void AddPreconfiguredChapters(List<INineFocusModuleDefinition> selectedModules)
    {
      this.AddChapter(NineFocusWorkflowHelper.GetPreparationChapter(this, this._activityFactory, selectedModules));
      this.AddChapter(new VisualInspectionChapter(NineFocusText.VisualInspectionAndCleaningChapterTitle, this._activityFactory, this, NineFocusText.BaseChecks, selectedModules));
      this.AddChapter(new FunctionalTestsChapter(NineFocusText.FunctionalTestsAsLeft, this._activityFactory, this, selectedModules));
      this.AddChapter(new SingleActivityChapter(NineFocusText.ServiceData, this._activityFactory, this, typeof (ServiceDateActivity), NineFocusText.ServiceData, false));
      this.AddChapter(new StdCreateReportChapter(NineFocusText.ReportCreation, this._activityFactory, this, NineFocusText.ReportCreation));
      this.AddChapter(new ClosingStepsChapter(NineFocusText.ClosingTasks, this._activityFactory, this, NineFocusText.ClosingSteps));
    }

    public override void UpdateWorkflowConfiguration(object workflowConfiguration)
    {
      // Every incoming configuration, whatever its type, is first recorded as the last added one
      // before being dispatched by type.
      this._WorkflowConfigurationObjects[this.WF_REQ_ID_LAST_ADDED_WF_CONFIG()] = workflowConfiguration;
      if (workflowConfiguration is BinSection)
      {
        BinSection binSection = (BinSection) workflowConfiguration;
        // Only bin sections whose item id contains the module-selection marker are processed. Any
        // other bin section just replaces the workflow instruction with the unknown-configuration
        // message.
        if (binSection.getItemId().Contains("ModuleSelection"))
        {
          // The stored ActivityResult must match the text of ExecutorResult.Passed. Any other
          // result adds no chapters and switches the instruction to the
          // finish-and-add-missing-files text.
          if (ExecutorResult.Passed.ToString().Equals(binSection.GetValueAsString("ActivityResult", "")))
          {
            // The raw section is kept under the all-modules id and the parsed list under the
            // selection id before the chapters are built from that same list.
            this._WorkflowConfigurationObjects[NineFocusWorkflowHelper.NINEFOCUS_WF_REQ_ID_MODUL_ALL] = workflowConfiguration;
            List<INineFocusModuleDefinition> selectedModuleList = NineFocusWorkflowHelper.GetSelectedNineFocusModules(binSection);
            this._WorkflowConfigurationObjects[NineFocusWorkflowHelper.NINEFOCUS_WF_REQ_ID_MODUL_SELECTION] = selectedModuleList;
            this.AddPreconfiguredChapters(selectedModuleList);
          }
          else
            this._workflowInstruction = new Instruction(NineFocusText.FinishWorkflowAndAddMissingFiles);
        }
        else
          this._workflowInstruction = new Instruction("Ups! Unknown Configuration received");
      }
      else
      {
        // Configurations of any other type end here, kept only as the last added one.
        if (!(workflowConfiguration is NineFocusActivityConfiguration))
          return;
        NineFocusActivityConfiguration newConfiguration = (NineFocusActivityConfiguration) workflowConfiguration;
        NineFocusActivityConfiguration storedConfiguration = (NineFocusActivityConfiguration) this._WorkflowConfigurationObjects[NineFocusWorkflowHelper.NINEFOCUS_WF_REQ_ID_TOOLS];
        // The first tool configuration is stored as received. Later ones are merged into the
        // stored object, and chapters are notified only when Merge returns true.
        if (storedConfiguration != null)
        {
          if (storedConfiguration.Merge(newConfiguration))
          {
            this._WorkflowConfigurationObjects[NineFocusWorkflowHelper.NINEFOCUS_WF_REQ_ID_TOOLS] = storedConfiguration;
            // Notifies the chapters not yet finished, passing the tools request id.
            this.TriggerAllNotFinishedChapters(NineFocusWorkflowHelper.NINEFOCUS_WF_REQ_ID_TOOLS);
          }
        }
        else
        {
          this._WorkflowConfigurationObjects[NineFocusWorkflowHelper.NINEFOCUS_WF_REQ_ID_TOOLS] = workflowConfiguration;
          this.TriggerAllNotFinishedChapters(NineFocusWorkflowHelper.NINEFOCUS_WF_REQ_ID_TOOLS);
        }
      }
    }

    public override object GetWorkflowConfigurationObject(ChapterBasePro ChapterWhichRequestObject, int requestID)
    {
      // Requests from a chapter outside this workflow, or for an id never registered, get null.
      if (!this.Chapters.Contains(ChapterWhichRequestObject) || !this._WorkflowConfigurationObjects.ContainsKey(requestID))
        return null;
      // Of the registered ids only the tools id is served. Module selection and the other slots
      // are stored but answered with null here.
      if (NineFocusWorkflowHelper.NINEFOCUS_WF_REQ_ID_TOOLS == requestID)
        return this._WorkflowConfigurationObjects[requestID];
      return null;
    }
  }
}
