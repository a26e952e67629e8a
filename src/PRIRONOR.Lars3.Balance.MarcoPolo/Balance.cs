/*
 * Adapts the compact balance driver to one device family by answering unit, mode and condition
 * queries with SICS command exchanges over the inherited SicsClient, and adds commands that
 * configure factory and selectable units. Each query builds a read command whose lambda checks the
 * field count of the response and maps numeric codes to enum values, throwing
 * ResponseParsingException when the response has an unexpected shape or code. Reading or setting
 * the balance mode publishes a DeviceStateInfoEvent with the translated mode name, or with a null
 * state when the exchange fails, before the exception is rethrown. GetBalanceCondition combines
 * the mode query, the inclination result and four setting reads (M03, M01, M02, M23), turning
 * several kinds of per-setting failure into fallback values so the remaining reads still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using Unit = PRIRONOR.Lars3.Balance.Weighing.Unit;

namespace PRIRONOR.Lars3.Balance.MarcoPolo
{
    /// <summary>
    /// Extends CompactBalance with version-dependent unit reading, mode handling that publishes
    /// state events, and the XP0320/XP0321 unit-configuration calls.
    /// </summary>
    public class Balance : CompactBalance, ISharedExtension
    {
        /// <summary>
        /// Kept locally, in addition to being passed to the base constructor, so the mode methods
        /// here can publish DeviceStateInfoEvent.
        /// </summary>
        private readonly IEventNotifier _eventNotifier;

        public Balance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, IBuiltInWeights builtInWeights, ICore core) : base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
        {
            _eventNotifier = eventNotifier;
        }

        public override Task<InclinationState> GetInclinationState(CancellationToken cancellationToken)
        {
            // Inclination is never queried on the device; callers such as GetBalanceCondition
            // always receive NotSupported as an already completed task.
            return Task.FromResult(InclinationState.NotSupported);
        }

        /// <summary>
        /// Returns currently selected display unit
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public override async Task<Unit> GetDisplayUnitAsync(CancellationToken cancellationToken)
        {
            // Index 1 selects the M21 response line whose slot field is "1".
            return await GetUnitAsync(1, cancellationToken);
        }

        /// <summary>
        /// Returns currently selected host unit
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public override async Task<Unit> GetHostUnitAsync(CancellationToken cancellationToken)
        {
            // Index 0 selects the M21 response line whose slot field is "0".
            return await GetUnitAsync(0, cancellationToken);
        }

        /// <summary>
        /// Returns currently selected unit for given index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public override async Task<Unit> GetUnitAsync(int index, CancellationToken cancellationToken)
        {
            // The software version decides how the unit is read: only the exact string "3.30" uses
            // M21BugCommand, and every other version parses the M21 list response.
            var version = await GetSoftwareVersionAsync(cancellationToken);
            // Gram is returned when no response line matches the requested index, which is always
            // the case on the M21 path for any index other than 0 or 1.
            var unit = Unit.Gram;

            if (version == "3.30")
            {
                // On this path the index argument is not used; the result is whatever unit
                // M21BugCommand reports.
                var command = new M21BugCommand(SicsClient);
                await command.ExecuteAsync(cancellationToken);
                unit = command.Unit;
            }
            else
            {
                // Each M21 list line is expected to hold three fields, with data[1] the slot and
                // data[2] a numeric unit id. Example: with index 1, a line whose fields end in "1"
                // and "2" sets unit to Converter.UnitFromId(2); if several lines match, the last
                // one wins.
                var readCommand = new ListReadCommand(SicsClient, data =>
                {
                    // A single line with any other field count aborts the whole read.
                    if (data.Count != 3)
                    {
                        throw new ResponseParsingException();
                    }

                    if (index == 0 && data[1] == "0")
                    {
                        // int.Parse throws FormatException when the id field is not numeric.
                        unit = Converter.UnitFromId(int.Parse(data[2]));
                    }

                    if (index == 1 && data[1] == "1")
                    {
                        unit = Converter.UnitFromId(int.Parse(data[2]));
                    }
                }, "M21");
                await readCommand.ExecuteAsync(cancellationToken);
            }

            return unit;
        }

        public override async Task<BalanceMode> GetBalanceModeAsync(CancellationToken cancellationToken)
        {
            try
            {
                // I26 is sent with I26 and I4 passed as an additional identifier array. data[1]
                // code "0" maps to Weighing and "2" to Calibration; "1" or any other code is
                // treated as a parse error.
                var balanceMode = await new SingleReadCommand<BalanceMode>(SicsClient, data =>
                {
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }

                    switch (data[1])
                    {
                        case "0":
                            return BalanceMode.Weighing;
                        case "2":
                            return BalanceMode.Calibration;
                        default:
                            throw new ResponseParsingException();
                    }
                }, "I26", new[] { "I26", "I4" })
                {
                    TimeoutMs = 30000
                }.ExecuteAsync(cancellationToken);
                // Publishes the translated name of the mode that was read, so event listeners can
                // show the current device state.
                _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(balanceMode)) });
                return balanceMode;
            }
            catch (Exception)
            {
                // Any failure, including cancellation, clears the published device state before
                // the exception is rethrown to the caller.
                _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = null });
                throw;
            }
        }

        public override async Task SetBalanceModeAsync(BalanceMode mode, CancellationToken cancellationToken, bool waitForDeviceReady)
        {
            try
            {
                try
                {
                    // The cell id is read first and then discarded; any exception from this read
                    // is swallowed, so it never prevents the mode change.
                    await GetCellIdAsync(cancellationToken);
                }
                catch (Exception)
                {
                }

                var command = new Xp0600Command(SicsClient);
                // The argument is 1 for Calibration and 0 for every other mode value, including
                // Weighing.
                command.AddArgument(mode == BalanceMode.Calibration ? 1 : 0);
                command.TimeoutMs = 30000;
                await command.ExecuteAsync(cancellationToken, true, true);

                if (waitForDeviceReady)
                {
                    // Polls every 200 ms and reads the weight until LoadRange is no longer
                    // InProgress. There is no iteration limit, so only cancellation or an
                    // exception from ReadWeight ends the loop while the device stays in progress.
                    do
                    {
                        await Task.Delay(200, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    while ((await new WeightCommand(SicsClient).ReadWeight(cancellationToken)).LoadRange == LoadRange.InProgress);
                }
                // The requested mode is published rather than one read back from the device.
                _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = LocalizationManager.Translate(EnumToTranslatableKey.GetKey(mode)) });
            }
            catch (Exception)
            {
                // As in GetBalanceModeAsync, a failure at any step clears the published state
                // before rethrowing.
                _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = null });
                throw;
            }
        }

        public override async Task<IBalanceCondition> GetBalanceCondition(CancellationToken cancellationToken)
        {
            BalanceMode balanceMode;
            // A ResponseParsingException on the first mode read gets exactly one immediate retry;
            // a second failure of any kind propagates out of GetBalanceCondition.
            try
            {
                balanceMode = await GetBalanceModeAsync(cancellationToken);
            }
            catch (ResponseParsingException)
            {
                // One attempt to immediately try again
                balanceMode = await GetBalanceModeAsync(cancellationToken);
            }

            var inclinationState = await GetInclinationState(cancellationToken);

            // Setting reads below catch CommandFailedException so later reads still run; a caught
            // failure whose first response field is not "I" leaves that property at its
            // WeighingSetting default.
            var weighingSetting = new WeighingSetting();

            try
            {
                // M03 mapping: code "0" is AutoZero On and "1" is Off; any other code is a parse
                // error.
                weighingSetting.AutoZero = await new SingleReadCommand<AutoZero>(SicsClient, data =>
                {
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

                }, "M03").ExecuteAsync(cancellationToken);
            }
            catch (CommandFailedException commandFailedException)
            {
                // A failure response whose first data field is "I" falls back to AutoZero.On.
                if (commandFailedException.Response.Data[0] == "I")
                    weighingSetting.AutoZero = AutoZero.On;
            }

            try
            {
                // Unlike the other settings, an unknown M01 code maps to NotSupported instead of
                // throwing.
                weighingSetting.WeighingMode = await new SingleReadCommand<WeighingMode>(SicsClient, data =>
                {
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }

                    switch (data[1])
                    {
                        case "0":
                            return WeighingMode.AutoWeighing;
                        case "1":
                            return WeighingMode.HighResolution;
                        case "2":
                            return WeighingMode.LimitedNoise;
                        case "3":
                            return WeighingMode.AdditionalResolution;
                        case "4":
                            return WeighingMode.FineAdditionalResolution;
                        default:
                            return WeighingMode.NotSupported;
                    }
                }, "M01").ExecuteAsync(cancellationToken);
            }
            catch (CommandFailedException commandFailedException)
            {
                if (commandFailedException.Response.Data[0] == "I")
                    weighingSetting.WeighingMode = WeighingMode.NotSupported;
            }
            catch (Exception)
            {
                // Every other exception, including parse errors and cancellation, also yields
                // NotSupported, so the M01 read never ends the condition query.
                weighingSetting.WeighingMode = WeighingMode.NotSupported;
            }

            // ValueRelease is not read from the device; it is always reported as Unstable.
            weighingSetting.ValueRelease = ValueRelease.Unstable;

            try
            {
                weighingSetting.EnvironmentMode = await new SingleReadCommand<EnvironmentMode>(SicsClient, data =>
                {
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }

                    switch (data[1])
                    {
                        case "0":
                            return EnvironmentMode.DrafttShieldSmallSpill;
                        case "1":
                            return EnvironmentMode.DrafttShield;
                        case "2":
                            return EnvironmentMode.DrafttShieldWithRefference; // Ref 2
                        case "3":
                            return EnvironmentMode.DrafttShieldSmallSpillWithRefference; // Ref 1
                        case "4":
                            return EnvironmentMode.DrafttShieldExtremeSmallSpill; // ESS
                        default:
                            throw new ResponseParsingException();
                    }
                }, "M02").ExecuteAsync(cancellationToken);
            }
            catch (CommandFailedException commandFailedException)
            {
                // An "I" failure response falls back to the referenced draft-shield mode, the one
                // mapped from code "2".
                if (commandFailedException.Response.Data[0] == "I")
                    weighingSetting.EnvironmentMode = EnvironmentMode.DrafttShieldWithRefference;
            }

            try
            {
                // M23 maps codes "0" to "9" onto ten Readability values; any other code raises
                // ResponseParsingException.
                var readability = await new SingleReadCommand<Readability>(SicsClient, data =>
                {
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }

                    switch (data[1])
                    {
                        case "0":
                            return Readability.Readability_0123;
                        case "1":
                            return Readability.Readability_0226;
                        case "2":
                            return Readability.Readability_0228;
                        case "3":
                            return Readability.Readability_0266;
                        case "4":
                            return Readability.Readability_0268;
                        case "5":
                            return Readability.Readability_0285;
                        case "6":
                            return Readability.Readability_0323;
                        case "7":
                            return Readability.Readability_0326;
                        case "8":
                            return Readability.Readability_0328;
                        case "9":
                            return Readability.Readability_0385;
                        default:
                            throw new ResponseParsingException();
                    }
                }, "M23").ExecuteAsync(cancellationToken);
                weighingSetting.Readability = readability;
            }
            catch (SyntaxErrorException)
            {
                // A syntax error from the device marks readability NotSupported, the same outcome
                // as an "I" failure response.
                weighingSetting.Readability = Readability.NotSupported;
            }
            catch (CommandFailedException commandFailedException)
            {
                if (commandFailedException.Response.Data[0] == "I")
                    weighingSetting.Readability = Readability.NotSupported;
            }

            // The third constructor argument is always null here, and inclinationState is always
            // NotSupported.
            return new BalanceCondition(balanceMode, inclinationState, null, weighingSetting);
        }

        public Task<IEnumerable<Unit>> GetFactoryAndSelectableUnits(CancellationToken cancellationToken)
        {
            // Reads factory and selectable units through XP0320; the reply is parsed by
            // ProcessGetUnits.
            return new SingleReadCommand<IEnumerable<Unit>>(SicsClient, ProcessGetUnits, "XP0320").ExecuteAsync(cancellationToken);
        }

        public Task<IEnumerable<Unit>> GetAlternativeFactoryAndSelectableUnits(CancellationToken cancellationToken)
        {
            // Same parsing as GetFactoryAndSelectableUnits, but reads through XP0321.
            return new SingleReadCommand<IEnumerable<Unit>>(SicsClient, ProcessGetUnits, "XP0321").ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Builds a list whose first element is always the factory unit from data[2] (id "-1" maps
        /// to Gram), followed by the units Converter decodes from the unsigned bitset in data[1]; a
        /// unit can therefore appear both as factory unit and in the selectable part.
        /// </summary>
        private static List<Unit> ProcessGetUnits(IReadOnlyList<string> data)
        {
            var unit = new List<Unit>
            {
                data[2] == "-1"
                    ? Unit.Gram //no unit active, use g as fallback
                    : Converter.UnitFromId(int.Parse(data[2]))
            };

            unit.AddRange(Converter.UnitsFromBitset(uint.Parse(data[1])).ToList());

            return unit;
        }

        /// <summary>
        /// Configures drift terminal
        /// </summary>
        /// <param name="factoryUnit">Unit active by factory</param>
        /// <param name="selectableUnits">Units which can be selected by user</param>
        /// <param name="unitsActive">Is drift unit enabled</param>
        /// <param name="selectionMenuEnabled">Is drift unit selectable by user</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns></returns>
        public async Task SetFactoryAndSelectableUnits(Unit factoryUnit, IEnumerable<Unit> selectableUnits, bool unitsActive,
            bool selectionMenuEnabled, CancellationToken cancellationToken)
        {
            // The id is -1 whenever units are inactive or the factory unit is Gram. Example:
            // unitsActive true with Gram gives -1, the same value ProcessGetUnits reads back as
            // Gram; unitsActive false gives -1 for any unit.
            var factory = !unitsActive ? -1 : factoryUnit == Unit.Gram ? -1 : Converter.IdFromUnit(factoryUnit);
            // A disabled selection menu writes an empty bitset 0 and ignores selectableUnits.
            var selectable = !selectionMenuEnabled ? 0 : Converter.BitsetFromUnits(selectableUnits);

            // Arguments are written as bitset then factory id, matching the data[1] and data[2]
            // positions that ProcessGetUnits reads.
            await new StatusCommand(SicsClient, "XP0320")
                .AddArgument(selectable)
                .AddArgument(factory)
                .ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Configures drift terminal, intended for devices where XP0320 is configured to use g as default
        /// </summary>
        /// <param name="factoryUnit">Unit active by factory</param>
        /// <param name="selectableUnits">Units which can be selected by user</param>
        /// <param name="unitsActive">Is drift unit enabled</param>
        /// <param name="selectionMenuEnabled">Is drift unit selectable by user</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns></returns>
        public async Task SetAlternativeFactoryAndSelectableUnits(Unit factoryUnit, IEnumerable<Unit> selectableUnits, bool unitsActive,
            bool selectionMenuEnabled, CancellationToken cancellationToken)
        {
            int factory;

            try
            {
                // Unlike the XP0320 variant, Gram is sent as its real id here; if IdFromUnit
                // throws for a unit, -1 is written instead of failing.
                factory = unitsActive ? Converter.IdFromUnit(factoryUnit) : -1;
            }
            catch (Exception)
            {
                factory = -1;
            }

            // As with XP0320, a disabled selection menu writes bitset 0.
            var selectable = !selectionMenuEnabled ? 0 : Converter.BitsetFromUnits(selectableUnits);

            await new StatusCommand(SicsClient, "XP0321")
                .AddArgument(selectable)
                .AddArgument(factory)
                .ExecuteAsync(cancellationToken);
        }
    }
}
