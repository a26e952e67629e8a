using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// Mass comparator differential linearity spec: the linearity values plus the stabilization
    /// time.
    /// </summary>
    public class McLinearityDifferentialSpecification : LinearitySpecification, IMcLinearityDifferentialSpecification
    {
        public int StabilizationTime { get; }

        public McLinearityDifferentialSpecification(Device device, Weight referenceWeight, Weight tolerance, Weight maxCapacity, bool absolute, int stabilizationTime)
            : base(device, referenceWeight, tolerance, maxCapacity, absolute)
        {
            StabilizationTime = stabilizationTime;
        }
    }
}
