namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
	/// <summary>
	/// Lamp usage of the UV lamp, counted in flashes; the rule is that of
	/// <see cref="LampUsageProperty"/>.
	/// </summary>
	public class LampUsagePropertyFlashes : LampUsageProperty
	{
		public LampUsagePropertyFlashes(string propertyName, string defaultValue, string currentValue)
			: base(propertyName, defaultValue, currentValue)
		{
		}
	}
}
