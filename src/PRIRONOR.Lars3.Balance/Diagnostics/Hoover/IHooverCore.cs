using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// Runs a Hoover diagnostic: it reads the balance parameters, streams the raw measurement
    /// frames of the balance into a data file and moves the weights on the schedule of the chosen
    /// mode.
    /// </summary>
    public interface IHooverCore
    {
        /// <summary>
        /// Raised with the name of a property that changed (State, ProgressPercent, TimeLeft,
        /// HooverLogs, RAndDHooverMode).
        /// </summary>
        Action<object, PropertyChangedEventArgs> PropertyChanged { get; set; }

        HooverActivityState State { get; set; }

        /// <summary>
        /// Progress of the run on a scale to 1000.
        /// </summary>
        int ProgressPercent { get; }

        TimeSpan TimeLeft { get; }

        ObservableCollection<HooverLog> HooverLogs { get; }

        /// <summary>
        /// Runs with the research and development schedule (on/off pan times in seconds).
        /// </summary>
        bool RAndDHooverMode { get; set; }

        ExecutorResult Result { get; }

        string ResultString { get; set; }

        EErrorType ErrorType();

        /// <summary>
        /// Runs the diagnostic with the given settings until it is finished or cancelled.
        /// </summary>
        Task ExecuteAsync(IHooverSettings settings, CancellationToken cancellationToken);

        /// <summary>
        /// Reads the stream parameters of the balance: status, frequency, ramp length, ramps to
        /// sum, scale factor, sample period and (optionally) the channels.
        /// </summary>
        Task<IReadOnlyList<string>> GetHooverParamsFromBalanceAsync(CancellationToken cancellationToken);
    }
}
