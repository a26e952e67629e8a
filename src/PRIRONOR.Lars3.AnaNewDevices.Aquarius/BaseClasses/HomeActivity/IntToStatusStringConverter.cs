/*
 * Converts an integer test result into display text for bindings: 0 gives failed, 1 passed, 2 low,
 * and any other number or null gives not performed. It works one way only, since ConvertBack
 * throws, and a non-null value that is not a boxed int makes the cast throw.
 */
using System;
using System.Windows.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity
{
    public class IntToStatusStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                switch ((int)value)
                {
                    case 0:
                        return AquariusText.Failed;
                    case 1:
                        return Text.TestResultPassed;
                    case 2:
                        return CommonBaseClassesText.Low;
                    default:
                        return AquariusText.NotPerformed;
                }
            }
            return AquariusText.NotPerformed;
        }
            
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
