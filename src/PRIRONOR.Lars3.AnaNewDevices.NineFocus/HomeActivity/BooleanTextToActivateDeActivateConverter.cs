namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.HomeActivity
{
	using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
	using Property = PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties.NineFocusText;

	using System;
	using System.Globalization;
	using System.Windows.Data;
	using NotImplementedException = System.NotImplementedException;

	/// <summary>
	/// Boolean text to on or off converter
	/// </summary>
	/// <seealso cref="System.Windows.Data.IValueConverter" />
	public class BooleanTextToActivateDeactivateConverter : IValueConverter
	{
		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns <see langword="null" />, the valid <see langword="null" /> value is used.
		/// </returns>
		public object Convert(
			object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null value yields an empty string rather than the Off text.
			if (value != null)
			{
				bool isOn;
				// The return value is ignored; text that is not "True" or "False" (any case)
				// leaves isOn false and shows Off.
				bool.TryParse((string) value, out isOn);

                if (isOn == true)
				{
					return NineFocusText.On;
				}
				else
				{
					return NineFocusText.Off;
				}
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns <see langword="null" />, the valid null value is used.
		/// </returns>
		/// <exception cref="NotImplementedException"></exception>
		public object ConvertBack(
			object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only; a two-way binding would throw here.
			throw new NotImplementedException();
		}
	}
}
