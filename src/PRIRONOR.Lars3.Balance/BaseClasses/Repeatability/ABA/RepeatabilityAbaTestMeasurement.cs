/*
 * Models one row of an ABA repeatability sequence. The row's number and MeasurementType fix a
 * sample ID label, and that label decides whether an incoming sample is stored as its A or its B
 * reading. GetNextReadingType gives the type of the following row, producing a pretest cycle and
 * then the A, B, C pattern. ComputeDifference derives B minus the mean of the two A readings, and
 * Undo and ClearMeasurement take readings back out.
 */
using PRIRONOR.Lars3.Balance.Weighing;
using System;
using System.Linq;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA
{
    public class RepeatabilityAbaTestMeasurement : RepeatabilityBaseMeasurement
    {
        /// <summary>
        /// A row counts as finished as soon as either reading is present.
        /// </summary>
        public override bool IsFinished
        {
            get { return AReading != null || BReading != null; }
        }

        public int Number { get; private set; }

        public IWeightSample AReading { get; private set; }

        public IWeightSample BReading { get; private set; }

        public Weight Difference { get; set; }

        private Weight _actualStdDeviation;

        private bool _isActualStdDeviationNa;

        public bool IsActualStdDeviationNa
        {
            get { return _isActualStdDeviationNa; }
            set { _isActualStdDeviationNa = value; RaisePropertyChanged("IsActualStdDeviationNa"); }
        }

        public Weight ActualStdDeviation
        {
            get { return _actualStdDeviation; }
            set { _actualStdDeviation = value; RaisePropertyChanged("ActualStdDeviation"); }
        }

        public decimal? Temperature { get; private set; }

        private bool _isTemperatureNa;

        public bool IsTemperatureNa
        {
            get { return _isTemperatureNa; }
            set { _isTemperatureNa = value; RaisePropertyChanged("IsTemperatureNa"); }
        }

        /// <summary>
        /// C-type rows carry a combined ID that names the previous and the current A. For number 3,
        /// a C row gets "2A/3A".
        /// </summary>
        public bool IsTestSecondA
        {
            get { return (Type == MeasurementType.C || Type == MeasurementType.CLast); }
        }

        public bool IsPretestSecondA
        {
            get { return (Type == MeasurementType.Cpretest || Type == MeasurementType.CpretestLast); }
        }

        public bool IsSecondA
        {
            get { return IsTestSecondA || IsPretestSecondA; }
        }
        /// <summary>
        /// True for A, B, C, CLast and CpretestLast. It is false for Apretest, Bpretest, Cpretest
        /// and None.
        /// </summary>
        public bool IsOfficialtest
        {
            get { return (Type == MeasurementType.CLast || Type == MeasurementType.CpretestLast || Type == MeasurementType.A || Type == MeasurementType.B || Type == MeasurementType.C); }
        }
        public virtual bool IsEmpty
        {
            get { return AReading == null && BReading == null; }
        }

        protected void SetAReading(IWeightSample weightSample)
        {
            AReading = weightSample;
            // The timestamp follows the reading: it is cleared with a null sample and otherwise
            // set to the current local time.
            Timestamp = (weightSample == null) ? null : DateTime.Now;
            RaisePropertyChanged("AReading");
            RaisePropertyChanged("Timestamp");
        }

        protected void SetBReading(IWeightSample weightSample)
        {
            BReading = weightSample;
            Timestamp = (weightSample == null) ? null : DateTime.Now;
            RaisePropertyChanged("BReading");
            RaisePropertyChanged("Timestamp");
        }

        internal void SetReadingTestWeightSample(IWeightSample testWeight, decimal? temperature)
        {
            // The slot is chosen by the label text. Every ID containing "A", including combined
            // ones like "2A/3A" or "P3A/1A", fills AReading. Only pure B IDs such as "3B" or "P3B"
            // fill BReading.
            if (SampleId.Contains("A"))
            {
                SetAReading(testWeight);
            }
            else
            {
                SetBReading(testWeight);
            }
            Temperature = temperature;
            RaisePropertyChanged("Temperature");
            // A missing temperature marks the row's temperature as not available.
            IsTemperatureNa = (temperature == null);
        }

        public virtual void Undo()
        {
            // Removes at most one reading per call, A before B, and clears the difference with it.
            if (AReading != null)
            {
                SetAReading(null);
                Difference = null;
            }
            else if (BReading != null)
            {
                SetBReading(null);
                Difference = null;
            }
            // Temperature and its flag are reset only once both readings are gone.
            if (AReading == null && BReading == null)
            {
                Temperature = null;
                RaisePropertyChanged("Temperature");
                IsTemperatureNa = false;
                RaisePropertyChanged("IsTemperatureNa");
            }
        }

        /// <summary>
        /// The test cycle runs None, A, B, C, B, C and so on until CLast, which ends at None. The
        /// pretest cycle runs Apretest, Bpretest, Cpretest, Bpretest, and its last C hands over to
        /// B of the test. Unknown types map to None.
        /// </summary>
        public static MeasurementType GetNextReadingType(MeasurementType value)
        {
            switch (value)
            {
                case MeasurementType.None:
                    return MeasurementType.A;
                case MeasurementType.A:
                    return MeasurementType.B;
                case MeasurementType.B:
                    return MeasurementType.C;
                case MeasurementType.C:
                    return MeasurementType.B;
                case MeasurementType.CLast:
                    return MeasurementType.None;
                case MeasurementType.Apretest:
                    return MeasurementType.Bpretest;
                case MeasurementType.Bpretest:
                    return MeasurementType.Cpretest;
                case MeasurementType.Cpretest:
                    return MeasurementType.Bpretest;
                case MeasurementType.CpretestLast:
                    return MeasurementType.B;
                default:
                    return MeasurementType.None;
            }
        }

        /// <summary>
        /// Examples for number 3: Apretest "P3A", Bpretest "P3B", Cpretest "P2A/P3A", CpretestLast
        /// "P3A/1A", A "3A", B "3B", C "2A/3A", CLast "3A". None and any unlisted type give an
        /// empty string.
        /// </summary>
        private String ComposeSampleId(int number, MeasurementType measureType)
        {
            string sampleId = string.Empty;
            switch (measureType)
            {
                case MeasurementType.Apretest:
                    sampleId = "P" + number + "A";
                    break;
                case MeasurementType.Bpretest:
                    sampleId = "P" + number + "B";
                    break;
                case MeasurementType.Cpretest:
                    sampleId = "P" + (number - 1) + "A" + "/" + "P" + number + "A";
                    break;
                case MeasurementType.CpretestLast:
                    sampleId = "P" + number + "A" + "/" + "1A";
                    break;
                case MeasurementType.A:
                    sampleId = number + "A";
                    break;
                case MeasurementType.B:
                    sampleId = number + "B";
                    break;
                case MeasurementType.C:
                    sampleId = (number - 1) + "A" + "/" + number + "A";
                    break;
                case MeasurementType.CLast:
                    sampleId = number + "A";
                    break;
            }
            return sampleId;
        }

        /// <summary>
        /// The base is built as a Test measurement with an empty ID; Type and SampleId are then
        /// replaced from the arguments.
        /// </summary>
        internal RepeatabilityAbaTestMeasurement(int number, MeasurementType measureType)
            : base(MeasurementType.Test, "")
        {
            Type = measureType;
            Number = number;
            SampleId = ComposeSampleId(number, measureType);
        }

        /// <summary>
        /// If any of the three weights is null, the previous Difference is kept. The result has one
        /// decimal more than the A reading, so AReading must be set before calling. For example, A
        /// = 10.0000 g, B = 10.0003 g and second A = 10.0001 g give 10.0003 − 10.00005 = 0.00025 g.
        /// </summary>
        public virtual void ComputeDifference(Weight firstA, Weight valueB, Weight secondA)
        {
            if (firstA == null || valueB == null || secondA == null)
            {
                return;
            }
            Difference = new Weight(valueB.Gram - (firstA.Gram + secondA.Gram) / 2, AReading.Reading.Decimals + 1);
            RaisePropertyChanged("Difference");
        }

        /// <summary>
        /// Type, both readings, the timestamp and the standard deviation are reset, followed by one
        /// notification for all properties. Temperature, Difference and the two not-available flags
        /// keep their values.
        /// </summary>
        internal void ClearMeasurement()
        {
            Type = MeasurementType.None;
            AReading = null;
            BReading = null;
            Timestamp = null;
            _actualStdDeviation = null;
            RaiseAllPropertiesChanged();
        }

    }
}
