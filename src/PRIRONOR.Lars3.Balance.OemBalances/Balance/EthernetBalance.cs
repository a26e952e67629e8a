/*
 * Specialises the base balance for devices whose mode command can end in a ConnectorException: the
 * core is disconnected and reconnected instead of the call failing. Load-cell temperature and
 * adjustment states are read with XP1801 and XP1804, each taking two numeric arguments. The
 * readiness wait after a mode change reads weight with an explicit SI/S command pair rather than
 * the virtual ReadWeight.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.Balance.OemBalances.Balance
{
    public class EthernetBalance : Balance, ISharedExtension
    {
        private static readonly ILogger Logger = new Logger();
        private readonly IEventNotifier _eventNotifier;

        /// <summary>
        /// Used only to disconnect and reconnect after a ConnectorException in SetBalanceModeAsync.
        /// </summary>
        private readonly ICore _core;
        private readonly IBuiltInWeights _builtInWeights;

        public EthernetBalance(
            ISicsClient sicsClient, 
            IBalanceModelDecomposer modelDecomposer, 
            IEventNotifier eventNotifier, 
            I14Reader i14Reader, 
            IBuiltInWeights builtInWeights,
            ICore core) 
            : base(sicsClient, modelDecomposer, eventNotifier, i14Reader, builtInWeights, core)
        {
            _eventNotifier = eventNotifier;
            _core = core;
            _builtInWeights = builtInWeights;
        }

        /// <summary>
        /// Sends the same command and runs the same readiness wait as the base version, but with a
        /// 10 second timeout. A ConnectorException is not rethrown. Instead the core is
        /// disconnected if it is still connected and then reconnected, and the new state is
        /// published as if the command had succeeded.
        /// </summary>
        public override async Task SetBalanceModeAsync(BalanceMode mode, CancellationToken cancellationToken, bool waitForDeviceReady)
        {
            try
            {
                var command = new StatusCommand(SicsClient, "XP0600", "I4");
                command.AddArgument(mode == BalanceMode.Stand_By ? 1 : 0);
                command.TimeoutMs = 10000;
                try
                {
                    await command.ExecuteAsync(cancellationToken);
                }
                catch (ConnectorException)
                {
                    if (_core.CoreState == CoreState.Connected)
                        await _core.DisconnectAsync(cancellationToken);

                    // Makes up to 45 reconnect attempts back to back with no delay between them. A
                    // successful attempt leaves the loop, and the 45th failure is rethrown to the
                    // outer handler, which publishes a null state. Cancellation is checked only
                    // between attempts and leaves the loop without an error, so the state is still
                    // published.
                    for (var retryCounter = 1; retryCounter <= 45; retryCounter++)
                    {
                        if (cancellationToken.IsCancellationRequested)
                            break;

                        try
                        {
                            Logger.Debug("Reconnect try # " + retryCounter);
                            // Each attempt runs with CancellationToken.None, so the caller's token
                            // cannot interrupt an attempt that is already in progress.
                            await _core.ReconnectAsync(CancellationToken.None);
                            break;
                        }
                        catch (Exception)
                        {
                            if (retryCounter == 45)
                                throw;
                        }
                    }
                }

                _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(mode)) });

                if (waitForDeviceReady)
                {
                    IWeightSample weight;
                    do
                    {
                        await Task.Delay(200, cancellationToken).ConfigureAwait(false);
                        cancellationToken.ThrowIfCancellationRequested();
                        // Builds the weight command here with the SI/S pair instead of going
                        // through the overridable ReadWeight.
                        var weightCommand = new WeightCommand(SicsClient, "SI", "S");
                        weight = await weightCommand.ReadWeight(cancellationToken).ConfigureAwait(false);
                    }
                    while (weight.LoadRange == LoadRange.Under || !weight.IsStable);
                }
            }
            catch (Exception)
            {
                _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = null });
                throw;
            }
        }

        /// <summary>
        /// Sends XP1801 with arguments 26 and 0 and returns the decimal parsed by
        /// SingleDecimalReadCommandSecondValue; errors are not caught here.
        /// </summary>
        public override Task<decimal> GetLoadCellTemperature(CancellationToken cancellationToken)
        {
            var command = new SingleDecimalReadCommandSecondValue(SicsClient, "XP1801");
            command.AddArgument(26).AddArgument(0);
            return command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Same structure as the base version, but each state comes from XP1804 with a different
        /// first argument and 0 as the second. A failed read leaves only its own property at the
        /// default.
        /// </summary>
        public override async Task<IAdjustmentInfo> GetAdjustmentInfo(CancellationToken cancellationToken)
        {
            var adjustmentInfo = new AdjustmentInfo();
            try
            {
                adjustmentInfo.ProductionLinearization = await ReadAdjustmentState(
                            "XP1804", new []{7,0}, cancellationToken)
                        .ConfigureAwait(false);
            }
            catch (Exception)
            {
                // internal exception - do not handle
            }
            try
            {
                if(_builtInWeights.HasBuiltInWeights)
                    adjustmentInfo.StandardCalibration = await ReadAdjustmentState(
                            "XP1804", new[] { 16, 0 }, cancellationToken)
                        .ConfigureAwait(false);
                else
                    adjustmentInfo.StandardCalibration = AdjustmentState.FactoryCalibrated;
            }
            catch (Exception)
            {
                // internal exception - do not handle
            }
            try
            {
                adjustmentInfo.ProductionCalibration = await ReadAdjustmentState(
                            "XP1804", new []{8,0}, cancellationToken)
                        .ConfigureAwait(false);
            }
            catch (Exception)
            {
                // internal exception - do not handle
            }
            try
            {
                adjustmentInfo.UserCalibration = await ReadAdjustmentState(
                            "XP1804", new[] { 9, 0 }, cancellationToken)
                        .ConfigureAwait(false);
            }
            catch (Exception)
            {
                // internal exception - do not handle
            }

            return adjustmentInfo;
        }

        /// <summary>
        /// Appends the integers as arguments in enumeration order, so {16, 0} sends 16 and then 0.
        /// The reply must have four fields, and only the first character of the fourth is checked:
        /// "1" followed by anything maps to Calibrated. An empty fourth field makes Substring throw
        /// ArgumentOutOfRangeException rather than ResponseParsingException.
        /// </summary>
        private Task<AdjustmentState> ReadAdjustmentState(string commandId, IEnumerable<int> index, CancellationToken cancellationToken)
        {

            var command = new SingleReadCommand<AdjustmentState>(SicsClient, data =>
                {
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    switch (data[3].Substring(0, 1))
                    {
                        case "0":
                            return AdjustmentState.NotCalibrated;
                        case "1":
                            return AdjustmentState.Calibrated;
                        default:
                            throw new ResponseParsingException();
                    }
                }, commandId, null);

            foreach (var i in index)
            {
                command.AddArgument(i);
            }

            return command.ExecuteAsync(cancellationToken);
        }
    }
}
