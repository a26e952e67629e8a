/*
 * Maps an inMotion component status to one of three status icons from the application resources
 * for WPF bindings, such as the device status rows of the diagnostics view. Conversion works one
 * way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using inMotionService;
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Diagnostics
{
    public class StatusToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Open is the fallback for a null value and for any status not matched below.
            ImageSource result = (ImageSource)Application.Current.FindResource("IcnStatusOpen");
            if (value != null)
            {
                // The value is unboxed directly, so a non-null bound value of another kind, such
                // as a string, throws InvalidCastException.
                EInMotionComponentStatus status = (EInMotionComponentStatus)value;
                // Required + "Detected"
                if (status == EInMotionComponentStatus.requiredDetected || status == EInMotionComponentStatus.optionalDetected)
                {
                    // Detected counts as passed for both required and optional parts. Only a
                    // missing required part shows as failed, and a missing optional part stays
                    // open.
                    result = (ImageSource)Application.Current.FindResource("IcnStatusPassed");
                }

                // Required + Missing
                if (status == EInMotionComponentStatus.requiredMissing)
                {
                    result = (ImageSource)Application.Current.FindResource("IcnStatusFailed");
                }

                // Optional + Missing
                if (status == EInMotionComponentStatus.optionalMissing)
                {
                    result = (ImageSource)Application.Current.FindResource("IcnStatusOpen");
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is unsupported, so bindings that use this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
