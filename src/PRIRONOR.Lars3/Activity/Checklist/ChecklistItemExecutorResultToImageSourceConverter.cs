/*
 * Maps a nullable ExecutorResult to a status icon taken from the application's resources, for a
 * WPF binding. Null and any result without an icon of its own, such as Timeout, Canceled or
 * NoInfo, show the open icon. ConvertBack throws, so the binding has to be one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace PRIRONOR.Lars3.Activity.Checklist
{
  public class ChecklistItemExecutorResultToImageSourceConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
      {
        return (ImageSource)Application.Current.FindResource("IcnStatusOpen");
      }

      // A value that is not null must be an ExecutorResult, or the cast throws.
      ExecutorResult result = (ExecutorResult)value;

      switch (result)
      {
        case ExecutorResult.Passed:
          return (ImageSource)Application.Current.FindResource("IcnStatusPassed");
        case ExecutorResult.Failed:
          return (ImageSource)Application.Current.FindResource("IcnStatusFailed");
        case ExecutorResult.NotAvailable:
          return (ImageSource)Application.Current.FindResource("IcnStatusNA");
        case ExecutorResult.Attention:
          return (ImageSource)Application.Current.FindResource("IcnStatusWarning");
        default:
          return (ImageSource)Application.Current.FindResource("IcnStatusOpen");
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
