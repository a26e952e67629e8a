/*
 * Code-behind for the firmware update view that pushes radio-button choices into its view model:
 * the chosen firmware and whether Ethernet is available. Each handler casts DataContext to
 * FirmwareUpdateActivityViewModel, so the view throws if it is bound to anything else.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Balance.BaseClasses.FirmwareUpdate;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.FirmwareUpdate
{
    public partial class FirmwareUpdateActivityView
    {

        public FirmwareUpdateActivityView()
        {
            InitializeComponent();
        }

        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            var button = (RadioButton)sender;
            var firmwareUpdateActivityViewModel = (FirmwareUpdateActivityViewModel)DataContext;
            // The button's DataContext is matched by reference against Firmwares. First throws
            // InvalidOperationException if that item is not in the collection.
            firmwareUpdateActivityViewModel.SelectedFirmware = firmwareUpdateActivityViewModel.Firmwares.First(o => o == button.DataContext);
        }

        private void HasNoEthernetAvailable_OnChecked(object sender, RoutedEventArgs e)
        {
            var firmwareUpdateActivityViewModel = (FirmwareUpdateActivityViewModel)DataContext;
            // Checking either Ethernet radio button overwrites the view model's availability, so
            // the last one checked wins.
            firmwareUpdateActivityViewModel.EthernetAvailability = FirmwareUpdateBaseActivityViewModel.Availability.Unavailable;
        }

        private void HasEthernetAvailable_OnChecked(object sender, RoutedEventArgs e)
        {
            var firmwareUpdateActivityViewModel = (FirmwareUpdateActivityViewModel)DataContext;
            firmwareUpdateActivityViewModel.EthernetAvailability = (FirmwareUpdateBaseActivityViewModel.Availability.Available);
        }
    }
}
