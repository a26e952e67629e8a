/*
 * HE home view model whose only override folds five inherited item statuses into a single
 * instrument status. The shared base view model supplies everything else.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.HomeActivity
{
    public class HomeActivityViewModel : MoistureAnalyzer.HomeActivityViewModel
    {
        public HomeActivityViewModel(HomeActivity activity, ICore core)
            : base(activity, core)
        {
        }

        /// <summary>
        /// Error takes priority: if any of the five statuses is Error, the result is Error.
        /// Otherwise all five must be Ok to give Ok. Any other mix, such as four Ok and one
        /// Unknown, gives Unknown.
        /// </summary>
        public override ItemStatus InstrumentStatus
        {
            get
            {
                // ReSharper disable once MergeConditionalExpression
                return (BalanceModelStatus == ItemStatus.Error || BridgeModelStatus == ItemStatus.Error || BridgeTdnrStatus == ItemStatus.Error ||
                        BridgeSerialNumberStatus == ItemStatus.Error || CellIdStatus == ItemStatus.Error)
                    ? ItemStatus.Error
                    : (BalanceModelStatus == ItemStatus.Ok && BridgeModelStatus == ItemStatus.Ok && BridgeTdnrStatus == ItemStatus.Ok &&
                       BridgeSerialNumberStatus == ItemStatus.Ok && CellIdStatus == ItemStatus.Ok
                        ? ItemStatus.Ok
                        : ItemStatus.Unknown);
            }
        }
    }
}
