using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.DSens.DSensCalibration.Data
{
    /// <summary>
    /// The single workflow of the dSens calibration.
    /// </summary>
    public class DSensCalibrationWorkflowCollection : AquariusBaseWorkflowCollection, IDSensCalibrationWorkflowCollection
    {
        private readonly ObservableCollection<IAquariusBaseWorkflow> _workflowList = new ObservableCollection<IAquariusBaseWorkflow>();

        public override ObservableCollection<IAquariusBaseWorkflow> List => _workflowList;

        public DSensCalibrationWorkflowCollection(IDSensCalibrationWorkflow calibrationWorkflow)
        {
            if (calibrationWorkflow == null)
                throw new ArgumentNullException(nameof(calibrationWorkflow));
            _workflowList.Add(calibrationWorkflow);
        }
    }
}
