/*
 * Hosts the XAML view of the transport preparation activity; the constructor only loads its
 * component tree.
 */
using System.Windows.Controls;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <include file='Doc\TransportPreparationActivityView.xml' path='doc/members/member[@name="T:TransportPreparationActivityView"]/*' />
    public partial class TransportPreparationActivityView : ActivityView
    {
        public TransportPreparationActivityView()
        {
            InitializeComponent();
        }
    }
}
