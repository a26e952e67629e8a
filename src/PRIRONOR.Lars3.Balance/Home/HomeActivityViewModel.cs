using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.Home
{
    /// <summary>
    /// Start screen of a balance: the connection state and what the balance state read from the
    /// balance, each item with its status. The balance families add their own items.
    /// </summary>
    public class HomeActivityViewModel : ObservableObject, IViewModel
    {
        private readonly HomeActivity _activity;

        public HomeActivityViewModel(HomeActivity activity, ICore core)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
            Core = core;
            // Every refresh of the activity changes the whole balance state shown.
            _activity.PropertyChanged += Activity_PropertyChanged;
        }

        public HomeActivityViewModel(HomeActivity activity, ICore core, IMediaManager mediaManager)
            : this(activity, core)
        {
            MediaManager = mediaManager;
        }

        protected ICore Core { get; }

        protected IMediaManager MediaManager { get; }

        public string Name => _activity.Name;

        public HomeActivity Activity => _activity;

        protected BalanceState BalanceState => _activity.BalanceState;

        public bool IsConnected => _activity.IsConnected;

        public bool IsUpdated => _activity.IsUpdated;

        #region InstrumentState

        public string BalanceModel => BalanceState?.ModelDesignation;

        public ItemStatus BalanceModelStatus => BalanceState?.ModelDesignation == null ? ItemStatus.Unknown : BalanceState.ModelDesignationIsOk ? ItemStatus.Ok : ItemStatus.Inconsistent;

        public string SerialNumber => BalanceState?.SerialNumber;

        public ItemStatus SerialNumberStatus => BalanceState?.SerialNumber == null ? ItemStatus.Unknown : BalanceState.SerialNumberIsOk ? ItemStatus.Ok : ItemStatus.Inconsistent;

        public string CellId => BalanceState?.CellId;

        public ItemStatus CellIdStatus => BalanceState == null ? ItemStatus.Unknown : BalanceState.CellIdIsOk ? ItemStatus.Ok : ItemStatus.Inconsistent;

        public string MainPcbId => BalanceState?.MainPcbId;

        public Tuple<string, string>[] SoftwareVersionList => BalanceState?.SoftwareVersionList;

        /// <summary>
        /// Inconsistent as soon as one item is; Unknown when all are unknown; else Ok.
        /// </summary>
        public virtual ItemStatus InstrumentStatus
        {
            get
            {
                if (BalanceModelStatus == ItemStatus.Inconsistent || SerialNumberStatus == ItemStatus.Inconsistent || CellIdStatus == ItemStatus.Inconsistent)
                {
                    return ItemStatus.Inconsistent;
                }

                if (BalanceModelStatus == ItemStatus.Unknown && SerialNumberStatus == ItemStatus.Unknown && CellIdStatus == ItemStatus.Unknown)
                {
                    return ItemStatus.Unknown;
                }

                return ItemStatus.Ok;
            }
        }

        #endregion InstrumentState

        #region Service

        public DateTime? LastServiceDate => BalanceState?.LastServiceDate;

        public DateTime? NextServiceDate => BalanceState?.NextServiceDate;

        public string ServiceTechnicianName => BalanceState?.ServiceTechnicianName;

        #endregion Service

        /// <summary>
        /// The translated name of an adjustment state.
        /// </summary>
        protected static string AdjustmentStateToString(AdjustmentState adjustmentState)
        {
            return LocalizationManager.Translate(EnumToTranslatableKey.GetKey(adjustmentState));
        }

        /// <summary>
        /// Unknown stays unknown; a missing adjustment or calibration is inconsistent; every other
        /// state (done, switched on or off, not present) is Ok.
        /// </summary>
        protected static ItemStatus AdjustmentStateToItemStatus(AdjustmentState adjustmentState)
        {
            switch (adjustmentState)
            {
                case AdjustmentState.Unknown:
                    return ItemStatus.Unknown;
                case AdjustmentState.NotAdjusted:
                case AdjustmentState.NotCalibrated:
                    return ItemStatus.Inconsistent;
                default:
                    return ItemStatus.Ok;
            }
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseAllPropertiesChanged();
        }
    }
}
