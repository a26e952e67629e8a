/*
 * WPF code-behind for the calibration's define-modules view, whose layout comes entirely from the
 * XAML markup.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.DefineModules
{
	/// <summary>
	/// Interaction logic for DefineModulesActivityView.xaml
	/// </summary>
	public partial class DefineModulesActivityView : UserControl, IComponentConnector
	{
		public DefineModulesActivityView()
		{
			// Builds the visual tree from the XAML; without this call the control stays empty.
			InitializeComponent();
		}
	}
}
