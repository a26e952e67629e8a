using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// Mass comparator sensitivity spec: the sensitivity values plus the stabilization time.
    /// </summary>
    public class McSensitivityTestSpecification : SensitivitySpecification, IMcSensitivityTestSpecification
    {
        public int StabilizationTime { get; }

        public McSensitivityTestSpecification(Device device, Weight referenceWeight, Weight tolerance, string weightClass, int stabilizationTime)
            : base(device, referenceWeight, tolerance, weightClass)
        {
            StabilizationTime = stabilizationTime;
        }
    }
}
