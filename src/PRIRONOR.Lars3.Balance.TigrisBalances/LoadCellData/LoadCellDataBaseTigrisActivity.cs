using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadCellData
{
    /// <summary>
    /// Load-cell data of the Tigris balances: the load-cell data steps of the base, plus the
    /// data-modification check the Tigris activities run before loading. The check asks the
    /// balance to open the command set that writes its load-cell data; an approved balance only
    /// does so in the right mode.
    /// </summary>
    public class LoadCellDataBaseTigrisActivity : LoadCellDataBaseActivity
    {
        protected readonly ISicsClient _sicsClient;

        private bool _isDataModificationAllowed;

        public LoadCellDataBaseTigrisActivity(
            IArmService armService,
            ITextCommandManager textCommandManager,
            IBalance balance,
            IRecordService recordService,
            IBalanceModeManager balanceModeManager,
            IEventNotifier eventNotifier,
            ICore core,
            ISicsClient sicsClient)
            : base(armService, textCommandManager, balance, recordService, balanceModeManager, eventNotifier, core)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
        }

        /// <summary>
        /// True once the balance has let its load-cell data be modified; false until the check
        /// has run and after a refusal.
        /// </summary>
        public bool IsDataModificationAllowed
        {
            get { return _isDataModificationAllowed; }
            private set
            {
                _isDataModificationAllowed = value;
                RaisePropertyChanged(nameof(IsDataModificationAllowed));
            }
        }

        /// <summary>
        /// The data-modification check: opens the XP command set, which holds the load-cell data
        /// commands. A balance that refuses it keeps its data: the activity goes into the error
        /// state and an InvalidOperationException (the inner one the balance's answer) ends the
        /// step. Connection failures pass unchanged.
        /// </summary>
        protected async Task OnInitializeDataModificationCheck(CancellationToken cancellationToken)
        {
            IsDataModificationAllowed = false;
            try
            {
                await ((ISicsProcessor)_sicsClient).UnlockCommandSet(cancellationToken, CommandSet.Xp);
            }
            catch (Exception e) when (e is CommandFailedException || e is LogicErrorException || e is SyntaxErrorException)
            {
                Logger.Error(e);
                State = LoadCellDataState.Error;
                throw new InvalidOperationException(Text.LoadCellDataFailedInstruction, e);
            }

            IsDataModificationAllowed = true;
        }
    }
}
