/*
 * Code-behind of the WPF service activity view; it only loads its XAML markup.
 */
using PRIRONOR.Lars3.Style.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


namespace PRIRONOR.Lars3.Ana.Test
{
    /// <summary>
    /// Interface logic of ServiceActivityView.
    /// </summary>
    public partial class ServiceActivityView : ActivityView
    {
        public ServiceActivityView()
        {
            InitializeComponent();
        }
    }
}
