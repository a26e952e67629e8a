/*
 * Drives a functional-test workflow whose constructor adds only a module-selection chapter; the
 * rest is added once that selection passes. UpdateWorkflowConfiguration receives activity results.
 * A passing module-selection BinSection records the selected modules and appends the remaining
 * chapters, while NineFocusActivityConfiguration results are merged into one stored object and
 * pushed to unfinished chapters. Chapters read that merged object back through
 * GetWorkflowConfigurationObject, and all shared state sits in _WorkflowConfigurationObjects under
 * ids registered in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmCond;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmPhRedoxIon;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.ModuleSelection;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.Chapters;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.WorkflowHelpers;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdChapter;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.ServiceDate;
using System;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest
{
    public class FunctionalTestWorkflow : WorkflowBasePro
    {

        public FunctionalTestWorkflow(string Name, IActivityFactory activityFactory, IMediaManager mediaManager)
            : base(Name, activityFactory, mediaManager)
        {
            // Kept in a field because the later chapters are only created in
            // AddPreconfiguredChapters, after the constructor has returned.
            _activityFactory = activityFactory;

            //setup workflow instruction
            _workflowInstruction = new Instruction(Lars3.Properties.Text.PerformTasksStepByStep);

            //Add Media Instructions
            AddMediaInstruction(NineFocusText.FunctionalTestWorkflowInstructionDocName, "FunctionalTestWorkflowInstructionDocNumber", true, false);


            //Define Chapters
            AddChapter(new SingleActivityChapter(NineFocusText.DefineModules, activityFactory, this, typeof(ModuleSelectionActivity), NineFocusText.DefineModules, true, "FunctionalTest"));

            //Config Workflow Construction Values
            _WorkflowConfigurationObjects.Add(WF_REQ_ID_STD_BEFORE_CHAPTER_ACTIVATED(), null);    //the chapter of the workflow tha is currently in actvation mode
            // Each slot is registered with null up front. GetWorkflowConfigurationObject answers
            // only for keys that are present, and the first NineFocusActivityConfiguration is
            // recognised by reading null from the FUNCTIONAL_TEST_FINISHED slot.
            _WorkflowConfigurationObjects.Add((int)WF_CHAPTER_ID_CODE.MODULE_SELECTION_RESULT, null); // result of module selcetion
            _WorkflowConfigurationObjects.Add((int)WF_CHAPTER_ID_CODE.SELECTED_MODULES, null); //store of selcetd moduels. will be called by core 
            _WorkflowConfigurationObjects.Add((int)WF_CHAPTER_ID_CODE.FUNCTIONAL_TEST_FINISHED, null); // triggers all chapters that are not finished and affected by a FT run

            _WorkflowConfigurationObjects.Add(WF_REQ_ID_LAST_ADDED_WF_CONFIG(), null);// in the worklfow update function we store always the last workflow config which was added

        }



        /// <summary>
        /// Appends chapters after module selection in this order: preparation, functional tests,
        /// service data, report creation and closing steps. The first two are built from the
        /// selected modules.
        /// </summary>
        private void AddPreconfiguredChapters(List<INineFocusModuleDefinition> selectedModules)
        {
            AddChapter(NineFocusWorkflowHelper.GetPreparationChapterForFunctionalTestWorkflow(this, _activityFactory, selectedModules));
            AddChapter(new FunctionalTestsChapter(NineFocusText.FunctionalTestsTitle, _activityFactory, this, selectedModules));
            // False sits where ClosingStepsChapter passes its isMandory flag, so this chapter is
            // added as not mandatory; the closing chapter keeps the default true.
            AddChapter(new SingleActivityChapter(NineFocusText.ServiceData, _activityFactory, this, typeof(ServiceDateActivity), NineFocusText.ServiceData, false));
            AddChapter(new StdCreateReportChapter(NineFocusText.ReportCreation, _activityFactory, this, NineFocusText.ReportCreation));
            AddChapter(new ClosingStepsChapter(NineFocusText.ClosingTasks, _activityFactory, this,  NineFocusText.ClosingSteps));
        }

      
        public override void UpdateWorkflowConfiguration(object workflowConfiguration)
        {
            // Every incoming object is remembered as the last added configuration before any type
            // check, including objects that are otherwise ignored.
            _WorkflowConfigurationObjects[WF_REQ_ID_LAST_ADDED_WF_CONFIG()] = workflowConfiguration;

            if (workflowConfiguration is BinSection)
            {
                BinSection binSection = (BinSection)workflowConfiguration;


                // Matched by substring, so any item id containing "ModuleSelection" is treated as
                // the module-selection result.
                if (binSection.getItemId().Contains("ModuleSelection"))
                { // the module selection activity ended
                    // Compares the stored "ActivityResult" string with the text of
                    // ExecutorResult.Passed; a missing value yields the empty default and so
                    // counts as failure.
                    if (ExecutorResult.Passed.ToString().Equals(binSection.GetValueAsString("ActivityResult", ""))) // the activity result
                    { // everything was fine

                        // update workflow configuration
                        _WorkflowConfigurationObjects[(int)WF_CHAPTER_ID_CODE.MODULE_SELECTION_RESULT] = workflowConfiguration;


                        //Store Selected Modules
                        List<INineFocusModuleDefinition> selectedModules = NineFocusWorkflowHelper.GetSelectedNineFocusModules(binSection);
                        // Stored under SELECTED_MODULES, although GetWorkflowConfigurationObject
                        // in this class returns null for that id.
                        _WorkflowConfigurationObjects[(int)WF_CHAPTER_ID_CODE.SELECTED_MODULES] = selectedModules;

                        AddPreconfiguredChapters(selectedModules);
                    }
                    else
                    {   // something gone wrong

                        // On a failed selection no chapters are added and only the instruction
                        // changes, so the workflow keeps just its first chapter.
                        _workflowInstruction = new Instruction(NineFocusText.FinishWorkflowAndAddMissingFiles);
                    }

                }
                else
                {   // unkown workflow configuration
                    _workflowInstruction = new Instruction("Ups! Unknown Configuration received");
                }
            }
            else if (workflowConfiguration is NineFocusActivityConfiguration)
            {


                NineFocusActivityConfiguration newConfig = (NineFocusActivityConfiguration)workflowConfiguration;
                // Null for the first such result, because the slot was registered with null in the
                // constructor.
                NineFocusActivityConfiguration oldConfig = (NineFocusActivityConfiguration)_WorkflowConfigurationObjects[(int)WF_CHAPTER_ID_CODE.FUNCTIONAL_TEST_FINISHED];

                if (oldConfig != null)
                {
                    // Later results are merged into the first stored object. Chapters are
                    // triggered only when Merge returns true; otherwise they are not notified.
                    if (oldConfig.Merge(newConfig))
                    {
                        _WorkflowConfigurationObjects[(int)WF_CHAPTER_ID_CODE.FUNCTIONAL_TEST_FINISHED] = oldConfig;
                        TriggerAllNotFinishedChapters((int)WF_CHAPTER_ID_CODE.FUNCTIONAL_TEST_FINISHED);// all chapters will receive the merged config which were not finished yet.
                    }
                }
                else
                {
                    // The first result is stored as it is and becomes the target of later merges.
                    _WorkflowConfigurationObjects[(int)WF_CHAPTER_ID_CODE.FUNCTIONAL_TEST_FINISHED] = workflowConfiguration;
                    TriggerAllNotFinishedChapters((int)WF_CHAPTER_ID_CODE.FUNCTIONAL_TEST_FINISHED);// all chapters will receive the merged config which were not finished yet.
                }
            }
        }

        


        public override object GetWorkflowConfigurationObject(ChapterBasePro ChapterWhichRequestObject, int requestID)
        {

            // Requests from chapters outside this workflow, or for ids never registered, get null.
            if (Chapters.Contains(ChapterWhichRequestObject) && _WorkflowConfigurationObjects.ContainsKey(requestID))
            {
                switch (requestID)
                {
                    // Only the merged functional-test result is handed out; module-selection data
                    // and the last added configuration are never returned here.
                    case (int)WF_CHAPTER_ID_CODE.FUNCTIONAL_TEST_FINISHED:
                        return _WorkflowConfigurationObjects[requestID];
                    default:
                        return null;
                }
            }

            return null;

        }
    }
}
