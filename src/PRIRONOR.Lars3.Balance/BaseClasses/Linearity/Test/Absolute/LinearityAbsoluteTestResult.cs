/*
 * Computes the absolute linearity result over a fixed series of steps at 0, 1, 2… times the test
 * weight. Each accepted sample is stored on the current step, all differences and deviations up to
 * that step are recomputed, and then the current step and WeightRange move on; Undo reverses this.
 */
using System.Linq;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Absolute
{
    public class LinearityAbsoluteTestResult : LinearityBaseTestResult
    {
        /// <summary>
        /// The activity compares readings with this nominal load of the current step to tell
        /// whether the expected load is on the pan.
        /// </summary>
        public override void SetWeightRange()
        {
            WeightRange = ((LinearityAbsoluteTestMeasurement)CurrentMeasurement).TestLoadStepWeight;
        }

        public override void SetTestWeightSample(IWeightSample weightSample)
        {
            // AdjustDeviation must run before SetNextMeasurement, because it works on
            // CurrentIndex, the step just filled.
            CurrentMeasurement.SetTestWeightSample(weightSample.Reading);
            AdjustDeviation();
            SetNextMeasurement();
            SetWeightRange();
        }
        #region AdjustDeviation

        protected override void AdjustDeviation()
        {
            var measurement = (LinearityAbsoluteTestMeasurement)Measurements[CurrentIndex];
            // The zero step has no difference. If it is no longer done, every derived value is
            // cleared; otherwise its deviation is pinned to 0.
            if (CurrentIndex == 0)
            {
                measurement.Difference = null;
                if (measurement.StepState == EnumStepState.None)
                {
                    measurement.ClearDeviation();
                    MeanOfDifference = null;
                    LinearityDeviation = null;
                    return;
                }
                measurement.SetDeviation(0, DeviationDecimal);
            }
            else
            {
                if (measurement.TestWeight != null)
                {
                    measurement.Difference = measurement.TestWeight - Measurements[CurrentIndex - 1].TestWeight;
                }
                else
                {
                    measurement.Difference = null;
                    measurement.ClearDeviation();
                }
            }
            // Mean of all step differences present, or 0 when there are none. Example: readings of
            // 0, 50.002 and 100.001 g give differences of 50.002 and 49.999 g and a mean of
            // 50.0005 g.
            decimal meanOfDifference = Measurements.Any(m => m != null && ((LinearityAbsoluteTestMeasurement)m).Difference != null
                ) ? Measurements.Where(m => m != null
                    && ((LinearityAbsoluteTestMeasurement)m).Difference != null).Select(m => ((LinearityAbsoluteTestMeasurement)m).Difference.Gram
                        ).Average() : 0;

            var deviationSum = 0M;
            // Steps 1 to CurrentIndex are recomputed in order, each using the unrounded deviation
            // of the last taken step as its base, so deviations accumulate along the series; later
            // steps are left untouched.
            for (int i = 1; i <= CurrentIndex; i++)
            {
                if (Measurements[i].TestWeight != null)
                {
                    Measurements[i].SetMeanCorrectedDifference(meanOfDifference);
                    Measurements[i].SetDeviation(deviationSum, DeviationDecimal);
                    deviationSum = Measurements[i].DeviationUnrounded;
                }
                else
                {
                    Measurements[i].SetMeanCorrectedDifference(0);
                    Measurements[i].ClearDeviation();
                }
            }

            MeanOfDifference = new Weight(meanOfDifference, DeviationDecimal);
            var linearityDeviationMax = 0M;
            if (Measurements.Any(m => m != null && m.TestWeight != null && m.DeviationAbs != null))
            {
                linearityDeviationMax =
                    Measurements.Where(m => m != null && m.TestWeight != null && m.DeviationAbs != null)
                        .Select(y => y.DeviationAbs.Gram).Max();
            }
            LinearityDeviation = new Weight(linearityDeviationMax, DeviationDecimal);
        }
        #endregion

        public override void Undo()
        {
            var measurement = (LinearityAbsoluteTestMeasurement)CurrentMeasurement;
            if (measurement == null)
                return;
            // If the current step is still open, the previous one is reopened instead, so Undo
            // removes the last taken sample; it never steps back past the zero step.
            if (measurement.StepState == EnumStepState.None && CurrentIndex > 0)
            {
                CurrentIndex--;
                measurement = (LinearityAbsoluteTestMeasurement)Measurements[CurrentIndex];
            }
            measurement.Undo();
            AdjustDeviation();
            WeightRange = measurement.TestLoadStepWeight;
        }

        protected override void SetNumberOfWeightSteps(Weight capacityWeight, Weight testWeight, Unit measurementUnit)
        {
            // The step count is capacity divided by test weight, truncated and capped at 10, plus
            // one zero step. Example: 220 g and 50 g give 4 steps, i.e. 5 measurements at 0, 50,
            // 100, 150 and 200 g; 1000 g and 50 g give 20, capped to 10, i.e. 11 measurements up
            // to 500 g.
            var numberOfWeightSteps = (int)(capacityWeight.Gram / testWeight.Gram);
            
            decimal testLoad = 0M;
            if (numberOfWeightSteps > 10)
            {
                numberOfWeightSteps = 10;
            }
            Measurements.Clear();
            for (int i = 0; i <= numberOfWeightSteps; i++)
            {
                var step = new LinearityAbsoluteTestMeasurement(i + 1, new Weight(testLoad, testWeight.Decimals), measurementUnit);
                AddTestMeasurement(step);

                testLoad += testWeight.Gram;
            }
        }
    }
}
