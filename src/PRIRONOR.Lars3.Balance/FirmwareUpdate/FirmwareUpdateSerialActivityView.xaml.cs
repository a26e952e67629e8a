/*
 * Code-behind for the serial firmware update view that writes the chosen firmware and the Ethernet
 * availability radio selections into its view model. Every handler casts DataContext to
 * FirmwareUpdateSerialActivityViewModel, so the view throws if it is bound to another type.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Balance.BaseClasses.FirmwareUpdate;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.FirmwareUpdate
{
    public partial class FirmwareUpdateSerialActivityView
    {
        public FirmwareUpdateSerialActivityView()
        {
            InitializeComponent();
        }

        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            var button = (RadioButton)sender;
            var firmwareUpdateActivityViewModel = (FirmwareUpdateSerialActivityViewModel)DataContext;
            // Matches the button's bound item by reference within Firmwares. First throws
            // InvalidOperationException when the item is not found.
            firmwareUpdateActivityViewModel.SelectedFirmware = firmwareUpdateActivityViewModel.Firmwares.First(o => o == button.DataContext);
        }

        private void HasNoEthernetAvailable_OnChecked(object sender, RoutedEventArgs e)
        {
            var firmwareUpdateActivityViewModel = (FirmwareUpdateSerialActivityViewModel)DataContext;
            // The two availability handlers overwrite one another, so the most recently checked
            // button decides.
            firmwareUpdateActivityViewModel.EthernetAvailability = FirmwareUpdateBaseActivityViewModel.Availability.Unavailable;
        }

        private void HasEthernetAvailable_OnChecked(object sender, RoutedEventArgs e)
        {
            var firmwareUpdateActivityViewModel = (FirmwareUpdateSerialActivityViewModel)DataContext;
            firmwareUpdateActivityViewModel.EthernetAvailability = (FirmwareUpdateBaseActivityViewModel.Availability.Available);
        }
    }
}
