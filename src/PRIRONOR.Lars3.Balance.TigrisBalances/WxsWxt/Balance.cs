/*
 * Extends the X-Precision balance with the SICS queries this series needs. HasTerminal reads the
 * model once, turns it into a bridge model through the WxsWxt ModelDecomposer and caches both; the
 * terminal is taken to exist when the two differ. GetSystemIndex fills the electronic unit and the
 * bridge system number from one list reply, and their getters call it only while their own field
 * is still null. GetUnitAsync calls HasTerminal to choose its row, and GetBalanceCondition
 * combines mode, inclination and three setting reads into one result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt
{
    public class Balance : X_Precision.Balance
    {
        /// <summary>
        /// Supplies the configured model name, which is used whenever the device model cannot be
        /// read or is not recognised.
        /// </summary>
        private readonly IBalanceInfo _balanceInfo;

        public Balance(
            ISicsClient sicsClient,
            IBalanceInfo balanceInfo,
            IBalanceModelDecomposer modelDecomposer,
            IEventNotifier eventNotifier,
            IBuiltInWeights builtInWeights,
            ICore core)
            : base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
        {
            _balanceInfo = balanceInfo;
        }

        /// <summary>
        /// Both fields are filled only by GetSystemIndex; null means not read yet, so a reply that
        /// lacked a row leads to a new query on the next getter call.
        /// </summary>
        private string _electronicUnit;
        private string _currentBridgeSystemNumber;

        /// <summary>
        /// Cached by HasTerminal; once set, _mainModel is never read from the device again.
        /// </summary>
        private string _mainModel;
        private string _bridgeModel;

        /// <summary>
        /// Returns true when the bridge model differs from the balance model; for example,
        /// WXSS205DU becomes WXS205SDU, which differs, so true, while WXS205S maps to itself, so
        /// false.
        /// </summary>
        public async Task<bool> HasTerminal(CancellationToken cancellationToken)
        {
            if (_mainModel == null)
            {
                try
                {
                    _mainModel = await GetModelNameAsync(cancellationToken);
                }
                catch (ConnectorException)
                {
                    // A connector failure while reading the model falls back to the configured
                    // name instead of failing the check.
                    _mainModel = _balanceInfo.ModelName;
                }
            }

            try
            {
                if (_bridgeModel == null)
                {
                    // The cast needs _modelDecomposer to be the WxsWxt ModelDecomposer; any other
                    // type throws InvalidCastException here.
                    _bridgeModel = ((ModelDecomposer)_modelDecomposer).GetBridgeModelByBalanceModel(_mainModel);
                }
            }
            catch (ArgumentException)
            {
                // If the device-reported model is unknown, the configured name replaces it and is
                // decomposed again; if that also throws, the exception propagates and _bridgeModel
                // stays null, so the next call retries.
                _mainModel = _balanceInfo.ModelName;
                _bridgeModel = ((ModelDecomposer)_modelDecomposer).GetBridgeModelByBalanceModel(_mainModel);
            }

            return _mainModel != _bridgeModel;
        }

        public Task<string> GetLcdType(CancellationToken cancellationToken)
        {
            return new SingleStringReadCommand(SicsClient, "XA1005").ExecuteAsync(cancellationToken, true);
        }

        public async Task<string> GetTerminalMemoryBadDataBlocks(CancellationToken cancellationToken)
        {
            return await new SingleReadCommand<string>(
                SicsClient,
                data =>
                {
                    // The reply must have exactly three fields, and the third one is returned.
                    if (data.Count != 3)
                        throw new ResponseParsingException();

                    return data[2];
                },
                "XA0001").ExecuteAsync(cancellationToken, true);
        }

        /// <summary>
        /// The first call triggers the shared list read, which also fills the bridge system number.
        /// </summary>
        public async Task<string> GetElectronicUnit(CancellationToken cancellationToken)
        {
            if (_electronicUnit == null)
                await GetSystemIndex(cancellationToken);
            return _electronicUnit;
        }

        public async Task<string> GetCurrentBridgeSystemNumber(CancellationToken cancellationToken)
        {
            if (_currentBridgeSystemNumber == null)
                await GetSystemIndex(cancellationToken);
            return _currentBridgeSystemNumber;
        }

        private async Task GetSystemIndex(CancellationToken cancellationToken)
        {
            // The handler runs for each row of the list reply: row "1" sets the electronic unit,
            // row "2" sets the bridge system number, and other rows are ignored. The timeout is 10
            // s.
            var command = new ListReadCommand(SicsClient, data =>
                {
                    if (data.Count != 3)
                        throw new ResponseParsingException();

                    switch (data[1])
                    {
                        case "1":
                            _electronicUnit = data[2];
                            break;
                        case "2":
                            _currentBridgeSystemNumber = data[2];
                            break;
                    }
                },
                "XP0345") { TimeoutMs = 10000 };

            await command.ExecuteAsync(cancellationToken, true, false);
        }

        public Task<string> GetServiceCounter(CancellationToken cancellationToken)
        {
            return new SingleStringReadCommand(SicsClient, "XP0323").ExecuteAsync(cancellationToken, true);
        }

        /// <summary>
        /// Any exception from the I14 reader is swallowed, and the serial number is then read with
        /// I4 using a 3 s timeout.
        /// </summary>
        public override async Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await I14Reader.GetSerialNumberAsync(SicsClient, cancellationToken);
            }
            catch
            {
            }

            var commandII = new SingleReadCommand<string>(
                    SicsClient,
                    data =>
                    {
                        // The I4 reply must have exactly two fields, and the second one is the
                        // serial number.
                        if (data.Count != 2)
                            throw new ResponseParsingException();

                        return data[1];
                    },
                    "I4",
                    new[] { "I4" })
            {
                TimeoutMs = 3000
            };

            return await commandII.ExecuteAsync(cancellationToken, true);
        }

        public override async Task SetBalanceModeAsync(BalanceMode mode, CancellationToken cancellationToken, bool waitForDeviceReady)
        {
            try
            {
                // The argument is 1 for Manual and 0 for any other mode; the 30 s timeout covers
                // the mode switch.
                var command = new StatusCommand(SicsClient, "XP0600", "I4");
                command.AddArgument(mode == BalanceMode.Manual ? 1 : 0);
                command.TimeoutMs = 30000;

                await command.ExecuteAsync(cancellationToken, true, false);

                if (waitForDeviceReady)
                {
                    //in these balances it seems that changing mode cancels I4 command asynchronously
                    //so we need to rest a little and then check that balance is ready by repeated weighing
                    IWeightSample weightSample;
                    // Polls SI every 200 ms and stops only on a sample that is in range and
                    // stable, on cancellation, or on an exception from the read.
                    do
                    {
                        await Task.Delay(200, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();
                        weightSample = await new WeightCommand(SicsClient, "SI", "S").ReadWeight(cancellationToken);
                    } while (weightSample.LoadRange == LoadRange.Out_of_range || !weightSample.IsStable);
                }

                // A fixed 3 s pause follows every successful switch, whether or not readiness was
                // awaited, before the translated mode name is published.
                await Task.Delay(3000, cancellationToken);
                EventNotifier.Publish(new DeviceStateInfoEvent
                {
                    DeviceState = mode.GetKey().Translate()
                });
            }
            catch (Exception)
            {
                // On any failure a null device state is published, and the original exception is
                // then rethrown.
                EventNotifier.Publish(new DeviceStateInfoEvent
                {
                    DeviceState = null
                });

                throw;
            }
        }

        /// <summary>
        /// Gram is returned when no row matches, including for any index other than 0 or 1.
        /// </summary>
        public override async Task<Unit> GetUnitAsync(int index, CancellationToken cancellationToken)
        {
            var unitRes = Unit.Gram;
            var command = new ListReadCommand(SicsClient, async data =>
            {
                if (data.Count != 3) 
                    throw new ResponseParsingException();

                if (index == 0 && data[1] == "0")
                {
                    unitRes = Converter.UnitFromId(int.Parse(data[2]));
                }
                else if (index == 1 && data[1] == (await HasTerminal(cancellationToken) ? "1" : "0"))
                {
                    unitRes = Converter.UnitFromId(int.Parse(data[2]));
                }
            }, "M21");

            await command.ExecuteAsync(cancellationToken, true, false);
            return unitRes;
        }

        public override async Task<IBalanceCondition> GetBalanceCondition(CancellationToken cancellationToken)
        {
            // Mode and inclination are read first, then M03, M02 and M23 are read in sequence; an
            // exception from any read except M23 ends the call.
            BalanceMode balanceMode = await GetBalanceModeAsync(cancellationToken);
            InclinationState inclinationState = await GetInclinationState(cancellationToken);
            var set = new WeighingSetting();

            set.AutoZero = await new SingleReadCommand<AutoZero>(SicsClient, data =>
            {
                // Each setting reply must have two fields, and a value outside the mapping fails
                // parsing.
                if (data.Count != 2) throw new ResponseParsingException();

                return data[1] switch
                {
                    "0" => AutoZero.On,
                    "1" => AutoZero.Off,
                    _ => throw new ResponseParsingException(),
                };
            }, "M03").ExecuteAsync(cancellationToken, true);

            set.EnvironmentMode = await new SingleReadCommand<EnvironmentMode>(SicsClient, data =>
            {
                if (data.Count != 2) throw new ResponseParsingException();

                return data[1] switch
                {
                    "0" => EnvironmentMode.Very_Quiet,
                    "1" => EnvironmentMode.Unstable,
                    "2" => EnvironmentMode.Quiet,
                    "3" => EnvironmentMode.Medium,
                    "4" => EnvironmentMode.Unsteady_and_Vibrated,
                    _ => throw new ResponseParsingException(),
                };
            }, "M02").ExecuteAsync(cancellationToken, true);

            // Only readability tolerates a SyntaxErrorException, which is recorded as unknown
            // instead of failing the whole condition.
            try
            {
                set.Readability = await new SingleReadCommand<Readability>(SicsClient, data =>
                {
                    if (data.Count != 2) throw new ResponseParsingException();

                    return data[1] switch
                    {
                        "0" => Readability._0_1mg_d_0_01mg,
                        "1" => Readability._1mg_d_0_1mg,
                        "2" => Readability._10mg_d_1mg,
                        "3" => Readability._0_01mg,
                        "4" => Readability._0_1mg,
                        "5" => Readability._1mg,
                        "6" => Readability._10mg,
                        "7" => Readability._100mg,
                        "8" => Readability._0_1g,
                        "9" => Readability._1g,
                        _ => throw new ResponseParsingException(),
                    };
                }, "M23").ExecuteAsync(cancellationToken, true);
            }
            catch (SyntaxErrorException)
            {
                set.Readability = Readability.unknown;
            }

            return new BalanceCondition(balanceMode, inclinationState, null, set);
        }
    }
}
