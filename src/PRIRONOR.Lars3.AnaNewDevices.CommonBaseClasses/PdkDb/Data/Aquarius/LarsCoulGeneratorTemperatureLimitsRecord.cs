namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Temperature range within which the generator interface is calibrated.
	/// </summary>
	public class LarsCoulGeneratorTemperatureLimitsRecord : GenericRecord
	{
		private decfloat lower_temperature_limitField;

		private ECommonUnit lower_temperature_limit_unitField;

		private decfloat upper_temperature_limitField;

		private ECommonUnit upper_temperature_limit_unitField;

		public decfloat lower_temperature_limit
		{
			get
			{
				return lower_temperature_limitField;
			}
			set
			{
				lower_temperature_limitField = value;
			}
		}

		public ECommonUnit lower_temperature_limit_unit
		{
			get
			{
				return lower_temperature_limit_unitField;
			}
			set
			{
				lower_temperature_limit_unitField = value;
			}
		}

		public decfloat upper_temperature_limit
		{
			get
			{
				return upper_temperature_limitField;
			}
			set
			{
				upper_temperature_limitField = value;
			}
		}

		public ECommonUnit upper_temperature_limit_unit
		{
			get
			{
				return upper_temperature_limit_unitField;
			}
			set
			{
				upper_temperature_limit_unitField = value;
			}
		}
	}
}
