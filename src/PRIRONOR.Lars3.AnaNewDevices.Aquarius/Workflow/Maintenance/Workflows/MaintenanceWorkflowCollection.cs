/*
 * Builds the maintenance sequence for new devices from eleven injected workflows and exposes them,
 * in a fixed order, through the observable List. A second list, MaintenanceWorkflows, holds only
 * six of the same instances: those used as IDefinableModulesWorkflow. The define-modules,
 * preparation and three define-next-steps workflows are left out of that second list. Every
 * argument is checked for null before either list is filled, so a missing workflow makes
 * construction fail without leaving a partly built collection.
 */
using PRIRONOR.Lars3.Workflow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.Workflows;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// Implementation of a collection of module workflows
    /// </summary>
    public class MaintenanceWorkflowCollection : MaintenanceWorkflowBaseCollection,
        IMaintenanceWorkflowCollection
    {
        #region IBaseMaintenanceWorkflowCollection Member

        /// <summary>
        /// The getter returns the same ObservableCollection instance each time, so subscribers see
        /// any later change to it.
        /// </summary>
        public override ObservableCollection<IAquariusBaseWorkflow> List
        {
            get { return _workflowList; }
        }

        #endregion

        /// <summary>
        /// This field is filled only by the constructor in the code shown.
        /// </summary>
        private readonly ObservableCollection<IAquariusBaseWorkflow> _workflowList = new ObservableCollection<IAquariusBaseWorkflow>();

        /// <summary>
        /// Construct a maintenance workflow collection with all maintenance workflows.
        /// </summary>
        /// <param name="defineModulesWorkflow">Workflow to specify the modules in new devices</param>
        public MaintenanceWorkflowCollection(IDefineModulesWorkflow defineModulesWorkflow,
            IPreparationWorkflow preparationWorkflow,
            IFunctionalTestsAsFoundWorkflow functionalTestsAsFoundWorkflow,
            IVisualInspectionWorkflow visualInspectionWorkflow,
            IDefineNextStepsWorkflow defineNextStepWorkflow1,
            ICleaningWorkflow cleaningWorkflow,
            IDefineNextStepsWorkflow defineNextStepWorkflow2,
            IFunctionalTestsAsLeftWorkflow functionalTestsAsLeftWorkflow,
            IDefineNextStepsWorkflow defineNextStepWorkflow3,
            IRepeatAdjustmentsWorkflow repeatAdjustmentWorkflow,
            IClosingStepsWorkflow closingStepsWorkflow)
        {
            // The checks run in parameter order, so when several arguments are null the exception
            // names the first one. The three define-next-steps parameters are checked separately
            // even though they share one interface type.
            if (defineModulesWorkflow == null)
                throw new ArgumentNullException("defineModulesWorkflow");
            if (preparationWorkflow == null)
                throw new ArgumentNullException("preparationWorkflow");
            if (functionalTestsAsFoundWorkflow == null)
                throw new ArgumentNullException("functionalTestsAsFoundWorkflow");
            if (visualInspectionWorkflow == null)
                throw new ArgumentNullException("visualInspectionWorkflow");
            if (defineNextStepWorkflow1 == null)
                throw new ArgumentNullException("defineNextStepWorkflow1");
            if (cleaningWorkflow == null)
                throw new ArgumentNullException("cleaningWorkflow");
            if (defineNextStepWorkflow2 == null)
                throw new ArgumentNullException("defineNextStepWorkflow2");
            if (functionalTestsAsLeftWorkflow == null)
                throw new ArgumentNullException("functionalTestsAsLeftWorkflow");
            if (defineNextStepWorkflow3 == null)
                throw new ArgumentNullException("defineNextStepWorkflow3");
            if (repeatAdjustmentWorkflow == null)
                throw new ArgumentNullException("repeatAdjustmentWorkflow");
            if (closingStepsWorkflow == null)
                throw new ArgumentNullException("closingStepsWorkflow");
            


            // The position in List follows these calls exactly: defineModulesWorkflow is at index
            // 0, functionalTestsAsLeftWorkflow at index 7 and closingStepsWorkflow at index 10.
            // Each define-next-steps instance follows the stage before it.
            _workflowList.Add(defineModulesWorkflow);
            _workflowList.Add(preparationWorkflow);
            _workflowList.Add(functionalTestsAsFoundWorkflow);
            _workflowList.Add(visualInspectionWorkflow);
            _workflowList.Add(defineNextStepWorkflow1);
            _workflowList.Add(cleaningWorkflow);
            _workflowList.Add(defineNextStepWorkflow2);
            _workflowList.Add(functionalTestsAsLeftWorkflow);
            _workflowList.Add(defineNextStepWorkflow3);
            _workflowList.Add(repeatAdjustmentWorkflow);
            _workflowList.Add(closingStepsWorkflow);
            

            // The order here matches the relative order in List, but the indexes differ:
            // functionalTestsAsLeftWorkflow is at index 3 here and at index 7 in List.
            MaintenanceWorkflows = new List<IDefinableModulesWorkflow>
                                       {
                                           functionalTestsAsFoundWorkflow,
                                           visualInspectionWorkflow,
                                           cleaningWorkflow,
                                           functionalTestsAsLeftWorkflow,
                                           repeatAdjustmentWorkflow,
                                           closingStepsWorkflow
                                       };
        }


    }
}
