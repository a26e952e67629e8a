/*
 * XP variant of the load cell data activity that keeps the base activation and then runs the data
 * modification check for every model, with no approved-model split.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadCellData.XP
{
    public class LoadCellDataActivity : LoadCellDataBaseTigrisActivity
    {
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

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // The check runs only after base activation has finished without throwing.
            await base.OnActivatedAsync(cancellationToken);
            await OnInitializeDataModificationCheck(cancellationToken);
        }
    }
}
