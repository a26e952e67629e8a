namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Limits of the piston force adjustment of a dDrive.
	/// </summary>
	public class LarsDDrivePistonForceAdjustmentLimitsRecord : GenericRecord
	{
		private string dummy_keyField;

		private int number_of_replicatesField;

		private decfloat max_abs_std_devField;

		private ECommonUnit max_rel_std_dev_unitField;

		private decfloat max_adjustment_toleranceField;

		private ECommonUnit max_adjustment_tolerance_unitField;

		private decfloat lower_limit_forceField;

		private decfloat upper_limit_forceField;

		private decfloat lower_limit_posField;

		private decfloat upper_limit_posField;

		private decfloat adjustment_target_forceField;

		private decfloat pre_test_tolerance_forceField;

		private decfloat lower_adjustment_limitField;

		private decfloat upper_adjustment_limitField;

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

		public decfloat max_abs_std_dev
		{
			get
			{
				return max_abs_std_devField;
			}
			set
			{
				max_abs_std_devField = value;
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

		public decfloat lower_limit_force
		{
			get
			{
				return lower_limit_forceField;
			}
			set
			{
				lower_limit_forceField = value;
			}
		}

		public decfloat upper_limit_force
		{
			get
			{
				return upper_limit_forceField;
			}
			set
			{
				upper_limit_forceField = value;
			}
		}

		public decfloat lower_limit_pos
		{
			get
			{
				return lower_limit_posField;
			}
			set
			{
				lower_limit_posField = value;
			}
		}

		public decfloat upper_limit_pos
		{
			get
			{
				return upper_limit_posField;
			}
			set
			{
				upper_limit_posField = value;
			}
		}

		public decfloat adjustment_target_force
		{
			get
			{
				return adjustment_target_forceField;
			}
			set
			{
				adjustment_target_forceField = value;
			}
		}

		public decfloat pre_test_tolerance_force
		{
			get
			{
				return pre_test_tolerance_forceField;
			}
			set
			{
				pre_test_tolerance_forceField = value;
			}
		}

		public decfloat lower_adjustment_limit
		{
			get
			{
				return lower_adjustment_limitField;
			}
			set
			{
				lower_adjustment_limitField = value;
			}
		}

		public decfloat upper_adjustment_limit
		{
			get
			{
				return upper_adjustment_limitField;
			}
			set
			{
				upper_adjustment_limitField = value;
			}
		}
	}
}
