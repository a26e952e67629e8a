/*
 * WPF code-behind for the DSens calibration view, whose layout comes entirely from the XAML
 * markup.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.DSens.DSensCalibration
{
	/// <summary>
	/// Interaction logic for DSensCalibrationActivityView.xaml
	/// </summary>
	public partial class DSensCalibrationActivityView : UserControl, IComponentConnector
	{
		public DSensCalibrationActivityView()
		{
			// Builds the visual tree from the XAML; without this call the control stays empty.
			InitializeComponent();
		}
	}
}
