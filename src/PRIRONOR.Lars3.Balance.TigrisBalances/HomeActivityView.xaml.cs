/*
 * Code-behind for the home view; the constructor only builds the XAML-defined element tree through
 * InitializeComponent.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
   /// <summary>
   /// Interaktionslogik für HomeActivityView.xaml
   /// </summary>
   public partial class HomeActivityView
   {
      public HomeActivityView()
      {
         InitializeComponent();
      }
   }
}
