/*
 * Code-behind for the burette volume view; its constructor only calls InitializeComponent to build
 * the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetVolume
{
    /// <summary>
    /// Interaction logic for SetVolumeActivityView.xaml
    /// </summary>
    public partial class SetVolumeActivityView : UserControl
    {
        public SetVolumeActivityView()
        {
            this.InitializeComponent();
        }
    }
}
