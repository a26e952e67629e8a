/*
 * Loads type data for a balance of this family, made of a bridge and possibly a terminal.
 * OnInitializeAsync runs the base initialization and then records whether a terminal is attached.
 * InitializeTDNRsAsync uses that flag to decide whether terminal models, TDNRs and type data sets
 * are loaded next to the bridge ones. SwitchBalanceMode puts the balance into remote mode.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.TypeData
{
    public class TypeDataActivity : TypeDataBaseActivity
    {
        #region Declarations

        private ICore _core;

        #endregion

        #region Properties

        /// <summary>
        /// False until OnInitializeAsync sets it; InitializeTDNRsAsync and the view model both read
        /// it.
        /// </summary>
        public bool HasTerminal { get; set; }

        #endregion

        public TypeDataActivity(IBalanceInfo balanceInfo, IBalance balance, IBalanceModeManager balanceModeManager,
            IBalanceModelDecomposer decomposer, ITypeDataStore typeDataStore, ITypeDataBaseLoader typeDataLoader,
            IEventNotifier eventNotifier, IRecordService recordService, ICore core)
            : base(balanceInfo, balance, balanceModeManager, decomposer, typeDataStore, typeDataLoader, eventNotifier,
                recordService)
        {
            if (core == null)
            {
                throw new ArgumentNullException("core");
            }

            _core = core;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            HasTerminal = await ((global::PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Balance)Balance).HasTerminal(cancellationToken);
        }

        protected override async Task InitializeTDNRsAsync(CancellationToken cancellationToken)
        {
            Model = BalanceInfo.ModelName;
            try
            {
                // A failed bridge model lookup is only logged, so this call leaves MainModel
                // unassigned and loading continues.
                MainModel = TypeDataStore.SearchModel(((PRIRONOR.Lars3.Balance.IModularBalanceModelDecomposer)Decomposer).GetBridgeModelByBalanceModel(Model));
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            if (HasTerminal)
            {
                var modelEntry = ((PRIRONOR.Lars3.Balance.IModularBalanceModelDecomposer)Decomposer).GetTerminalModelByBalanceModel(Model);
                // When the decomposer returns an empty string, the terminal model designation is
                // read from the balance instead.
                if (modelEntry == string.Empty)
                {
                    modelEntry = await ((IModularBalance)Balance).GetTerminalModelDesignationAsync(cancellationToken);
                }

                try
                {
                    TerminalModel = TypeDataStore.SearchModel(modelEntry);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }

            try
            {
                MainTdnr = await ((IModularBalance)Balance).GetBridgeTdnrAsync(cancellationToken);
                // MainModel can be null after a failed lookup, which leaves MainTypeDataSets null.
                // Sets matching HwID are grouped by Tdnr and only the first of each group is kept,
                // so A, A, B becomes the first A and B.
                MainTypeDataSets = MainModel?.TypeDataSetsByHwId(HwID).GroupBy(o => o.Tdnr).Select(group => group.First()).ToArray();

                if (HasTerminal)
                {
                    TerminalTdnr = await ((IModularBalance)Balance).GetTerminalTdnrAsync(cancellationToken);
                    // Terminal sets come from all of the terminal model's sets without an HwID
                    // filter and get the same one-per-Tdnr reduction.
                    TerminalTypeDataSets = TerminalModel?.AllTypeDataSets.GroupBy(o => o.Tdnr)
                        .Select(group => group.First()).ToArray();
                }
            }
            catch (ConnectorException)
            {
                // Connector failures surface as a connection requirement; any other failure is
                // rethrown with the instrument-busy text and the original as the inner exception.
                throw new ConnectionRequiredException();
            }
            catch (Exception e)
            {
                throw new Exception(Text.InstrumentBusyInstruction, e);
            }
        }

        protected override async Task SwitchBalanceMode(CancellationToken cancellationToken)
        {
            // The progress callback sets State to Closing while the mode manager reports Closed,
            // and to Opening for any other state.
            await ((TigrisBalances.IBalanceModeManager)BalanceModeManager).EnsureModeAsync(_core, BalanceMode.Remote, state => State = (state == BalanceModeManagerState.Closed)? TypeDataActivityState.Closing : TypeDataActivityState.Opening, cancellationToken);
        }
    }
}
