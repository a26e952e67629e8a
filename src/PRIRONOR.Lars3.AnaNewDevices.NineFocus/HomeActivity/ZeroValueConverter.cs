namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.HomeActivity
{
	using System;
	using System.Globalization;
	using System.Windows.Data;
	using NotImplementedException = System.NotImplementedException;

	/// <summary>
	/// Zero value to "" converter 
	/// </summary>
	/// <seealso cref="System.Windows.Data.IValueConverter" />
	public class ZeroValueConverter : IValueConverter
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
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string valueString = "";

			if (value != null)
			{
				valueString = value.ToString();

				// Both "0" and "19" are shown as empty text; any other value is shown as its
				// ToString text, and null also gives empty text.
				if (valueString == "0" || valueString == "19")
				{
					valueString = "";
				}
			}
			return valueString;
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
		/// <exception cref="NotImplementedException"> - This converter is not implemented
		/// for convert back to the host.</exception>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only; writing back throws.
			throw new NotImplementedException();
		}
	}
}
