/*
 * Code-behind for a WPF user control whose constructor only loads the XAML-defined content through
 * InitializeComponent. The class is excluded from code coverage and holds no logic of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleSerialNumber
{
    /// <summary>
    /// Interaction logic for ModuleSerialNumberBaseActivityView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ModuleSerialNumberBaseActivityView : UserControl
    {
        public ModuleSerialNumberBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
