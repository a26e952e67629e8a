using System;

namespace PRIRONOR.Lars3.Balance.Adjustment.Standard
{
    /// <summary>
    /// One step of a standard adjustment as its step log shows it: the step, how it ended and when.
    /// </summary>
    public class ServiceSensitivityMeasurement : ObservableObject
    {
        public enum EnumStepState
        {
            None,
            InProgress,
            Done,
            Timeout,
            Canceled,
            Aborted,
            Failed
        }

        public ServiceSensitivityMeasurement(StandardAdjustmentState stepName, EnumStepState stepState, DateTime timeStamp)
        {
            StepName = stepName;
            StepState = stepState;
            Timestamp = timeStamp;
        }

        public EnumStepState StepState { get; set; }

        public DateTime? Timestamp { get; set; }

        public StandardAdjustmentState StepName { get; set; }
    }
}
