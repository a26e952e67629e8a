using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    /// <summary>
    /// Start screen of a moisture analyzer: the balance home with the bridge items that the
    /// moisture analyzer state reads, each Ok when it matches the device record and Error when not.
    /// </summary>
    public class HomeActivityViewModel : Home.HomeActivityViewModel
    {
        public HomeActivityViewModel(HomeActivity activity, ICore core)
            : base(activity, core)
        {
            MoistureAnalyzerBalanceState = activity.MoistureAnalyzerBalanceState;
        }

        protected MoistureAnalyzerBalanceState MoistureAnalyzerBalanceState { get; }

        public ItemStatus BridgeModelStatus => MoistureAnalyzerBalanceState.BridgeModelDesignation == null
            ? ItemStatus.Unknown
            : MoistureAnalyzerBalanceState.BridgeModelIsOk ? ItemStatus.Ok : ItemStatus.Error;

        public ItemStatus BridgeTdnrStatus => MoistureAnalyzerBalanceState.BridgeTdnr == null
            ? ItemStatus.Unknown
            : MoistureAnalyzerBalanceState.BridgeTdnrIsValid ? ItemStatus.Ok : ItemStatus.Error;

        public ItemStatus BridgeSerialNumberStatus => MoistureAnalyzerBalanceState.BridgeSerialNumber == null
            ? ItemStatus.Unknown
            : MoistureAnalyzerBalanceState.BridgeSerialNumberIsOk ? ItemStatus.Ok : ItemStatus.Error;
    }
}
