using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Encapsulate the handling of the balance command I14.
    /// Returns the serial number and entries of the balance and confgiguration commands.
    /// </summary>
    public class I14Reader
    {
        #region Data members

        /// <summary>
        /// Set once the first I14 0 reply row has been processed. Every public query checks it and
        /// runs Initialize on the first call only; ForceGetParameterAsync clears it to force a
        /// fresh read.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// True when bridge and balance rows differ, or when TestSystemIndex moved the balance
        /// index to the bridge slot. GetSerialNumberAsync then reads the bridge index, and bridge
        /// or terminal queries are allowed.
        /// </summary>
        private bool _isModularSystem;
        private bool _isDosingSystem;
        private bool _isOnlyLiquidSystem;
        private bool _hasAutoSampler;
        private bool _hasIonizer;
        private bool _hasMultiChannelComponent;
        private bool _hasJunoDraftShield;
        private bool _hasTopDoor;
        private bool _hasLabXComponent;

        /// <summary>
        /// All list of I14 (first and amount of commands) 
        /// </summary>
        private static readonly List<List<string>> _allI14Data = new List<List<string>>();

        /// <summary>
        /// Array list of configuration and device indexes.
        /// The index is a number which is returned by the  
        /// balance (I14) and represents the device.
        /// </summary>
        readonly string[] _systemIndex = new string[13];

        /// <summary>
        /// The component constants index _systemIndex, and GetParameterAsync accepts them as its
        /// systemComponent argument.
        /// </summary>
        private const int BalanceComponent = 0;        // systemComponent
        private const int BridgeComponent = 1;         // systemComponent
        private const int TerminalComponent = 2;       // systemComponent
        private const int PowderDosingComponent = 3;   // systemComponent
        private const int LiquidDosingComponent = 4;   // systemComponent
        private const int SampleChangerComponent = 5;  // systemComponent
        private const int IonizerComponent = 6;        // systemComponent
        private const int OptionComponent = 7;         // systemComponent
        private const int QLX3Component = 8;           // systemComponent
        private const int MultiChannelComponent = 9;   // systemComponent
        private const int JunoDraftShieldComponent = 10;  // systemComponent
        private const int TopDoorComponent = 11;       // systemComponent
        private const int LabXComponent = 12;          // systemComponent
        #endregion

        #region Methods
        /// <summary>
        /// Set the systemIndex for the modular or nonmodular system.
        /// And determines, if the system is a dosing system.  
        /// </summary>
        async Task Initialize(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            // Must run before the I14 0 read: the Bridge and Terminal cases below read
            // _allI14Data[5], which throws if fewer than six argument lists were collected.
            await CollectAllI14Data(sicsClient, cancellationToken);
            await new ListReadCommand(sicsClient, data =>
            {
                // Each I14 row must have four fields: field 2 is the device index and field 3 is
                // the device name or value.
                if (data.Count != 4)
                {
                    throw new ResponseParsingException();
                }

                // Matches the device name in field 3 exactly. Unknown names are skipped, so their
                // index is never stored.
                switch (data[3])
                {
                    case "Balance":
                    case "PipetteTest":
                    case "SmartCheck":
                    case "Pipette Checker":
                        _systemIndex[BalanceComponent] = data[2];
                        break;
                    case "Bridge":
                    case "Weight Sensor":
                    case "Moisture Analyzer":
                        _systemIndex[BridgeComponent] = data[2];

                        // detect if a modular SICS version includes a dosing system.
                        List<string> dosCfg = _allI14Data[5];
                        if (dosCfg != null && dosCfg.Count >= 2)
                        {
                            if (dosCfg[0].Length > 0 && dosCfg[1].Length > 0)
                            {
                                if (dosCfg[0] == dosCfg[1])
                                {
                                    _systemIndex[BalanceComponent] = data[2];
                                }
                                else
                                {
                                    _isModularSystem = true;
                                }
                            }
                            else
                            {
                                _isModularSystem = true;
                            }
                        }
                        else
                        {
                            _isModularSystem = true;
                        }
                        break;
                    case "Terminal":
                        // detect if a modular SICS version includes a dosing system.
                        List<string> dosCfgx = _allI14Data[5];
                        if (dosCfgx != null && dosCfgx.Count >= 2)
                        {
                            if (dosCfgx[0].Length > 0 && dosCfgx[1].Length > 0)
                            {
                                if (dosCfgx[0] != dosCfgx[1])
                                {
                                    _systemIndex[TerminalComponent] = data[2];
                                }
                            }
                        }
                        break;
                    case "Option":
                        _systemIndex[OptionComponent] = data[2];
                        break;
                    case "PowderDosing":
                        _systemIndex[PowderDosingComponent] = data[2];
                        _isDosingSystem = true;
                        break;
                    case "QL3 Pump":
                        _systemIndex[LiquidDosingComponent] = data[2];
                        _isDosingSystem = true;
                        break;
                    case "SampleChanger":
                        _systemIndex[SampleChangerComponent] = data[2];
                        _isDosingSystem = true;
                        _hasAutoSampler = true;
                        break;
                    case "Cooling Module":
                        // The "Cooling Module" row is stored in the draft-shield slot and sets the
                        // draft-shield flag.
                        _systemIndex[JunoDraftShieldComponent] = data[2];
                        _hasJunoDraftShield = true;
                        break;
                    case "LiquidDosing":
                        _systemIndex[QLX3Component] = data[2];
                        // Clears the dosing flag set by any earlier row. A later PowderDosing, QL3
                        // Pump or SampleChanger row sets it again, so the result depends on the
                        // order of rows in the reply.
                        _isDosingSystem = false;
                        _isOnlyLiquidSystem = true;
                        break;
                    case "AntiStaticKit":
                        _systemIndex[IonizerComponent] = data[2];
                        _hasIonizer = true;
                        break;
                    case "MCP-R":
                        _systemIndex[MultiChannelComponent] = data[2];
                        _hasMultiChannelComponent = true;
                        break;
                    case "TopDoor":
                        _systemIndex[TopDoorComponent] = data[2];
                        _hasTopDoor = true;
                        break;
                    case "LXC":
                        _systemIndex[LabXComponent] = data[2];
                        _hasLabXComponent = true;
                        break;
                }
                // Set inside the row callback, so it stays false if the balance returns no rows.
                _isInitialized = true;
            }, "I14").AddArgument(0).ExecuteAsync(cancellationToken);
        }

        /// <summary>
        /// Read all I14 parameters of the sics connected system.
        /// </summary>
        async Task CollectAllI14Data(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            bool isIndexOk = true;
            int index = 0;
            _allI14Data.Clear();
            // Requests I14 0, 1, 2 and so on until the balance answers "L" (wrong parameter) for the
            // index after its last one; any other failure goes to the caller. Example: if arguments
            // 0 to 6 answer and 7 is refused, seven lists are stored.
            while (isIndexOk)
            {
                try
                {
                    _allI14Data.Add(await GetParameterListAsync(index, sicsClient, cancellationToken));
                    index++;
                }
                catch (CommandFailedException e) when (e.Response.Data[0] == "L")
                {
                    isIndexOk = false;
                }
            }
        }

        /// <summary>
        /// Gets the serial number.
        /// The serial number has a different position, based on the SICS version and the system configuration.
        /// To determine the position, call SystemIndex array. The array contains mor informations about the position
        /// of the serial number. To acivate the process the method checks if the value is initialized and calls if necessary
        /// this method.  
        /// </summary>
        public async Task<string> GetSerialNumberAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            string balanceSerialNumber = null;

            if (!_isInitialized)
            {
                // TestSystemIndex must follow Initialize, because it reworks the slots that
                // Initialize filled.
                await Initialize(sicsClient, cancellationToken);
                this.TestSystemIndex();
            }

            await new ListReadCommand(sicsClient, data =>
            {
                if (data.Count != 4)
                {
                    throw new ResponseParsingException();
                }

                // In a modular system the serial number belongs to the bridge row; otherwise to
                // the balance row. Returns null when no row carries that index.
                if (data[2] == (_isModularSystem ? _systemIndex[BridgeComponent] : _systemIndex[BalanceComponent]))
                {
                    balanceSerialNumber = data[3];
                }
            }, "I14").AddArgument(4).ExecuteAsync(cancellationToken);
            return balanceSerialNumber;
        }

        /// <summary>
        /// Returns all balance configruations entries.
        /// </summary>
        public List<List<string>> GetAllI14Entries()
        {
            // Returns the shared static list itself, not a copy, so callers see the next
            // CollectAllI14Data clear and refill it.
            return _allI14Data;
        }

        /// <summary>
        /// Test, if possibly a SamplePreparationModule is present instead of Balance
        /// </summary>
        private void TestSystemIndex()
        {
            // Both a balance index and a terminal index were found. The balance index is moved to
            // the bridge slot, the balance slot is emptied, and the system is treated as modular.
            if ((_systemIndex[BalanceComponent]?.Length > 0) && (_systemIndex[TerminalComponent]?.Length > 0))
            {
                _systemIndex[BridgeComponent] = _systemIndex[BalanceComponent];
                _systemIndex[BalanceComponent] = "";
                _isModularSystem = true;
            }
        }

        /// <summary>
        /// Gets the bridge model designation.
        /// </summary>
        public Task<string> GetBridgeModelDesignationAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            // The third argument selects the I14 argument: 1 is the model designation, 3 the
            // software version, 4 the serial number and 5 the TDNR.
            return GetParameterAsync(sicsClient, BridgeComponent, 1, cancellationToken);
        }

        /// <summary>
        /// Gets the terminal model designation.
        /// </summary>
        public Task<string> GetTerminalModelDesignationAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return GetParameterAsync(sicsClient, TerminalComponent, 1, cancellationToken);
        }

        /// <summary>
        /// Gets the balance model designation.
        /// </summary>
        public Task<string> GetBalanceModelDesignationAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return GetParameterAsync(sicsClient, BalanceComponent, 1, cancellationToken);
        }

        /// <summary>
        /// Gets the bridge software version.
        /// </summary>
        public Task<string> GetBridgeSoftwareVersionAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return GetParameterAsync(sicsClient, BridgeComponent, 3, cancellationToken);
        }

        /// <summary>
        /// Gets the terminal software version.
        /// </summary>
        public Task<string> GetTerminalSoftwareVersionAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return GetParameterAsync(sicsClient, TerminalComponent, 3, cancellationToken);
        }

        /// <summary>
        /// Gets the balance software version.
        /// </summary>
        public Task<string> GetBalanceSoftwareVersionAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return GetParameterAsync(sicsClient, BalanceComponent, 3, cancellationToken);
        }

        /// <summary>
        /// Gets the option software version.
        /// </summary>
        public Task<string> GetOptionSoftwareVersionAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return GetParameterAsync(sicsClient, OptionComponent, 3, cancellationToken);
        }

        /// <summary>
        /// Gets the bridge serial number.
        /// </summary>
        public Task<string> GetBridgeSerialNumberAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return GetParameterAsync(sicsClient, BridgeComponent, 4, cancellationToken);
        }

        /// <summary>
        /// Gets the terminal serial number.
        /// </summary>
        public Task<string> GetTerminalSerialNumberAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return GetParameterAsync(sicsClient, TerminalComponent, 4, cancellationToken);
        }

        /// <summary>
        /// Gets the balance serial number.
        /// </summary>
        public Task<string> GetBalanceSerialNumberAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return GetParameterAsync(sicsClient, BalanceComponent, 4, cancellationToken);
        }

        /// <summary>
        /// Gets the bridge TDNR.
        /// </summary>
        public async Task<Tdnr> GetBridgeTdnrAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return new Tdnr(await GetParameterAsync(sicsClient, BridgeComponent, 5, cancellationToken));
        }

        /// <summary>
        /// Gets the terminal TDNR.
        /// </summary>
        public async Task<Tdnr> GetTerminalTdnrAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return new Tdnr(await GetParameterAsync(sicsClient, TerminalComponent, 5, cancellationToken));
        }

        /// <summary>
        /// Gets the balance TDNR.
        /// </summary>
        public async Task<Tdnr> GetBalanceTdnrAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            var tdnr = await GetParameterAsync(sicsClient, BalanceComponent, 5, cancellationToken);
            // Returns null instead of building a Tdnr when no balance row matched or the value is
            // empty.
            return !String.IsNullOrEmpty(tdnr) ? new Tdnr(tdnr) : null;
        }

        /// <summary>
        /// Gets the serial number of the powder dosing module.
        /// </summary>
        /// <returns>Task&lt;System.String&gt;.</returns>
        public Task<string> GetPowderDosingModuleSerialNumberAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return GetParameterAsync(sicsClient, PowderDosingComponent, 4, cancellationToken);
        }

        /// <summary>
        /// Gets the serial number of the liquid dosing module.
        /// </summary>
        public Task<string> GetLiquidDosingModuleSerialNumberAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return GetParameterAsync(sicsClient, LiquidDosingComponent, 4, cancellationToken);
        }

        /// <summary>
        /// Gets the serial number of the sample changer.
        /// </summary>
        public Task<string> GetSampleChangerSerialNumberAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return GetParameterAsync(sicsClient, SampleChangerComponent, 4, cancellationToken);
        }

        /// <summary>
        /// Determines whether the balance has a liquid or a powder dosing module.
        /// You must check if the module is available if the system is the liquid dosing system, PQL pipetting system
        /// or the powder dosing system.
        /// </summary>
        public async Task<bool> IsDosingSystem(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            if (!_isInitialized)
            {
                await Initialize(sicsClient, cancellationToken);
            }
            // Initialize runs here without TestSystemIndex, unlike GetParameterAsync and
            // GetSerialNumberAsync.
            return _isDosingSystem;
        }

        /// <summary>
        /// Determines whether the system is only a liquid system (QLX-D)
        /// </summary>
        public async Task<bool> IsOnlyLiquidSystem(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            if (!_isInitialized)
            {
                await Initialize(sicsClient, cancellationToken);
            }
            return _isOnlyLiquidSystem;
        }

        /// <summary>
        /// The L3 system has a multi channel component
        /// </summary>
        public async Task<bool> HasMultiChannelComponent(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            if (!_isInitialized)
            {
                await Initialize(sicsClient, cancellationToken);
            }
            return _hasMultiChannelComponent;
        }

        /// <summary>
        /// Determines whether the balance has an auto sampler.
        /// </summary>
        public async Task<bool> HasAutoSampler(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            if (!_isInitialized)
            {
                await Initialize(sicsClient, cancellationToken);
            }
            return _hasAutoSampler;
        }

        /// <summary>
        /// Determines whether this balance has ionizer
        /// </summary>
        public async Task<bool> HasIonizer(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            if (!_isInitialized)
            {
                await Initialize(sicsClient, cancellationToken);
            }
            return _hasIonizer;
        }

        /// <summary>
        /// Determines whether this instance has juno draft shield.
        /// </summary>
        public async Task<bool> HasJunoDraftShield(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            if (!_isInitialized)
            {
                await Initialize(sicsClient, cancellationToken);
            }
            return _hasJunoDraftShield;
        }

        /// <summary>
        /// Determines whether the balance has top door
        /// </summary>
        /// <returns></returns>
        public async Task<bool> HasTopDoor(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            if (!_isInitialized)
            {
                await Initialize(sicsClient, cancellationToken);
            }
            return _hasTopDoor;
        }

        /// <summary>
        /// Determines whether the system has LabX components.
        /// </summary>
        public async Task<bool> HasLabXComponent(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            if (!_isInitialized)
            {
                await Initialize(sicsClient, cancellationToken);
            }

            return _hasLabXComponent;
        }

        /// <summary>
        /// Clears the cached state and re-reads the I14 data on every call, unlike the lazy
        /// initialisation used elsewhere.
        /// </summary>
        public async Task ForceGetParameterAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            _isInitialized = false;
            await Initialize(sicsClient, cancellationToken);
        }

        /// <summary>
        /// Method to get a parameter of a component.
        /// </summary>
        async Task<string> GetParameterAsync(ISicsClient sicsClient, int systemComponent, int parameter, CancellationToken cancellationToken)
        {
            string parameterString = null;
            if (!_isInitialized)
            {
                await Initialize(sicsClient, cancellationToken);
                this.TestSystemIndex();
            }

            // Bridge and terminal parameters exist only on modular systems. Calling them on a
            // non-modular system throws InvalidOperationException before anything is sent.
            if (systemComponent == BridgeComponent || systemComponent == TerminalComponent)
            {
                if (!_isModularSystem)
                {
                    throw new InvalidOperationException();
                }
            }
            await new ListReadCommand(sicsClient, data =>
            {
                if (data.Count != 4)
                {
                    throw new ResponseParsingException();
                }
                // Only the row whose device index matches the component's slot is kept. If several
                // rows match, the last one wins; if none match, the result is null.
                if (data[2] == _systemIndex[systemComponent])
                {
                    parameterString = data[3];
                }
            }, "I14").AddArgument(parameter).ExecuteAsync(cancellationToken);
            return parameterString;
        }

        /// <summary>
        /// Gets the bridge and terminal OptionSoftwareVersion.
        /// As this information is stored in a single parameter, we have to convert the string.
        /// </summary>
        public async Task<List<string>> GetBridgeTerminalOptionSoftwareVersionAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return await GetParameterListAsync(3, sicsClient, cancellationToken);
        }

        /// <summary>
        /// Gets the serial numbers of all devices.
        /// </summary>
        public async Task<List<string>> GetDeviceIdentifiersAsync(ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            return await GetParameterListAsync(0, sicsClient, cancellationToken);
        }

        /// <summary>
        /// Collects field 3 of every row in reply order. The resulting list is empty when the
        /// balance answers with no rows.
        /// </summary>
        async Task<List<string>> GetParameterListAsync(int argument, ISicsClient sicsClient, CancellationToken cancellationToken)
        {
            var listString = new List<string>();
            await new ListReadCommand(sicsClient, data =>
            {
                if (data.Count != 4)
                {
                    throw new ResponseParsingException();
                }
                listString.Add(data[3]);
            }, "I14").AddArgument(argument).ExecuteAsync(cancellationToken);
            return listString;
        }
        #endregion
    }
}
