/*
 * Assembles the ordered list of workflows for a single-module functional test: define modules,
 * preparation, functional tests and closing steps. The constructor rejects a null workflow, then
 * adds the four in that order to the observable collection that List exposes. It also keeps the
 * functional-tests workflow in a property of its own, so callers can reach it without searching
 * the list.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.FunctionalTestReport.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.Workflows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report
{
    public class SingleModuleFunctionalTestsWorkflowCollection : AquariusBaseWorkflowCollection, ISingleModuleFunctionalTestsWorkflowCollection
    {
        /// <summary>
        /// Each get returns the same collection instance, so a caller that subscribes to its change
        /// events sees later additions.
        /// </summary>
        public override ObservableCollection<IAquariusBaseWorkflow> List
        {
            get { return _workflowList; }
        }

        public IFunctionalTestsWorkflow FunctionalTestsWorkflow { get; }

        private ObservableCollection<IAquariusBaseWorkflow> _workflowList =
            new ObservableCollection<IAquariusBaseWorkflow>();

        public SingleModuleFunctionalTestsWorkflowCollection(IDefineModulesWorkflow defineModulesWorkflow, 
            PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.Workflows.IPreparationWorkflow preparationWorkflow,
            IFunctionalTestsWorkflow functionalTestsWorkflow, PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.Workflows.IClosingStepsWorkflow closingStepsWorkflow)
        {
            // All four checks run before anything is added, so a null argument throws before the
            // list is partly filled.
            if (defineModulesWorkflow == null) throw new ArgumentNullException(nameof(defineModulesWorkflow));
            if (preparationWorkflow == null) throw new ArgumentNullException(nameof(preparationWorkflow));
            if (functionalTestsWorkflow == null) throw new ArgumentNullException(nameof(functionalTestsWorkflow));
            if (closingStepsWorkflow == null) throw new ArgumentNullException(nameof(closingStepsWorkflow));

            // The insertion order here is the order in which List yields the workflows; reordering
            // these lines changes the sequence of steps seen through List.
            _workflowList.Add(defineModulesWorkflow);
            _workflowList.Add(preparationWorkflow);
            _workflowList.Add(functionalTestsWorkflow);
            _workflowList.Add(closingStepsWorkflow);

            // Refers to the same instance as the third list entry, not a copy.
            FunctionalTestsWorkflow = functionalTestsWorkflow;
        }
    }
}
