using System;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability
{
    /// <summary>
    /// One weighing of a repeatability test: the pan without and with the test weight. The
    /// deviation is the reading with the test weight less the reading without it (or the reading
    /// itself when the empty pan was not weighed).
    /// </summary>
    public class RepeatabilityBaseMeasurement : ObservableObject
    {
        private IWeightSample _emptyPanWeighing;
        private IWeightSample _testWeightWeighing;

        public RepeatabilityBaseMeasurement(MeasurementType type, string sampleId)
        {
            Type = type;
            SampleId = sampleId;
        }

        /// <summary>
        /// Test or pre-test (or the ABA reading kind).
        /// </summary>
        public MeasurementType Type { get; protected set; }

        /// <summary>
        /// The name of the weighing in the list, e.g. "P1" for the first pre-test or "3".
        /// </summary>
        public string SampleId { get; protected set; }

        /// <summary>
        /// When the last reading was taken; null while there is none.
        /// </summary>
        public DateTime? Timestamp { get; protected set; }

        public IWeightSample EmptyPanWeighing
        {
            get { return _emptyPanWeighing; }
            protected set
            {
                _emptyPanWeighing = value;
                RaisePropertyChanged(nameof(EmptyPanWeighing));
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
                RaisePropertyChanged(nameof(Deviation));
                RaisePropertyChanged(nameof(IsFinished));
            }
        }

        /// <summary>
        /// Null until the test weight was weighed.
        /// </summary>
        public virtual Weight Deviation
        {
            get
            {
                if (TestWeightWeighing?.Reading == null)
                {
                    return null;
                }

                return EmptyPanWeighing?.Reading == null ? TestWeightWeighing.Reading : TestWeightWeighing.Reading - EmptyPanWeighing.Reading;
            }
        }

        /// <summary>
        /// True once the test weight was weighed.
        /// </summary>
        public virtual bool IsFinished
        {
            get { return TestWeightWeighing != null; }
        }

        /// <summary>
        /// Sets (or with null clears) the weighing of the empty pan.
        /// </summary>
        public void SetEmptyPanWeighing(IWeightSample weightSample)
        {
            EmptyPanWeighing = weightSample;
            SetTimestamp(weightSample);
        }

        /// <summary>
        /// Sets (or with null clears) the weighing with the test weight.
        /// </summary>
        public void SetTestWeightWeighing(IWeightSample weightSample)
        {
            TestWeightWeighing = weightSample;
            SetTimestamp(weightSample);
        }

        private void SetTimestamp(IWeightSample weightSample)
        {
            // A new reading stamps local time; clearing keeps the time of the reading left, or
            // clears it with the last one.
            if (weightSample != null)
            {
                Timestamp = DateTime.Now;
            }
            else if (EmptyPanWeighing == null && TestWeightWeighing == null)
            {
                Timestamp = null;
            }
            RaisePropertyChanged(nameof(Timestamp));
        }
    }
}
