using System;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// One line of the minimum weigh test: the reading without and with the test weight, their
    /// difference and the cell temperature.
    /// </summary>
    public interface IMinWeighMeasurement
    {
        int Measurement { get; }

        string CellTemperature { get; }

        string ZeroLoadString { get; }

        string SampleWeightString { get; }

        string DeviationString { get; }

        IWeightSample ZeroLoad { get; }

        IWeightSample SampleWeight { get; }

        DateTime StoreTime { get; }
    }

    /// <summary>
    /// A measurement line of the minimum weigh test, filled by MinWeighTestActivity.
    /// </summary>
    public class MinWeighMeasurement : IMinWeighMeasurement
    {
        public int Measurement { get; set; }

        public string CellTemperature { get; set; }

        public string ZeroLoadString { get; set; }

        public string SampleWeightString { get; set; }

        public string DeviationString { get; set; }

        public IWeightSample ZeroLoad { get; set; }

        public IWeightSample SampleWeight { get; set; }

        public DateTime StoreTime { get; set; }
    }
}
