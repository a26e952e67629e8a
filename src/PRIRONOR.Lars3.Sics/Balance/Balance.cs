/*
 * Implements the balance operations of IBalance over a text command protocol. Each method builds a
 * command object (StatusCommand, SingleReadCommand, ListReadCommand, WeightCommand and the typed
 * single-value readers) from a command name and arguments. It executes that object through
 * SicsClient and turns the reply fields into a result inside a delegate; the delegate throws
 * ResponseParsingException when the field count or content does not match. Mode switching, taring
 * and zeroing add long timeouts, polling loops and a reconnect loop through the core. Mode reads
 * and mode changes report the current mode, or null when it is unknown, as DeviceStateInfoEvent
 * through the event notifier. Many adjustment and temperature reads try a primary command first
 * and fall back to the block-addressed XP1804 or XP1801 form when it fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Sics.Balance;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Localization;
using System.Collections.ObjectModel;
using Weighing = PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Abstract base for protocol-specific balances: most device queries are virtual so subclasses
    /// can replace the command used, while the parsing helpers and shared state stay here. The
    /// instance keeps a cached language list and a reconnect deadline, so one instance belongs to
    /// one connected device.
    /// </summary>
    public abstract class Balance : IBalance
    {
        /// <summary>
        /// Every command in this class is built against this client. ExecuteInteractionAsync and
        /// IsManualSwitchingToServiceModeRequired also cast it to ISicsProcessor, so for those two
        /// calls the client must implement that interface, otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        protected ISicsClient SicsClient { get; }
        protected readonly IBalanceModelDecomposer _modelDecomposer;
        /// <summary>
        /// Used only by GetAdjustmentInfo, to decide whether the standard calibration state is
        /// worth reading at all.
        /// </summary>
        private readonly IBuiltInWeights _builtInWeights;
        protected IEventNotifier EventNotifier { get { return _eventNotifier; } }
        /// <summary>
        /// Not checked for null in the constructor. It carries DeviceStateInfoEvent messages: the
        /// translated mode name after a mode is read or set, or a null DeviceState when the mode
        /// can no longer be trusted because a command failed.
        /// </summary>
        private readonly IEventNotifier _eventNotifier;
        /// <summary>
        /// Owns the I14 information reading; the serial number and GetAllI14Entries both go through
        /// this single reader instance.
        /// </summary>
        private readonly I14Reader _i14Reader = new I14Reader();
        /// <summary>
        /// Used for the reconnect loop in SetBalanceModeAsync and for the model name fallback from
        /// the DSM device context in IsApprovedModel.
        /// </summary>
        private ICore _core;
        /// <summary>
        /// Despite the name this holds a deadline, not a start time: SetBalanceModeAsync sets it to
        /// 180 seconds after the moment the connection was lost and compares the current time
        /// against it.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Null until the first successful M14 read, then reused for the lifetime of the instance.
        /// A failed read leaves it null, so the next call asks the balance again.
        /// </summary>
        private List<Language> _supportedLanguages;
        /// <summary>
        /// Only the client and the model decomposer are rejected when null; the event notifier,
        /// built-in weights and core are stored as given and fail later, at first use, if missing.
        /// </summary>
        public Balance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, IBuiltInWeights builtInWeights, ICore core)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));
            if (modelDecomposer == null) throw new ArgumentNullException(nameof(modelDecomposer));
            SicsClient = sicsClient;
            _modelDecomposer = modelDecomposer;
            _eventNotifier = eventNotifier;
            _builtInWeights = builtInWeights;
            _core = core;
        }

        /// <summary>
        /// Gets the manufacturer of the device.
        /// </summary>
        public Task<string> GetManufacturerAsync(CancellationToken cancellationToken)
        {
            // Returns a fixed text without talking to the device, so this call cannot fail on a
            // lost connection.
            string result = "Synerex Alnolor";
            return Task.FromResult(result);
        }

        public virtual Task<string> GetModelNameAsync(CancellationToken cancellationToken)
        {
            // I11 answers with a single string field; an empty string is possible and
            // IsApprovedModel handles that case.
            var command = new SingleStringReadCommand(SicsClient, "I11");
            return command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Gets the serial number of the device.
        /// Might throw e.g. a Connector exception.
        /// </summary>
        public virtual Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            // GetBalanceModeAsync and IsManualSwitchingToServiceModeRequired call this before
            // anything else, so an exception from the reader (for example a connector error)
            // surfaces there before any mode command is sent.
            return _i14Reader.GetSerialNumberAsync(SicsClient, cancellationToken);
        }

        public async Task<UserInteraction> GetInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            // A confirmation is offered only on connecting while the balance is in service mode.
            // Otherwise null means there is nothing to ask.
            if ((trigger == InteractionTrigger.Connected) &&
                    (await GetBalanceModeAsync(cancellationToken) == BalanceMode.ServiceMode))
            {
                // The text comes from localized resources. ExecuteInteractionAsync ignores the
                // content of the interaction and performs the switch back to normal mode
                // unconditionally.
                var interaction = new UserConfirmation();
                interaction.Message = PRIRONOR.Lars3.Balance.Properties.Text.WantExitServiceMode;
                return interaction;
            }

            return null;
        }

        public Task<UserInteraction> GetExitServiceModeInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            // Same confirmation as GetInteractionAsync but without reading the mode first; the
            // trigger argument is not used.
            var interaction = new UserConfirmation();
            interaction.Message = PRIRONOR.Lars3.Balance.Properties.Text.WantExitServiceMode;
            return Task.FromResult((UserInteraction)interaction);
        }

        public async Task ExecuteInteractionAsync(InteractionTrigger trigger, UserInteraction interaction, CancellationToken cancellationToken)
        {
            // The service command set is unlocked first and the mode switch is sent second. The
            // switch is started with waitForDeviceReady false, so this returns once XP0600 is
            // accepted or, after a connection loss, once the reconnect path in SetBalanceModeAsync
            // finishes.
            await ((ISicsProcessor)SicsClient).UnlockCommandSet(cancellationToken, CommandSet.Service);
            await SetBalanceModeAsync(BalanceMode.NormalMode, cancellationToken, false);
        }

        public virtual async Task<BalanceMode> GetBalanceModeAsync(CancellationToken cancellationToken)
        {
            // The serial number is read only for its side effects and the result is discarded; if
            // it throws, no DeviceStateInfoEvent is published for this call.
            await GetSerialNumberAsync(cancellationToken);

            BalanceMode balanceMode;
            try
            {
                // XP0600 is read as an integer. 0 maps to normal mode and any other value maps to
                // service mode, so 1 and also 2 both report ServiceMode.
                var swStandardSwitchingCommand = new SingleIntReadCommand(SicsClient, "XP0600");
                var SwStandardSwitching = await swStandardSwitchingCommand.ExecuteAsync(cancellationToken);
                if (SwStandardSwitching == 0)
                {
                    balanceMode = BalanceMode.NormalMode;
                }
                else
                {
                    balanceMode = BalanceMode.ServiceMode;
                }
            }
            catch (SyntaxErrorException)
            {
                // A balance that rejects XP0600 with a syntax error is treated as having no
                // service switch and therefore as being in normal mode.
                balanceMode = BalanceMode.NormalMode;
            }
            catch (Exception)
            {
                // Any other failure clears the published device state before rethrowing, so
                // listeners stop showing a mode that could not be confirmed.
                _eventNotifier.Publish<DeviceStateInfoEvent>(new DeviceStateInfoEvent
                { DeviceState = null });
                throw;
            }
            // Reached only on a successful read or on the syntax error fallback; the enum value is
            // mapped to a translation key and the localized text is published.
            _eventNotifier.Publish<DeviceStateInfoEvent>(new DeviceStateInfoEvent
            { DeviceState = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(balanceMode)) });
            return balanceMode;
        }

        /// <summary>
        /// Sends the mode switch and then optionally waits for the balance to deliver usable
        /// weights. A ConnectorException is taken to mean the balance dropped off while switching,
        /// and that case is handled by reconnecting for up to 180 seconds. Every failure path
        /// publishes a null device state before it rethrows.
        /// </summary>
        public virtual async Task SetBalanceModeAsync(BalanceMode mode, CancellationToken cancellationToken, bool waitForDeviceReady)
        {
            // Set by the reconnect loop as soon as the core reconnects; it is the only way that
            // loop ends early.
            bool balanceIsReady = false;

            try
            {
                // Argument 1 requests service mode and 0 requests normal mode, mirroring the 0 or
                // non-zero interpretation in GetBalanceModeAsync. The second name passed to
                // StatusCommand is kept as shown.
                SicsCommand switchESwitchingSetCommand = new StatusCommand(SicsClient, "XP0600", "I4");
                switchESwitchingSetCommand.AddArgument(mode == BalanceMode.ServiceMode ? 1 : 0);
                // The switch may take minutes, so the command waits up to 180000 ms (three
                // minutes) for its status reply instead of the default timeout.
                switchESwitchingSetCommand.TimeoutMs = 180000;
                await switchESwitchingSetCommand.ExecuteAsync(cancellationToken);

                // The requested mode is published as soon as the command is accepted, before any
                // readiness wait, so listeners may see the new mode while the balance is still
                // settling.
                _eventNotifier.Publish<DeviceStateInfoEvent>(new DeviceStateInfoEvent
                { DeviceState = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(mode)) });

                // Polls a weight every 200 ms until a sample is inside the weighing range and
                // stable. There is no iteration limit; apart from a reply, only the cancellation
                // token ends the loop early.
                if (waitForDeviceReady)
                {
                    IWeightSample sample;
                    do
                    {
                        await Task.Delay(200, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();

                        // A new WeightCommand is created for each poll, so every iteration sends a
                        // fresh weight request.
                        var weightCommand = new WeightCommand(SicsClient);
                        sample = await weightCommand.ReadWeight(cancellationToken);
                    } while (sample.LoadRange == LoadRange.OutsideOfWeighingRange || !sample.IsStable);
                }
            }
            catch (PRIRONOR.Lars3.Connector.ConnectorException) // The balance might not responding to the command due rebooting
            {
                // Reached when the switch command or a weight poll raised a ConnectorException.
                // The code reconnects through the core, then waits for an in-range weight, and
                // finally re-reads the mode.
                IWeightSample sample;
                // Deadline 180 seconds from now; for example, a loss detected at 10 s into a
                // session gives up after roughly 190 s.
                _startTime = DateTime.Now.AddSeconds(180);
                TimeSpan difference; 
                do
                {
                    // One attempt per second after a 1 s pause, so with fast failing connects
                    // there are about 180 attempts before the deadline passes.
                    await Task.Delay(1000, cancellationToken);
                    try
                    {
                        // Every connect failure is swallowed so the loop simply tries again; a
                        // success publishes the requested mode once more.
                        await _core.ConnectAsync(cancellationToken);
                        balanceIsReady = true;
                        _eventNotifier.Publish<DeviceStateInfoEvent>(new DeviceStateInfoEvent
                        { DeviceState = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(mode)) });
                    }
                    catch (Exception)
                    { }
                    // Remaining time to the deadline; the loop continues while this is zero or
                    // positive and no connect has succeeded.
                    difference = _startTime - DateTime.Now;
                } while (difference.TotalSeconds >= 0 && !balanceIsReady);
                // Deadline reached without a successful connect: the state is cleared and the
                // original ConnectorException caught above is rethrown.
                if (!balanceIsReady)
                {
                    _eventNotifier.Publish<DeviceStateInfoEvent>(new DeviceStateInfoEvent
                    { DeviceState = null });
                    throw;
                }

                // After a reconnect only an in-range sample is required, not a stable one as in
                // the normal path above; the loop again runs until a sample qualifies or the token
                // is cancelled.
                do
                {
                    await Task.Delay(200, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();

                    var weightCommand = new WeightCommand(SicsClient);
                    sample = await weightCommand.ReadWeight(cancellationToken);
                } while (sample.LoadRange == LoadRange.OutsideOfWeighingRange);
                // Confirms the mode actually reached after the reboot and publishes it, replacing
                // the requested mode published during reconnect. An exception thrown here leaves
                // this catch block directly; it does not pass through the generic handler below,
                // but GetBalanceModeAsync publishes a null state itself on failure.
                await GetBalanceModeAsync(cancellationToken);
            }
            catch (Exception)
            {
                // Any non-connector failure from the switch or the readiness wait clears the
                // published state before rethrowing, because the mode is then unknown.
                _eventNotifier.Publish<DeviceStateInfoEvent>(new DeviceStateInfoEvent
                { DeviceState = null }); // Publish that it's no longer on that mode
                throw;
            }
        }

        /// <summary>
        /// Gets the tare value.
        /// </summary>
        public async Task<Weighing.Weight> GetTareValueAsync(CancellationToken cancellationToken)
        {
            // TA is expected to return exactly three fields, and the second holds the tare number.
            // The unit field is ignored and a Weight is built from the number alone; for example a
            // second field of "12.345" gives Weight 12.345. NumberStyles.Any with the invariant
            // culture accepts a sign, exponent or a dot as decimal separator regardless of the
            // machine locale.
            SingleReadCommand<Weighing.Weight> command = new SingleReadCommand<Weighing.Weight>(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 3)
                    {
                        throw new ResponseParsingException();
                    }

                    return new Weighing.Weight(decimal.Parse(data[1], NumberStyles.Any, CultureInfo.InvariantCulture));
                },
                "TA");
            return await command.ExecuteAsync(cancellationToken);
        }

        public async Task<double> GetStabilityFromBlock97(CancellationToken cancellationToken)
        {
            // XP0197 must answer with four fields, otherwise ResponseParsingException is thrown
            // before any parsing happens.
            SingleReadCommand<double> command = new SingleReadCommand<double>(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    // The third of four fields is parsed with the invariant culture.
                    return double.Parse(data[2], NumberStyles.Any, CultureInfo.InvariantCulture);
                },
                "XP0197");
            return await command.ExecuteAsync(cancellationToken);
        }
        public async Task<Weighing.Weight> SetTareValueAsync(CancellationToken cancellationToken, Weighing.Weight tareWeight)
        {
            // The tare is formatted in kilograms whatever unit the Weight carries, so the value
            // sent is independent of the caller's unit.
            var tareValue = tareWeight.ToString(PRIRONOR.Lars3.Balance.Weighing.Unit.Kilogram, false, true);
            SingleReadCommand<Weighing.Weight> command = new SingleReadCommand<Weighing.Weight>(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 3)
                    {
                        throw new ResponseParsingException();
                    }

                    return new Weighing.Weight(decimal.Parse(data[1], NumberStyles.Any, CultureInfo.InvariantCulture));
                },
                "TA");
            // AddArgumentNoQuotes adds the text exactly as given, so the separating space is
            // supplied here. The balance answers in the same three-field TA form that
            // GetTareValueAsync parses, and the value it reports back is returned.
            command.AddArgumentNoQuotes(" " + tareValue);
            return await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Lets the balance beep.
        /// </summary>
        public async Task Beep(int variant, CancellationToken cancellationToken)
        {
            // M12 with the integer variant as its only argument; the value is passed through
            // without range checking here.
            var command = new StatusCommand(SicsClient, "M12");
            command.AddArgument(variant);
            await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Sets the Beep volume.
        /// </summary>
        public async Task SetBeepVolume(int volume, CancellationToken cancellationToken)
        {
            // M11 with an argument writes the volume; GetBeepVolume reads the same command without
            // arguments.
            var command = new StatusCommand(SicsClient, "M11");
            command.AddArgument(volume);
            await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Gets the Beep volume.
        /// </summary>
        public async Task<int> GetBeepVolume(CancellationToken cancellationToken)
        {
            // M11 without arguments is read back as a single integer.
            var command = new SingleIntReadCommand(SicsClient, "M11");
            return await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Clears the tare value.
        /// </summary>
        public async Task ClearTareAsync(CancellationToken cancellationToken)
        {
            // Clearing the tare may take time on the device, so up to 60000 ms are allowed for the
            // status reply.
            var command = new StatusCommand(SicsClient, "TAC");
            command.TimeoutMs = 60000;
            await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Tares the balance.
        /// </summary>
        public async Task TareAsync(CancellationToken cancellationToken)
        {
            // Sends T and waits up to 60 s; the returned weight sample is not inspected, so an
            // unstable tare result is not reported here, unlike TareAsyncWithException.
            var command = new WeightCommand(SicsClient, "T", "T");
            command.TimeoutMs = 60000;
            await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Tares the balance.
        /// </summary>
        public virtual async Task TareAsyncWithException(CancellationToken cancellationToken)
        {
            // Same T command as TareAsync but with 300000 ms (five minutes) allowed, because the
            // balance answers only once it can tare.
            var command = new WeightCommand(SicsClient, "T", "T");
            command.TimeoutMs = 300000;
            IWeightSample sample;
            try
            {
                // ReadWeight returns the sample reported with the tare reply; its stability flag
                // is checked below.
                sample = await command.ReadWeight(cancellationToken);
            }
            catch (ResponseParsingException)
            {
                // An unparsable reply is reported as OperationCanceledException, the same type
                // used for an unstable result, so callers handle one exception type for a tare
                // that did not complete.
                throw new OperationCanceledException();
            }

            // A tare reported as unstable counts as not done, even though a reply arrived.
            if (!sample.IsStable)
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Zeroes the balance.
        /// </summary>
        public async Task ZeroAsync(CancellationToken cancellationToken)
        {
            // In general it is a bad idea to overwrite the timeout for normal commands but we do it
            // in this rare case to a higher value because the balance does not respond if there is a load
            StatusCommand command = new StatusCommand(SicsClient, "Z");

            // Five minutes are allowed for the zero command to be answered.
            command.TimeoutMs = 300000;
            try
            {
                await command.ExecuteAsync(cancellationToken);
            }
            catch (CommandFailedException e)
            {
                // A failure carrying exactly one data field is converted into
                // OperationCanceledException with that field in the message, keeping the original
                // exception as inner exception; any other shape is rethrown unchanged.
                if (e.Response.Data.Count == 1)
                {
                    throw new OperationCanceledException("The device aborted processing with status " + e.Response.Data[0], e);
                }

                throw;
            }
        }

        /// <summary>
        /// Sets the balance to zero.
        /// </summary>
        public async Task SetBalanceToZeroAsync(CancellationToken cancellationToken)
        {
            // Measures how long the zero command ran before failing; the elapsed time decides
            // between the tare fallback and a timeout error.
            Stopwatch stopwatch = new Stopwatch();
            StatusCommand command = new StatusCommand(SicsClient, "Z");

            // Up to 300000 ms are allowed for the zero command itself.
            command.TimeoutMs = 300000;
            stopwatch.Start();
            try
            {
                await command.ExecuteAsync(cancellationToken);
            }
            catch (CommandFailedException e)
            {
                stopwatch.Stop();
                // Failures within 30 s fall back to a tare that must be stable, and a successful
                // fallback counts as success. For example, a failure after 2 s runs
                // TareAsyncWithException, while a failure after 45 s becomes TimeoutException when
                // exactly one status field is present and is rethrown otherwise. Exceptions other
                // than CommandFailedException bypass this logic entirely.
                if (stopwatch.ElapsedMilliseconds < 30000)
                {
                    await TareAsyncWithException(cancellationToken);
                    return;
                }
                else
                {
                    if (e.Response.Data.Count == 1)
                    {
                        throw new TimeoutException("The device aborted processing with status " + e.Response.Data[0], e);
                    }

                    throw;
                }
            }
            finally
            {
                // Stops the watch on the success path too; on the failure path it is already
                // stopped and a second Stop has no effect.
                stopwatch.Stop();
            }
        }

        public virtual async Task<bool> IsManualSwitchingToServiceModeRequired(CancellationToken cancellationToken)
        {
            // The serial read runs first and its exceptions propagate; only the unlock attempt
            // below is caught.
            await GetSerialNumberAsync(cancellationToken);
            try
            {
                // A successful unlock means the service set can be entered by command, so no
                // manual action is needed and false is returned.
                await ((ISicsProcessor)SicsClient).UnlockCommandSet(cancellationToken, CommandSet.Service);
                return false;
            }
            // No need to really handle this exception: When the manual unlocking fails,
            // then assume that the balance is in the service mode.
            catch (Exception) { }
            return true;
        }

        /// <summary>
        /// Asks the model decomposer whether the model name is approved, preferring the name
        /// reported by I11 and using the DSM device model name when the balance reports an empty
        /// string.
        /// </summary>
        public virtual async Task<bool> IsApprovedModel(CancellationToken cancellationToken)
        {
            // Read before the device query, so the core must already have a context with a DSM
            // device or this line throws.
            string DsmModel = _core.Context.DsmDevice.ModelName;
            string modelName = await GetModelNameAsync(cancellationToken);
            // Substitution happens only for an empty I11 reply; for example an I11 reply of ""
            // with a DSM name of "M1" checks "M1", while any non-empty I11 reply is used as it is.
            if (modelName == "" && DsmModel != "")
            {
                modelName = DsmModel;
            }
            return _modelDecomposer.IsApprovedModel(modelName);
        }

        public virtual Task<string> GetHardwareIdentification(CancellationToken cancellationToken)
        {
            // XM0007 is returned as a single string without interpretation.
            var command = new SingleStringReadCommand(SicsClient, "XM0007");
            return command.ExecuteAsync(cancellationToken);
        }

        public async Task<bool> HasDoorKeys(CancellationToken cancellationToken)
        {
            // XA1001 must reply with two fields. The result is true only when the second field
            // exactly equals one of the four listed codes (case-sensitive); any other value gives
            // false rather than an error.
            SingleReadCommand<bool> command = new SingleReadCommand<bool>(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }
                    return (data[1] == "PRT" || data[1] == "PSAT" || data[1] == "PRAT" || data[1] == "SRAT");
                },
                "XA1001");
            return await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Gets the weighing unit.
        /// </summary>
        public async Task<PRIRONOR.Lars3.Balance.Weighing.Unit> GetDefinitionUnitAsync(CancellationToken cancellationToken)
        {
            // XP0317 must reply with two fields. The second is parsed as an integer and mapped to
            // a Unit by Converter.UnitFromId; a non-numeric field surfaces as FormatException from
            // int.Parse rather than ResponseParsingException.
            var command = new SingleReadCommand<PRIRONOR.Lars3.Balance.Weighing.Unit>
            (SicsClient,
                 delegate (IReadOnlyList<string> data)
                 {
                     if (data.Count != 2)
                     {
                         throw new ResponseParsingException();
                     }

                     return Converter.UnitFromId(int.Parse(data[1]));
                 },
                 "XP0317");
            return await command.ExecuteAsync(cancellationToken);
        }

        public virtual async Task<PRIRONOR.Lars3.Balance.Weighing.Unit> GetDisplayUnitAsync(CancellationToken cancellationToken)
        {
            return await GetUnitAsync(1, cancellationToken);  // Display = 1
        }

        public virtual async Task<PRIRONOR.Lars3.Balance.Weighing.Unit> GetHostUnitAsync(CancellationToken cancellationToken)
        {
            return await GetUnitAsync(0, cancellationToken);  // Host = 0
        }

        /// <summary>
        /// M21 replies with one three-field line per unit slot. The second field says which slot
        /// the line describes (0 host, 1 display) and the third holds the unit id. The unit of the
        /// line matching the requested index is returned, and Gram when no line matches; if several
        /// lines match, the last one wins. Example: lines with slot fields "0" and "1" and unit ids
        /// 1 and 3, asked for index 1, return UnitFromId(3).
        /// </summary>
        public virtual async Task<PRIRONOR.Lars3.Balance.Weighing.Unit> GetUnitAsync(int index, CancellationToken cancellationToken)
        {
            PRIRONOR.Lars3.Balance.Weighing.Unit unit = PRIRONOR.Lars3.Balance.Weighing.Unit.Gram;
            ListReadCommand listReadCommand = new ListReadCommand(SicsClient,
               delegate (IReadOnlyList<string> data)
               {
                   if (data.Count != 3)
                   {
                       throw new ResponseParsingException();
                   }
                   // Only indices 0 and 1 can ever match, so any other index always returns the
                   // Gram default after the command completes.
                   if (index == 0 && data[1] == "0")
                   {
                       unit = Converter.UnitFromId(int.Parse(data[2]));
                   }
                   if (index == 1 && data[1] == "1")
                   {
                       unit = Converter.UnitFromId(int.Parse(data[2]));
                   }
               },
               "M21");
            await listReadCommand.ExecuteAsync(cancellationToken);
            return unit;
        }

        /// <summary>
        /// Gets the test weights
        /// </summary>
        public async Task<Weighing.Weight> GetTestWeightAsync(CancellationToken cancellationToken)
        {
            // If the command is not supported the balance will respond with command aborted when reading the weight
            try
            {
                var command = new SingleReadCommand<Weighing.Weight>
                   (SicsClient,
                    delegate (IReadOnlyList<string> data)
                    {
                        if (data.Count != 3)
                        {
                            throw new ResponseParsingException();
                        }

                        // Unlike GetTareValueAsync, this reply's third field is converted with
                        // ToUnit, so the returned Weight carries the unit the balance reported.
                        return new Weighing.Weight(decimal.Parse(data[1], NumberStyles.Any, CultureInfo.InvariantCulture), data[2].ToUnit());
                    },
                    "M20");
                return await command.ExecuteAsync(cancellationToken);
            }
            catch (Exception)
            {
                // Every failure, including parsing, connection errors and cancellation, returns
                // null, so callers must treat null as "no test weight available".
                return null;
            }
        }

        /// <summary>
        /// Gets the adjust weight
        /// </summary>
        public async Task<Weighing.Weight> GetAdjustmentWeightAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Same three-field number and unit layout as M20; M19 is queried instead.
                var command = new SingleReadCommand<Weighing.Weight>
               (SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 3)
                    {
                        throw new ResponseParsingException();
                    }

                    return new Weighing.Weight(decimal.Parse(data[1], NumberStyles.Any, CultureInfo.InvariantCulture), data[2].ToUnit());
                },
                "M19");
                return await command.ExecuteAsync(cancellationToken);
            }
            catch (Exception)
            {
                // As for the test weight, any exception, cancellation included, yields null
                // instead of propagating.
                return null;
            }
        }

        /// <summary>
        /// Gets the weight used for standard calibration
        /// </summary>
        public async Task<Weighing.Weight> GetStandardCalibrationWeightAsync(CancellationToken cancellationToken)
        {
            // XP0324 must reply with four fields; the third holds the weight, parsed with the
            // invariant culture and returned without a unit.
            SingleReadCommand<Weighing.Weight> command = new SingleReadCommand<Weighing.Weight>(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    return new Weighing.Weight(decimal.Parse(data[2], NumberStyles.Any, CultureInfo.InvariantCulture));
                },
                "XP0324");
            return await command.ExecuteAsync(cancellationToken);
        }

        public virtual async Task<Tuple<string, string>[]> GetSoftwareVersionListAsync(CancellationToken cancellationToken)
        {
            var versionList = new List<Tuple<string, string>>();

            // ListReadCommand calls the delegate once per reply line, so this collects one pair
            // per line in reply order. Each line needs four fields; the second is ignored and the
            // third and fourth become the pair. One malformed line makes the whole read throw and
            // nothing is returned.
            ListReadCommand command = new ListReadCommand(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    versionList.Add(new Tuple<string, string>(data[2], data[3]));
                },
                "XM0021");
            await command.ExecuteAsync(cancellationToken);
            return versionList.ToArray();
        }

        public virtual async Task<Tuple<string, string>[]> GetMinWeighNameAndTestParametersListAsync(CancellationToken cancellationToken)
        {
            var minWeighList = new List<Tuple<string, string>>();

            // Same line layout as the software version list: four fields, and the third and fourth
            // are kept as a pair. The method index in the second field is not recorded here;
            // GetMinWeighMethodsListAsync keys the same XM1004 lines by it.
            ListReadCommand command = new ListReadCommand(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    minWeighList.Add(new Tuple<string, string>(data[2], data[3]));
                },
                "XM1004");
            await command.ExecuteAsync(cancellationToken);
            return minWeighList.ToArray();
        }

        public virtual async Task<Tuple<string, string>[]> GetMinWeighSettingsListAsync(CancellationToken cancellationToken)
        {
            var minWeighList = new List<Tuple<string, string>>();

            // XM1005 lines have five fields; the third becomes the first item and the fourth and
            // fifth are joined with ", ". For example fourth "a" and fifth "b" give "a, b".
            ListReadCommand command = new ListReadCommand(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 5)
                    {
                        throw new ResponseParsingException();
                    }

                    minWeighList.Add(new Tuple<string, string>(data[2], data[3] + ", " + data[4]));
                },
                "XM1005");
            await command.ExecuteAsync(cancellationToken);
            return minWeighList.ToArray();
        }

        public virtual async Task<Dictionary<int, Tuple<string, string>>> GetMinWeighMethodsListAsync(CancellationToken cancellationToken)
        {
            var minWeighList = new Dictionary<int, Tuple<string, string>>();

            // Builds a map from the method index in the second field to the name pair in the third
            // and fourth fields. A non-numeric index aborts the read. If an index repeats, the
            // first line for it is kept and later ones are ignored.
            ListReadCommand command = new ListReadCommand(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    if (!Int32.TryParse(data[1], out int index))
                    {
                        throw new ResponseParsingException();
                    }

                    if (!minWeighList.ContainsKey(index))
                    {
                        minWeighList.Add(index, new Tuple<string, string>(data[2], data[3]));
                    }
                },
                "XM1004");
            await command.ExecuteAsync(cancellationToken);
            return minWeighList;
        }

        /// <summary>
        /// Sends XM1004 with the requested method index and expects every reply line to carry that
        /// same index; a line for another index makes the whole call throw. The last matching line
        /// wins, and null is returned when the balance sends no lines.
        /// </summary>
        public virtual async Task<Tuple<string, string>> GetMinWeighMethodAsync(int methodIndex, CancellationToken cancellationToken)
        {
            Tuple<string, string> minWeigh = null;

            ListReadCommand command = new ListReadCommand(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    if (!Int32.TryParse(data[1], out int tempMethodIndex) || tempMethodIndex != methodIndex)
                    {
                        throw new ResponseParsingException();
                    }

                     minWeigh = new Tuple<string, string>(data[2], data[3]);
                },
                "XM1004");
            command.AddArgument(methodIndex);
            await command.ExecuteAsync(cancellationToken);

            return minWeigh;
        }

        public virtual async Task<Dictionary<int, Dictionary<int, Tuple<string, string>>>> GetMinWeighLimitsListAsync(CancellationToken cancellationToken)
        {
            // Builds a two-level map from XM1005: method index (second field), then range index
            // (third field), then the two trailing fields as raw strings. The inner dictionary for
            // a method is created on its first line. Duplicate range indices within one method
            // keep the first value.
            var minWeighList = new Dictionary<int, Dictionary<int, Tuple<string, string>>>();

            ListReadCommand command = new ListReadCommand(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 5)
                    {
                        throw new ResponseParsingException();
                    }

                    int methodIndex;
                    if (!Int32.TryParse(data[1], out methodIndex))
                    {
                        throw new ResponseParsingException();
                    }

                    if (!minWeighList.ContainsKey(methodIndex))
                    {
                        minWeighList.Add(methodIndex, new Dictionary<int, Tuple<string, string>>());
                    }

                    var rangeList = minWeighList[methodIndex];

                    int index;
                    if (!Int32.TryParse(data[2], out index))
                    {
                        throw new ResponseParsingException();
                    }

                    if (!rangeList.ContainsKey(index))
                    {
                        rangeList.Add(index, new Tuple<string, string>(data[3], data[4]));
                    }
                },
                "XM1005");
            await command.ExecuteAsync(cancellationToken);
            return minWeighList;
        }

        /// <summary>
        /// Filtered form of the limits list: XM1005 is sent with the method index, each line must
        /// repeat that index, and the result is keyed only by the range index. Duplicate range
        /// indices keep the first line.
        /// </summary>
        public virtual async Task<Dictionary<int, Tuple<string, string>>> GetMinWeighLimitsAsync(int methodIndex, CancellationToken cancellationToken)
        {
            var minWeighLimits = new Dictionary<int, Tuple<string, string>>();

            ListReadCommand command = new ListReadCommand(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 5)
                    {
                        throw new ResponseParsingException();
                    }

                    int tempMethodIndex;
                    if (!Int32.TryParse(data[1], out tempMethodIndex) || tempMethodIndex != methodIndex)
                    {
                        throw new ResponseParsingException();
                    }

                    int index;
                    if (!Int32.TryParse(data[2], out index))
                    {
                        throw new ResponseParsingException();
                    }

                    if (!minWeighLimits.ContainsKey(index))
                    {
                        minWeighLimits.Add(index, new Tuple<string, string>(data[3], data[4]));
                    }
                },
                "XM1005");
            command.AddArgument(methodIndex);
            await command.ExecuteAsync(cancellationToken);
            return minWeighLimits;
        }

        public virtual async Task<Dictionary<int, WeighingSetting>> GetMinWeighWeighingParametersListAsync(CancellationToken cancellationToken)
        {
            // Builds one WeighingSetting per method index from XM1006 lines. Each line sets a
            // single property chosen by the sub-index in the third field: 0 weighing mode, 1
            // environment, 2 value release, 3 auto zero. This is the same order that
            // SaveMinWeighWeighingParametersAsync writes. Example: a line with fields 2, 2 and 3
            // after the first sets method 2's ValueRelease to WeighingValueReleaseFromId(3).
            var minWeighWeighingParameters = new Dictionary<int, WeighingSetting>();

            ListReadCommand command = new ListReadCommand(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    int methodIndex;
                    if (!Int32.TryParse(data[1], out methodIndex))
                    {
                        throw new ResponseParsingException();
                    }

                    if (!minWeighWeighingParameters.ContainsKey(methodIndex))
                    {
                        minWeighWeighingParameters.Add(methodIndex, new WeighingSetting());
                    }

                    int index;
                    if (!Int32.TryParse(data[2], out index))
                    {
                        throw new ResponseParsingException();
                    }

                    int arg;
                    if (!Int32.TryParse(data[3], out arg))
                    {
                        throw new ResponseParsingException();
                    }

                    // Any converter failure for an unknown id, and the default branch for an
                    // unknown sub-index, both end as ResponseParsingException, so the caller sees
                    // one error type for bad setting data.
                    try
                    {
                        switch (index)
                        {
                            case 0:
                                minWeighWeighingParameters[methodIndex].WeighingMode = Converter.WeighingModeFromId(arg);
                                break;
                            case 1:
                                minWeighWeighingParameters[methodIndex].EnvironmentMode = Converter.EnvironmentalConditionFromId(arg);
                                break;
                            case 2:
                                minWeighWeighingParameters[methodIndex].ValueRelease = Converter.WeighingValueReleaseFromId(arg);
                                break;
                            case 3:
                                minWeighWeighingParameters[methodIndex].AutoZero = Converter.AutoZeroStateFromId(arg);
                                break;
                            default:
                                throw new ResponseParsingException();
                        }
                    }
                    catch (Exception)
                    {
                        throw new ResponseParsingException();
                    }
                },
                "XM1006");
            await command.ExecuteAsync(cancellationToken);
            return minWeighWeighingParameters;
        }

        /// <summary>
        /// Per-method form of the weighing parameter read: the method index is sent as argument,
        /// every reply line must repeat it, and the sub-index decides which property of the single
        /// returned setting is filled. Properties not mentioned in the reply keep their default
        /// values.
        /// </summary>
        public virtual async Task<WeighingSetting> GetMinWeighWeighingParametersAsync(int methodIndex,
            CancellationToken cancellationToken)
        {
            var minWeighWeighingParameters = new WeighingSetting();

            ListReadCommand command = new ListReadCommand(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    int tempMethodIndex;
                    if (!Int32.TryParse(data[1], out tempMethodIndex) || tempMethodIndex != methodIndex)
                    {
                        throw new ResponseParsingException();
                    }

                    int index;
                    if (!Int32.TryParse(data[2], out index))
                    {
                        throw new ResponseParsingException();
                    }

                    int arg;
                    if (!Int32.TryParse(data[3], out arg))
                    {
                        throw new ResponseParsingException();
                    }

                    try
                    {
                        switch (index)
                        {
                            case 0:
                                minWeighWeighingParameters.WeighingMode = Converter.WeighingModeFromId(arg);
                                break;
                            case 1:
                                minWeighWeighingParameters.EnvironmentMode = Converter.EnvironmentalConditionFromId(arg);
                                break;
                            case 2:
                                minWeighWeighingParameters.ValueRelease = Converter.WeighingValueReleaseFromId(arg);
                                break;
                            case 3:
                                minWeighWeighingParameters.AutoZero = Converter.AutoZeroStateFromId(arg);
                                break;
                            default:
                                throw new ResponseParsingException();
                        }
                    }
                    catch (Exception)
                    {
                        throw new ResponseParsingException();
                    }
                },
                "XM1006");
            command.AddArgument(methodIndex);
            await command.ExecuteAsync(cancellationToken);
            return minWeighWeighingParameters;
        }

        public virtual async Task<DateTime> GetMinWeighNextTestDateAsync(CancellationToken cancellationToken)
        {
            // XM1007 replies with four fields, read as day (second), month (third) and year
            // (fourth); this is the same day month year order that SaveDueDateAsync writes.
            // Non-numeric fields throw FormatException, and an impossible date throws
            // ArgumentOutOfRangeException from the DateTime constructor.
            var command = new SingleReadCommand<DateTime>(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    return new DateTime(int.Parse(data[3]), int.Parse(data[2]), int.Parse(data[1]));
                },
                "XM1007");
            return await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Gets the supported languages.
        /// </summary>
        public async Task<IEnumerable<Language>> GetSupportedLanguagesAsync(CancellationToken cancellationToken)
        {
            // Returns the same list instance on every later call, so callers share it.
            if (_supportedLanguages != null)
            {
                return _supportedLanguages;
            }

            var supportedLanguages = new List<Language>();

            ListReadCommand command = new ListReadCommand(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 3)
                    {
                        throw new ResponseParsingException();
                    }

                    // Each M14 line holds a numeric language id and a name; the id is parsed with
                    // int.Parse and a non-numeric id aborts the whole read, leaving the cache
                    // empty.
                    supportedLanguages.Add(new Language(int.Parse(data[1]), data[2]));
                },
                "M14");
            await command.ExecuteAsync(cancellationToken);

            // The cache is set only after the whole command succeeded, so a partial list is never
            // stored.
            _supportedLanguages = supportedLanguages;

            return _supportedLanguages;
        }

        /// <summary>
        /// Gets the factory language.
        /// </summary>
        public virtual async Task<Language> GetFactoryLanguageAsync(CancellationToken cancellationToken)
        {
            var command = new SingleIntReadCommand(SicsClient, "XU1000");
            var id = await command.ExecuteAsync(cancellationToken);

            // Matches the XU1000 id against the cached supported list; Single throws
            // InvalidOperationException when the id is missing from the list or occurs more than
            // once.
            return (await GetSupportedLanguagesAsync(cancellationToken)).Single(l => l.Id == id);
        }

        /// <summary>
        /// Sets the factory language.
        /// </summary>
        public virtual Task SetFactoryLanguageAsync(Language language, CancellationToken cancellationToken)
        {
            var command = new StatusCommand(SicsClient, "XU1000");
            // Only the language id is sent; the name in the Language object plays no part.
            command.AddArgument(language.Id);
            return command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Gets the quality code.
        /// </summary>
        public Task<UInt32> GetQualityCodeAsync(CancellationToken cancellationToken)
        {
            // XP0336 is read as an unsigned 32-bit value.
            var command = new SingleUIntReadCommand(SicsClient, "XP0336");
            return command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Restarts the balance.
        /// </summary>
        public async Task RestartAsync(CancellationToken cancellationToken, bool throwException = false)
        {
            try
            {
                // XP0400 restarts the balance; the command object is a dedicated type rather than
                // a plain status command.
                var command = new Xp0400Command(SicsClient);
                await command.ExecuteAsync(cancellationToken);
            }
            catch (ConnectorException)
            {
                // A ConnectorException is swallowed unless throwException is true; all other
                // exceptions always propagate.
                if (throwException)
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// Gets the Cell id.
        /// </summary>
        public virtual Task<string> GetCellIdAsync(CancellationToken cancellationToken)
        {
            // XP0361 is returned as one string.
            var command = new SingleStringReadCommand(SicsClient, "XP0361");
            return command.ExecuteAsync(cancellationToken);
        }

        public Task<string> GetAnalogPcbacId(CancellationToken cancellationToken)
        {
            // XM2017 is returned as one string, without interpretation.
            var command = new SingleStringReadCommand(SicsClient, "XM2017");
            return command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Gets the inclination state.
        /// </summary>
        public virtual async Task<InclinationState> GetInclinationState(CancellationToken cancellationToken)
        {
            // I28 must reply with two fields, and the second must be exactly "0" (Level) or "1"
            // (Unlevel); any other value throws ResponseParsingException.
            SingleReadCommand<InclinationState> command = new SingleReadCommand<InclinationState>(SicsClient,
                    delegate (IReadOnlyList<string> data)
                    {
                        if (data.Count != 2)
                        {
                            throw new ResponseParsingException();
                        }
                        switch (data[1])
                        {
                            case "0":
                                return InclinationState.Level;
                            case "1":
                                return InclinationState.Unlevel;
                            default:
                                throw new ResponseParsingException();
                        }
                    },
                    "I28");
            return await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Gets the inclination status.
        /// </summary>
        public async Task<InclinometerStatus> GetInclinometerStatus(CancellationToken cancellationToken)
        {
            // Starts as OK and keeps that value when the reply is rejected with a command failure
            // or a syntax error, since both are caught below; other exceptions propagate.
            var status = InclinometerStatus.OK;
            try
            {
                var command = new ListReadCommand(SicsClient,

                        delegate (IReadOnlyList<string> data)
                        {
                            int parseIntResult;
                            // The second field of each XP2301 line is cast to InclinometerStatus,
                            // and a non-numeric field becomes status 0. The last line received
                            // determines the returned status.
                            status = int.TryParse(data[1], out parseIntResult) ? (InclinometerStatus)parseIntResult : 0;
                        },
                        "XP2301");
                // Up to 30 s are allowed for the XP2301 reply.
                command.TimeoutMs = 30000;
                await command.ExecuteAsync(cancellationToken);
            }
            catch (CommandFailedException ex)
            {
                if (ex.Response.Data[0] == "I")
                {
                }
            }
            catch (SyntaxErrorException)
            {
            }
            return status;
        }

        /// <summary>
        /// Sets the Inclination command in the connected balance
        /// </summary>        
        public async Task SetInclinometerCommand(InclinometerCommand operation, CancellationToken cancellationToken, int timeOutInMilliseconds = 0)
        {
            // A timeout of 0 means send the operation once and return without checking the
            // resulting status; command failures and syntax errors are ignored in this path.
            if (timeOutInMilliseconds == 0)
            {
                try
                {
                    var command = new StatusCommand(SicsClient, "XP2301");
                    command.TimeoutMs = 30000;
                    await command.AddArgument((int)operation).ExecuteAsync(cancellationToken);
                }
                catch (CommandFailedException ex)
                {
                    if (ex.Response.Data[0] == "I")
                    {
                    }
                }
                catch (SyntaxErrorException)
                {
                }
                return;
            }
            // With a non-zero timeout, the operation is resent every 200 ms until a reply reports
            // a status other than OK, or until the counted waiting exceeds the timeout.
            var status = InclinometerStatus.OK;
            int timerCounter = 0;
            do
            {
                try
                {
                    var command = new ListReadCommand(SicsClient,

                            delegate (IReadOnlyList<string> data)
                            {
                                int parseIntResult;
                                status = int.TryParse(data[1], out parseIntResult) ? (InclinometerStatus)parseIntResult : 0;
                            },
                            "XP2301");
                    command.TimeoutMs = 30000;
                    await command.AddArgument((int)operation).ExecuteAsync(cancellationToken);
                }
                catch (CommandFailedException ex)
                {
                    if (ex.Response.Data[0] == "I")
                    {
                    }
                }
                catch (SyntaxErrorException)
                {
                }
                // The counter adds up only the 200 ms pauses, not the time spent on commands. With
                // a timeout of 1000 the operation is sent at counter values 0, 200, 400, 600, 800,
                // 1000 and 1200, and the check after the send at 1200 throws TimeoutException.
                if (timerCounter > timeOutInMilliseconds)
                {
                    throw new TimeoutException();
                }
                await Task.Delay(200, cancellationToken);
                // The status is tested only after this pause, so even a reply that ends the loop
                // is followed by one 200 ms delay.
                timerCounter += 200;
            } while (status == InclinometerStatus.OK);
        }

        /// <summary>
        /// Collects the mode, inclination and four weighing settings in sequence; any failure
        /// propagates except a rejected M23, which only sets Readability to None. Reading the mode
        /// also publishes the device state event, and the third condition argument is passed as
        /// null.
        /// </summary>
        public virtual async Task<IBalanceCondition> GetBalanceCondition(CancellationToken cancellationToken)
        {
            var balanceMode = await GetBalanceModeAsync(cancellationToken);
            var inclinationState = await GetInclinationState(cancellationToken);
            WeighingSetting weighingSetting = new WeighingSetting();

            // M03 reply "0" means auto zero off and "1" means on; any other value aborts the whole
            // condition read.
            var command03 = new SingleReadCommand<Weighing.AutoZero>
            (SicsClient,
               delegate (IReadOnlyList<string> data)
               {
                   if (data.Count != 2)
                   {
                       throw new ResponseParsingException();
                   }
                   switch (data[1])
                   {
                       case "0":
                           return Weighing.AutoZero.OFF;
                       case "1":
                           return Weighing.AutoZero.ON;
                       default:
                           throw new ResponseParsingException();
                   }
               },
                "M03");
            weighingSetting.AutoZero = await command03.ExecuteAsync(cancellationToken);

            // M29 values 0 to 4 map in order to Quick, Fast, Medium, Strict and VeryStrict; for
            // example "2" gives Medium.
            var command29 = new SingleReadCommand<Weighing.ValueRelease>
              (SicsClient,
                 delegate (IReadOnlyList<string> data)
                 {
                     if (data.Count != 2)
                     {
                         throw new ResponseParsingException();
                     }
                     switch (data[1])
                     {
                         case "0":
                             return Weighing.ValueRelease.Quick;
                         case "1":
                             return Weighing.ValueRelease.Fast;
                         case "2":
                             return Weighing.ValueRelease.Medium;
                         case "3":
                             return Weighing.ValueRelease.Strict;
                         case "4":
                             return Weighing.ValueRelease.VeryStrict;
                         default:
                             throw new ResponseParsingException();
                     }
                 },
                 "M29");
            weighingSetting.ValueRelease = await command29.ExecuteAsync(cancellationToken);

            // M02 values 0 to 4 map in order to NormalEnvironment, Vibrating, Windy, Unstable and
            // Stable.
            var command02 = new SingleReadCommand<Weighing.EnvironmentMode>
          (SicsClient,
             delegate (IReadOnlyList<string> data)
             {
                 if (data.Count != 2)
                 {
                     throw new ResponseParsingException();
                 }
                 switch (data[1])
                 {
                     case "0":
                         return Weighing.EnvironmentMode.NormalEnvironment;
                     case "1":
                         return Weighing.EnvironmentMode.Vibrating;
                     case "2":
                         return Weighing.EnvironmentMode.Windy;
                     case "3":
                         return Weighing.EnvironmentMode.Unstable;
                     case "4":
                         return Weighing.EnvironmentMode.Stable;
                     default:
                         throw new ResponseParsingException();
                 }
             },
             "M02");
            weighingSetting.EnvironmentMode = await command02.ExecuteAsync(cancellationToken);

            try
            {
                // M23 values 0 to 9 map in order to readability steps P1 up to P200; for example
                // "4" gives P10.
                var command23 = new SingleReadCommand<Weighing.Readability>
                (SicsClient,
                   delegate (IReadOnlyList<string> data)
                   {
                       if (data.Count != 2)
                       {
                           throw new ResponseParsingException();
                       }
                       switch (data[1])
                       {
                           case "0":
                               return Weighing.Readability.P1;
                           case "1":
                               return Weighing.Readability.P2;
                           case "2":
                               return Weighing.Readability.P3;
                           case "3":
                               return Weighing.Readability.P5;
                           case "4":
                               return Weighing.Readability.P10;
                           case "5":
                               return Weighing.Readability.P20;
                           case "6":
                               return Weighing.Readability.P30;
                           case "7":
                               return Weighing.Readability.P50;
                           case "8":
                               return Weighing.Readability.P100;
                           case "9":
                               return Weighing.Readability.P200;
                           default:
                               throw new ResponseParsingException();
                       }
                   },
                    "M23");
                weighingSetting.Readability = await command23.ExecuteAsync(cancellationToken);
            }
            catch (SyntaxErrorException)
            {
                // A balance that does not know M23 reports None instead of failing the whole
                // condition read.
                weighingSetting.Readability = Weighing.Readability.None;
            }

            return new BalanceCondition(balanceMode, inclinationState, null, weighingSetting);
        }

        public virtual async Task<IAdjustmentInfo> GetAdjustmentInfo(CancellationToken cancellationToken)
        {
            // Every property is read independently: first the classic XP02xx command with index 0,
            // then on failure the XP1804 block form with the matching block number. A property
            // whose reads all fail keeps its default value, so this method returns normally even
            // when the device answers nothing.
            AdjustmentInfo adjustmentInfo = new AdjustmentInfo();
            try
            {
                adjustmentInfo.Prescaler = await ReadAdjustmentState("XP0201", 0, cancellationToken);
            }
            catch (Exception)
            {
                try
                {
                    adjustmentInfo.Prescaler = await ReadAdjustmentStateXP1801("XP1804", 1, 0, cancellationToken);
                }
                catch (Exception)
                {
                }
            }

            try
            {
                adjustmentInfo.ProductionLinearization = await ReadAdjustmentState("XP0207", 0, cancellationToken);
            }
            catch (Exception)
            {
                try
                {
                    adjustmentInfo.ProductionLinearization = await ReadAdjustmentStateXP1801("XP1804", 7, 0, cancellationToken);
                }
                catch (Exception)
                {
                }
            }

            try
            {
                // Standard calibration is read only when the balance reports at least one built-in
                // weight; otherwise it is set to NotAvailable without talking to the device.
                if (await _builtInWeights.GetNumberOfWeights(cancellationToken) > 0) // only do when the balance has a StandardWeight 
                {
                    // The flag moves the XP1804 fallback out of the inner catch, so a failing
                    // fallback reaches the outer catch and leaves StandardCalibration at its
                    // default.
                    int readFailed = 0;
                    try
                    {
                        adjustmentInfo.StandardCalibration = await ReadAdjustmentState("XP0216", 0, cancellationToken);
                    }
                    catch (Exception)
                    {
                        readFailed = 1;
                    }
                    if (readFailed == 1)
                    {
                        adjustmentInfo.StandardCalibration = await ReadAdjustmentStateXP1801("XP1804", 16, 0, cancellationToken);
                    }
                }
                else
                {
                    adjustmentInfo.StandardCalibration = AdjustmentState.NotAvailable;
                }
            }
            catch (Exception)
            {
            }

            try
            {
                adjustmentInfo.ProductionCalibration = await ReadAdjustmentState("XP0208", 0, cancellationToken);
            }
            catch (Exception)
            {
                try
                {
                    adjustmentInfo.ProductionCalibration = await ReadAdjustmentStateXP1801("XP1804", 8, 0, cancellationToken);
                }
                catch (Exception)
                {
                }
            }

            try
            {
                adjustmentInfo.UserLinearization = await ReadAdjustmentState("XP0234", 0, cancellationToken);
            }
            catch (Exception)
            {
                try
                {
                    adjustmentInfo.UserLinearization = await ReadAdjustmentStateXP1801("XP1804", 34, 0, cancellationToken);
                }
                catch (Exception)
                {
                    try
                    {
                        adjustmentInfo.UserCalibration = await ReadAdjustmentStateXP1801("XP1804", 9, 0, cancellationToken);
                    }
                    catch (Exception)
                    {
                    }
                }
            }



            try
            {
                adjustmentInfo.UserCalibration = await ReadAdjustmentState("XP0209", 0, cancellationToken);
            }
            catch (Exception)
            {
                try
                {
                    adjustmentInfo.UserCalibration = await ReadAdjustmentStateXP1801("XP1804", 9, 0, cancellationToken);
                }
                catch (Exception)
                {
                }
            }

            try
            {
                // XP0244 with index 0 gives the load drift compensation state. When it reads
                // Active, four more XP0244 values are checked below.
                adjustmentInfo.LoadDriftCompensation = await ReadAdjustmentState("XP0244", 0, cancellationToken);
                if (adjustmentInfo.LoadDriftCompensation == AdjustmentState.Active)
                {
                    try
                    {
                        // Sub-values 1, 2, 3 and 13 are read as raw third fields through
                        // ProcessResponse. If each contains its listed text, the state is reported
                        // as NotActive even though index 0 said Active. Contains is a substring
                        // test, so for example "1.015" also matches "1.01". A failure in these
                        // extra reads keeps the Active state.
                        SingleReadCommand<string> command1 = new SingleReadCommand<string>(SicsClient, this.ProcessResponse, "XP0244");
                        command1.AddArgument(1);
                        string LdcMethod0 = await command1.ExecuteAsync(cancellationToken);
                        SingleReadCommand<string> command2 = new SingleReadCommand<string>(SicsClient, this.ProcessResponse, "XP0244");
                        command2.AddArgument(2);
                        string LdcMethod1 = await command2.ExecuteAsync(cancellationToken);
                        SingleReadCommand<string> command3 = new SingleReadCommand<string>(SicsClient, this.ProcessResponse, "XP0244");
                        command3.AddArgument(3);
                        string LdcMethod2 = await command3.ExecuteAsync(cancellationToken);
                        SingleReadCommand<string> command4 = new SingleReadCommand<string>(SicsClient, this.ProcessResponse, "XP0244");
                        command4.AddArgument(13);
                        string LdcMethod3 = await command4.ExecuteAsync(cancellationToken);
                        if (LdcMethod0.Contains("1.01") && LdcMethod1.Contains("5.00") && LdcMethod2.Contains("2.00") && LdcMethod3.Contains("9.19"))
                        {
                            adjustmentInfo.LoadDriftCompensation = AdjustmentState.NotActive;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            catch (SyntaxErrorException)
            {
                try
                {
                    // A syntax error on XP0244 switches to XP0255 with index 0 before anything
                    // else is tried.
                    adjustmentInfo.LoadDriftCompensation = await ReadAdjustmentState("XP0255", 0, cancellationToken);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                try
                {
                    // Any other XP0244 failure tries XP1804 block 44 and then block 55; if both
                    // fail, the state stays at its default.
                    adjustmentInfo.LoadDriftCompensation = await ReadAdjustmentStateXP1801("XP1804", 44, 0, cancellationToken);
                }
                catch (Exception)
                {
                    try
                    {
                        adjustmentInfo.LoadDriftCompensation = await ReadAdjustmentStateXP1801("XP1804", 55, 0, cancellationToken);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            try
            {
                // Power-up drift compensation comes from XP0239, falling back to XP1804 block 58.
                adjustmentInfo.PowerUpDriftCompensation = await ReadAdjustmentState("XP0239", 0, cancellationToken);
            }
            catch (Exception)
            {
                try
                {
                    adjustmentInfo.PowerUpDriftCompensation = await ReadAdjustmentStateXP1801("XP1804", 58, 0, cancellationToken);
                }
                catch (Exception)
                {
                }
            }

            return adjustmentInfo;
        }

        /// <summary>
        /// Reply parser for the XP0244 sub-value reads: it requires three fields and returns the
        /// third unchanged as text.
        /// </summary>
        private string ProcessResponse(IReadOnlyList<string> data)
        {
            if (data.Count != 3)
            {
                throw new ResponseParsingException();
            }

            try
            {
                return data[2];
            }
            catch (Exception e)
            {
                throw new ResponseParsingException("Response parsing failed", e);
            }
        }

        public async Task<IBalanceProductionInfo> GetProductionInfo(CancellationToken cancellationToken)
        {
            BalanceProductionInfo productionInfo = new BalanceProductionInfo();

            // XP0306 must reply with four fields, read as day, month and year in the second to
            // fourth fields, the same order as XM1007. Both this date and the XP0314 family text
            // must succeed, or the whole call throws.
            productionInfo.ProductionDate = await new SingleReadCommand<DateTime>(SicsClient,
                    delegate (IReadOnlyList<string> data)
                    {
                        if (data.Count != 4)
                        {
                            throw new ResponseParsingException();
                        }

                        return new DateTime(int.Parse(data[3]), int.Parse(data[2]), int.Parse(data[1]));
                    },
                    "XP0306").ExecuteAsync(cancellationToken);

            productionInfo.FamilyCluster = await new SingleStringReadCommand(SicsClient, "XP0314").ExecuteAsync(cancellationToken);

            return productionInfo;
        }

        /// <summary>
        /// Gets the load cell temperature value
        /// </summary>
        public virtual async Task<decimal> GetLoadCellTemperature(CancellationToken cancellationToken)
        {
            // XP0126 is tried first; any failure, including cancellation, switches to XP1801 with
            // arguments 26 and 0, whose own exceptions propagate.
            try
            {
                return await new SingleDecimalReadCommand(SicsClient, "XP0126").ExecuteAsync(cancellationToken);
            }
            catch (Exception)
            {
                // This reader takes its value from a different reply position than
                // SingleDecimalReadCommand, because the XP1801 reply layout differs from XP0126.
                var command = new SingleDecimalReadCommandSecondValue(SicsClient, "XP1801");
                command.AddArgument(26).AddArgument(0);
                return await command.ExecuteAsync(cancellationToken);
            }
        }

        #region XP0959

        public async Task<IList<Readability>> GetReadabilities(CancellationToken cancellationToken)
        {
            var command = new SingleIntReadCommand(SicsClient, "XP0959");
            // The single integer from XP0959 is converted into a list of readability steps by
            // Readabilities.GetReadabilities.
            return Readabilities.GetReadabilities(await command.ExecuteAsync(cancellationToken));
        }

        /// <summary>
        /// Shared parser for the classic adjustment state commands: the index is sent as argument,
        /// the reply must have three fields, and the third must be "0" (Active) or "1" (NotActive);
        /// anything else throws ResponseParsingException.
        /// </summary>
        private Task<AdjustmentState> ReadAdjustmentState(string commandId, int index,
            CancellationToken cancellationToken)
        {
            var command = new SingleReadCommand<AdjustmentState>(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 3)
                    {
                        throw new ResponseParsingException();
                    }

                    switch (data[2])
                    {
                        case "0":
                            return AdjustmentState.Active;
                        case "1":
                            return AdjustmentState.NotActive;
                        default:
                            throw new ResponseParsingException();
                    }
                },
                commandId);
            command.AddArgument(index);
            return command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Gets the maximum balance capacity.
        /// </summary>
        public async Task<decimal> GetBalanceMaxCapacityAsync(CancellationToken cancellationToken)
        {
            // I2 must reply with two fields. The second is split on single spaces, the token
            // before the last is parsed as the capacity, and the last token is left for the unit.
            // For example "A 220.0 g" gives 220.0. Runs of spaces produce empty tokens, which
            // shifts these positions.
            var command = new SingleReadCommand<decimal>(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }
                    var values = data[1].Split(' ');
                    if (decimal.TryParse(values[values.Length - 2],
                        NumberStyles.Any, CultureInfo.InvariantCulture, out var maxCapacity))
                    {
                        return maxCapacity;
                    }
                    else
                    {
                        throw new ResponseParsingException();
                    }
                },
                "I2", new[] { "I2" })
            {
                // Up to 30 s are allowed for the I2 reply.
                TimeoutMs = 30000
            };

            try
            {
                return await command.ExecuteAsync(cancellationToken);
            }
            catch (Exception)
            {
                // A failed capacity read clears the published device state before rethrowing, as
                // in GetBalanceModeAsync.
                _eventNotifier.Publish<DeviceStateInfoEvent>(new DeviceStateInfoEvent
                { DeviceState = null });
                throw;
            }
        }

        //Gets the maximum balance capacity and the weighing unit
        public async Task<KeyValuePair<string, decimal>> GetBalanceMaxCapacityAndWeightUnitAsync(CancellationToken cancellationToken)
        {
            // Same I2 parsing as GetBalanceMaxCapacityAsync, but the last token is returned as the
            // key: "A 220.0 g" gives the pair ("g", 220.0).
            var command = new SingleReadCommand<KeyValuePair<string, decimal>>(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }
                    decimal maxCapacity;
                    var values = data[1].Split(' ');
                    if (decimal.TryParse(values[values.Length - 2],
                        NumberStyles.Any, CultureInfo.InvariantCulture, out maxCapacity))
                    {
                        return new KeyValuePair<string, decimal>(values[values.Length - 1], maxCapacity);
                    }
                    else
                    {
                        throw new ResponseParsingException();
                    }
                },
                "I2", new[] { "I2" })
            {
                TimeoutMs = 30000
            };

            try
            {
                return await command.ExecuteAsync(cancellationToken);
            }
            catch (Exception)
            {
                _eventNotifier.Publish<DeviceStateInfoEvent>(new DeviceStateInfoEvent
                { DeviceState = null });
                throw;
            }
        }

        public async Task SwitchBalanceOnAsync(CancellationToken cancellationToken)
        {
            // PWR with argument 1 switches the balance on; only 5 s are allowed for the reply.
            var command = new StatusCommand(SicsClient, "PWR");
            command.TimeoutMs = 5000;
            await command.AddArgument(1).ExecuteAsync(cancellationToken);
        }

        public virtual async Task<IList<WeighingMode>> GetWeighingModesAsync(CancellationToken cancellationToken)
        {
            // The single integer from XM0010 is converted into the list of supported weighing
            // modes by WeighingModes.GetWeighingModes.
            var command = new SingleIntReadCommand(SicsClient, "XM0010");
            return PRIRONOR.Lars3.Balance.WeighingModes.GetWeighingModes(await command.ExecuteAsync(cancellationToken));
        }

        public virtual async Task<IList<EnvironmentMode>> GetEnvironmentModesAsync(CancellationToken cancellationToken)
        {
            // XM0011 is read and converted the same way into environment modes.
            var command = new SingleIntReadCommand(SicsClient, "XM0011");
            return PRIRONOR.Lars3.Balance.EnvironmentModes.GetEnvironmentModes(await command.ExecuteAsync(cancellationToken));
        }

        public virtual async Task<IList<ValueRelease>> GetValueReleasesAsync(CancellationToken cancellationToken)
        {
            // XM0012 is read and converted the same way into value release options.
            var command = new SingleIntReadCommand(SicsClient, "XM0012");
            return PRIRONOR.Lars3.Balance.ValueReleases.GetValueReleases(await command.ExecuteAsync(cancellationToken));
        }

        public async Task<IList<WeighingMode>> GetWeighingModesOldAsync(CancellationToken cancellationToken)
        {
            // Non-virtual variant that reads the supported weighing modes from XP0348 and converts
            // them with the same helper as the XM0010 form.
            var command = new SingleIntReadCommand(SicsClient, "XP0348");
            return PRIRONOR.Lars3.Balance.WeighingModes.GetWeighingModes(await command.ExecuteAsync(cancellationToken));
        }

        public async Task<IList<EnvironmentMode>> GetEnvironmentModesOldAsync(CancellationToken cancellationToken)
        {
            // Reads XP0371 and converts it with the same helper as the XM0011 form.
            var command = new SingleIntReadCommand(SicsClient, "XP0371");
            return PRIRONOR.Lars3.Balance.EnvironmentModes.GetEnvironmentModes(await command.ExecuteAsync(cancellationToken));
        }

        public async Task<IList<ValueRelease>> GetValueReleasesOldAsync(CancellationToken cancellationToken)
        {
            // Reads XP0372 and converts it with the same helper as the XM0012 form.
            var command = new SingleIntReadCommand(SicsClient, "XP0372");
            return PRIRONOR.Lars3.Balance.ValueReleases.GetValueReleases(await command.ExecuteAsync(cancellationToken));
        }

        public virtual async Task SaveMinWeighParametersAsync(int methodIndex, string methodName, string testParameters, CancellationToken cancellationToken)
        {
            // Writes one XM1004 entry: method index, name and test parameters, in the same
            // positions that the XM1004 readers take from the reply lines.
            var command = new StatusCommand(SicsClient, "XM1004");
            command.AddArgument(methodIndex);
            command.AddArgument(methodName);
            command.AddArgument(testParameters);

            await command.ExecuteAsync(cancellationToken);
        }

        public virtual async Task SaveMinWeighSettingsAsync(int methodIndex, int rangeIndex, decimal tareValue, decimal smallestNetWeight, CancellationToken cancellationToken)
        {
            // Writes one XM1005 entry addressed by method and range index, followed by the tare
            // and smallest net weight values.
            var command = new StatusCommand(SicsClient, "XM1005");
            command.AddArgument(methodIndex);
            command.AddArgument(rangeIndex);
            command.AddArgument(tareValue);
            command.AddArgument(smallestNetWeight);

            await command.ExecuteAsync(cancellationToken);
        }
        public virtual async Task SaveDueDateAsync(DateTime dueDateTime, CancellationToken cancellationToken)
        {
            var command = new StatusCommand(SicsClient, "XM1007");
            // The leading space separates the unquoted text from the command name; the date is
            // written as day, month, year, which matches the order GetMinWeighNextTestDateAsync
            // reads back.
            command.AddArgumentNoQuotes(dueDateTime.ToString(" dd MM yyyy"));

            await command.ExecuteAsync(cancellationToken);
        }

        public virtual async Task SaveMinWeighWeighingParametersAsync(int methodIndex, WeighingSetting weighingSettings, CancellationToken cancellationToken)
        {
            // The four settings are written as four separate XM1006 commands with sub-indices 0 to
            // 3, the same mapping the readers use. If one write fails, the later ones are not sent
            // and the earlier ones stay written.
            var command = new StatusCommand(SicsClient, "XM1006");
            command.AddArgument(methodIndex);
            command.AddArgument(0);
            command.AddArgument(Converter.IdFromWeighingMode(weighingSettings.WeighingMode));

            await command.ExecuteAsync(cancellationToken);
            command = new StatusCommand(SicsClient, "XM1006");
            command.AddArgument(methodIndex);
            command.AddArgument(1);
            command.AddArgument(Converter.IdFromEnvironmentalCondition(weighingSettings.EnvironmentMode));

            await command.ExecuteAsync(cancellationToken);
            command = new StatusCommand(SicsClient, "XM1006");
            command.AddArgument(methodIndex);
            command.AddArgument(2);
            command.AddArgument(Converter.IdFromWeighingValueRelease(weighingSettings.ValueRelease));

            await command.ExecuteAsync(cancellationToken);
            command = new StatusCommand(SicsClient, "XM1006");
            command.AddArgument(methodIndex);
            command.AddArgument(3);
            command.AddArgument(Converter.IdFromAutoZeroState(weighingSettings.AutoZero));

            await command.ExecuteAsync(cancellationToken);
        }
        public Task SetServiceMenuLockAsync(ServiceMenuLock serviceMenuLock, CancellationToken cancellationToken)
        {
            var command = new StatusCommand(SicsClient, "XP0366");
            // 1 locks the service menu and 0 unlocks it, matching the read below.
            command.AddArgument(serviceMenuLock == ServiceMenuLock.Locked ? 1 : 0);

            return command.ExecuteAsync(cancellationToken);
        }

        public async Task<ServiceMenuLock> GetServiceMenuLockAsync(CancellationToken cancellationToken)
        {
            var command = new SingleIntReadCommand(SicsClient, "XP0366");
            var value = await command.ExecuteAsync(cancellationToken);

            // Only the value 1 is reported as Locked; 0 and any other value count as Unlocked.
            return value == 1 ? ServiceMenuLock.Locked : ServiceMenuLock.Unlocked;
        }

        public List<List<string>> GetAllI14Entries()
        {
            // Returns whatever the I14 reader has collected; no command is sent here.
            return _i14Reader.GetAllI14Entries();
        }

        public virtual async Task RestartSoftwareAsync(CancellationToken cancellationToken)
        {
            var command = new StatusCommand(SicsClient, "XM0014", "I4");
            // Up to 20 s are allowed for the restart command's status reply.
            command.TimeoutMs = 20000;
            await command.ExecuteAsync(cancellationToken);
            // Fixed 5 s pause after the restart is acknowledged, so the method returns only after
            // that wait.
            await Task.Delay(5000, cancellationToken);
        }

        public virtual async Task SetMinWeighMethod(int methodNumber, CancellationToken cancellationToken)
        {
            // M34 with the method number selects the active minimum weighing method.
            var command = new StatusCommand(SicsClient, "M34");
            command.AddArgument(methodNumber);

            await command.ExecuteAsync(cancellationToken);
        }

        public async Task<string> GetLoadCellMaterialNumberAsync(CancellationToken cancellationToken)
        {
            // XP0393 is returned as a single string.
            var command = new SingleStringReadCommand(SicsClient, "XP0393");
            return await command.ExecuteAsync(cancellationToken);
        }

        public virtual async Task<Readability> GetReadability(CancellationToken cancellationToken)
        {
            // Same M23 mapping as in GetBalanceCondition, but here a syntax error is not caught
            // and propagates to the caller.
            var command = new SingleReadCommand<Weighing.Readability>
            (SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }
                    switch (data[1])
                    {
                        case "0":
                            return Readability.P1;
                        case "1":
                            return Readability.P2;
                        case "2":
                            return Readability.P3;
                        case "3":
                            return Readability.P5;
                        case "4":
                            return Readability.P10;
                        case "5":
                            return Readability.P20;
                        case "6":
                            return Readability.P30;
                        case "7":
                            return Readability.P50;
                        case "8":
                            return Readability.P100;
                        case "9":
                            return Readability.P200;
                        default:
                            throw new ResponseParsingException();
                    }
                },
                "M23");
            return (await command.ExecuteAsync(cancellationToken));
        }

        public async Task<List<int>> GetCorruptEaromPages(CancellationToken cancellationToken)
        {
            // XP0700 must reply with three fields, and both the second and third must be integers;
            // they are returned in that order as a two-element list. Only 3 s are allowed for the
            // reply.
            var command = new SingleReadCommand<List<int>>(SicsClient,
             delegate (IReadOnlyList<string> data)
             {
                 List<int> returnValue = new List<int>();
                 if (data.Count != 3)
                 {
                     throw new ResponseParsingException();
                 }
                 if (!Int32.TryParse(data[1], out int firstValue))
                 {
                     throw new ResponseParsingException();
                 }
                 returnValue.Add(firstValue);
                 if (!Int32.TryParse(data[2], out int secondValue))
                 {
                     throw new ResponseParsingException();
                 }
                 returnValue.Add(secondValue);
                 return returnValue;
             },
             "XP0700", new[] { "XP0700" }) { TimeoutMs = 3000 };
            return await command.ExecuteAsync(cancellationToken);
        }

        public async Task FormatCorruptEaromPages(List<int> pageValues, CancellationToken cancellationToken)
        {
            var command = new StatusCommand(SicsClient, "XP0700", "I4");
            var firstValue = 0;

            // With exactly two values, the first is sent unchanged when the lowest bit of the
            // second is set, and with its lowest bit cleared otherwise. For example [7, 2] sends 6
            // and [7, 3] sends 7. Any other list length sends 0, and the second value is never
            // sent.
            if (pageValues.Count == 2)
            {
                if ((pageValues[1] & 1) != 0)
                {
                    firstValue = pageValues[0];
                }
                else
                {
                    firstValue = pageValues[0] & ~0x1;
                }
            }

            command.AddArgument(firstValue);

            await command.ExecuteAsync(cancellationToken);
        }


        /// <summary>
        /// Gets the service reminder setting.
        /// </summary>
        public async Task<int> GetServiceReminder(CancellationToken cancellationToken)
        {
            // XM1022 is read as one integer and returned as is.
            var command = new SingleIntReadCommand(SicsClient, "XM1022");
            return await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Sets the service reminder setting.
        /// </summary>
        public async Task SetServiceReminder(int enable, CancellationToken cancellationToken)
        {
            // The integer is written to XM1022 without range checking here.
            var command = new StatusCommand(SicsClient, "XM1022");
            command.AddArgument(enable);
            await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Gets the service interval.
        /// </summary>
        public async Task<int> GetServiceInterval(CancellationToken cancellationToken)
        {
            // XM1030 is read as one integer and returned as is.
            var command = new SingleIntReadCommand(SicsClient, "XM1030");
            return await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Sets the service interval.
        /// </summary>
        public async Task SetServiceInterval(int interval, CancellationToken cancellationToken)
        {
            // The interval is written to XM1030 unchanged.
            var command = new StatusCommand(SicsClient, "XM1030");
            command.AddArgument(interval);
            await command.ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Sends XM1110 with the profile index. The reply line must have nine fields, and the third
        /// to ninth become the tuple in order: name, active flag, weighing mode, environment, value
        /// release, auto zero and readability. Null is returned when no line arrives, and the last
        /// line wins if several do.
        /// </summary>
        private async Task<Tuple<string, string, string, string, string, string, string>> GetWeighingProfileEntry(int index, CancellationToken cancellationToken)
        {
            Tuple<string, string, string, string, string, string, string> returnValue = null;
            ListReadCommand command = new ListReadCommand(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 9)
                    {
                        throw new ResponseParsingException();
                    }

                    returnValue = new Tuple<string, string, string, string, string, string, string>(data[2], data[3], data[4], data[5], data[6], data[7], data[8]);
                },
                "XM1110");
            await command.AddArgument(index).ExecuteAsync(cancellationToken);
            return returnValue;
        }

        /// <summary>
        /// Sets the weighing profiles.
        /// </summary>
        public async Task SetWeighingProfiles(ObservableCollection<string> name, ObservableCollection<bool> isEnabled, ObservableCollection<WeighingMode> wM, ObservableCollection<EnvironmentMode> eM, ObservableCollection<ValueRelease> vR, ObservableCollection<bool> aZ, ObservableCollection<Readability> readability, CancellationToken cancellationToken, int index, bool withIndex = false)
        {
            // Only 3 weighing profiles available
            for (int i = 0; i < 3; i++)
            {
                // Without withIndex all three profiles are written; with it only the position
                // equal to index. Every collection is indexed by that zero-based position, so each
                // must hold at least three items, or index plus one items, or this throws
                // ArgumentOutOfRangeException.
                if (!withIndex || i == index)
                {
                    // XM1110 Possible Tokens
                    // PROFILE_INDEX - 1..3, select a weighing profile
                    // PROFILE_NAME  - name of selected weighing profile
                    // IS_ACTIVE     - 0 = not active, 1 = active
                    // WEIGHINGMODE  - weighing mode for the profile
                    // ENVIRONMENT   - environment mode for the profile
                    // VALUERELEASE  - value release for the profile
                    // AUTOZERO      - 0 = off, 1 = on
                    string isActive = " 0";
                    if (isEnabled[i])
                    {
                        isActive = " 1";
                    }

                    string autoZero = " 0";
                    if (aZ[i])
                    {
                        autoZero = " 1";
                    }
                    var command = new StatusCommand(SicsClient, "XM1110");
                    // The profile number sent is the position plus one, so position 0 writes
                    // profile 1. The flags are added as unquoted " 0" or " 1" with their own
                    // leading space, and the readability id is appended last, matching the seventh
                    // item GetWeighingProfiles reads back.
                    await command.AddArgument(i + 1)
                    .AddArgument(name[i])
                    .AddArgumentNoQuotes(isActive)
                    .AddArgument(Converter.IdFromWeighingMode(wM[i]))
                    .AddArgument(Converter.IdFromEnvironmentalCondition(eM[i]))
                    .AddArgument(Converter.IdFromWeighingValueRelease(vR[i]))
                    .AddArgumentNoQuotes(autoZero)
                    .AddArgument(Converter.IdFromReadability(readability[i]))
                    .ExecuteAsync(cancellationToken);
                }
            }
        }

        /// <summary>
        /// Gets the weighing profiles.
        /// </summary>
        public async Task<Tuple<List<string>, List<bool>, List<WeighingMode>, List<EnvironmentMode>, List<ValueRelease>, List<bool>, List<Readability>>> GetWeighingProfiles(CancellationToken cancellationToken, bool ignoreException)
        {
            List<string> name = new List<string>();
            List<bool> isEnabled = new List<bool>();
            List<WeighingMode> WM = new List<WeighingMode>();
            List<EnvironmentMode> EM = new List<EnvironmentMode>();
            List<ValueRelease> VR = new List<ValueRelease>();
            List<bool> AZ = new List<bool>();
            List<Readability> readability = new List<Readability>();

            // Only 3 weighing profiles available
            for (int i = 1; i < 4; i++)
            {
                // if one fails, skip to the next one
                try
                {
                    // All four conversions run before any list is touched, so a profile that fails
                    // adds nothing and the seven lists stay the same length.
                    var returnValue = await GetWeighingProfileEntry(i, cancellationToken);
                    var wm = Converter.WeighingModeFromId(Int32.Parse(returnValue.Item3));
                    var em = Converter.EnvironmentalConditionFromId(Int32.Parse(returnValue.Item4));
                    var vr = Converter.WeighingValueReleaseFromId(Int32.Parse(returnValue.Item5));
                    var rd = Converter.ReadabilityFromId(Int32.Parse(returnValue.Item7));
                    name.Add(returnValue.Item1);
                    isEnabled.Add(returnValue.Item2 == "1");
                    WM.Add(wm);
                    EM.Add(em);
                    VR.Add(vr);
                    AZ.Add(returnValue.Item6 == "1");
                    readability.Add(rd);
                }
                catch (Exception)
                {
                    // With ignoreException a failed profile is skipped, cancellation included, so
                    // list positions no longer match profile numbers. For example, if profile 2
                    // fails the lists hold profiles 1 and 3 at positions 0 and 1. Without it the
                    // first failure propagates.
                    if (!ignoreException)
                    {
                        throw;
                    }
                }
            }

            return new Tuple<List<string>, List<bool>, List<WeighingMode>, List<EnvironmentMode>, List<ValueRelease>, List<bool>, List<Readability>>(name, isEnabled, WM, EM, VR, AZ, readability);
        }

        /// <summary>
        /// Sends XM1111 with the entry index and expects a seven-field reply. Fields two to seven
        /// become the tuple: id, certificate id, current date, next date, smallest net weight and
        /// unit id. Null is returned when no line arrives.
        /// </summary>
        private async Task<Tuple<string, string, string, string, string, string>> GetCalibrationAndMinWeighSettingEntry(int index, CancellationToken cancellationToken)
        {
            Tuple<string, string, string, string, string, string> returnValue = null;
            ListReadCommand command = new ListReadCommand(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 7)
                    {
                        throw new ResponseParsingException();
                    }

                    returnValue = new Tuple<string, string, string, string, string, string>(data[1], data[2], data[3], data[4], data[5], data[6]);
                },
                "XM1111");
            await command.AddArgument(index).ExecuteAsync(cancellationToken);
            return returnValue;
        }

        /// <summary>
        /// Gets the calibration and minimum weighing setting entries for up to 3 entries.
        /// </summary>
        public async Task<Tuple<List<uint>, List<string>, List<DateTime>, List<DateTime>, List<decimal?>, List<Unit>>>
            GetCalibrationAndMinWeighSettings(CancellationToken cancellationToken)
        {
            List<uint> ids = new List<uint>();
            List<string> certificateIDs = new List<string>();
            List<DateTime> actCalibrationDates = new List<DateTime>();
            List<DateTime> nextCalibrationDates = new List<DateTime>();
            List<decimal?> smallestNetWeights = new List<decimal?>();
            List<Unit> smallestNetWeightUnits = new List<Unit>();

            // Only 3 weighing profiles available
            for (int i = 1; i < 4; i++)
            {
                // if one fails, skip to the next one
                try
                {
                    var returnValue = await GetCalibrationAndMinWeighSettingEntry(i, cancellationToken);
                    // Id, smallest net weight and unit are parsed before anything is added, so a
                    // failure in these skips the entry entirely and keeps the lists aligned.
                    var id = uint.Parse(returnValue.Item1);
                    var smallestNetWeight = decimal.Parse(returnValue.Item5, CultureInfo.InvariantCulture);
                    var smallestNetWeightUnit = UnitMethods.IntToUnit(Int32.Parse(returnValue.Item6));
                    ids.Add(id);
                    certificateIDs.Add(returnValue.Item2);
                    try
                    {
                        // Dates must be exactly yyyy-MM-dd; an unparsable date is replaced by a
                        // fixed fallback date so the entry is still kept.
                        actCalibrationDates.Add(DateTime.ParseExact(returnValue.Item3, "yyyy-MM-dd", CultureInfo.InvariantCulture).Date);
                    }
                    catch (Exception)
                    {
                        actCalibrationDates.Add(new DateTime(1970, 1, 1));
                    }
                    try
                    {
                        nextCalibrationDates.Add(DateTime.ParseExact(returnValue.Item4, "yyyy-MM-dd", CultureInfo.InvariantCulture).Date);
                    }
                    catch (Exception)
                    {
                        nextCalibrationDates.Add(new DateTime(1970, 1, 1));
                    }
                    // The weight is always non-null here even though the list type allows null.
                    smallestNetWeights.Add(smallestNetWeight);
                    smallestNetWeightUnits.Add(smallestNetWeightUnit);
                }
                catch (Exception)
                {
                }
            }

            // All failures, cancellation included, are swallowed per entry, so this returns
            // between zero and three entries and never throws from the loop.
            return new Tuple<List<uint>, List<string>, List<DateTime>, List<DateTime>, List<decimal?>, List<Unit>>(ids,
                certificateIDs, actCalibrationDates, nextCalibrationDates, smallestNetWeights, smallestNetWeightUnits);
        }

        /// <summary>
        /// Sets the calibration and minimum weighing setting entries for up to 3 entries.
        /// </summary>
        public async Task SetCalibrationAndMinWeighSettings(ObservableCollection<string> certificateId,
            ObservableCollection<DateTime> actCalibrationDate, ObservableCollection<DateTime> nextCalibrationDate,
            ObservableCollection<decimal?> smallestNetWeight, Unit smallestNetWeightUnit, CancellationToken cancellationToken, int index, bool withIndex = false)
        {
            // Only 3 weighing profiles available
            for (int i = 0; i < 3; i++)
            {
                // Same position selection as SetWeighingProfiles; the collections are indexed by
                // the zero-based position and the entry number sent is that position plus one.
                if (!withIndex || i == index)
                {
                    // if one fails: just skip to the next entry
                    try
                    {
                        // The arguments are assembled by hand as unquoted text. For position 0,
                        // certificate C1 and weight 0.5 the pieces are " 1 ", "\"C1\" ", the two
                        // dates, "0.5 " and the unit id. A null weight leaves only the trailing
                        // space, and the same unit is written for every entry. Each entry's
                        // failure is swallowed so the remaining entries are still sent.
                        await new StatusCommand(SicsClient, "XM1111").AddArgumentNoQuotes(" " + (i + 1) + " ")
                            .AddArgumentNoQuotes("\"" + certificateId[i] + "\" ")
                            .AddArgumentNoQuotes(actCalibrationDate[i].ToString("yyyy-MM-dd") + " ")
                            .AddArgumentNoQuotes(nextCalibrationDate[i].ToString("yyyy-MM-dd") + " ")
                            .AddArgumentNoQuotes(smallestNetWeight[i]?.ToString(CultureInfo.InvariantCulture) + " ")
                            .AddArgumentNoQuotes(Converter.IdFromUnit(smallestNetWeightUnit).ToString())
                            .ExecuteAsync(cancellationToken);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Block-addressed adjustment state read: block and index are sent as arguments, the reply
        /// must have four fields, and only the first character of the fourth decides the result,
        /// "0" Active and "1" NotActive. For example "0abc" reads as Active.
        /// </summary>
        private Task<AdjustmentState> ReadAdjustmentStateXP1801(string commandId, int block,
           int index, CancellationToken cancellationToken)
        {
            var command = new SingleReadCommand<AdjustmentState>(SicsClient,
                delegate (IReadOnlyList<string> data)
                {
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    switch (data[3].Substring(0, 1))
                    {

                        case "0":
                            return AdjustmentState.Active;
                        case "1":
                            return AdjustmentState.NotActive;
                        default:
                            throw new ResponseParsingException();
                    }
                },
                commandId);

            command.AddArgument(block);
            command.AddArgument(index);
            return command.ExecuteAsync(cancellationToken);
        }


        public Task<int> GetSelectableAdjustmentConfiguration(CancellationToken cancellationToken)
        {
            // XP0333 is read as a single integer and returned unchanged.
            var command = new SingleIntReadCommand(SicsClient, "XP0333");
            return command.ExecuteAsync(cancellationToken);
        }

        public async Task<decimal> GetBlockSevenValue(CancellationToken cancellationToken)
        {
            // XP0107 must reply with two fields; the second is parsed as a decimal with the
            // invariant culture.
            var command = new SingleReadCommand<decimal>(SicsClient,
               delegate (IReadOnlyList<string> data)
               {
                   if (data.Count != 2)
                   {
                       throw new ResponseParsingException();
                   }

                   return decimal.Parse(data[1], NumberStyles.Any, CultureInfo.InvariantCulture);
               },
               "XP0107");

            return await command.ExecuteAsync(cancellationToken);
        }

        public async Task SetBlockSevenValuesAsync(List<double> blockSevenValues, CancellationToken cancellationToken)
        {
            // Exactly eight values are required; any other count is rejected with
            // SyntaxErrorException before anything is sent.
            if (blockSevenValues.Count != 8)
            {
                throw new SyntaxErrorException();
            }
            for (int i = 0; i < blockSevenValues.Count; i++)
            {
                // Each value is written as its own XP0207 command: the position, a separating
                // space and the invariant-culture text of the double. XP0207 is also the command
                // GetAdjustmentInfo reads with index 0.
                var command = new StatusCommand(SicsClient, "XP0207");
                command.AddArgument(i);
                command.AddArgumentNoQuotes(" ");
                command.AddArgumentNoQuotes(
                    blockSevenValues[i].ToString(CultureInfo.InvariantCulture));

                await command.ExecuteAsync(cancellationToken);
                // A 500 ms pause follows every write, so the eight writes take at least four
                // seconds; a failing write stops the loop and leaves the earlier values written.
                await Task.Delay(500, cancellationToken);
            }
        }
        #endregion
    }
}
