/*
 * Code-behind of the absolute linearity test view; it only loads the component tree defined in
 * XAML.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Absolute
{
    /// <summary>
    /// Interaction logic for LinearityAbsoluteBaseTestActivityView.xaml
    /// </summary>
    public partial class LinearityAbsoluteBaseTestActivityView : ActivityView
    {
        public LinearityAbsoluteBaseTestActivityView()
        {
            InitializeComponent();
        }
    }
}
