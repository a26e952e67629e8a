using System;
using System.Linq;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test.MC
{
    /// <summary>
    /// The weighings of the mass comparator eccentricity test. Each off-centre weighing is compared
    /// with the mean of the centre weighings before and after it; the largest of these deviations
    /// is the eccentricity of the balance.
    /// </summary>
    public class McEccentricityTestResult : EccentricityBaseResult<McEccentricityTestMeasurement>
    {
        private EccTestResult _eccTestResult;

        public EccTestResult EccTestResult
        {
            get { return _eccTestResult; }
            set
            {
                _eccTestResult = value;
                RaisePropertyChanged(nameof(EccTestResult));
            }
        }

        public override TestResult TestResult => EccTestResult == EccTestResult.ZeroFailed ? TestResult.Failed : base.TestResult;

        public void SetNewMeasurement(int position)
        {
            AddMeasurement(new McEccentricityTestMeasurement(position));
        }

        /// <summary>
        /// Gives the pending weighing its sample and cell temperature; a centre weighing that closes
        /// an off-centre position gets the deviation of that position.
        /// </summary>
        public void SetPendingMeasurement(IWeightSample weightSample, decimal? temperature)
        {
            var pending = PendingMeasurement;
            if (pending == null)
            {
                throw new InvalidOperationException("There is no measurement waiting for a weighing.");
            }

            pending.SetTestWeightWeighing(weightSample, null, null);
            pending.SetTemperature(temperature);

            if (pending.IsCenterPosition && pending.Position > 1)
            {
                var offCenter = TestMeasurements.LastOrDefault(m => m.Position == pending.Position - 1);
                var centerBefore = TestMeasurements.LastOrDefault(m => m.Position == pending.Position - 2);
                if (offCenter?.MeasurementWeight != null && centerBefore?.MeasurementWeight != null)
                {
                    var meanCenter = (centerBefore.MeasurementWeight.Gram + pending.MeasurementWeight.Gram) / 2;
                    var deviation = new Weight(Math.Abs(offCenter.MeasurementWeight.Gram - meanCenter), pending.MeasurementWeight.Decimals);
                    pending.SetDeviation(deviation, Tolerance);
                }
            }

            RaiseAllPropertiesChanged();
        }
    }
}
