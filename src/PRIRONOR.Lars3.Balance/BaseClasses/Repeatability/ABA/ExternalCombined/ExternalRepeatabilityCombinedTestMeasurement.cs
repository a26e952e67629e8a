using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.ExternalCombined
{
    /// <summary>
    /// One row of the combined test: the ABA reading plus the reading of the unloaded pan taken
    /// before it; their difference is the absolute value of the reading.
    /// </summary>
    public class ExternalRepeatabilityCombinedTestMeasurement : RepeatabilityAbaTestMeasurement
    {
        private IWeightSample _withoutWeight;

        internal ExternalRepeatabilityCombinedTestMeasurement(int number, MeasurementType measureType)
            : base(number, measureType)
        {
        }

        /// <summary>
        /// The reading of the pan without the test weight.
        /// </summary>
        public IWeightSample WithoutWeight
        {
            get { return _withoutWeight; }
            set
            {
                _withoutWeight = value;
                RaisePropertyChanged(nameof(WithoutWeight));
                RaisePropertyChanged(nameof(DifferenceAbsolute));
            }
        }

        /// <summary>
        /// The A or B reading less the reading without the test weight; null while either is
        /// missing.
        /// </summary>
        public Weight DifferenceAbsolute
        {
            get
            {
                var reading = AReading?.Reading ?? BReading?.Reading;
                if (reading == null || WithoutWeight?.Reading == null)
                {
                    return null;
                }

                return reading - WithoutWeight.Reading;
            }
        }

        public override bool IsEmpty
        {
            get { return base.IsEmpty && WithoutWeight == null; }
        }
    }
}
