namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// One position of the piston stroke test with its limits.
	/// </summary>
	public class LarsMainResultDDrivePistonStrokeTest : GenericRecord
	{
		private string titleField;

		private EAquariusStatus testField;

		private decfloat positionField;

		private ECommonUnit position_unitField;

		private decfloat upper_limitField;

		private ECommonUnit upper_limit_unitField;

		private decfloat lower_limitField;

		private ECommonUnit lower_limit_unitField;

		public string title
		{
			get
			{
				return titleField;
			}
			set
			{
				titleField = value;
			}
		}

		public EAquariusStatus test
		{
			get
			{
				return testField;
			}
			set
			{
				testField = value;
			}
		}

		public decfloat position
		{
			get
			{
				return positionField;
			}
			set
			{
				positionField = value;
			}
		}

		public ECommonUnit position_unit
		{
			get
			{
				return position_unitField;
			}
			set
			{
				position_unitField = value;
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
