/*
 * Holds a device's range data plus the linearity reference weight, tolerance, maximum capacity and
 * an Absolute flag, all set once by the single constructor and read-only afterwards.
 */
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.Balance.Specification
{
    public class LinearitySpecification : TestSpecification, ILinearitySpecification
    {
        public Weight ReferenceWeight { get; }

        public Weight Tolerance { get; }

        public Weight MaxCapacity { get; }

        public bool Absolute { get; }

        public LinearitySpecification(Device device, Weight referenceWeight, Weight tolerance, Weight maxCapacity, bool absolute)
            : base(device)
        {
            this.ReferenceWeight = referenceWeight;
            this.Tolerance = tolerance;
            this.MaxCapacity = maxCapacity;
            this.Absolute = absolute;
        }
    }
}
