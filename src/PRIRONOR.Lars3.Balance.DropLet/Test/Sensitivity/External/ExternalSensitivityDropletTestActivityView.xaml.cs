/*
 * Code-behind for the external sensitivity test view; it only loads its markup.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DropLet.Test.Sensitivity.External
{
  public partial class ExternalSensitivityDropletTestActivityView : ActivityView, IComponentConnector
  {
    public ExternalSensitivityDropletTestActivityView()
    {
      InitializeComponent();
    }
  }
}
