/*
 * Code-behind whose constructor only builds the view's markup-defined components through
 * InitializeComponent.
 */
using Prism.Commands;
using Prism.Events;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.External
{
    public partial class ExternalRepeatabilityAbaBaseTestActivityView
    {
        public ExternalRepeatabilityAbaBaseTestActivityView()
        {
            InitializeComponent();
        }
    }
}
