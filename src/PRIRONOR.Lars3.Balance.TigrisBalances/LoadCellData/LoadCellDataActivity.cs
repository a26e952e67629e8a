/*
 * Load cell data activity for Tigris balances that places the data modification check by model.
 * Non-approved models run it during initialization; approved models run it on activation, after
 * the balance mode is tested and set. IsApproved, filled in OnInitializeAsync, carries that choice
 * to OnActivatedAsync, so initialization must come first. Activation then reads the cell id and
 * sets State to Ready, or to Error on failure.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadCellData
{
    public class LoadCellDataActivity : LoadCellDataBaseTigrisActivity
    {
        /// <summary>
        /// Set in OnInitializeAsync and read in OnActivatedAsync; stays false if initialization has
        /// not run.
        /// </summary>
        private bool IsApproved;

        public LoadCellDataActivity(
            IArmService armService,
            ITextCommandManager textCommandManager,
            IBalance balance,
            IRecordService recordService,
            IBalanceModeManager balanceModeManager,
            IEventNotifier eventNotifier,
            ICore core,
            ISicsClient sicsClient)
            : base(
                armService,
                textCommandManager,
                balance,
                recordService,
                balanceModeManager,
                eventNotifier,
                core,
                sicsClient)
        {
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            IsApproved = await _balance.IsApprovedModel(cancellationToken);
            if (!IsApproved)
            {
                // Non-approved models run the check here, before base initialization.
                await OnInitializeDataModificationCheck(cancellationToken);
            }
            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            State = LoadCellDataState.Downloading;

            try
            {
                // Any exception from switching on is discarded and activation continues.
                await _balance.SwitchBalanceOnAsync(cancellationToken);
            }
            catch (Exception)
            {
            }

            try
            {
                if (IsApproved)
                {
                    // Approved models have their mode tested and set first, then run the check
                    // skipped during initialization.
                    await TestAndSetCorrectBalanceMode(cancellationToken);
                    await OnInitializeDataModificationCheck(cancellationToken);
                }

                ActCellId = await _balance.GetCellIdAsync(cancellationToken);
                State = LoadCellDataState.Ready;
            }
            catch (Exception)
            {
                // Marks the activity failed and rethrows the original exception.
                State = LoadCellDataState.Error;
                throw;
            }
        }
    }
}
