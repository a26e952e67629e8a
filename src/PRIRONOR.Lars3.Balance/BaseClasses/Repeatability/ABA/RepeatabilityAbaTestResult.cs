using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA
{
    /// <summary>
    /// The readings of an ABA repeatability test. The rows run A, B, C(=A), B, ... with the
    /// pre-weighings first; each second A closes a cycle and carries its difference
    /// B - (A1 + A2) / 2. The standard deviation of the official cycles' differences must not
    /// exceed the ABA tolerance.
    /// </summary>
    public class RepeatabilityAbaTestResult : RepeatabilityBaseTestResult
    {
        public Weight TestWeight { get; protected set; }

        public Weight ToleranceAba { get; protected set; }

        public Unit MeasurementUnit { get; protected set; }

        public int NumberOfPretestsRequested { get; protected set; }

        public Weight MeanDifference { get; protected set; }

        public Weight MinDifference { get; protected set; }

        public Weight MaxDifference { get; protected set; }

        /// <summary>
        /// The rows that hold their reading.
        /// </summary>
        public int NumberOfIndividualMeasurementsFinished => TestMeasurements.Count(m => m.IsFinished);

        public void Reset(Weight testWeight, Weight toleranceAba, Unit measurementUnit, int numberOfPretestsRequested, int numberOfTestsRequested)
        {
            TestWeight = testWeight;
            ToleranceAba = toleranceAba;
            MeasurementUnit = measurementUnit;
            NumberOfPretestsRequested = numberOfPretestsRequested;
            Reset(toleranceAba, numberOfTestsRequested);
        }

        /// <summary>
        /// Opens the row for the next reading.
        /// </summary>
        public virtual void SetNextMeasurement()
        {
            var rows = AbaRows;
            var last = rows.LastOrDefault();
            MeasurementType type;
            int number;

            if (last == null)
            {
                type = NumberOfPretestsRequested > 0 ? MeasurementType.Apretest : MeasurementType.A;
                number = 1;
            }
            else
            {
                type = RepeatabilityAbaTestMeasurement.GetNextReadingType(last.Type);
                if (type == MeasurementType.None)
                {
                    // The closing A of the last cycle was read: nothing is left to weigh.
                    return;
                }

                if (type == MeasurementType.B || type == MeasurementType.C)
                {
                    int cycles = rows.Count(r => r.Type == MeasurementType.B);
                    number = cycles + 1;
                    if (type == MeasurementType.C && cycles >= NumberOfTestsRequested)
                    {
                        type = MeasurementType.CLast;
                    }
                }
                else
                {
                    int cycles = rows.Count(r => r.Type == MeasurementType.Bpretest);
                    number = cycles + 1;
                    if (type == MeasurementType.Cpretest && cycles >= NumberOfPretestsRequested)
                    {
                        type = MeasurementType.CpretestLast;
                        number = cycles;
                    }
                }
            }

            AddMeasurement(CreateMeasurement(number, type));
        }

        /// <summary>
        /// Stores the reading (and the load cell temperature) in the open row; a second A
        /// completes its cycle's difference and the statistics.
        /// </summary>
        public virtual void SetMeasurement(IWeightSample weightSample, decimal? temperature)
        {
            var rows = AbaRows;
            var current = rows.LastOrDefault();
            if (current == null)
            {
                return;
            }

            current.SetReadingTestWeightSample(weightSample, temperature);

            int index = rows.Count - 1;
            if (current.IsSecondA && index >= 2)
            {
                var firstA = rows[index - 2].AReading?.Reading;
                var valueB = rows[index - 1].BReading?.Reading;
                current.ComputeDifference(firstA, valueB, current.AReading?.Reading);
            }

            Evaluate();
        }

        /// <summary>
        /// True once the closing A of the last cycle is read.
        /// </summary>
        public bool IsMeasurementFinished()
        {
            var last = AbaRows.LastOrDefault();
            return last != null && last.Type == MeasurementType.CLast && last.IsFinished;
        }

        /// <summary>
        /// Takes back the last reading. An open row without reading is dropped first; the row of
        /// the reading is dropped too (it is opened again for the next reading), except the first
        /// row, which is only cleared.
        /// </summary>
        public override void Undo()
        {
            var rows = AbaRows;
            if (rows.Count == 0 || NumberOfIndividualMeasurementsFinished == 0)
            {
                return;
            }

            var last = rows.Last();
            if (!last.IsFinished)
            {
                RemoveMeasurement(last);
                rows.RemoveAt(rows.Count - 1);
                last = rows.Last();
            }

            if (rows.Count == 1)
            {
                last.Undo();
            }
            else
            {
                RemoveMeasurement(last);
            }

            Evaluate();
        }

        /// <summary>
        /// The official differences (the cycles after the pre-weighings).
        /// </summary>
        protected IList<Weight> OfficialDifferences => AbaRows.Where(r => r.IsTestSecondA && r.Difference != null).Select(r => r.Difference).ToList();

        protected List<RepeatabilityAbaTestMeasurement> AbaRows => TestMeasurements.Cast<RepeatabilityAbaTestMeasurement>().ToList();

        protected virtual RepeatabilityAbaTestMeasurement CreateMeasurement(int number, MeasurementType type)
        {
            return new RepeatabilityAbaTestMeasurement(number, type);
        }

        protected override void Evaluate()
        {
            var differences = new List<Weight>();
            foreach (var row in AbaRows)
            {
                if (row.IsTestSecondA && row.Difference != null)
                {
                    differences.Add(row.Difference);
                    // The running standard deviation needs two cycles; before that it reads N/A.
                    row.IsActualStdDeviationNa = differences.Count < 2;
                    row.ActualStdDeviation = StdDev(differences);
                }
            }

            MeanDifference = Mean(differences);
            MinDifference = differences.Count == 0 ? null : differences.OrderBy(w => w.Gram).First();
            MaxDifference = differences.Count == 0 ? null : differences.OrderBy(w => w.Gram).Last();
            StandardDeviation = StdDev(differences);

            TestResult = IsMeasurementFinished() && StandardDeviation != null && ToleranceAba != null
                ? (StandardDeviation <= ToleranceAba ? TestResult.Passed : TestResult.Failed)
                : TestResult.Undetermined;

            RaisePropertyChanged(nameof(MeanDifference));
            RaisePropertyChanged(nameof(MinDifference));
            RaisePropertyChanged(nameof(MaxDifference));
            RaisePropertyChanged(nameof(StandardDeviation));
            RaisePropertyChanged(nameof(NumberOfIndividualMeasurementsFinished));
        }
    }
}
