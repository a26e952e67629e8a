/*
 * Talks to a moisture analyzer balance over the SICS client by building one command object per
 * request, executing it and turning its response fields into domain values. Reads the device may
 * not support fall back to defaults on SyntaxErrorException or CommandFailedException instead of
 * failing, so GetBalanceCondition and GetAdjustmentInfo still return a filled result. Mode changes
 * publish a device state event and, when asked, poll weight samples until the balance is ready.
 * The injected built-in weights object is kept for GetAdjustmentInfo, which casts it to this
 * module's BuiltInWeights to decide whether a standard calibration state can be read.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    public class Balance : ModularBalance, IModularBalance, ISharedExtension
    {
        /// <summary>
        /// Kept in this class so GetAdjustmentInfo can query it; the constructor rejects null, so
        /// it is always set.
        /// </summary>
        readonly IBuiltInWeights _builtInWeights;

        /// <summary>
        /// Set only after the mode command in SetBalanceModeAsync has succeeded, so a command that
        /// fails leaves the previous target in place.
        /// </summary>
        public BalanceMode TargetBalanceMode { get; private set; }

        public Balance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier,
            IBuiltInWeights builtInWeights, ICore core) :
            base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
        {
            if (builtInWeights == null) throw new ArgumentNullException("builtInWeights");
            _builtInWeights = builtInWeights;
        }

        /// <summary>
        /// Sends I28 and expects two fields, the second being "0" for Normal or "1" for OutOfRange;
        /// any other shape throws ResponseParsingException. A SyntaxErrorException maps to Unknown
        /// and every other exception, parsing errors and cancellation included, maps to
        /// Unavailable, so command failures are not passed on to callers.
        /// </summary>
        public override async Task<InclinationState> GetInclinationState(CancellationToken cancellationToken)
        {
            try
            {
                return await new SingleReadCommand<InclinationState>(SicsClient, data =>
                {
                    if (data.Count != 2) throw new ResponseParsingException();
                    switch (data[1])
                    {
                        case "0":
                            return InclinationState.Normal;

                        case "1":
                            return InclinationState.OutOfRange;

                        default:
                            throw new ResponseParsingException();
                    }
                }, "I28").ExecuteAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                return await Task.FromResult(InclinationState.Unknown);
            }
            catch (Exception)
            {
                return await Task.FromResult(InclinationState.Unavailable);
            }
        }

        /// <summary>
        /// Index 1 selects the display unit and index 0 the host unit, both resolved through
        /// GetUnitAsync.
        /// </summary>
        public override async Task<Unit> GetDisplayUnitAsync(CancellationToken cancellationToken)
        {
            return await GetUnitAsync(1, cancellationToken);
        }

        public override async Task<Unit> GetHostUnitAsync(CancellationToken cancellationToken)
        {
            return await GetUnitAsync(0, cancellationToken);
        }

        /// <summary>
        /// When the base lookup raises SyntaxErrorException, one SI weight read supplies the unit
        /// instead; that fallback returns the sample's DisplayUnit whatever the index, so display
        /// and host unit then come out equal.
        /// </summary>
        public override async Task<Unit> GetUnitAsync(int index, CancellationToken cancellationToken)
        {
            try
            {
                return await base.GetUnitAsync(index, cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                return (await new WeightCommand(SicsClient, "SI", "S").ReadWeight(cancellationToken)).DisplayUnit;
            }
        }

        /// <summary>
        /// Sets the balance mode, TargetBalanceMode only used for eventing purpose
        /// </summary>
        /// <param name="mode"> Target balance mode </param>
        /// <param name="cancellationToken"> Cancellation token </param>
        /// <param name="waitForDeviceReady"> Boolean, wait for stability </param>
        /// <returns></returns>
        public override async Task SetBalanceModeAsync(BalanceMode mode, CancellationToken cancellationToken, bool waitForDeviceReady)
        {
            try
            {
                // The single argument is 1 for Service and 0 for every other mode, and the command
                // is allowed up to 30000 ms.
                var cmdXp = new StatusCommand(SicsClient, "XP0600", "I4");
                cmdXp.AddArgument(mode == BalanceMode.Service ? 1 : 0);
                cmdXp.TimeoutMs = 30000;
                await cmdXp.ExecuteAsync(cancellationToken, true, false);
                // Raised only after the device accepted the command, carrying the translated name
                // of the new mode.
                EventNotifier.Publish(new DeviceStateInfoEvent { DeviceState = Localization.LocalizationManager.Translate(Localization.EnumToTranslatableKey.GetKey(mode)) });
                TargetBalanceMode = mode;

                // This part is statically added only for maintain same behavior with Lars2 version
                if (waitForDeviceReady)
                {
                    // After a fixed 4 s pause, SI samples are polled every 200 ms until one is
                    // within load range and stable; there is no attempt limit, so only
                    // cancellation ends a wait that never becomes ready. Example: out of range,
                    // then unstable, then stable in range ends the loop on the third read, at
                    // least 4.6 s after the mode command.
                    await Task.Delay(4000, cancellationToken);
                    IWeightSample weightSample;
                    do
                    {
                        await Task.Delay(200, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();
                        weightSample = await new WeightCommand(SicsClient, "SI", "S").ReadWeight(cancellationToken);
                    }
                    while (weightSample.LoadRange == LoadRange.Out || !weightSample.IsStable);
                }
            }
            catch (Exception)
            {
                // Any failure, including cancellation during the ready wait, clears the published
                // device state before the exception is rethrown; if the failure happens in the
                // ready wait, TargetBalanceMode already holds the new mode.
                EventNotifier.Publish(new DeviceStateInfoEvent { DeviceState = null });
                throw;
            }
        }

        /// <summary>
        /// Reads one SI weight, then sends Z, each with a 300000 ms timeout. A
        /// ResponseParsingException from either becomes OperationCanceledException, and so does an
        /// unstable first sample, which is checked only after Z has been sent; other exceptions
        /// propagate unchanged.
        /// </summary>
        public override async Task TareAsyncWithException(CancellationToken cancellationToken)
        {
            var vCommand = new WeightCommand(SicsClient, "SI", "S") { TimeoutMs = 300000 };
            IWeightSample wWeight;

            try
            {
                wWeight = await vCommand.ReadWeight(cancellationToken);
                var zCommand = new StatusCommand(this.SicsClient, "Z");
                zCommand.TimeoutMs = 300000;
                await zCommand.ExecuteAsync(cancellationToken);
            }
            catch (ResponseParsingException)
            {
                throw new OperationCanceledException();
            }
            if (!wWeight.IsStable) throw new OperationCanceledException();
        }

        /// <summary>
        /// Sends commandId with index as its only argument and expects three fields, the third
        /// being "0" for Enabled or "1" for Disabled; anything else throws
        /// ResponseParsingException, which the callers in GetAdjustmentInfo swallow.
        /// </summary>
        private async Task<AdjustmentState> ReadAdjustmentState(string commandId, int index, CancellationToken cancellationToken)
        {
            var sicsCommand = new SingleReadCommand<AdjustmentState>(
                SicsClient,
                data =>
                {
                    if (data.Count != 3)
                    {
                        throw new ResponseParsingException();
                    }

                    switch (data[2])
                    {
                        case "0":
                            return AdjustmentState.Enabled;

                        case "1":
                            return AdjustmentState.Disabled;

                        default:
                            throw new ResponseParsingException();
                    }
                }, commandId);

            sicsCommand.AddArgument(index);
            return await sicsCommand.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Exceptions from GetBalanceModeAsync propagate, while GetInclinationState maps its own
        /// failures to a state. Each weighing setting is then read in its own try block so one
        /// unsupported command does not stop the others.
        /// </summary>
        public async override Task<IBalanceCondition> GetBalanceCondition(CancellationToken cancellationToken)
        {
            var balanceMode = await this.GetBalanceModeAsync(cancellationToken);
            var inclinationState = await GetInclinationState(cancellationToken);

            var weighingSetting = new WeighingSetting();

            // M03:AutoZero
            try
            {
                // Two fields are expected; note that "0" maps to On and "1" to Off.
                weighingSetting.AutoZero = await new SingleReadCommand<AutoZero>(SicsClient, data =>
                {
                    if (data.Count != 2) throw new ResponseParsingException();
                    switch (data[1])
                    {
                        case "0":
                            return AutoZero.On;

                        case "1":
                            return AutoZero.Off;

                        default:
                            throw new ResponseParsingException();
                    }
                }, "M03").ExecuteAsync(cancellationToken);
            }
            catch (CommandFailedException ex)
            {
                // Only a failed response whose first field is "I" sets a default here; any other
                // failed response leaves AutoZero as WeighingSetting initialized it, and
                // exceptions other than SyntaxErrorException propagate.
                if (ex.Response.Data[0] == "I")
                {
                    weighingSetting.AutoZero = AutoZero.On;
                }
            }
            catch (SyntaxErrorException)
            {
                weighingSetting.AutoZero = AutoZero.On;
            }

            // M01:WeighingMode
            try
            {
                // Unlike the other settings, unrecognized codes map to Unknown instead of
                // throwing.
                weighingSetting.WeighingMode = await new SingleReadCommand<WeighingMode>(SicsClient, data =>
                {
                    if (data.Count != 2) throw new ResponseParsingException();
                    switch (data[1])
                    {
                        case "0":
                            return WeighingMode.Standard;

                        case "1":
                            return WeighingMode.Level2;

                        case "2":
                            return WeighingMode.Mode3;

                        case "3":
                            return WeighingMode.Mode4;

                        case "4":
                            return WeighingMode.Mode5;

                        default:
                            return WeighingMode.Unknown;
                    }
                }, "M01").ExecuteAsync(cancellationToken);
            }
            catch (CommandFailedException ex)
            {
                if (ex.Response.Data[0] == "I")
                {
                    weighingSetting.WeighingMode = WeighingMode.Unknown;
                }
            }
            catch (Exception)
            {
                // Every other exception, parsing errors and cancellation included, yields Unknown,
                // so this setting never aborts the method.
                weighingSetting.WeighingMode = WeighingMode.Unknown;
            }

            // ValueRelease, N/A

            weighingSetting.ValueRelease = ValueRelease.Off; // No use case

            // M02:EnvironmentMode
            try
            {
                // Here "0" maps to Unknown, while unsupported commands fall back to Standard.
                weighingSetting.EnvironmentMode = await new SingleReadCommand<EnvironmentMode>(SicsClient, data =>
                {
                    if (data.Count != 2) throw new ResponseParsingException();
                    switch (data[1])
                    {
                        case "0":
                            return EnvironmentMode.Unknown;

                        case "1":
                            return EnvironmentMode.Excellent;

                        case "2":
                            return EnvironmentMode.Standard;

                        case "3":
                            return EnvironmentMode.Unstable;

                        case "4":
                            return EnvironmentMode.Fast;

                        default:
                            throw new ResponseParsingException();
                    }
                }, "M02").ExecuteAsync(cancellationToken);
            }
            catch (CommandFailedException ex)
            {
                if (ex.Response.Data[0] == "I")
                {
                    weighingSetting.EnvironmentMode = EnvironmentMode.Standard;
                }
            }
            catch (SyntaxErrorException)
            {
                weighingSetting.EnvironmentMode = EnvironmentMode.Standard;
            }

            // M23:Readability
            try
            {
                // Codes "0" to "5" map to D1 through D50 in the step order 1, 2, 5, 10, 20, 50.
                weighingSetting.Readability = await new SingleReadCommand<Readability>(SicsClient, data =>
                {
                    if (data.Count != 2) throw new ResponseParsingException();
                    switch (data[1])
                    {
                        case "0":
                            return Readability.D1;

                        case "1":
                            return Readability.D2;

                        case "2":
                            return Readability.D5;

                        case "3":
                            return Readability.D10;

                        case "4":
                            return Readability.D20;

                        case "5":
                            return Readability.D50;

                        default:
                            throw new ResponseParsingException();
                    }
                }, "M23").ExecuteAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                // Readability falls back to Unknown rather than to a concrete step.
                weighingSetting.Readability = Readability.Unknown;
            }
            catch (CommandFailedException ex)
            {
                if (ex.Response.Data[0] == "I")
                {
                    weighingSetting.Readability = Readability.Unknown;
                }
            }
            return new Sics.Balance.BalanceCondition(balanceMode, inclinationState, null, weighingSetting);
        }

        /// <summary>
        /// Each adjustment property is read in its own try block, so an unsupported or failing read
        /// leaves just that property unset and the rest are still filled.
        /// </summary>
        public override async Task<IAdjustmentInfo> GetAdjustmentInfo(CancellationToken cancellationToken)
        {
            var result = new AdjustmentInfo();

            try
            {
                result.ProductionLinearization = await ReadAdjustmentState("XP0207", 0, cancellationToken);
            }
            catch (Exception)
            {
                // Not available
            }

            try
            {
                // The cast requires the injected object to be this module's BuiltInWeights;
                // otherwise the cast exception is caught below and StandardCalibration stays
                // unset. Without built-in weights the state becomes NotAvailable without sending
                // XP0216.
                if (await ((BuiltInWeights)_builtInWeights).GetIfHasBuiltInWeights(cancellationToken))
                {
                    result.StandardCalibration = await ReadAdjustmentState("XP0216", 0, cancellationToken);
                }
                else
                {
                    result.StandardCalibration = AdjustmentState.NotAvailable;
                }
            }
            catch (Exception)
            {
                // Not available
            }

            try
            {
                result.ProductionCalibration = await ReadAdjustmentState("XP0208", 0, cancellationToken);
            }
            catch (Exception)
            {
                // Not available
            }

            try
            {
                result.UserCalibration = await ReadAdjustmentState("XP0209", 0, cancellationToken);
            }
            catch (Exception)
            {
                // Not available
            }

            try
            {
                // A level balance reports the sensor as Disabled and an out-of-range one as
                // Enabled; an unsupported inclination command gives NotAvailable and any other
                // read failure gives NotActivated.
                var inclinationSensorState = await GetInclinationState(cancellationToken);
                switch (inclinationSensorState)
                {
                    case InclinationState.Normal:
                        result.InclinationSensor = AdjustmentState.Disabled;
                        break;

                    case InclinationState.OutOfRange:
                        result.InclinationSensor = AdjustmentState.Enabled;
                        break;

                    case InclinationState.Unknown:
                        result.InclinationSensor = AdjustmentState.NotAvailable;
                        break;

                    case InclinationState.Unavailable:
                        result.InclinationSensor = AdjustmentState.NotActivated;
                        break;
                }
            }
            catch (SyntaxErrorException)
            {
                // Not available
            }
            return result;
        }


        public async Task<string> GetLcdType(CancellationToken cancellationToken)
        {
            return await new SingleStringReadCommand(SicsClient, "XA1005").ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Expects three fields and returns the third as unparsed text.
        /// </summary>
        public async Task<string> GetTerminalMemoryBadDataBlocks(CancellationToken cancellationToken)
        {
            return await new SingleReadCommand<string>(SicsClient,
                data =>
                {
                    if (data.Count != 3) throw new ResponseParsingException();
                    return data[2];
                },
                "XA0001")
                .ExecuteAsync(cancellationToken);
        }

        public async Task<string> GetServiceCounter(CancellationToken cancellationToken)
        {
            return await new SingleStringReadCommand(SicsClient, "XP0323").ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// The callback runs once per response line; each four-field line adds a pair of its fourth
        /// and third fields in that order, so fields a, b, c, d give (d, c). Lines of another
        /// length whose first field is "A" are skipped, all others throw.
        /// </summary>
        public async Task<Tuple<string, string>[]> GetMacAddressAsync(CancellationToken cancellationToken)
        {
            var macAddresses = new System.Collections.Generic.List<Tuple<string, string>>();
            var processMacAddress = new ListReadCommand(SicsClient, data =>
            {
                if (data.Count != 4)
                {
                    // Agreed exception for unsupported commands
                    if (data[0] == "A") return;

                    throw new ResponseParsingException();
                }
                macAddresses.Add(new Tuple<string, string>(data[3], data[2]));
            }, "XU1006");

            await processMacAddress.ExecuteAsync(cancellationToken);

            return macAddresses.ToArray();
        }

        public async Task<decimal> GetElectricContactsTemperature(CancellationToken cancellationToken)
        {
            return await new SingleDecimalReadCommand(SicsClient, "XP0163").ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Probes with WS: success means true, SyntaxErrorException means false, and any other
        /// failure propagates to the caller.
        /// </summary>
        public async Task<bool> HasAutomatedDoor(CancellationToken cancellationToken)
        {
            try
            {
                await new StatusCommand(SicsClient, "WS").ExecuteAsync(cancellationToken);
                return true;
            }
            catch (SyntaxErrorException)
            {
                return false;
            }
        }

        /// <summary>
        /// As async void, the method returns to the caller at its first await and cannot be
        /// awaited; all command errors are swallowed inside.
        /// </summary>
        public async void SwitchParameterControlOff(CancellationToken cancellationToken)
        {
            try
            {
                await new StatusCommand(SicsClient, "XM1036").AddArgument(0).ExecuteAsync(cancellationToken);
            }
            catch (Exception)
            {
                // Not available
            }
        }

        /// <summary>
        /// The first argument is fixed at 1 and the second carries fanSpeed as given.
        /// </summary>
        public async Task SetFanSpeed(int fanSpeed, CancellationToken cancellationToken)
        {
            await new StatusCommand(SicsClient, "XM1038").AddArgument(1).AddArgument(fanSpeed).ExecuteAsync(cancellationToken);
        }

        public async Task<decimal> GetHeatingUnitTemperature(CancellationToken cancellationToken)
        {
            return await new SingleDecimalReadCommand(SicsClient, "HA24").ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Start sends three arguments, 1, the temperature and 0; StopHeaterTemperature sends the
        /// same command with only 0.
        /// </summary>
        public async Task StartHeaterTemperature(decimal temperature, CancellationToken cancellationToken)
        {
            await new StatusCommand(SicsClient, "XM0028").AddArgument(1).AddArgument(temperature).AddArgument(0).ExecuteAsync(cancellationToken);
        }

        public async Task StopHeaterTemperature(CancellationToken cancellationToken)
        {
            await new StatusCommand(SicsClient, "XM0028").AddArgument(0).ExecuteAsync(cancellationToken);
        }
    }
}
