namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Limits of the generator interface adjustment.
	/// </summary>
	public class LarsCoulGeneratorAdjustmentLimitsRecord : GenericRecord
	{
		private string dummy_keyField;

		private decfloat lower_temperature_limitField;

		private ECommonUnit lower_temperature_limit_unitField;

		private decfloat upper_temperature_limitField;

		private ECommonUnit upper_temperature_limit_unitField;

		private decfloat max_rel_std_devField;

		private ECommonUnit max_rel_std_dev_unitField;

		private decfloat max_adjustment_toleranceField;

		private ECommonUnit max_adjustment_tolerance_unitField;

		public string dummy_key
		{
			get
			{
				return dummy_keyField;
			}
			set
			{
				dummy_keyField = value;
			}
		}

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

		public decfloat max_rel_std_dev
		{
			get
			{
				return max_rel_std_devField;
			}
			set
			{
				max_rel_std_devField = value;
			}
		}

		public ECommonUnit max_rel_std_dev_unit
		{
			get
			{
				return max_rel_std_dev_unitField;
			}
			set
			{
				max_rel_std_dev_unitField = value;
			}
		}

		public decfloat max_adjustment_tolerance
		{
			get
			{
				return max_adjustment_toleranceField;
			}
			set
			{
				max_adjustment_toleranceField = value;
			}
		}

		public ECommonUnit max_adjustment_tolerance_unit
		{
			get
			{
				return max_adjustment_tolerance_unitField;
			}
			set
			{
				max_adjustment_tolerance_unitField = value;
			}
		}
	}
}
