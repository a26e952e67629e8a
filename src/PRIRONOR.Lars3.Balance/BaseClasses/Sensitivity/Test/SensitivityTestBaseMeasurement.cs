using System;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test
{
    /// <summary>
    /// The weighing of a sensitivity test: the empty pan, then the pan with the reference weight.
    /// The difference of the two less the reference weight is the deviation.
    /// </summary>
    public class SensitivityTestBaseMeasurement : ObservableObject
    {
        private IWeightSample _emptyPanWeighing;
        private IWeightSample _testWeightWeighing;

        public SensitivityTestBaseMeasurement(Weight referenceWeight, int decimals)
        {
            ReferenceWeight = referenceWeight;
            Decimals = decimals;
        }

        public Weight ReferenceWeight { get; }

        /// <summary>
        /// The decimals difference and deviation are given with.
        /// </summary>
        public int Decimals { get; }

        public DateTime? Timestamp { get; protected set; }

        public IWeightSample EmptyPanWeighing
        {
            get { return _emptyPanWeighing; }
            protected set
            {
                _emptyPanWeighing = value;
                RaisePropertyChanged(nameof(EmptyPanWeighing));
                RaisePropertyChanged(nameof(Difference));
                RaisePropertyChanged(nameof(Deviation));
            }
        }

        public IWeightSample TestWeightWeighing
        {
            get { return _testWeightWeighing; }
            protected set
            {
                _testWeightWeighing = value;
                RaisePropertyChanged(nameof(TestWeightWeighing));
                RaisePropertyChanged(nameof(Difference));
                RaisePropertyChanged(nameof(Deviation));
            }
        }

        /// <summary>
        /// The reading with the reference weight less the reading of the empty pan; null while
        /// either is missing.
        /// </summary>
        public virtual Weight Difference
        {
            get
            {
                if (TestWeightWeighing?.Reading == null || EmptyPanWeighing?.Reading == null)
                {
                    return null;
                }

                return new Weight(TestWeightWeighing.Reading.Gram - EmptyPanWeighing.Reading.Gram, Decimals);
            }
        }

        /// <summary>
        /// The difference less the reference weight; null while there is no difference.
        /// </summary>
        public Weight Deviation
        {
            get
            {
                var difference = Difference;
                if (difference == null || ReferenceWeight == null)
                {
                    return null;
                }

                return new Weight(Math.Round(difference.Gram - ReferenceWeight.Gram, Decimals), Decimals);
            }
        }

        /// <summary>
        /// True once all readings the test needs are taken.
        /// </summary>
        public virtual bool IsComplete => EmptyPanWeighing != null && TestWeightWeighing != null;

        public void SetEmptyPanWeighing(IWeightSample weightSample)
        {
            EmptyPanWeighing = weightSample;
            Stamp(weightSample);
        }

        public void SetTestWeightWeighing(IWeightSample weightSample)
        {
            TestWeightWeighing = weightSample;
            Stamp(weightSample);
        }

        /// <summary>
        /// Takes back the last reading; false when there was none.
        /// </summary>
        public virtual bool UndoLastWeighing()
        {
            if (TestWeightWeighing != null)
            {
                TestWeightWeighing = null;
                return true;
            }

            if (EmptyPanWeighing != null)
            {
                EmptyPanWeighing = null;
                Timestamp = null;
                RaisePropertyChanged(nameof(Timestamp));
                return true;
            }

            return false;
        }

        protected void Stamp(IWeightSample weightSample)
        {
            if (weightSample != null)
            {
                Timestamp = DateTime.Now;
                RaisePropertyChanged(nameof(Timestamp));
            }
        }
    }
}
