using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test.MC
{
    /// <summary>
    /// One weighing of the mass comparator eccentricity test. Odd positions are centre weighings,
    /// even positions the off-centre ones (2 left front, 4 left rear, 6 right rear, 8 right front).
    /// A centre weighing after an off-centre one carries the deviation of that off-centre position.
    /// </summary>
    public class McEccentricityTestMeasurement : EccentricityBaseMeasurement
    {
        internal McEccentricityTestMeasurement(int position) : base(position)
        {
        }

        public bool IsCenterPosition => Position % 2 == 1;

        public Weight CenterWeight => IsCenterPosition ? MeasurementWeight : null;

        public Weight OffCenterWeight => IsCenterPosition ? null : MeasurementWeight;

        /// <summary>
        /// The load cell temperature at the weighing, in °C; null when it was not read.
        /// </summary>
        public decimal? Temperature { get; private set; }

        /// <summary>
        /// True when the balance gave 0 °C, which it reports when it has no cell temperature.
        /// </summary>
        public bool IsTemperatureNa => Temperature.HasValue && Temperature.Value == 0m;

        /// <summary>
        /// The translation key of the off-centre position this centre weighing closes.
        /// </summary>
        public string PanLocationKey
        {
            get
            {
                switch (Position - 1)
                {
                    case 2:
                        return "Balance:Leftfront";
                    case 4:
                        return "Balance:Leftrear";
                    case 6:
                        return "Balance:Rightrear";
                    case 8:
                        return "Balance:Rightfront";
                    default:
                        return "Balance:Center";
                }
            }
        }

        internal void SetTemperature(decimal? temperature)
        {
            Temperature = temperature;
            RaisePropertyChanged(nameof(Temperature));
            RaisePropertyChanged(nameof(IsTemperatureNa));
        }

        /// <summary>
        /// Marks the weighing failed when the deviation is larger than the tolerance.
        /// </summary>
        internal void SetDeviation(Weight deviation, Weight tolerance)
        {
            Deviation = deviation;
            StepState = tolerance != null && deviation > tolerance ? EnumStepState.Failed : EnumStepState.Done;
            RaiseAllPropertiesChanged();
        }
    }
}
