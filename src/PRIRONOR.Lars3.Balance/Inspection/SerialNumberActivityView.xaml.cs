/*
 * Serial number view and its view model. The view only loads its XAML, and the view model passes
 * the activity and event notifier unchanged to the shared serial number base view model, adding
 * nothing of its own.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Inspection;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public partial class SerialNumberActivityView : UserControl
    {
        public SerialNumberActivityView()
        {
            InitializeComponent();
        }
    }

    public class SerialNumberActivityViewModel : SerialNumberBaseActivityViewModel
    {
        public SerialNumberActivityViewModel(SerialNumberActivity activity, IEventNotifier eventNotifier) : base(
            activity, eventNotifier)
        {
        }
    }
}
