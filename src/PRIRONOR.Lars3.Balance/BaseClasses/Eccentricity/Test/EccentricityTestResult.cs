using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test
{
    /// <summary>
    /// The measurements of the eccentricity test and its verdict.
    /// </summary>
    public class EccentricityTestResult : EccentricityBaseResult<EccentricityBaseMeasurement>
    {
        private EccTestResult _eccTestResult;

        /// <summary>
        /// Why the test ended, where it did not end with its measurements.
        /// </summary>
        public EccTestResult EccTestResult
        {
            get { return _eccTestResult; }
            set
            {
                _eccTestResult = value;
                RaisePropertyChanged(nameof(EccTestResult));
            }
        }

        public Weight EccentricityDeviation => EccentricityDeviationAbs;

        public override TestResult TestResult => EccTestResult == EccTestResult.ZeroFailed ? TestResult.Failed : base.TestResult;

        /// <summary>
        /// Adds the measurement of the given position (1 is the centre reference).
        /// </summary>
        public void SetNewMeasurement(Weight testWeight, int position)
        {
            AddMeasurement(new EccentricityBaseMeasurement(position) { MeasurementWeight = testWeight });
        }
    }
}
