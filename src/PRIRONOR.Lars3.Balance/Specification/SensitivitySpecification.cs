/*
 * Holds range data plus the sensitivity reference weight, tolerance and weight class text;
 * ConventionalWeight is not passed in separately but derived from the reference weight.
 */
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.Balance.Specification
{
    public class SensitivitySpecification : TestSpecification, ISensitivitySpecification
    {
        public Weight ReferenceWeight { get; }

        public Weight Tolerance { get; }

        public Weight ConventionalWeight { get; }

        public string WeightClassString { get; }

        public SensitivitySpecification(Device device, Weight referenceWeight, Weight tolerance, string weightClass)
            : base(device)
        {
            this.ReferenceWeight = referenceWeight;
            this.Tolerance = tolerance;
            // ConventionalWeight points to the same Weight object as ReferenceWeight, so the two
            // always report the same value.
            this.ConventionalWeight = referenceWeight;
            this.WeightClassString = weightClass;
        }
    }
}
