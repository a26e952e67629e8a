using System;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.MC
{
    /// <summary>
    /// The weighing of a mass comparator sensitivity test: empty pan, with the reference weight
    /// and empty again, each with the load cell temperature. The difference is the reading with
    /// the weight less the mean of the two empty readings.
    /// </summary>
    public class McSensitivityTestMeasurement : SensitivityTestBaseMeasurement
    {
        private IWeightSample _withoutTestWeightWeighing;

        public McSensitivityTestMeasurement(Weight referenceWeight, int decimals)
            : base(referenceWeight, decimals)
        {
        }

        public IWeightSample WithoutTestWeightWeighing
        {
            get { return _withoutTestWeightWeighing; }
            private set
            {
                _withoutTestWeightWeighing = value;
                RaisePropertyChanged(nameof(WithoutTestWeightWeighing));
                RaisePropertyChanged(nameof(Difference));
                RaisePropertyChanged(nameof(Deviation));
            }
        }

        public DateTime? TimestampWithTestWgt { get; private set; }

        public DateTime? TimestampWoTestWgt { get; private set; }

        public decimal? TemperatureEmptyPan { get; private set; }

        public decimal? TemperatureWithTestWgt { get; private set; }

        public decimal? TemperatureWoTestWgt { get; private set; }

        public override Weight Difference
        {
            get
            {
                if (TestWeightWeighing?.Reading == null || EmptyPanWeighing?.Reading == null || WithoutTestWeightWeighing?.Reading == null)
                {
                    return null;
                }

                decimal empty = (EmptyPanWeighing.Reading.Gram + WithoutTestWeightWeighing.Reading.Gram) / 2;
                return new Weight(Math.Round(TestWeightWeighing.Reading.Gram - empty, Decimals), Decimals);
            }
        }

        public override bool IsComplete => base.IsComplete && WithoutTestWeightWeighing != null;

        public void SetEmptyPanWeighing(IWeightSample weightSample, decimal? temperature)
        {
            SetEmptyPanWeighing(weightSample);
            TemperatureEmptyPan = temperature;
            RaisePropertyChanged(nameof(TemperatureEmptyPan));
        }

        public void SetTestWeightWeighing(IWeightSample weightSample, decimal? temperature)
        {
            SetTestWeightWeighing(weightSample);
            TimestampWithTestWgt = weightSample == null ? null : DateTime.Now;
            TemperatureWithTestWgt = temperature;
            RaisePropertyChanged(nameof(TimestampWithTestWgt));
            RaisePropertyChanged(nameof(TemperatureWithTestWgt));
        }

        public void SetWithoutTestWeightWeighing(IWeightSample weightSample, decimal? temperature)
        {
            WithoutTestWeightWeighing = weightSample;
            TimestampWoTestWgt = weightSample == null ? null : DateTime.Now;
            TemperatureWoTestWgt = temperature;
            RaisePropertyChanged(nameof(TimestampWoTestWgt));
            RaisePropertyChanged(nameof(TemperatureWoTestWgt));
        }

        /// <summary>
        /// The readings are taken back last first: empty again, with the weight, empty.
        /// </summary>
        public override bool UndoLastWeighing()
        {
            if (WithoutTestWeightWeighing != null)
            {
                SetWithoutTestWeightWeighing(null, null);
                return true;
            }

            if (TestWeightWeighing != null)
            {
                SetTestWeightWeighing(null, null);
                return true;
            }

            return base.UndoLastWeighing();
        }
    }
}
