/*
 * Holds exactly one workflow, the generator-interface calibration workflow, in an observable list
 * that the base workflow collection reads through the List override.
 */
using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.GeneratorInterfaceCalibration.Data
{
	public class GeneratorInterfaceCalibrationWorkflowCollection : AquariusBaseWorkflowCollection, IGeneratorInterfaceCalibrationWorkflowCollection
	{
		/// <summary>
		/// Filled once in the constructor and returned as-is by List, so callers see and share this
		/// same instance.
		/// </summary>
		private ObservableCollection<IAquariusBaseWorkflow> _workflowList = new ObservableCollection<IAquariusBaseWorkflow>();

		public override ObservableCollection<IAquariusBaseWorkflow> List
		{
			get
			{
				return _workflowList;
			}
		}

		public GeneratorInterfaceCalibrationWorkflowCollection(IGeneratorInterfaceCalibrationWorkflow calibrationWorkflow)
		{
			// A null workflow is rejected at construction, so the entry added here is never null.
			if (calibrationWorkflow == null)
				throw new ArgumentNullException("calibrationWorkflow");

			_workflowList.Add(calibrationWorkflow);
		}
	}
}
