/*
 * Holds the range data inherited from TestSpecification plus an eccentricity reference weight and
 * tolerance weight, with the point count fixed at six. One constructor reads the range data from a
 * device record and the other takes explicit weights.
 */
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.Balance.Specification
{
    public class EccentricitySpecification : TestSpecification, IEccentricitySpecification
    {
        /// <summary>
        /// Both constructors copy this into Points; the setter is protected, so only this class or
        /// a subclass can change the count afterwards.
        /// </summary>
        private const int NumberOfWeightsToMeasure = 6;

        public int Points { get; protected set; }

        public Weight ReferenceWeight { get; }

        public Weight ToleranceWeight { get; }

        public EccentricitySpecification(Device device, Weight referenceWeight, Weight toleranceWeight) : base(device)
        {
            Points = NumberOfWeightsToMeasure;
            this.ReferenceWeight = referenceWeight;
            this.ToleranceWeight = toleranceWeight;
        }

        public EccentricitySpecification(Weight d1, Weight d2, Weight capacity1, Weight capacity2, Unit unit,
                                         Weight referenceWeight, Weight toleranceWeight)
            : base(d1, d2, capacity1, capacity2, unit)
        {
            this.Points = NumberOfWeightsToMeasure;
            this.ReferenceWeight = referenceWeight;
            this.ToleranceWeight = toleranceWeight;
        }
    }
}
