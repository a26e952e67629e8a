namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Limits of the piston force test of a dDrive.
	/// </summary>
	public class LarsDDrivePistonForceTestLimitsRecord : GenericRecord
	{
		private string dummy_keyField;

		private decfloat upper_limitField;

		private ECommonUnit upper_limit_unitField;

		private decfloat lower_limitField;

		private ECommonUnit lower_limit_unitField;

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

		public decfloat upper_limit
		{
			get
			{
				return upper_limitField;
			}
			set
			{
				upper_limitField = value;
			}
		}

		public ECommonUnit upper_limit_unit
		{
			get
			{
				return upper_limit_unitField;
			}
			set
			{
				upper_limit_unitField = value;
			}
		}

		public decfloat lower_limit
		{
			get
			{
				return lower_limitField;
			}
			set
			{
				lower_limitField = value;
			}
		}

		public ECommonUnit lower_limit_unit
		{
			get
			{
				return lower_limit_unitField;
			}
			set
			{
				lower_limit_unitField = value;
			}
		}
	}
}
