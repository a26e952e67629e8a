using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// The counters of a balance. Each counter has its own command (XM1040 to XM1049); the
    /// command with the argument 0 resets the counter.
    /// </summary>
    public class BalanceStatistics : ISharedExtension
    {
        private readonly ISicsClient _sicsClient;

        public BalanceStatistics(ISicsClient sicsClient)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
        }

        protected ISicsClient SicsClient => _sicsClient;

        public Task<string> GetTotalNumberOfWeighingsAsync(CancellationToken cancellationToken)
        {
            return new SingleStringReadCommand(_sicsClient, "XM1040").ExecuteAsync(cancellationToken);
        }

        public Task ResetTotalNumberOfWeighingsAsync(CancellationToken cancellationToken)
        {
            return Reset("XM1040", cancellationToken);
        }

        /// <summary>
        /// The load weighed in total, with its unit (e.g. "1234.5 kg").
        /// </summary>
        public Task<string> GetTotalLoadWeighedAsync(CancellationToken cancellationToken)
        {
            return new SingleReadCommand<string>(_sicsClient, data =>
            {
                if (data.Count != 3)
                {
                    throw new ResponseParsingException();
                }

                return data[1] + " " + data[2];
            }, "XM1041").ExecuteAsync(cancellationToken);
        }

        public Task ResetTotalLoadWeighedAsync(CancellationToken cancellationToken)
        {
            return Reset("XM1041", cancellationToken);
        }

        public Task<string> GetTotalNumberOfKeyPressesAsync(CancellationToken cancellationToken)
        {
            return new SingleStringReadCommand(_sicsClient, "XM1043").ExecuteAsync(cancellationToken);
        }

        public Task ResetTotalNumberOfKeyPressesAsync(CancellationToken cancellationToken)
        {
            return Reset("XM1043", cancellationToken);
        }

        public Task<string> GetTotalNumberOfBuiltInWeightMovementsAsync(CancellationToken cancellationToken)
        {
            return new SingleStringReadCommand(_sicsClient, "XM1044").ExecuteAsync(cancellationToken);
        }

        public Task ResetTotalNumberOfBuiltInWeightMovementsAsync(CancellationToken cancellationToken)
        {
            return Reset("XM1044", cancellationToken);
        }

        public Task<OperatingHours> GetOperatingHoursAsync(CancellationToken cancellationToken)
        {
            return ReadOperatingHours("XM1045", cancellationToken);
        }

        public Task ResetOperatingHoursAsync(CancellationToken cancellationToken)
        {
            return Reset("XM1045", cancellationToken);
        }

        /// <summary>
        /// Hours since the last service.
        /// </summary>
        public Task<string> GetOperatingHoursSinceLastServiceAsync(CancellationToken cancellationToken)
        {
            return new SingleStringReadCommand(_sicsClient, "XM1046").ExecuteAsync(cancellationToken);
        }

        public Task ResetOperatingHoursSinceLastServiceAsync(CancellationToken cancellationToken)
        {
            return Reset("XM1046", cancellationToken);
        }

        public Task<OperatingHours> GetBacklightOperatingHoursAsync(CancellationToken cancellationToken)
        {
            return ReadOperatingHours("XM1047", cancellationToken);
        }

        public Task ResetBacklightOperatingHoursAsync(CancellationToken cancellationToken)
        {
            return Reset("XM1047", cancellationToken);
        }

        /// <summary>
        /// Time since the balance was switched on (days, hours, minutes, seconds).
        /// </summary>
        public Task<Duration> GetPowerUpTimeAsync(CancellationToken cancellationToken)
        {
            return new SingleReadCommand<Duration>(_sicsClient, data =>
            {
                if (data.Count != 5)
                {
                    throw new ResponseParsingException();
                }

                return new Duration
                {
                    Days = ParseInt(data[1]),
                    Hours = ParseInt(data[2]),
                    Minutes = ParseInt(data[3]),
                    Seconds = ParseInt(data[4])
                };
            }, "XM1048").ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// How often each application was activated; one line per application (application
        /// number, name, count).
        /// </summary>
        public async Task<IEnumerable<ApplicationActivationCounter>> GetApplicationActivationsAsync(CancellationToken cancellationToken)
        {
            var counters = new List<ApplicationActivationCounter>();
            await new ListReadCommand(_sicsClient, data =>
            {
                // An empty list ends with a bare "A".
                if (data.Count == 1 && data[0] == "A")
                {
                    return;
                }

                if (data.Count != 4)
                {
                    throw new ResponseParsingException();
                }

                counters.Add(new ApplicationActivationCounter { Application = (BalanceApplication)ParseInt(data[1]), Activations = ParseInt(data[3]) });
            }, "XM1049").ExecuteAsync(cancellationToken);
            return counters;
        }

        public Task ResetApplicationActivationsAsync(CancellationToken cancellationToken)
        {
            return Reset("XM1049", cancellationToken);
        }

        private Task<OperatingHours> ReadOperatingHours(string command, CancellationToken cancellationToken)
        {
            return new SingleReadCommand<OperatingHours>(_sicsClient, data =>
            {
                if (data.Count != 3)
                {
                    throw new ResponseParsingException();
                }

                return new OperatingHours { Days = ParseInt(data[1]), Hours = ParseInt(data[2]) };
            }, command).ExecuteAsync(cancellationToken);
        }

        private Task Reset(string command, CancellationToken cancellationToken)
        {
            return new StatusCommand(_sicsClient, command).AddArgument(0).ExecuteAsync(cancellationToken);
        }

        private static int ParseInt(string text)
        {
            int value;
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw new ResponseParsingException();
            }

            return value;
        }
    }
}
