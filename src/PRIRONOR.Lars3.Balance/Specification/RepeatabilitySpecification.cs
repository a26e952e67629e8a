/*
 * Holds range data plus the repeatability point count, reference and tolerance weights, and two
 * optional fine-range values. Which fine-range values get set depends on the constructor used, and
 * any value a constructor does not take stays null.
 */
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.Balance.Specification
{
    public class RepeatabilitySpecification : TestSpecification, IRepeatabilitySpecification
    {
        public int Points { get; }

        public Weight ReferenceWeight { get; }

        public Weight ToleranceWeight { get; }

        public decimal? RepRefWtValueFineRange { get; }

        public decimal? RepTolWtValuePlusFineRange { get; }

        /// <summary>
        /// Leaves RepRefWtValueFineRange null; GetRepeatabilityLowLoadSpecification uses this
        /// constructor after moving the fine-range reference into referenceWeight.
        /// </summary>
        public RepeatabilitySpecification(Device device, int points, Weight referenceWeight, Weight toleranceWeight, decimal? repTolWtValuePlusFineRange)
            : base(device)
        {
            this.Points = points;
            this.ReferenceWeight = referenceWeight;
            this.ToleranceWeight = toleranceWeight;
            this.RepTolWtValuePlusFineRange = repTolWtValuePlusFineRange;
        }

        /// <summary>
        /// The only constructor that sets both fine-range values, used by
        /// GetRepeatabilitySpecification.
        /// </summary>
        public RepeatabilitySpecification(Device device, int points, Weight referenceWeight, Weight toleranceWeight, decimal? repRefWtValueFineRange,
                                          decimal? repTolWtValuePlusFineRange)
            : base(device)
        {
            this.Points = points;
            this.ReferenceWeight = referenceWeight;
            this.ToleranceWeight = toleranceWeight;
            this.RepTolWtValuePlusFineRange = repTolWtValuePlusFineRange;
            this.RepRefWtValueFineRange = repRefWtValueFineRange;
        }

        /// <summary>
        /// Takes explicit range weights instead of a device record; the non-nullable decimal always
        /// gives RepTolWtValuePlusFineRange a value, while RepRefWtValueFineRange stays null.
        /// </summary>
        public RepeatabilitySpecification(Weight d1, Weight d2, Weight capacity1, Weight capacity2, Unit unit, int points, Weight referenceWeight,
                                          Weight toleranceWeight, decimal repTolWtValuePlusFineRange)
            : base(d1, d2, capacity1, capacity2, unit)
        {
            this.Points = points;
            this.ReferenceWeight = referenceWeight;
            this.ToleranceWeight = toleranceWeight;
            this.RepTolWtValuePlusFineRange = repTolWtValuePlusFineRange;
        }
    }
}
