/*
 * Maps a PumpsTestState to the strings "true" or "false" for an enabled binding. Only ReadyState
 * and PumpTestFailedState give "true", so the grid is usable when idle or after a failed run.
 * Every other state, and null, gives "false". ConvertBack throws.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManPumpTest
{
   using System;
   using System.Globalization;
   using System.Windows.Data;

   public class IsGridEnabledConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         if (value != null)
         {
            PumpsTestState state = (PumpsTestState)value;
            if (state == PumpsTestState.ReadyState || state == PumpsTestState.PumpTestFailedState)
            {
               return "true";
            }

            return "false";
         }

         return "false";
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }
}
