/*
 * Holds one differential linearity step: the planned preload step, the preload reading and the
 * test-weight reading. Setting the preload moves StepState from None to InProgress, setting the
 * test weight moves it to Done and stamps the time, and clearing either moves it back. Undo clears
 * the test weight first and the preload only after that.
 */
using System;
using PRIRONOR.Lars3.Balance.Weighing;


namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Differential
{
    public class LinearityDifferentialTestMeasurement : LinearityBaseTestMeasurement
    {
        public Weight PreLoadStepWeight { get; set; }

        private Weight _preloadWeight;
        public Weight PreLoadWeight
        {
            get => _preloadWeight;
            private set
            {
                _preloadWeight = value;
                RaisePropertyChanged(nameof(PreLoadWeight));
            }
        }

        internal LinearityDifferentialTestMeasurement(int number, Weight preLoadStepWeight, Unit measurementUnit) : base(number, measurementUnit)
        {
            PreLoadStepWeight = preLoadStepWeight;
        }

        internal void SetPreLoadWeightSample(Weight preLoadWeight)
        {
            PreLoadWeight = preLoadWeight;
            // Passing null is how Undo returns the step to None.
            StepState = preLoadWeight != null ? EnumStepState.InProgress : EnumStepState.None;
        }

        internal override void SetTestWeightSample(Weight testWeight)
        {
            TestWeight = testWeight;

            if (testWeight == null)
            {
                Timestamp = null;
                StepState = EnumStepState.InProgress;
            }
            else
            {
                Timestamp = DateTime.Now;
                StepState = EnumStepState.Done;
            }

            RaisePropertyChanged(nameof(Timestamp));
        }

        internal override void SetMeanCorrectedDifference(decimal mean)
        {
            // Example: 100.02 g against a mean of 100.00 g gives 0.02; without a test weight the
            // mean itself is stored.
            MeanCorrectedDifference = TestWeight != null ? TestWeight.Gram - mean : mean;
        }

        internal override void Undo()
        {
            if (TestWeight != null)
            {
                SetTestWeightSample(null);
            }
            else if (PreLoadWeight != null)
            {
                SetPreLoadWeightSample(null);
            }
        }
    }
}
