/*
 * Declares the window-family view for external service sensitivity adjustment, together with a
 * view model that adds no behaviour of its own. The view model's constructor takes the external
 * service activity, event notifier and media manager and passes them directly to the AxMxUmx base
 * view model. Instructions, proceed handling and error display therefore all come from that base.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.ExternalService;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxWindowMC.Adjustment.Sensitivity.ExternalService
{
    public partial class ExternalServiceSensitivityAdjustmentActivityView : UserControl
    {
        public ExternalServiceSensitivityAdjustmentActivityView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Reuses the AxMxUmx view model unchanged; it is declared here so the window-family activity
    /// type can be injected.
    /// </summary>
    public class ExternalServiceSensitivityAdjustmentActivityViewModel : 
        global::PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivityViewModel
    {
        public ExternalServiceSensitivityAdjustmentActivityViewModel(
            ExternalServiceSensitivityAdjustmentActivity activity, 
            IEventNotifier eventNotifier,
            IMediaManager mediaManager) : base(activity, eventNotifier, mediaManager)
        {
        }
    }
}
