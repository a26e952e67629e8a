namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.HomeActivity
{
	using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
	using Property = PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties.NineFocusText;

	using System;
	using System.Globalization;
	using System.Windows.Data;
	using NotImplementedException = System.NotImplementedException;

	/// <summary>
	/// Boolean to yes or no converter
	/// </summary>
	/// <seealso cref="System.Windows.Data.IValueConverter" />
	public class BooleanToYesNoConverter : IValueConverter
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
			if (value != null)
			{
				// Non-null values must be boxed bools, or the cast throws InvalidCastException.
				if ((bool) value == true)
				{
					return NineFocusText.Yes;
				}
				else
				{
					return NineFocusText.No;
				}
			}
			else
			{
				// null is shown as No, the same as false, so an unknown value cannot be told apart
				// from a false one.
				return NineFocusText.No;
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
			// One-way only; writing back throws.
			throw new NotImplementedException();
		}
	}
}
