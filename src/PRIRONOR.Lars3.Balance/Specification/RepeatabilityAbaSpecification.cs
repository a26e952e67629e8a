using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// ABA repeatability spec: the repeatability values plus the ABA tolerance and the
    /// stabilization time per weighing.
    /// </summary>
    public class RepeatabilityAbaSpecification : RepeatabilitySpecification, IRepeatabilityAbaSpecification
    {
        public Weight ToleranceWeightAba { get; }

        public int StabilizationTime { get; }

        public RepeatabilityAbaSpecification(Device device, int points, Weight referenceWeight, Weight toleranceWeight, Weight toleranceWeightAba, int stabilizationTime)
            : base(device, points, referenceWeight, toleranceWeight, null)
        {
            ToleranceWeightAba = toleranceWeightAba;
            StabilizationTime = stabilizationTime;
        }
    }
}
