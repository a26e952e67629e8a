/*
 * Provides the code-behind for the least-squares view and two converters that derive its
 * visibility and enabled state from the linearization state. The view uses itself as its binding
 * source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LeastSquare
{
	/// <summary>
	/// Interaction logic for LeastSquareActivityView.xaml
	/// </summary>
	public partial class LeastSquareActivityView
	{
	    public LeastSquareActivityView()
		{
			InitializeComponent();
			DataContext = this;
		}
            

	}
    /// <summary>
    /// Returns Visible only when the bound value and the converter parameter are both
    /// LeastSquareLinState and equal. A null, or a failed cast such as a parameter passed as a
    /// plain string, gives Collapsed.
    /// </summary>
    public class LeastSquareStateVisibilityConverter : IMultiValueConverter
    {
	    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	    {
		    if ((values[0] != null)&&(parameter != null))
		    {
                LeastSquareLinState value;
			    LeastSquareLinState param;


                try
			    {
                    value = (LeastSquareLinState)values[0];
                    param = (LeastSquareLinState)parameter;
			    }
			    catch (Exception)
			    {
			        return Visibility.Collapsed;
			    }

			    if (value == param)
			    {
			        return Visibility.Visible;
			    }

			    return Visibility.Collapsed;

            }
		    else
		    {
		        return Visibility.Collapsed;
            }
	    }

	    public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
		    System.Globalization.CultureInfo culture)
	    {
		    throw new NotSupportedException();
	    }

        
    }
    /// <summary>
    /// Returns the strings true and false, not booleans: false while LsLinRunning or when the value
    /// is null, true in every other state.
    /// </summary>
    public class IsGridEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // A non-null value that is not a LeastSquareLinState throws here.
                var state = ((LeastSquareLinState)value);
                return state != LeastSquareLinState.LsLinRunning ? "true" : "false";

            }
            else
            {
                return "false";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
