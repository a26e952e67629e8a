namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the backlight check of a terminal at 100, 50 and 0 percent brightness.
	/// </summary>
	public class LarsBacklightTestRecord : GenericRecord
	{
		private EAquariusStatus backlight_100Field;

		private EAquariusStatus backlight_50Field;

		private EAquariusStatus backlight_0Field;

		public EAquariusStatus backlight_100
		{
			get
			{
				return backlight_100Field;
			}
			set
			{
				backlight_100Field = value;
			}
		}

		public EAquariusStatus backlight_50
		{
			get
			{
				return backlight_50Field;
			}
			set
			{
				backlight_50Field = value;
			}
		}

		public EAquariusStatus backlight_0
		{
			get
			{
				return backlight_0Field;
			}
			set
			{
				backlight_0Field = value;
			}
		}
	}
}
