/*
 * Code-behind for the Pm report view; it only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Report.CreateReport {
  /// <summary>
  /// Interaction logic for PmCreateReportActivityView.xaml
  /// </summary>
  public partial class PmCreateReportActivityView : UserControl {
    public PmCreateReportActivityView() {
      InitializeComponent();
    }
  }
}
