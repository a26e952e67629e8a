namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Settings and measured test points of the piston calibration of a dDrive.
	/// </summary>
	public class LarsDDrivePistonCalibrationParameters : GenericRecord
	{
		private int number_of_replicatesField;

		private decfloat relative_strokeField;

		private ECommonUnit relative_stroke_unitField;

		private decfloat stroke_lengthField;

		private ECommonUnit stroke_length_unitField;

		private LarsDDrivePistonCalibrationTestPoint[] test_pointField;

		public int number_of_replicates
		{
			get
			{
				return number_of_replicatesField;
			}
			set
			{
				number_of_replicatesField = value;
			}
		}

		public decfloat relative_stroke
		{
			get
			{
				return relative_strokeField;
			}
			set
			{
				relative_strokeField = value;
			}
		}

		public ECommonUnit relative_stroke_unit
		{
			get
			{
				return relative_stroke_unitField;
			}
			set
			{
				relative_stroke_unitField = value;
			}
		}

		public decfloat stroke_length
		{
			get
			{
				return stroke_lengthField;
			}
			set
			{
				stroke_lengthField = value;
			}
		}

		public ECommonUnit stroke_length_unit
		{
			get
			{
				return stroke_length_unitField;
			}
			set
			{
				stroke_length_unitField = value;
			}
		}

		public LarsDDrivePistonCalibrationTestPoint[] test_point
		{
			get
			{
				return test_pointField;
			}
			set
			{
				test_pointField = value;
			}
		}
	}
}
