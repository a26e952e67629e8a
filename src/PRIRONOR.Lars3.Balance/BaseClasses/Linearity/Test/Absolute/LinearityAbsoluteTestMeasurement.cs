/*
 * Holds one step of the absolute linearity test: its nominal load, the reading taken, and the
 * difference from the previous reading, which the result class fills in and uses to compute
 * deviation.
 */
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Absolute
{
    public class LinearityAbsoluteTestMeasurement : LinearityBaseTestMeasurement
    {
        private Weight _difference;

        public Weight TestLoadStepWeight { get; set; }

        public Weight Difference
        {
            get
            {
                return _difference;
            }
            set
            {
                _difference = value;
                RaisePropertyChanged("Difference");
            }
        }

        internal LinearityAbsoluteTestMeasurement(int number, Weight testLoadStepWeight, Unit measurementUnit) : base (number, measurementUnit)
        {
            TestLoadStepWeight = testLoadStepWeight;
        }

        /// <summary>
        /// A null reading marks the step as not done and clears its timestamp; otherwise the step
        /// is stamped with local time and marked Done.
        /// </summary>
        internal override void SetTestWeightSample(Weight testWeight)
        {
            TestWeight = testWeight;

            if (testWeight == null)
            {
                Timestamp = null;
                StepState = EnumStepState.None;
            }
            else
            {
                Timestamp = System.DateTime.Now;
                StepState = EnumStepState.Done;
            }
            RaisePropertyChanged("Timestamp");
        }

        internal override void SetMeanCorrectedDifference(decimal mean)
        {
            // Subtracts the mean step difference, e.g. 50.002 g − 50.0005 g = 0.0015 g; when there
            // is no difference, the mean itself is stored.
            MeanCorrectedDifference = Difference != null ? Difference.Gram - mean : mean;
        }
    }
}
