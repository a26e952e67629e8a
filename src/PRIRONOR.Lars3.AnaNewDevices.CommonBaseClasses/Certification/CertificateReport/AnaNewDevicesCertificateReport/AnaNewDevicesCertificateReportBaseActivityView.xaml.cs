/*
 * WPF code-behind for a user control whose layout lives in the matching XAML; the constructor only
 * builds that markup.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.AnaNewDevicesCertificateReport
{
    /// <summary>
    /// Interaction logic for AnaNewDevicesCertificateReportBaseActivityView.xaml
    /// </summary>
    public partial class AnaNewDevicesCertificateReportBaseActivityView : UserControl
    {
        public AnaNewDevicesCertificateReportBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
