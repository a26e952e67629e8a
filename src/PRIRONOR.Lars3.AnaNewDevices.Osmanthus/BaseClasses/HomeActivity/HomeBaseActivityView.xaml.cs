/*
 * Code-behind for the home view, plus a one-way converter that turns integer status codes into
 * localized text for display.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.HomeActivity;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.HomeActivity
{
    /// <summary>
    /// Interaction logic for HomeBaseActivityView.xaml
    /// </summary>
    // ReSharper disable once UnusedMember.Global
    // ReSharper disable once PartialTypeWithSinglePart
    public partial class HomeBaseActivityView : ActivityView
    {
        public HomeBaseActivityView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// The mapping differs from the record text: here 2 shows as Low, and other codes show as not
    /// performed instead of a warning.
    /// </summary>
    public class IntToStatusStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Unboxing requires a boxed int; any other value type throws InvalidCastException.
                switch ((int)value)
                {
                    case 0:
                        return OsmanthusText.Failed;
                    case 1:
                        return OsmanthusText.Passed;
                    case 2:
                        return OsmanthusText.Low;
                    default:
                        return OsmanthusText.NotPerformed;
                }
            }
            else
            {
                return OsmanthusText.NotPerformed;
            }
        }

        /// <summary>
        /// Status text cannot be turned back into a code, so only one-way bindings are supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
