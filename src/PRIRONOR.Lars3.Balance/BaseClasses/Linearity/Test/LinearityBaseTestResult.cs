using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test
{
    /// <summary>
    /// The steps of a linearity test: the derived result lays out the steps for the capacity and
    /// test weight and computes the deviations; the test passes when the largest deviation does
    /// not exceed the tolerance.
    /// </summary>
    public abstract class LinearityBaseTestResult : ObservableObject, ILinearityTestResult
    {
        private Weight _meanOfDifference;
        private Weight _linearityDeviation;
        private Weight _weightRange;

        protected LinearityBaseTestResult()
        {
            TestMeasurements = new ReadOnlyObservableCollection<LinearityBaseTestMeasurement>(Measurements);
        }

        protected ObservableCollection<LinearityBaseTestMeasurement> Measurements { get; } = new ObservableCollection<LinearityBaseTestMeasurement>();

        public ReadOnlyObservableCollection<LinearityBaseTestMeasurement> TestMeasurements { get; }

        /// <summary>
        /// The index of the step being weighed.
        /// </summary>
        protected int CurrentIndex { get; set; }

        public LinearityBaseTestMeasurement CurrentMeasurement => CurrentIndex >= 0 && CurrentIndex < Measurements.Count ? Measurements[CurrentIndex] : null;

        public Weight WeightRange
        {
            get { return _weightRange; }
            set
            {
                _weightRange = value;
                RaisePropertyChanged(nameof(WeightRange));
            }
        }

        public Unit DisplayUnit { get; set; }

        /// <summary>
        /// The test weight of the run.
        /// </summary>
        protected Weight TestWeight { get; private set; }

        /// <summary>
        /// The decimals of the deviations: one finer than the finest readability.
        /// </summary>
        protected int DeviationDecimal { get; private set; }

        public Weight MeanOfDifference
        {
            get { return _meanOfDifference; }
            protected set
            {
                _meanOfDifference = value;
                RaisePropertyChanged(nameof(MeanOfDifference));
            }
        }

        public Weight LinearityDeviation
        {
            get { return _linearityDeviation; }
            protected set
            {
                _linearityDeviation = value;
                RaisePropertyChanged(nameof(LinearityDeviation));
                RaisePropertyChanged(nameof(TestResult));
            }
        }

        public Weight LinearityTolerance { get; private set; }

        /// <summary>
        /// Undetermined until every step is weighed.
        /// </summary>
        public TestResult TestResult
        {
            get
            {
                if (!IsMeasurementFinished() || LinearityDeviation == null || LinearityTolerance == null)
                {
                    return TestResult.Undetermined;
                }

                return LinearityDeviation <= LinearityTolerance ? TestResult.Passed : TestResult.Failed;
            }
        }

        public bool HasUnsavedMeasurements => Measurements.Any(m => m.StepState != EnumStepState.None);

        public void SetDeviationDecimal(Weight d1, Weight d2)
        {
            DeviationDecimal = Math.Max(d1?.Decimals ?? 0, d2?.Decimals ?? 0) + 1;
        }

        /// <summary>
        /// Lays out the steps anew for this capacity and test weight and clears the outcome.
        /// </summary>
        public void Reset(Weight maxCapacity, Weight testWeight, Weight tolerance, Unit measurementUnit)
        {
            TestWeight = testWeight;
            LinearityTolerance = tolerance;
            MeanOfDifference = null;
            LinearityDeviation = null;
            CurrentIndex = 0;

            Measurements.Clear();
            if (maxCapacity != null && testWeight != null && testWeight.Gram > 0)
            {
                SetNumberOfWeightSteps(maxCapacity, testWeight, measurementUnit);
            }

            if (CurrentMeasurement != null)
            {
                SetWeightRange();
            }

            RaisePropertyChanged(nameof(TestMeasurements));
            RaisePropertyChanged(nameof(TestResult));
        }

        public int CountMeasurementFinished()
        {
            return Measurements.Count(m => m.StepState == EnumStepState.Done);
        }

        /// <summary>
        /// True once every step is weighed.
        /// </summary>
        public bool IsMeasurementFinished()
        {
            return Measurements.Count > 0 && Measurements.All(m => m.StepState == EnumStepState.Done);
        }

        /// <summary>
        /// Moves on to the next step once the current one is weighed; the last step stays current.
        /// </summary>
        public virtual void SetNextMeasurement()
        {
            if (CurrentMeasurement != null && CurrentMeasurement.StepState == EnumStepState.Done && CurrentIndex < Measurements.Count - 1)
            {
                CurrentIndex++;
                RaisePropertyChanged(nameof(CurrentMeasurement));
            }
        }

        /// <summary>
        /// Stores the reading with the test weight in the current step and moves on.
        /// </summary>
        public virtual void SetTestWeightSample(IWeightSample weightSample)
        {
            CurrentMeasurement.SetTestWeightSample(weightSample.Reading);
            AdjustDeviation();
            SetNextMeasurement();
            RaisePropertyChanged(nameof(TestResult));
        }

        /// <summary>
        /// Sets the load the reading of the current step should be near.
        /// </summary>
        public abstract void SetWeightRange();

        /// <summary>
        /// Takes back the last reading.
        /// </summary>
        public abstract void Undo();

        protected abstract void AdjustDeviation();

        protected abstract void SetNumberOfWeightSteps(Weight capacityWeight, Weight testWeight, Unit measurementUnit);

        protected void AddTestMeasurement(LinearityBaseTestMeasurement measurement)
        {
            Measurements.Add(measurement);
        }
    }
}
