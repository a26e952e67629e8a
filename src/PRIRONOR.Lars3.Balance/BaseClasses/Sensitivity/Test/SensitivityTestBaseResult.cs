using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test
{
    /// <summary>
    /// The outcome of a sensitivity test: the test passes when the deviation of its weighing does
    /// not exceed the tolerance (either way).
    /// </summary>
    public class SensitivityTestBaseResult : ObservableObject
    {
        private SensitivityTestBaseMeasurement _testWeightMeasurement;

        public Weight Tolerance { get; private set; }

        /// <summary>
        /// The weighing of the test; null until it is started.
        /// </summary>
        public SensitivityTestBaseMeasurement TestWeightMeasurement
        {
            get { return _testWeightMeasurement; }
            protected set
            {
                if (_testWeightMeasurement != null)
                {
                    _testWeightMeasurement.PropertyChanged -= Measurement_PropertyChanged;
                }

                _testWeightMeasurement = value;

                if (_testWeightMeasurement != null)
                {
                    _testWeightMeasurement.PropertyChanged += Measurement_PropertyChanged;
                }

                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// The weighing that still takes readings; null once it is complete.
        /// </summary>
        public SensitivityTestBaseMeasurement PendingMeasurement { get; set; }

        public Weight EmptyPanWeighing => TestWeightMeasurement?.EmptyPanWeighing?.Reading;

        public Weight TestWeightWeighing => TestWeightMeasurement?.TestWeightWeighing?.Reading;

        public Weight Deviation => TestWeightMeasurement?.Deviation;

        public TestResult TestResult
        {
            get
            {
                if (TestWeightMeasurement == null || !TestWeightMeasurement.IsComplete || Deviation == null || Tolerance == null)
                {
                    return TestResult.Undetermined;
                }

                return System.Math.Abs(Deviation.Gram) <= Tolerance.Gram ? TestResult.Passed : TestResult.Failed;
            }
        }

        /// <summary>
        /// Drops the weighing for a new run with this tolerance.
        /// </summary>
        public void Reset(Weight tolerance)
        {
            Tolerance = tolerance;
            PendingMeasurement = null;
            TestWeightMeasurement = null;
        }

        /// <summary>
        /// Starts the weighing with this reference weight; difference and deviation get the given
        /// decimals.
        /// </summary>
        public void SetNewMeasurement(Weight referenceWeight, int decimals)
        {
            var measurement = CreateMeasurement(referenceWeight, decimals);
            TestWeightMeasurement = measurement;
            PendingMeasurement = measurement;
        }

        /// <summary>
        /// Takes back the last reading; the weighing takes readings again.
        /// </summary>
        public void UndoAddWeightSample()
        {
            if (TestWeightMeasurement == null)
            {
                return;
            }

            TestWeightMeasurement.UndoLastWeighing();
            PendingMeasurement = TestWeightMeasurement;
            RaiseAllPropertiesChanged();
        }

        protected virtual SensitivityTestBaseMeasurement CreateMeasurement(Weight referenceWeight, int decimals)
        {
            return new SensitivityTestBaseMeasurement(referenceWeight, decimals);
        }

        private void Measurement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SensitivityTestBaseMeasurement.EmptyPanWeighing):
                    RaisePropertyChanged(nameof(EmptyPanWeighing));
                    break;
                case nameof(SensitivityTestBaseMeasurement.TestWeightWeighing):
                    RaisePropertyChanged(nameof(TestWeightWeighing));
                    break;
                default:
                    RaisePropertyChanged(e.PropertyName);
                    break;
            }

            RaisePropertyChanged(nameof(Deviation));
            RaisePropertyChanged(nameof(TestResult));
        }
    }
}
