namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Settings of the adjustment of one generator current.
	/// </summary>
	public class LarsCoulGeneratorAdjustmentInputParameter : GenericRecord
	{
		private ELarsCoulGeneratorCurrent generator_current_modeField;

		private int number_of_replicatesField;

		private int delay_timeField;

		private int break_timeField;

		private int intervalField;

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

		public int delay_time
		{
			get
			{
				return delay_timeField;
			}
			set
			{
				delay_timeField = value;
			}
		}

		public int break_time
		{
			get
			{
				return break_timeField;
			}
			set
			{
				break_timeField = value;
			}
		}

		public int interval
		{
			get
			{
				return intervalField;
			}
			set
			{
				intervalField = value;
			}
		}
	}
}
