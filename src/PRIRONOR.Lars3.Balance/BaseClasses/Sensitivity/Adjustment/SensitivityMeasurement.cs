/*
 * One step log entry shown by the activity: the adjustment state the step belongs to, its outcome
 * and when it was last updated. Its properties raise no change notification, so the activity
 * replaces entries in its collection to show updates.
 */
using System;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment
{
    public class SensitivityMeasurement : ObservableObject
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

        public SensitivityMeasurement(SensitivityAdjustmentState stepName, EnumStepState stepState, DateTime timeStamp)
        {
            StepName = stepName;
            StepState = stepState;
            Timestamp = timeStamp;
        }

        public EnumStepState StepState { get; set; }

        public DateTime? Timestamp { get; set; }

        public SensitivityAdjustmentState StepName { get; set; }

    }
}
