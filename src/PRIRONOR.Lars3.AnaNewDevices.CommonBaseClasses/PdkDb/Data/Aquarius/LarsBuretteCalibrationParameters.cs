namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Settings and weighed test points of a burette calibration series.
	/// </summary>
	public class LarsBuretteCalibrationParameters : GenericRecord
	{
		private long number_of_replicatesField;

		private decfloat rel_target_volumeField;

		private ECommonUnit rel_target_volume_unitField;

		private bool reset_to_zeroField;

		private LarsBuretteCalibrationTestPoint[] test_pointField;

		public long number_of_replicates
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

		public decfloat rel_target_volume
		{
			get
			{
				return rel_target_volumeField;
			}
			set
			{
				rel_target_volumeField = value;
			}
		}

		public ECommonUnit rel_target_volume_unit
		{
			get
			{
				return rel_target_volume_unitField;
			}
			set
			{
				rel_target_volume_unitField = value;
			}
		}

		public bool reset_to_zero
		{
			get
			{
				return reset_to_zeroField;
			}
			set
			{
				reset_to_zeroField = value;
			}
		}

		public LarsBuretteCalibrationTestPoint[] test_point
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
