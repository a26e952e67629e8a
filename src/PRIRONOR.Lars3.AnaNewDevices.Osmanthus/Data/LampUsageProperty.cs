using System;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
	/// <summary>
	/// Lamp usage rule: a whole number of hours, not negative.
	/// </summary>
	public class LampUsageProperty : StringBaseProperty
	{
		public LampUsageProperty(string propertyName, string defaultValue, string currentValue)
			: base(propertyName, defaultValue, currentValue)
		{
		}

		protected override void CheckValue(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				throw new ArgumentException(OsmanthusText.ArgumentExceptionEmptyFieldNotAllowed);
			}
			int usage;
			if (!int.TryParse(value, out usage) || usage < 0)
			{
				throw new ArgumentException(OsmanthusText.OnlyPositiveWholeNumbers);
			}
		}
	}
}
