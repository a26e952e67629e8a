/*
 * Holds exactly one workflow, the generator-electrode functional-test workflow, in a readonly
 * observable list that the base workflow collection reads through the List override.
 */
using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.GeneratorElectrodeFunctionalTest.Data
{
	public class GeneratorElectrodeFunctionalTestWorkflowCollection : AquariusBaseWorkflowCollection, IGeneratorElectrodeFunctionalTestWorkflowCollection
	{
		/// <summary>
		/// Readonly, so List always returns this same instance; its contents can still be changed
		/// through that reference.
		/// </summary>
		private readonly ObservableCollection<IAquariusBaseWorkflow> _workflowList = new ObservableCollection<IAquariusBaseWorkflow>();

		public override ObservableCollection<IAquariusBaseWorkflow> List
		{
			get
			{
				return _workflowList;
			}
		}

		public GeneratorElectrodeFunctionalTestWorkflowCollection(IGeneratorElectrodeFunctionalTestWorkflow workflow)
		{
			// A null workflow is rejected at construction, so the single entry added here is never
			// null.
			if (workflow == null)
				throw new ArgumentNullException("workflow");

			_workflowList.Add(workflow);
		}
	}
}
