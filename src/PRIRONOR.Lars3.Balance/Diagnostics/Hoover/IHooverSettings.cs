using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// The settings of a Hoover run: what the user chooses (mode, times, location of the balance)
    /// and what is read from the balance (name, serial number, stream parameters).
    /// </summary>
    public interface IHooverSettings
    {
        /// <summary>
        /// The modes the user may choose from; activities remove those they do not offer.
        /// </summary>
        ObservableCollection<HooverMode> HooverModeList { get; }

        HooverMode HooverModeValue { get; set; }

        HooverStartWeight HooverStartWeightValue { get; set; }

        DoorMode DoorModeValue { get; set; }

        DialWeights DialWeightsValue { get; set; }

        /// <summary>
        /// Seconds the draft shield stays open after a weight movement (0: it does not open).
        /// </summary>
        int DraftShieldOpenDuration { get; set; }

        /// <summary>
        /// Minutes to wait between reading the parameters and starting the stream.
        /// </summary>
        int WaitTime { get; set; }

        int StartDelayInMinutes { get; set; }

        int DurationInMinutes { get; set; }

        int Repetitions { get; set; }

        /// <summary>
        /// Seconds the weight stays off the pan in a research and development run.
        /// </summary>
        int WeightOffPanTime { get; set; }

        /// <summary>
        /// Seconds the weight stays on the pan in a research and development run.
        /// </summary>
        int WeightOnPanTime { get; set; }

        int InfoSignalVolume { get; set; }

        string BalanceName { get; set; }

        string SerialNumber { get; set; }

        string Tdnr { get; set; }

        string Room { get; set; }

        string Floor { get; set; }

        string Building { get; set; }

        string City { get; set; }

        string Country { get; set; }

        string Remark { get; set; }

        string Comment { get; set; }

        /// <summary>
        /// Bit set of the channels streamed (weight and temperatures).
        /// </summary>
        int Channels { get; set; }

        int Frequency { get; set; }

        int RampLength { get; set; }

        int RampsToSum { get; set; }

        int ScaleFactor { get; set; }

        double SamplesPerSecond { get; set; }

        /// <summary>
        /// The folder the data file of a run is written to.
        /// </summary>
        string DataFolder { get; set; }

        /// <summary>
        /// True once the user changed a setting of the run.
        /// </summary>
        bool HasModifications { get; }
    }
}
