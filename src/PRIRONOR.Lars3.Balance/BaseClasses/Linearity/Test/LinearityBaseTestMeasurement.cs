using System;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test
{
    /// <summary>
    /// One step of a linearity test: the reading with the test weight and the deviation of the
    /// step. Deviations accumulate over the steps: each step adds its mean-corrected difference
    /// to the deviation of the step before.
    /// </summary>
    public abstract class LinearityBaseTestMeasurement : ObservableObject
    {
        private Weight _testWeight;
        private EnumStepState _stepState = EnumStepState.None;

        protected LinearityBaseTestMeasurement(int number, Unit measurementUnit)
        {
            Number = number;
            MeasurementUnit = measurementUnit;
        }

        /// <summary>
        /// 1 for the first step.
        /// </summary>
        public int Number { get; }

        public Unit MeasurementUnit { get; }

        /// <summary>
        /// The reading with the test weight; null until it is taken.
        /// </summary>
        public Weight TestWeight
        {
            get { return _testWeight; }
            protected set
            {
                _testWeight = value;
                RaisePropertyChanged(nameof(TestWeight));
            }
        }

        public DateTime? Timestamp { get; protected set; }

        public EnumStepState StepState
        {
            get { return _stepState; }
            protected set
            {
                _stepState = value;
                RaisePropertyChanged(nameof(StepState));
            }
        }

        /// <summary>
        /// The difference of the step less the mean difference of all steps, in gram.
        /// </summary>
        public decimal MeanCorrectedDifference { get; protected set; }

        /// <summary>
        /// The deviation before rounding, in gram; the next step builds on it.
        /// </summary>
        public decimal DeviationUnrounded { get; private set; }

        /// <summary>
        /// The deviation of the step, rounded; null while the step has none.
        /// </summary>
        public Weight Deviation { get; private set; }

        /// <summary>
        /// The size of the deviation (without sign), rounded; null while the step has none.
        /// </summary>
        public Weight DeviationAbs { get; private set; }

        /// <summary>
        /// The deviation of this step: the previous step's deviation plus the mean-corrected
        /// difference of this step.
        /// </summary>
        internal void SetDeviation(decimal previousDeviation, int decimals)
        {
            DeviationUnrounded = previousDeviation + MeanCorrectedDifference;
            decimal rounded = Math.Round(DeviationUnrounded, decimals);
            Deviation = new Weight(rounded, decimals);
            DeviationAbs = new Weight(Math.Abs(rounded), decimals);
            RaisePropertyChanged(nameof(Deviation));
            RaisePropertyChanged(nameof(DeviationAbs));
        }

        internal void ClearDeviation()
        {
            DeviationUnrounded = 0;
            MeanCorrectedDifference = 0;
            Deviation = null;
            DeviationAbs = null;
            RaisePropertyChanged(nameof(Deviation));
            RaisePropertyChanged(nameof(DeviationAbs));
        }

        /// <summary>
        /// Stores the reading with the test weight; null takes it back.
        /// </summary>
        internal abstract void SetTestWeightSample(Weight testWeight);

        internal abstract void SetMeanCorrectedDifference(decimal mean);

        /// <summary>
        /// Takes back the last reading of the step.
        /// </summary>
        internal virtual void Undo()
        {
            SetTestWeightSample(null);
            ClearDeviation();
        }
    }
}
