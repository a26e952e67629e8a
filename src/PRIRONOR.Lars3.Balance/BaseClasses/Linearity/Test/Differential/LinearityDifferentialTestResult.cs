using System;
using System.Linq;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Differential
{
    /// <summary>
    /// Result of a differential linearity test: the same test weight is read on top of growing
    /// preloads (0, 1, 2, ... test weights, tared each time). Each reading less the mean of all
    /// readings gives the step's difference; the deviations accumulate these from the empty pan
    /// on.
    /// </summary>
    public class LinearityDifferentialTestResult : LinearityBaseTestResult
    {
        /// <summary>
        /// At most this many steps, whatever the capacity.
        /// </summary>
        private const int MaxNumberOfSteps = 9;

        /// <summary>
        /// The preload of the current step.
        /// </summary>
        public Weight PreloadStepWeight => ((LinearityDifferentialTestMeasurement)CurrentMeasurement)?.PreLoadStepWeight;

        /// <summary>
        /// The steps whose preload is read.
        /// </summary>
        public int PreloadWeightCount => Measurements.Count(m => ((LinearityDifferentialTestMeasurement)m).PreLoadWeight != null);

        /// <summary>
        /// Once the preload is tared, the test weight is expected.
        /// </summary>
        public override void SetWeightRange()
        {
            WeightRange = TestWeight;
        }

        public void SetPreloadWeightSample(IWeightSample weightSample)
        {
            ((LinearityDifferentialTestMeasurement)CurrentMeasurement).SetPreLoadWeightSample(weightSample.Reading);
        }

        /// <summary>
        /// The current step, or after an empty step the last one read, loses its last reading.
        /// </summary>
        public override void Undo()
        {
            var current = CurrentMeasurement;
            if (current == null)
            {
                return;
            }

            if (current.StepState == EnumStepState.None && CurrentIndex > 0)
            {
                CurrentIndex--;
                current = CurrentMeasurement;
            }

            current.Undo();
            AdjustDeviation();
            RaisePropertyChanged(nameof(CurrentMeasurement));
            RaisePropertyChanged(nameof(TestResult));
        }

        protected override void AdjustDeviation()
        {
            var done = Measurements.Where(m => m.StepState == EnumStepState.Done && m.TestWeight != null).ToList();
            decimal meanOfDifference = done.Any() ? done.Average(m => m.TestWeight.Gram) : 0;

            decimal deviationSum = 0;
            foreach (var measurement in Measurements)
            {
                if (measurement.StepState == EnumStepState.Done && measurement.TestWeight != null)
                {
                    measurement.SetMeanCorrectedDifference(meanOfDifference);
                    measurement.SetDeviation(deviationSum, DeviationDecimal);
                    deviationSum = measurement.DeviationUnrounded;
                }
                else
                {
                    measurement.ClearDeviation();
                }
            }

            if (!done.Any())
            {
                MeanOfDifference = null;
                LinearityDeviation = null;
                return;
            }

            MeanOfDifference = new Weight(Math.Round(meanOfDifference, DeviationDecimal), DeviationDecimal);
            LinearityDeviation = new Weight(done.Max(m => m.DeviationAbs.Gram), DeviationDecimal);
        }

        /// <summary>
        /// One step per test weight that fits into the capacity: the preloads run 0, 1, 2, ...
        /// test weights. For a 200 g capacity and a 50 g test weight: preloads 0, 50, 100 and
        /// 150 g.
        /// </summary>
        protected override void SetNumberOfWeightSteps(Weight capacityWeight, Weight testWeight, Unit measurementUnit)
        {
            var numberOfWeightSteps = Math.Min((int)(capacityWeight.Gram / testWeight.Gram), MaxNumberOfSteps);

            Measurements.Clear();
            for (int i = 0; i < numberOfWeightSteps; i++)
            {
                AddTestMeasurement(new LinearityDifferentialTestMeasurement(i + 1, new Weight(i * testWeight.Gram, testWeight.Decimals), measurementUnit));
            }
        }
    }
}
