/*
 * Prepares type-data selection for a compact balance. It looks up the store's entry for the
 * balance's model name, reads the balance's current TDNR, and collects the model's type-data sets
 * for the hardware ID. State starts as BalanceBusy and becomes BalanceBusyFinished only after the
 * TDNR read and set collection succeed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.OemBalances.TypeData
{
    public class TypeDataActivity : TypeDataBaseActivity
    {
        public TypeDataActivity(
            [NotNull] IBalanceInfo balanceInfo,
            [NotNull] IBalance balance,
            [NotNull] IBalanceModeManager balanceModeManager,
            [NotNull] IBalanceModelDecomposer decomposer,
            [NotNull] ITypeDataStore typeDataStore,
            [NotNull] ITypeDataBaseLoader typeDataLoader,
            [NotNull] IEventNotifier eventNotifier,
            [NotNull] IRecordService recordService)
            : base(balanceInfo, balance, balanceModeManager, decomposer, typeDataStore, typeDataLoader, eventNotifier,
                recordService)
        {
            State = TypeDataActivityState.BalanceBusy;
        }

        protected override async Task InitializeTDNRsAsync(CancellationToken cancellationToken)
        {
            Model = BalanceInfo.ModelName;

            try
            {
                // A failed lookup is only logged and leaves MainModel unassigned, so the TDNR is
                // still read and only the set collection is skipped.
                MainModel = TypeDataStore.SearchModel(Model);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            try
            {
                // Balance is cast to ICompactBalance, so a balance of another type throws
                // InvalidCastException, which the generic catch wraps.
                MainTdnr = await ((ICompactBalance) Balance).GetTdnrAsync(cancellationToken);
                if (MainModel != null)
                {
                    // Sets sharing a TDNR are reduced to the first of each group; for example,
                    // sets with TDNRs A, A, B give two sets: the first A and the B.
                    MainTypeDataSets =
                        MainModel.TypeDataSetsByHwId(HwID)
                            .GroupBy(o => o.Tdnr)
                            .Select(group => group.First()).ToArray();
                }

                State = TypeDataActivityState.BalanceBusyFinished;
            }
            catch (ConnectorException)
            {
                // Connection errors become ConnectionRequiredException, while cancellation is
                // swallowed and leaves State at BalanceBusy.
                throw new ConnectionRequiredException();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Any other failure is rethrown with the instrument-busy instruction as its
                // message and the original exception as its inner exception.
                throw new Exception(
                    Properties.Text.InstrumentBusyInstruction,
                    ex);
            }
        }
    }
}
