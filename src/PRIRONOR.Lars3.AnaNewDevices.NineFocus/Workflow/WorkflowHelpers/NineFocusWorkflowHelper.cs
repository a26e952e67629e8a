/*
 * Provides static helpers for the workflows. They build the standard preparation chapters with
 * fixed three-item checklists, turn a module-selection bin section into module definitions, narrow
 * channel lists to one configured channel, and classify module types. The request-id constants key
 * MaintenanceWorkflow's configuration store. GetSelectedNineFocusModules supplies the module list
 * from which that workflow builds its chapters. SetChannelConfiguration expects the kind of object
 * stored under the tools id.
 */
using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.Preparation;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdChapter;
using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.WorkflowHelpers
{
	public class NineFocusWorkflowHelper
  {
    /// <summary>
    /// Request ids for the workflow configuration store; MaintenanceWorkflow uses them as keys.
    /// </summary>
    public const int NINEFOCUS_WF_REQ_ID_MODUL_ALL = 1;
    public const int NINEFOCUS_WF_REQ_ID_MODUL_SELECTION = 2;
    public const int NINEFOCUS_WF_REQ_ID_TOOLS = 3;

    /// <summary>
    /// Builds a preparation chapter from a configuration holding the maintenance preparation
    /// instruction and three checklist items. Each item has a letter id, a key, a prefixed text
    /// key, an empty option array and true. The chapter title and the activity title both come from
    /// the configuration's Name.
    /// </summary>
    public static ChapterBasePro GetPreparationChapter(IWorkflowBaseProHandle workflow, IActivityFactory activityFactory, List<INineFocusModuleDefinition> selectedModules = null)
    {
      PreparationConfiguration preparationConfiguration = new PreparationConfiguration();
      preparationConfiguration.PreparationInstruction = new Instruction(NineFocusText.MaintenancePreparationInstruction);
      preparationConfiguration.Items = new ChecklistItem[3]
      {
        new ChecklistItem("A", "TalkToCustomerIfThereAreProblems", "WorkflowBase:TalkToCustomerIfThereAreProblems", new IChecklistItemOption[0], true, null),
        new ChecklistItem("B", "PrepareWearAndSpareParts", "WorkflowBase:PrepareWearAndSpareParts", new IChecklistItemOption[0], true, null),
        new ChecklistItem("C", "MakeSureServiceToolsArePrepared", "WorkflowBase:MakeSureServiceToolsArePrepared", new IChecklistItemOption[0], true, null)
      };
      return new StdPreparationChapter(preparationConfiguration.Name, activityFactory, workflow, preparationConfiguration.Name, preparationConfiguration);
    }

    /// <summary>
    /// Has the same shape and instruction text as GetPreparationChapter. Only the first two
    /// checklist items differ, replaced by items about functional-test work and informing the
    /// customer.
    /// </summary>
    public static ChapterBasePro GetPreparationChapterForFunctionalTestWorkflow(IWorkflowBaseProHandle workflow, IActivityFactory activityFactory, List<INineFocusModuleDefinition> selectedModules = null)
		{
			PreparationConfiguration preparationConfiguration = new PreparationConfiguration();
			preparationConfiguration.PreparationInstruction = new Instruction(NineFocusText.MaintenancePreparationInstruction);
			preparationConfiguration.Items = new ChecklistItem[3]
			{
				new ChecklistItem("A", "TalkToCustomerIfThereAreProblemsDuringFunctionalTests", "WorkflowBase:TalkToCustomerIfThereAreProblemsDuringFunctionalTests", new IChecklistItemOption[0], true, null),
				new ChecklistItem("B", "InformCustomerAboutTheWork", "WorkflowBase:InformCustomerAboutTheWork", new IChecklistItemOption[0], true, null),
				new ChecklistItem("C", "MakeSureServiceToolsArePrepared", "WorkflowBase:MakeSureServiceToolsArePrepared", new IChecklistItemOption[0], true, null)
			};
			return new StdPreparationChapter(preparationConfiguration.Name, activityFactory, workflow, preparationConfiguration.Name, preparationConfiguration);
    }

    /// <summary>
    /// Reads NoOfRows and visits rows 1 through that count. Each row's values sit under keys
    /// suffixed with the row number; for example, row 2 reads IsSelected with suffix _2. Only rows
    /// flagged as selected become definitions, so a count of zero or less, or no selected rows,
    /// yields an empty list.
    /// </summary>
    public static List<INineFocusModuleDefinition> GetSelectedNineFocusModules(BinSection workflowConfig)
    {
      List<INineFocusModuleDefinition> focusModuleDefinitionList = new List<INineFocusModuleDefinition>();
      int rowCount = workflowConfig.GetValueAsInt("NoOfRows");
      for (int row = 1; row <= rowCount; ++row)
      {
        string rowSuffix = "_" + row;
        if (workflowConfig.GetValueAsBool("IsSelected", rowSuffix))
        {
          NineFocusModuleDefinition focusModuleDefinition = new NineFocusModuleDefinition();
          focusModuleDefinition.IsSelected = true;
          focusModuleDefinition.ModuleName = workflowConfig.GetValueAsString("ModuleName", rowSuffix);
          focusModuleDefinition.EasyMixIsConnected = workflowConfig.GetValueAsBool("EasyMixIsConnected", rowSuffix);
          focusModuleDefinition.ModuleChannel = workflowConfig.GetValueAsInt("ModuleChannel", rowSuffix);
          focusModuleDefinition.ModuleIsConnected = workflowConfig.GetValueAsBool("ModuleIsConnected", rowSuffix);
          focusModuleDefinition.ModuleIsInDsm = workflowConfig.GetValueAsBool("ModuleIsInDsm", rowSuffix);
          focusModuleDefinition.ModuleIsInDsmSystem = workflowConfig.GetValueAsBool("ModuleIsInDsmSystem", rowSuffix);
          focusModuleDefinition.ModuleSerialNumber = workflowConfig.GetValueAsString("ModuleSerialNumber", rowSuffix);
          PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModuleType result;
          // A module type text that does not parse as a ModuleType name leaves ModuleType at
          // whatever the new definition holds by default.
          if (Enum.TryParse<PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModuleType>(workflowConfig.GetValueAsString("ModuleType", rowSuffix), out result))
            focusModuleDefinition.ModuleType = result;
          focusModuleDefinition.PressureSensorIsConnected = workflowConfig.GetValueAsBool("PressureSensorIsConnected", rowSuffix);
          focusModuleDefinition.SoftwareVersion = workflowConfig.GetValueAsString("SoftwareVersion", rowSuffix);
          focusModuleDefinitionList.Add(focusModuleDefinition);
        }
      }
      return focusModuleDefinitionList;
    }

    /// <summary>
    /// Narrows the parallel channel, module-name and serial-number lists to the configured channel
    /// and sets the selected index. It returns false, changing nothing, when the object is null, is
    /// not the expected configuration, has an undefined channel, or names a channel absent from the
    /// list.
    /// </summary>
    public static bool SetChannelConfiguration(object NineFocusActivityConf, ref List<int> channels, ref ObservableCollection<string> moduleList, ref List<string> serialNumbers, ref int selectedModuleIndexProperty)
    {
      if (NineFocusActivityConf == null)
        return false;
      NineFocusActivityConfiguration focusActivityConfiguration = NineFocusActivityConf as NineFocusActivityConfiguration;
      if (focusActivityConfiguration == null)
        return false;
      int moduleChannel = focusActivityConfiguration.ModulChannel;
      bool focusChannelAvailable = focusActivityConfiguration.isOnlySelectedChannelAvailable;
      if (moduleChannel != NineFocusActivityConfiguration.UNDEFINED && channels.Contains(moduleChannel))
      {
        // With filtering on, every other entry is removed at the same index from the channel and
        // module lists, and the index is stepped back to recheck the shifted element. For example,
        // channels [4,7,9] with channel 7 become [7] with index 0. With filtering off, the index
        // becomes 1. If the channel occurs more than once and filtering is off, the last match
        // wins.
        for (int index = 0; index < channels.Count; ++index)
        {
          if (channels[index] != moduleChannel)
          {
            if (focusChannelAvailable)
            {
              channels.RemoveAt(index);
              moduleList.RemoveAt(index);
              // The serial-number list may be shorter than the channel list, so it is trimmed only
              // where that index exists.
              if (serialNumbers.Count > index)
                serialNumbers.RemoveAt(index);
              --index;
            }
          }
          else
            selectedModuleIndexProperty = index;
        }
        // After filtering, the matching channel is the sole entry and so sits at position 0.
        if (focusChannelAvailable)
          selectedModuleIndexProperty = 0;
        return true;
      }
			return false;
    }

    public static bool IsModuleWithStirrerInterface(PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModuleType sensorType)
    {
      // Dmm, AmmCond, AmmPhRedoxIon and EasyMix count as having a stirrer interface; every other
      // module type returns false.
      switch (sensorType)
      {
        case PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModuleType.Dmm:
        case PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModuleType.AmmCond:
        case PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModuleType.AmmPhRedoxIon:
        case PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModuleType.EasyMix:
          return true;
        default:
          return false;
      }
    }

    public static bool IsSensorModul(PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModuleType sensorType)
    {
      // None, Dmm and EasyMix are not sensor modules. Every other ModuleType value falls to the
      // default branch and counts as one.
      switch (sensorType)
      {
        case PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModuleType.None:
        case PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModuleType.Dmm:
        case PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModuleType.EasyMix:
          return false;
        default:
          return true;
      }
    }
  }
}
