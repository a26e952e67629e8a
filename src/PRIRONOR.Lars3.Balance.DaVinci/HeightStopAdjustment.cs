/*
 * Reads the balance's absolute position at its upper or lower height stop through a SICS client.
 * Both public methods call one shared routine with 1 or -1. That routine sends an XP2404 command
 * carrying the value, waits half a second, then reads and parses the position with XP2401. Finally
 * it sends XP2404 with 0, even on failure or cancellation.
 */
namespace PRIRONOR.Lars3.Balance.DaVinci
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using PRIRONOR.Lars3.Sics;

    /// <summary>
    /// A class that adjusts absolute position between upper and lower height stops.
    /// </summary>
    public class HeightStopAdjustment : Balance.Adjustment.HeightStop.IHeightStopAdjustment, ISharedExtension
    {
        /// <summary>
        /// Milliseconds; passed to Task.Delay between the move command and the read.
        /// </summary>
        private const int StabilizationTime = 500;

        private readonly ISicsClient _sicsClient;

        public HeightStopAdjustment(ISicsClient sicsClient)
        {
            _sicsClient = sicsClient;
        }

        public Task<double> GetUpperPositionAsync(CancellationToken cancellationToken)
        {
            return GetPositionAsync(cancellationToken, 1);
        }

        public Task<double> GetLowerPositionAsync(CancellationToken cancellationToken)
        {
            return GetPositionAsync(cancellationToken, -1);
        }

        private async Task<double> GetPositionAsync(CancellationToken cancellationToken, int position)
        {
            try
            {
                var moveCommand = new StatusCommand(_sicsClient, "XP2404");
                moveCommand.AddArgument(11);
                moveCommand.AddArgument(0);
                // 1 for the upper stop and -1 for the lower. The finally block sends the same
                // first two arguments with 0 here.
                moveCommand.AddArgument(position);
                await moveCommand.ExecuteAsync(cancellationToken, true, false);
                // If the token is cancelled during this wait, the finally block still runs.
                await Task.Delay(StabilizationTime, cancellationToken);
                var readCommand = new SingleReadCommand<double>(_sicsClient, ProcessResponse, "XP2401");
                readCommand.AddArgument(1);
                return await readCommand.ExecuteAsync(cancellationToken, true);
            }
            finally
            {
                var resetCommand = new StatusCommand(_sicsClient, "XP2404");
                resetCommand.AddArgument(11);
                resetCommand.AddArgument(0);
                resetCommand.AddArgument(0);
                // CancellationToken.None lets this command go out after the caller's token is
                // cancelled. An exception here replaces any from the try block.
                await resetCommand.ExecuteAsync(CancellationToken.None, true, false);
            }
        }

        private double ProcessResponse(IReadOnlyList<string> data)
        {
            // The position is taken from the third field, so any other field count is rejected
            // before parsing.
            if (data.Count != 3)
            {
                throw new ResponseParsingException();
            }

            try
            {
                // Invariant culture parses "12.5" as 12.5 whatever the thread's culture; any parse
                // failure is wrapped below.
                return double.Parse(data[2], CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new ResponseParsingException("Response parsing failed", ex);
            }
        }
    }
}
