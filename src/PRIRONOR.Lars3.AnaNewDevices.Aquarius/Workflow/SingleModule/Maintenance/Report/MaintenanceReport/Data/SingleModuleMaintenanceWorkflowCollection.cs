/*
 * Groups the single-module maintenance workflows. The constructor rejects any null workflow and
 * then fills List with all six in a fixed order, starting with define modules and preparation.
 * MaintenanceWorkflows is a separate list of the four workflows that implement module definition,
 * so it leaves out define modules and preparation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data
{
    public class SingleModuleMaintenanceWorkflowCollection : MaintenanceWorkflowBaseCollection, ISingleModuleMaintenanceWorkflowCollection
    {
        public SingleModuleMaintenanceWorkflowCollection(ISingleModuleDefineModulesWorkflow defineModulesWorkflow,
            IPreparationWorkflow preparationWorkflow,
            ISingleModuleVisualInspectionWorkflow visualInspectionWorkflow,
            ISingleModuleCleaningWorkflow cleaningWorkflow,
            ISingleModuleFunctionalTestsAsLeftWorkflow functionalTestsAsLeftWorkflow,
            ISingleModuleRepeatAdjustmentsWorkflow repeatAdjustmentWorkflow)
        {
            // All six arguments are checked before anything is added, so a null argument throws
            // ArgumentNullException before the list is partly filled.
            if (defineModulesWorkflow == null) throw new ArgumentNullException(nameof(defineModulesWorkflow));
            if (preparationWorkflow == null) throw new ArgumentNullException(nameof(preparationWorkflow));
            if (visualInspectionWorkflow == null) throw new ArgumentNullException(nameof(visualInspectionWorkflow));
            if (cleaningWorkflow == null) throw new ArgumentNullException(nameof(cleaningWorkflow));
            if (functionalTestsAsLeftWorkflow == null) throw new ArgumentNullException(nameof(functionalTestsAsLeftWorkflow));
            if (repeatAdjustmentWorkflow == null) throw new ArgumentNullException(nameof(repeatAdjustmentWorkflow));

            // The order of these Add calls is the order in which List exposes the workflows.
            _workflowList.Add(defineModulesWorkflow);
            _workflowList.Add(preparationWorkflow);
            _workflowList.Add(visualInspectionWorkflow);
            _workflowList.Add(cleaningWorkflow);
            _workflowList.Add(functionalTestsAsLeftWorkflow);
            _workflowList.Add(repeatAdjustmentWorkflow);
            // This is a new List built from the same workflow instances and is not linked to
            // _workflowList.
            MaintenanceWorkflows = new List<IDefinableModulesWorkflow>
            {
                visualInspectionWorkflow, 
                cleaningWorkflow, 
                functionalTestsAsLeftWorkflow, 
                repeatAdjustmentWorkflow
            };
        }

        /// <summary>
        /// The field initializer runs before the constructor body, so _workflowList already exists
        /// when the Add calls run.
        /// </summary>
        private readonly ObservableCollection<IAquariusBaseWorkflow> _workflowList =
            new ObservableCollection<IAquariusBaseWorkflow>();

        /// <summary>
        /// The same ObservableCollection instance is returned on every call, so changes made
        /// through it are visible to every holder.
        /// </summary>
        public override ObservableCollection<IAquariusBaseWorkflow> List => _workflowList;
    }
}
