/*
 * Multi-binding converter that returns Visibility.Collapsed for every input, whether or not the
 * first two values are null. Converting back is not supported.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManPumpTest
{
   using System;
   using System.Globalization;
   using System.Windows;
   using System.Windows.Data;

   public class AlwaysCollapsedConverter : IMultiValueConverter
   {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         if (values[0] != null && values[1] != null)
         {
            return Visibility.Collapsed;
         }

         return Visibility.Collapsed;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         // Any binding that writes back to the source lands here and throws, so bindings using
         // this converter must be one-way.
         throw new NotImplementedException();
      }
   }
}
