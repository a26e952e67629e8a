namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Adjustment of one generator current.
	/// </summary>
	public class LarsCoulGeneratorAdjustmentResults : GenericRecord
	{
		private int indexField;

		private EAquariusStatus statusField;

		private ELarsCoulGeneratorCurrent generator_current_modeField;

		private decfloat generator_currentField;

		private ECommonUnit generator_current_unitField;

		private decfloat generator_former_currentField;

		private ECommonUnit generator_former_current_unitField;

		private decfloat generator_target_currentField;

		private ECommonUnit generator_target_current_unitField;

		private decfloat rel_std_devField;

		private ECommonUnit rel_std_dev_unitField;

		public int index
		{
			get
			{
				return indexField;
			}
			set
			{
				indexField = value;
			}
		}

		public EAquariusStatus status
		{
			get
			{
				return statusField;
			}
			set
			{
				statusField = value;
			}
		}

		public ELarsCoulGeneratorCurrent generator_current_mode
		{
			get
			{
				return generator_current_modeField;
			}
			set
			{
				generator_current_modeField = value;
			}
		}

		public decfloat generator_current
		{
			get
			{
				return generator_currentField;
			}
			set
			{
				generator_currentField = value;
			}
		}

		public ECommonUnit generator_current_unit
		{
			get
			{
				return generator_current_unitField;
			}
			set
			{
				generator_current_unitField = value;
			}
		}

		public decfloat generator_former_current
		{
			get
			{
				return generator_former_currentField;
			}
			set
			{
				generator_former_currentField = value;
			}
		}

		public ECommonUnit generator_former_current_unit
		{
			get
			{
				return generator_former_current_unitField;
			}
			set
			{
				generator_former_current_unitField = value;
			}
		}

		public decfloat generator_target_current
		{
			get
			{
				return generator_target_currentField;
			}
			set
			{
				generator_target_currentField = value;
			}
		}

		public ECommonUnit generator_target_current_unit
		{
			get
			{
				return generator_target_current_unitField;
			}
			set
			{
				generator_target_current_unitField = value;
			}
		}

		public decfloat rel_std_dev
		{
			get
			{
				return rel_std_devField;
			}
			set
			{
				rel_std_devField = value;
			}
		}

		public ECommonUnit rel_std_dev_unit
		{
			get
			{
				return rel_std_dev_unitField;
			}
			set
			{
				rel_std_dev_unitField = value;
			}
		}
	}
}
