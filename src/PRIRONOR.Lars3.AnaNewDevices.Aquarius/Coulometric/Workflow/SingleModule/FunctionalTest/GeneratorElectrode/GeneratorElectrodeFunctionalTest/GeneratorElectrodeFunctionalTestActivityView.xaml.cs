/*
 * WPF code-behind for the generator-electrode functional-test view, whose layout comes entirely
 * from the XAML markup.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.GeneratorElectrodeFunctionalTest
{
	/// <summary>
	/// Interaction logic for GeneratorElectrodeFunctionalTestActivityView.xaml
	/// </summary>
	public partial class GeneratorElectrodeFunctionalTestActivityView : UserControl, IComponentConnector
	{
		public GeneratorElectrodeFunctionalTestActivityView()
		{
			// Builds the visual tree from the XAML; without this call the control stays empty and
			// its named elements are unset.
			InitializeComponent();
		}
	}
}
