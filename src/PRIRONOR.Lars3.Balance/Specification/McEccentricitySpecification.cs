using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// Mass comparator eccentricity spec: the eccentricity values plus the stabilization time.
    /// </summary>
    public class McEccentricitySpecification : EccentricitySpecification, IMcEccentricitySpecification
    {
        public int StabilizationTime { get; }

        public McEccentricitySpecification(Device device, Weight referenceWeight, Weight toleranceWeight, int stabilizationTime)
            : base(device, referenceWeight, toleranceWeight)
        {
            StabilizationTime = stabilizationTime;
        }
    }
}
