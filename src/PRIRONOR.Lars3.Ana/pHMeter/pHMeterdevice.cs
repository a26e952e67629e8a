/*
 * Talks to a pH meter through a SICS client and builds a fresh command object for each query.
 * String read commands fetch the model, type and serial number, status commands carry the writes,
 * and a four-field parser turns replies into service dates. UpdateContentAsync calls the readers
 * in a fixed order and caches the answers in the public properties, which stay null until a
 * refresh or an assignment sets them. The cluster-ID read and both date reads first send a status
 * command with a numeric argument. Instrument info comes from I14Reader as nested lists and is
 * wrapped in pHMeterInstrumentInfo.
 */
using PRIRONOR.Lance.Platform.Services;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Ana.pHMeter
{
    public class pHMeterDevice : IpHMeterDevice
    {
        #region Interface IDevice

        public Task<string> GetManufacturerAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult("Synerex Alnolor");
        }
        #endregion

        #region Master balance extensions 

        // ReSharper disable once RedundantNameQualifier
        protected PRIRONOR.Lars3.Sics.ISicsClient SicsClient { get; }
        /// <summary>
        /// These properties are filled by UpdateContentAsync but are also publicly settable, so
        /// they hold whichever value was written last.
        /// </summary>
        public  string BalanceModel { get; set; }
        public  string SerialNumber { get; set; }
        public  string ClusterID { get; set; }
        public DateTime? LastServiceDate { get; set; }
        public DateTime? NextServiceDate { get; set; }
        public pHMeterInstrumentInfo InstrumentInfo { get; private set; }

        public pHMeterDevice(PRIRONOR.Lars3.Sics.ISicsClient sicsClient)
        {
            if (sicsClient == null) { throw new ArgumentNullException(nameof(sicsClient)); }
            SicsClient = sicsClient;
        }
        private readonly I14Reader _i14Reader = new I14Reader();
        public virtual  Task<string> GetModelNameAsync(CancellationToken cancellationToken)
        {
            return (new SingleStringReadCommand(SicsClient, "I11")).ExecuteAsync(cancellationToken);
        }

        public virtual async Task<string> GetInstrumentType(CancellationToken cancellationToken)
        {
            return await(new SingleStringReadCommand(SicsClient, "I2")).ExecuteAsync(cancellationToken);
        }
        public virtual  Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            return (new SingleStringReadCommand(SicsClient, "I4")).ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// The serial number is the single argument of a status command. A failed command faults
        /// the returned task, and SerialNumberActivity.Finish catches that fault to decide the
        /// step's error state.
        /// </summary>
        public Task SetSerialNumberAsync(string serialNumber, CancellationToken cancellationToken)
        {
            return (new StatusCommand(SicsClient, "XP0304")).AddArgument(serialNumber).ExecuteAsync(cancellationToken);
        }

        public async Task<string> GetClusterIDAsync(CancellationToken cancellationToken)
        {
            try
            {
                // XP0000 with 4712 is sent before XP0314 is read. An exception from either step,
                // cancellation included, is written to the console and yields an empty string
                // instead of a fault.
                var newcm = new StatusCommand(SicsClient, "XP0000")
                    .AddArgument(4712);
                await newcm.ExecuteAsync(cancellationToken, false).ConfigureAwait(false);
                return await (new SingleStringReadCommand(SicsClient, "XP0314")).ExecuteAsync(cancellationToken);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return string.Empty;
            }
        }

        public async Task<DateTime?> GetLastServiceAsync(CancellationToken cancellationToken)
        {
            return await ReadDate("XM1001", cancellationToken);
        }
        public async Task<DateTime?> GetNextServiceAsync(CancellationToken cancellationToken)
        {
            return await ReadDate("XM1002", cancellationToken);
        }
        public virtual Task SetLastServiceDate(DateTime date, CancellationToken cancellationToken)
        {
            return WriteDate("XM1001", date, cancellationToken);
        }

        public virtual Task SetNextServiceDate(DateTime date, CancellationToken cancellationToken)
        {
            return WriteDate("XM1002", date, cancellationToken);
        }
        #endregion

        protected Task WriteDate(string commandId, DateTime date, CancellationToken cancellationToken)
        {
            // Day, month and year are sent as three arguments in that order, which is the order
            // ReadDate expects back in fields 1 to 3.
            return (new StatusCommand(SicsClient, commandId)).AddArgument(date.Day).AddArgument(date.Month).AddArgument(date.Year)
                .ExecuteAsync(cancellationToken);
        }

        protected async Task<DateTime?> ReadDate(string commandId, CancellationToken cancellationToken)
        {
            // Every date read first sends XM0000 with 4713 as a status command. A failure here
            // faults the read before commandId is ever sent.
            await (new StatusCommand(SicsClient,"XM0000").AddArgument(4713)).ExecuteAsync(cancellationToken, false).ConfigureAwait(false);
            
            var result = await (new SingleReadCommand<DateTime?>(SicsClient, data =>
            {
                // The reply must have exactly four fields. Field 0 is ignored, and fields 1, 2 and
                // 3 are parsed as day, month and year. Any other field count throws
                // ResponseParsingException.
                if (data.Count != 4)
                {
                    throw new ResponseParsingException();
                }
                try
                {
                    return new DateTime(Int32.Parse(data[3]), Int32.Parse(data[2]), Int32.Parse(data[1]));
                }
                catch (Exception)
                {
                    // A field that is not an integer, or a day or month out of range, yields null
                    // here instead of an exception.
                    return null;
                }
            }, commandId)).ExecuteAsync(cancellationToken);
            return result;
        }

        public Task<UserInteraction> GetInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<UserInteraction> GetExitServiceModeInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task ExecuteInteractionAsync(InteractionTrigger trigger, UserInteraction interaction, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task CloseAsync(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<bool> EnterServiceAsync(CancellationToken cancellationToken, string userName)
        {
            throw new NotImplementedException();
        }

        public Task<bool> LeaveServiceAsync(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<ServiceState> GetServiceStateAsync(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public async Task<pHMeterInstrumentInfo> GetInstrumentInfoAsync(CancellationToken cancellationToken)
        {
            var listInfo = await _i14Reader.GetAllBalanceInfo(SicsClient,cancellationToken);
            // Outer index 1 is the description field in pHMeterInstrumentInfo, and its first entry
            // is the instrument value. If that entry is empty, the I2 instrument type fills it.
            // This requires the reader to return at least two lists, the second with at least one
            // element.
            if (string.IsNullOrEmpty(listInfo[1][0]))
            {
                listInfo[1][0] = await GetInstrumentType(cancellationToken);    
            }

            return new pHMeterInstrumentInfo(listInfo);
        }

        public async Task UpdateContentAsync(CancellationToken cancellationToken)
        {
            // The reads run one after another on the same client. A fault in any read before the
            // next-service read stops the refresh and leaves the later properties at their old
            // values. ClusterID does not fault, because GetClusterIDAsync returns an empty string
            // on error.
            BalanceModel = await GetModelNameAsync(cancellationToken);
            SerialNumber = await GetSerialNumberAsync(cancellationToken);
            InstrumentInfo = await GetInstrumentInfoAsync(cancellationToken);
            ClusterID = await GetClusterIDAsync(cancellationToken);
            LastServiceDate = await GetLastServiceAsync(cancellationToken);
            // A failed next-service read is logged at info level and leaves NextServiceDate
            // unchanged, so the refresh still completes.
            try
            {
                NextServiceDate = await GetNextServiceAsync(cancellationToken);
            }
            catch (Exception e)
            {
                logger.Info(e.Message);
            }

        }

        private readonly Logger logger = new Logger();

        /// <summary>
        /// A ConnectorException from the restart command is swallowed unless throwException is
        /// true; other exceptions propagate in both cases.
        /// </summary>
        public async Task RestartAsync(CancellationToken cancellationToken, bool throwException = false)
        {
            try
            {
                await new Xp0400Command(SicsClient).ExecuteAsync(cancellationToken);
            }
            catch (PRIRONOR.Lars3.Connector.ConnectorException)
            {
                if (throwException)
                {
                    throw;
                }
            }
        }
    }
}
