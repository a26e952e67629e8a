/*
 * Reads and resets usage counters of a moisture analyzer through SICS commands on the base class's
 * client: heater operating time, door cycles and temperature calibration data. Reads parse
 * positional response fields with int.Parse, so a non-numeric field throws FormatException and an
 * impossible day, month and year combination throws from the DateTime constructor. Each reset
 * reuses the read command name with a single 0 argument.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    public class BalanceStatistics : Sics.Balance.BalanceStatistics, IBalanceStatistics
    {
        public BalanceStatistics(ISicsClient sicsClient) : base(sicsClient)
        {
        }

        /// <summary>
        /// Six fields are expected: fields 1 and 2 give hours and minutes, fields 3, 4 and 5 give
        /// day, month and year of OperatingSince; Days and Seconds are always 0. Hours are not
        /// folded into days, so 30 hours stay Hours = 30.
        /// </summary>
        public Task<HeaterOperatingInfo> GetHeaterOperatingInfoAsync(CancellationToken cancellationToken)
        {
            return new SingleReadCommand<HeaterOperatingInfo>(SicsClient, data =>
            {
                if (data.Count != 6) throw new ResponseParsingException();
                return new HeaterOperatingInfo
                {
                    OperatingSince = new DateTime(int.Parse(data[5]), int.Parse(data[4]), int.Parse(data[3])),
                    OperatingTime = new Duration
                    {
                        Days = 0,
                        Hours = int.Parse(data[1]),
                        Minutes = int.Parse(data[2]),
                        Seconds = 0
                    }
                };
            }, "XM1061").ExecuteAsync(cancellationToken);
        }

        public async Task ResetHeaterOperatingHoursAsync(CancellationToken cancellationToken)
        {
            await new StatusCommand(SicsClient, "XM1061").AddArgument(0).ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Five fields are expected: field 1 is the total count and fields 2, 3 and 4 give day,
        /// month and year.
        /// </summary>
        public Task<DoorCyclesInfo> GetDoorCyclesInfoAsync(CancellationToken cancellationToken)
        {
            return new SingleReadCommand<DoorCyclesInfo>(SicsClient, data =>
            {
                if (data.Count != 5) throw new ResponseParsingException();
                return new DoorCyclesInfo
                {
                    OperatingSince = new DateTime(int.Parse(data[4]), int.Parse(data[3]), int.Parse(data[2])),
                    Total = int.Parse(data[1])
                };
            }, "XM1042").ExecuteAsync(cancellationToken);
        }

        public async Task ResetDoorCyclesAsync(CancellationToken cancellationToken)
        {
            await new StatusCommand(SicsClient, "XM1042").AddArgument(0).ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Sends index and 0 for index 0, 1, 2 and so on until the first exception of any kind ends
        /// the loop; with three entries, indices 0 to 2 succeed and index 3 stops it. Cancellation
        /// is caught the same way, so the method returns normally instead of throwing.
        /// </summary>
        public async Task ResetTemperatureCalibrationData(CancellationToken cancellationToken)
        {
            int index = 0;
            while (true)
            {
                try
                {
                    await new StatusCommand(SicsClient, "XP0243").AddArgument(index)
                                                           .AddArgument(0)
                                                           .ExecuteAsync(cancellationToken);
                }
                catch (Exception)
                {
                    //System report command SyntaxError when set all data to default
                    break;
                }
                index++;
            }
        }

        public async Task ResetTemperatureCalibrationAndWeighCalibrationCount(CancellationToken cancellationToken)
        {
            try
            {
                // The command expects an I4 reply and is allowed up to 20000 ms.
                var cmdXa0002 = new StatusCommand(SicsClient, "XA0002", "I4");
                cmdXa0002.TimeoutMs = 20000;
                await cmdXa0002.ExecuteAsync(cancellationToken);
            }
            catch (Connector.ConnectorException)
            {
                // Ignore any connector exception here, since, sometimes connection can be lost due to transition from temperature calibration to balance mode.
            }
        }

    }
}
