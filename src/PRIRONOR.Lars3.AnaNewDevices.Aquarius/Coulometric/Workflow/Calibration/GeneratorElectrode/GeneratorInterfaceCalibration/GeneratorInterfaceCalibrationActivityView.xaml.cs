/*
 * WPF code-behind for the generator-interface calibration view, whose layout comes entirely from
 * the XAML markup.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.GeneratorInterfaceCalibration
{
	/// <summary>
	/// Interaction logic for GeneratorInterfaceCalibrationActivityView.xaml
	/// </summary>
	public partial class GeneratorInterfaceCalibrationActivityView : UserControl, IComponentConnector
	{
		public GeneratorInterfaceCalibrationActivityView()
		{
			// Builds the visual tree from the XAML; without this call the control stays empty and
			// its named elements are unset.
			InitializeComponent();
		}
	}
}
