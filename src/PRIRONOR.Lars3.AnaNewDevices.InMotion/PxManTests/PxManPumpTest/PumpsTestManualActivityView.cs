namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManPumpTest
{
   public partial class PumpsTestManualActivityView : Style.Controls.ActivityView
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="PumpsTestManualActivityView"/> class.
      /// </summary>
      public PumpsTestManualActivityView()
      {
         InitializeComponent();
         // Bindings in this view resolve against the view itself.
         DataContext = this;
      }   
   }
}
