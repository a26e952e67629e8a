/*
 * Holds the maintenance workflows and prepares them from a saved MaintenanceResult.
 * InitializeAsync works out how far the saved run had got by counting "define next steps"
 * workflows in List. Every workflow up to that point is restored from the saved results, later
 * ones start fresh, and all are set inactive. GetPrevWorkflow steps back one position in the same
 * List.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Workflow;


namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance
{
  public abstract class MaintenanceWorkflowBaseCollection : AquariusBaseWorkflowCollection, IMaintenanceWorkflowBaseCollection
  {
    #region Properties
    public List<IDefinableModulesWorkflow> MaintenanceWorkflows { get; protected set; }
    #endregion


    #region IMaintenanceWorkflowBaseCollection Members
    /// <summary>
    /// Example: with define-next-steps workflows at indices 2 and 5 and a saved count of 1,
    /// indexToMaintain is 2, so workflows 0 to 2 get the saved results. A saved count of 3 makes it
    /// 6. A count of 0 leaves it at -1, so all start fresh.
    /// </summary>
    public Task InitializeAsync(MaintenanceResult results)
    {
      var indexToMaintain = -1;
      var defineNextStepCount = 0;
      for (var i = 0; i < List.Count; i++)
      {
        if (List[i].Name != WorkflowBaseText.DefineNextStepsTitle) continue;
        defineNextStepCount++;
        if (defineNextStepCount <= results.DefineNextStepCount)
          indexToMaintain = i;
      }

      // Taken when the saved count exceeds the steps found, extending restoration by one workflow
      // past the last one found.
      if (defineNextStepCount < results.DefineNextStepCount)
        indexToMaintain++;

      for (var i = 0; i < List.Count; i++)
      {
        var workflow = List[i];
        if (i > indexToMaintain)
          workflow.InitializeAsync();
        else
          workflow.InitializeAsync(results.List);
        workflow.SetToInactive();
      }
      // All work above runs synchronously, so a completed task is returned.
      return Task.FromResult(0);
    }


    /// <summary>
    /// Returns null when the current workflow is not in List or is the first one.
    /// </summary>
    public IAquariusBaseWorkflow GetPrevWorkflow(IAquariusBaseWorkflow currentWorkflow)
    {
      var currIndex = List.IndexOf(currentWorkflow);
      var prevIndex = currIndex - 1;
      return currIndex < 0 || prevIndex < 0 ? null : List[prevIndex];
    }
    #endregion
  }
}
