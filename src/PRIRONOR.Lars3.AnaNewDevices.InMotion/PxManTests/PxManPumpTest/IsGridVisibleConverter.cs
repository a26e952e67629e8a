/*
 * Maps a PumpsTestState to the strings "Visible" or "Collapsed". Only ResetMechanicsState, or a
 * null value, gives "Collapsed", so the bound element hides while the mechanics are being reset.
 * Any other state shows it. ConvertBack throws.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManPumpTest
{
   using System;
   using System.Windows.Data;

   public class IsGridVisibleConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         if (value != null)
         {
            PumpsTestState state = (PumpsTestState)value;
            if (state != PumpsTestState.ResetMechanicsState)
            {
               return "Visible";
            }

            return "Collapsed";
         }

         return "Collapsed";
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         throw new NotImplementedException();
      } 
   }
}
