/*
 * Builds the functional-test chapter's workflow items from the selected modules, adding one item
 * for each module whose type has an activity in the current kind of workflow. Each item gets its
 * own NineFocusActivityConfiguration for that module's channel. The framework later reads this
 * configuration back through GetActivityConfiguration. A request with ID 3 merges new settings
 * into the configurations of items that have not produced a result yet.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.DoCapVerification;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.Dmm;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmCond;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmPhRedoxIon;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.SbDesCond;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.SbDesPhRedox;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest.AmmCond;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest.AmmPhRedoxIon;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.Chapters
{
    /// <summary>
    /// sets workflow items for functional tests
    /// </summary>
    public class FunctionalTestsChapter : ChapterBasePro
    {
        /// <summary>
        /// Prefix and postfix wrap a module's channel into a title suffix: for channel 2 the title
        /// ends with " [", the Channel text, " 2" and "]".
        /// </summary>
        public static readonly string CHANNEL_PREFIX = " [" + NineFocusText.Channel + " ";
        public static readonly string CHANNEL_POSTFIX = "]";

        private readonly List<INineFocusModuleDefinition> _selectedModules;
        private IWorkflowBaseProHandle _workflowhandle;

        public FunctionalTestsChapter(string chapterName, IActivityFactory factory, IWorkflowBaseProHandle workflowhandle, List<INineFocusModuleDefinition> selectedModules = null)
            : base(chapterName, factory, workflowhandle)
        {
            // This compares exact types, so a class derived from FunctionalTestWorkflow gives
            // false and gets the maintenance activities below.
            bool isFunctionalTestWorkflow = workflowhandle.GetType() == typeof(FunctionalTestWorkflow);
            _selectedModules = selectedModules;
            _workflowhandle = workflowhandle;

            // With no module list the constructor adds no items and the chapter stays empty.
            if (_selectedModules != null)
            {
                foreach (var Module in _selectedModules)
                {
                    // A new configuration is made for each module, so each item owns a separate
                    // object that UpdateChapter can later merge into without touching the other
                    // items.
                    var config = new NineFocusActivityConfiguration(Name, Module.ModuleChannel, true);

                    string strChannel = CHANNEL_PREFIX + config.ModulChannel.ToString() + CHANNEL_POSTFIX;

                    switch (Module.ModuleType)
                    {
                        // The base unit's title has no channel suffix, and the base unit receives
                        // only the channel number instead of the whole configuration object.
                        case ModuleType.NineFocus:
                            AddActivityWorkflowItem(typeof(FunctionTestsActivity), true, NineFocusText.BaseUnitTitle, config.ModulChannel);
                            break;

                        // Outside FunctionalTestWorkflow the module's maintenance activity is
                        // added; inside it, the functional-test workflow activity is added under
                        // the same title.
                        case ModuleType.AmmPhRedoxIon:
                            if (!isFunctionalTestWorkflow)
                                AddActivityWorkflowItem(typeof(AmmPhRedoxIonMaintenanceActivity), true,
                                    NineFocusText.AmmPhRedoxIonTestTitle + strChannel, config);
                            else
                                AddActivityWorkflowItem(typeof(AmmPhRedoxIonFtWorkflowActivity), true,
                                    NineFocusText.AmmPhRedoxIonTestTitle + strChannel, config);
                            break;

                        case ModuleType.AmmCond:
                            if (!isFunctionalTestWorkflow)
                                AddActivityWorkflowItem(typeof(AmmCondMaintenanceActivity), true,
                                    NineFocusText.AmmCondTestTitle + strChannel, config);
                            else
                                AddActivityWorkflowItem(typeof(AmmCondFtWorkflowActivity), true,
                                    NineFocusText.AmmCondTestTitle + strChannel, config);
                            break;

                        // SbDes modules get an item only outside FunctionalTestWorkflow; inside it
                        // they are left out of the chapter entirely.
                        case ModuleType.SbDesPhRedox:
                            if (!isFunctionalTestWorkflow)
                                AddActivityWorkflowItem(typeof(SbDesPhRedoxMaintenanceActivity), true,
                                    NineFocusText.SbPhRedoxTestTitle + strChannel, config);
                            break;

                        case ModuleType.SbDesCond:
                            if (!isFunctionalTestWorkflow)
                                AddActivityWorkflowItem(typeof(SbDesCondMaintenanceActivity), true,
                                    NineFocusText.SbCondTestTitle + strChannel, config);
                            break;

                        // DoSensorDes and Dmm items are added in every kind of workflow; a module
                        // type that matches no case adds nothing.
                        case ModuleType.DoSensorDes:
                            AddActivityWorkflowItem(typeof(DoCapVerificationTestActivity), true,
                                NineFocusText.DoCapVerificationTitle + strChannel, config);
                            break;

                        case ModuleType.Dmm:
                            AddActivityWorkflowItem(typeof(DmmTestsActivity), true,
                                 NineFocusText.DmmOptionalTitle + strChannel, config);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Ignores activityType and the configuration passed in, and returns the configuration
        /// stored on the item when it was added; an item from another chapter raises an exception.
        /// </summary>
        public override object GetActivityConfiguration(Lars3.Workflow.IWorkflowItem workflowItem, System.Type activityType, object activityConfiguration)
        {
            if (!Items.Contains(workflowItem))
            {
                throw new System.Exception("Error: WorkflowItem not a part of the chapter " + Name);
            }

            return workflowItem.WorkflowItemConfiguration;
        }

        protected override void UpdateChapter(object workflowConfiguration, int requestID)
        {
            NineFocusActivityConfiguration changeWorkflow = workflowConfiguration as NineFocusActivityConfiguration;

            // Only request ID 3 changes the chapter; other IDs, a null configuration, or one that
            // is not a NineFocusActivityConfiguration leave every item unchanged.
            if (requestID == 3)
            {
                if (changeWorkflow != null)
                {
                    foreach (var item in Items)
                    {
                        // only not started items
                        if (item != null && item.Result == ExecutorResult.NotAvailable)
                        {
                            // Items whose stored configuration is of another type are skipped, so
                            // they never receive the merged values.
                            NineFocusActivityConfiguration config = item.WorkflowItemConfiguration as NineFocusActivityConfiguration;
                            if (config != null)
                            {
                                // Merged in place: config is the item's own configuration
                                // object, so the item hands the merged values to its activity.
                                config.Merge(changeWorkflow);
                            }
                        }
                    }
                }
            }
        }
    }
}
