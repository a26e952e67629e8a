/*
 * Implements the command-level behaviour of an OEM balance on top of CompactBalance. Each getter
 * builds a command object against the shared SicsClient, parses the reply fields and maps the
 * codes to enum values. Several getters catch failures and fall back to a second command or a
 * default value. Identification data (serial number, TDNR, device identifiers) goes through the
 * I14 reader first, with direct commands as the fallback where one exists. Mode reads and writes
 * publish a DeviceStateInfoEvent carrying the translated state, or null after a failure. Bridge
 * software versions are fetched once and then cached in a field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;


namespace PRIRONOR.Lars3.Balance.OemBalances.Balance
{
    /// <summary>
    /// Abstract base for the serial and Ethernet balance classes. Subclasses may override
    /// SetBalanceModeAsync and GetAdjustmentInfo, and may replace ReadWeight, which the readiness
    /// wait uses.
    /// </summary>
    public abstract class Balance : CompactBalance
    {
        /// <summary>
        /// Reads identification and version data; every call passes SicsClient explicitly, so the
        /// reader talks over the same connection as the commands here.
        /// </summary>
        private readonly I14Reader _i14Reader;
        /// <summary>
        /// Kept here for publishing mode changes, in addition to being handed to the base
        /// constructor.
        /// </summary>
        private readonly IEventNotifier _eventNotifier;
        /// <summary>
        /// Decides whether GetAdjustmentInfo queries the standard calibration state or simply
        /// reports it as factory calibrated.
        /// </summary>
        private readonly IBuiltInWeights _builtInWeights;
        
        public Balance(
            ISicsClient sicsClient,
            IBalanceModelDecomposer modelDecomposer,
            IEventNotifier eventNotifier,
            I14Reader i14Reader,
            IBuiltInWeights builtInWeights
            ,ICore core)
            : base(sicsClient,
                   modelDecomposer,
                   eventNotifier,
                   builtInWeights
                   ,core)
        {
            _i14Reader = i14Reader;
            _eventNotifier = eventNotifier;
            _builtInWeights = builtInWeights;
        }


        /// <summary>
        /// Runs the mode query and then three settings queries one after another on the same
        /// client. A failed mode read is absorbed by GetBalanceModeAsync, but a parsing or
        /// communication error in M03 or M02 propagates to the caller. Inclination is always
        /// reported as Unknown and value release as Standard, because neither is queried.
        /// </summary>
        public override async Task<IBalanceCondition> GetBalanceCondition(CancellationToken cancellationToken)
        {
            var balanceMode = await GetBalanceModeAsync(cancellationToken).ConfigureAwait(false);

            const InclinationState inclinationState = InclinationState.Unknown;

            var weighingSetting = new WeighingSetting
            {
                AutoZero = await new SingleReadCommand<AutoZero>(SicsClient, data =>
                {
                    // The reply must have exactly two fields, with the second carrying the code;
                    // any code other than "0" or "1" is rejected with ResponseParsingException.
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }

                    switch (data[1])
                    {
                        case "0":
                            return AutoZero.On;
                        case "1":
                            return AutoZero.Off;
                        default:
                            throw new ResponseParsingException();
                    }
                }, "M03", null)
                    .ExecuteAsync(cancellationToken, true)
                    .ConfigureAwait(false),
                    ValueRelease = ValueRelease.Standard
            };
            
            // Uses the same two-field reply shape as M03. Codes "0" to "4" map to the five
            // environment modes, and any other code raises ResponseParsingException.
            weighingSetting.EnvironmentMode = await new SingleReadCommand<EnvironmentMode>(SicsClient, data =>
            {
                if (data.Count != 2)
                {
                    throw new ResponseParsingException();
                }

                switch (data[1])
                {
                    case "0":
                        return EnvironmentMode.Instable;
                    case "1":
                        return EnvironmentMode.VeryGood;
                    case "2":
                        return EnvironmentMode.Good;
                    case "3":
                        return EnvironmentMode.Normal;
                    case "4":
                        return EnvironmentMode.Heavy;
                    default:
                        throw new ResponseParsingException();
                }
            }, "M02", null)
                .ExecuteAsync(cancellationToken, true)
                .ConfigureAwait(false);
            // A SyntaxErrorException means the device rejected M23. In that case readability falls
            // back to SmallestToDisplay instead of failing the whole condition; any other
            // exception still propagates.
            try
            {
                weighingSetting.Readability = await new SingleReadCommand<Readability>(SicsClient, data =>
                {
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }
                    switch (data[1])
                    {
                        case "0":
                            return Readability.SmallestToKeep;
                        case "1":
                            return Readability.Smaller;
                        case "2":
                            return Readability.Small;
                        case "3":
                            return Readability.Normal;
                        case "4":
                            return Readability.High;
                        case "5":
                            return Readability.Higher;
                        default:
                            throw new ResponseParsingException();
                    }
                }, "M23", null)
                    .ExecuteAsync(cancellationToken, true)
                    .ConfigureAwait(false);
            }
            catch (SyntaxErrorException)
            {
                weighingSetting.Readability = Readability.SmallestToDisplay;
            }

            return new BalanceCondition(balanceMode, inclinationState, null, weighingSetting);
        }
        
        
        /// <summary>
        /// Tries the I14 reader first. Any exception from it switches to a direct I4 query with a 3
        /// second timeout, and the second field of that reply is returned unchanged. An error in
        /// the fallback reaches the caller.
        /// </summary>
        public override async Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _i14Reader.GetSerialNumberAsync(SicsClient, cancellationToken);
            }
            catch (Exception)
            {
                return await new SingleReadCommand<string>(SicsClient, data =>
                {
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }

                    return data[1];
                }, "I4", new[] { "I4" })
                    {
                        TimeoutMs = 3000
                    }
                    .ExecuteAsync(cancellationToken)
                    .ConfigureAwait(false);
            }
        }
        

        /// <summary>
        /// Reads the balance TDNR first; a null result or any exception moves on to the bridge
        /// TDNR. An error from the bridge read propagates.
        /// </summary>
        public override async Task<Tdnr> GetTdnrAsync(CancellationToken cancellationToken)
        {
            try
            {
                var tdnr = await _i14Reader.GetBalanceTdnrAsync(SicsClient, cancellationToken);
                if (tdnr == null) return await _i14Reader.GetBridgeTdnrAsync(SicsClient, cancellationToken);

                return tdnr;
            }
            catch (Exception)
            {
                return await _i14Reader.GetBridgeTdnrAsync(SicsClient, cancellationToken);
            }
        }


        /// <summary>
        /// Reads the cell id with XP0361 and, on any failure, tries once more with XP0305; only the
        /// error from the second command reaches the caller.
        /// </summary>
        public override async Task<string> GetCellIdAsync(CancellationToken cancellationToken)
        {
            try
            {
                var cell = await new SingleStringReadCommand(SicsClient, "XP0361", null)
                    .ExecuteAsync(cancellationToken)
                    .ConfigureAwait(false);

                return cell;
            }
            catch (Exception)
            {
                var cell = await new SingleStringReadCommand(SicsClient, "XP0305", null)
                    .ExecuteAsync(cancellationToken)
                    .ConfigureAwait(false);

                return cell;
            }
        }
        

        /// <summary>
        /// ListReadCommand calls the callback once per reply line, so each four-field line appends
        /// (third field, fourth field) to versionList. Because the list is filled in place, lines
        /// parsed before a failure stay in the returned array, alongside the entry added by the
        /// catch block.
        /// </summary>
        public override async Task<Tuple<string, string>[]> GetSoftwareVersionListAsync(CancellationToken cancellationToken)
        {
            var versionList = new List<Tuple<string, string>>();
            try
            {
                var cmd = new ListReadCommand(SicsClient, data =>
                {
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    versionList.Add(new Tuple<string, string>(data[2], data[3]));
                }, "XM0021", null);
                await cmd.ExecuteAsync(cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception)
            {
                versionList.Add(new Tuple<string, string>("ToDo", "ToDo"));
            }

            return versionList.ToArray();
        }

        /// <summary>
        /// Maps I26 code "0" to Normal and "2" to Stand_By, with a 30 second timeout. Any other
        /// code, a timeout or any other exception (cancellation included) is swallowed. Subscribers
        /// then get a null device state and the caller gets Normal, so a failed read looks the same
        /// to the caller as a real Normal reply.
        /// </summary>
        public override async Task<BalanceMode> GetBalanceModeAsync(CancellationToken cancellationToken)
        {
            try
            {
                var balanceMode = await new SingleReadCommand<BalanceMode>(
                        SicsClient, data =>
                        {
                            if (data.Count != 2)
                            {
                                throw new ResponseParsingException();
                            }

                            switch (data[1])
                            {
                                case "0":
                                    return BalanceMode.Normal;
                                case "2":
                                    return BalanceMode.Stand_By;
                                default:
                                    throw new ResponseParsingException();
                            }
                        }, "I26", new[] { "I26" })
                    {
                        TimeoutMs = 30000
                    }
                    .ExecuteAsync(cancellationToken)
                    .ConfigureAwait(false);

                _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(balanceMode)) });

                return balanceMode;
            }
            catch (Exception)
            {
                _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = null });
                return BalanceMode.Normal;
            }
        }

        /// <summary>
        /// Sends XP0600 with argument 1 for Stand_By and 0 for every other mode; Normal, for
        /// example, sends 0. After the new state is published, the optional wait polls the weight
        /// every 200 ms with no upper bound until a reading is stable and not under range. Only
        /// cancellation or an error ends it early. Any failure publishes a null state and is
        /// rethrown.
        /// </summary>
        public override async Task SetBalanceModeAsync(BalanceMode mode, CancellationToken cancellationToken, bool waitForDeviceReady)
        {
            try
            {
                var command = new StatusCommand(SicsClient, "XP0600", "I4");
                command.AddArgument(mode == BalanceMode.Stand_By ? 1 : 0);
                command.TimeoutMs = 30000;
                await command.ExecuteAsync(cancellationToken)
                    .ConfigureAwait(false);
                
                _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(mode)) });
                
                if (waitForDeviceReady)
                {
                    IWeightSample weight;
                    do
                    {
                        await Task.Delay(200, cancellationToken).ConfigureAwait(false);
                        // Also catches a token that was cancelled after the delay finished but
                        // before the next read starts.
                        cancellationToken.ThrowIfCancellationRequested();
                        weight = await ReadWeight(cancellationToken).ConfigureAwait(false);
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
        /// Virtual so subclasses can change how the readiness loop reads weight; the default sends
        /// a WeightCommand built from the client alone.
        /// </summary>
        protected virtual async Task<IWeightSample> ReadWeight(CancellationToken cancellationToken)
        {
            var weightCommand = new WeightCommand(SicsClient);
            var weight = await weightCommand.ReadWeight(cancellationToken).ConfigureAwait(false);

            return weight;
        }

        /// <summary>
        /// Each of the four states is read in its own try block. A failing read leaves only that
        /// property at AdjustmentInfo's default while the others are still filled, so none of these
        /// reads makes the method throw.
        /// </summary>
        public override async Task<IAdjustmentInfo> GetAdjustmentInfo(CancellationToken cancellationToken)
        {
            var adjustmentInfo = new AdjustmentInfo();
            try
            {
                adjustmentInfo.ProductionLinearization = await ReadAdjustmentState(
                            "XP0207", 0, cancellationToken)
                        .ConfigureAwait(false);
            }
            catch (Exception)
            {
                // internal exception - do not handle
            }
            try
            {
                // Without built-in weights, XP0216 is not sent and the state is set to
                // FactoryCalibrated.
                if (_builtInWeights.HasBuiltInWeights)
                    adjustmentInfo.StandardCalibration = await ReadAdjustmentState(
                                "XP0216", 0, cancellationToken)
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
                            "XP0208", 0, cancellationToken)
                        .ConfigureAwait(false);
            }
            catch (Exception)
            {
                // internal exception - do not handle
            }
            try
            {
                adjustmentInfo.UserCalibration = await ReadAdjustmentState(
                            "XP0209", 0, cancellationToken)
                        .ConfigureAwait(false);
            }
            catch (Exception)
            {
                // internal exception - do not handle
            }

            return adjustmentInfo;
        }



        /// <summary>
        /// Sends commandId with the index as its only argument and expects a three-field reply. The
        /// third field must be "0" (NotCalibrated) or "1" (Calibrated). Every caller here passes
        /// index 0. The task is returned without awaiting, so exceptions surface where the caller
        /// awaits it.
        /// </summary>
        private Task<AdjustmentState> ReadAdjustmentState(string commandId, int index, CancellationToken cancellationToken)
        {

            var command = new SingleReadCommand<AdjustmentState>(SicsClient, data =>
            {
                if (data.Count != 3)
                {
                    throw new ResponseParsingException();
                }

                switch (data[2])
                {
                    case "0":
                        return AdjustmentState.NotCalibrated;
                    case "1":
                        return AdjustmentState.Calibrated;
                    default:
                        throw new ResponseParsingException();
                }
            }, commandId, null);

            command.AddArgument(index);

            return command.ExecuteAsync(cancellationToken);
        }

        private async Task<List<string>> GetBridgeTermOptionSoftwareVersionAsync(CancellationToken cancellationToken)
        {

            return await _i14Reader.GetBridgeTerminalOptionSoftwareVersionAsync(SicsClient, cancellationToken);

        }
        
        private async Task<List<string>> GetDeviceIdentifiersAsync(CancellationToken cancellationToken)
        {
            return await _i14Reader.GetDeviceIdentifiersAsync(SicsClient, cancellationToken);
        }

        /// <summary>
        /// Pairs identifiers and versions by position, so the n-th id gets the n-th version. The
        /// version list must be at least as long as the id list, otherwise indexing throws
        /// ArgumentOutOfRangeException; surplus versions are ignored. For example, ids [A, B] with
        /// versions [1, 2, 3] give (A,1) and (B,2).
        /// </summary>
        public async Task<List<Tuple<string, string>>> GetDeviceIdentifierVersionsAsync(CancellationToken cancellationToken)
        {
            var idList = await GetDeviceIdentifiersAsync(cancellationToken);
            var versList = await GetBridgeTermOptionSoftwareVersionAsync(cancellationToken);
            int helpindex = 0;
            var versions = new List<Tuple<string, string>>();
            foreach (var id in idList)
            {
                versions.Add(new Tuple<string, string>(id, versList[helpindex]));
                helpindex++;
            }

            return versions;
        }
        /// <summary>
        /// Cache for GetBridgeSoftwareVersionAsync. It stays null until the first successful lookup
        /// and is never refreshed after that.
        /// </summary>
        private List<Tuple<string, string>> deviceIDVersions;

        /// <summary>
        /// Returns the version paired with the id that is exactly "Bridge" (case-sensitive), or
        /// null when there is no such id. If building the cache throws, the field stays null and
        /// the next call tries again.
        /// </summary>
        public virtual async Task<string> GetBridgeSoftwareVersionAsync(CancellationToken cancellationToken)
        {
            if (deviceIDVersions == null)
            {
                deviceIDVersions = await GetDeviceIdentifierVersionsAsync(cancellationToken);
            }
            return deviceIDVersions.Find(m => m.Item1 == "Bridge")?.Item2;
        }

       
    }
}
