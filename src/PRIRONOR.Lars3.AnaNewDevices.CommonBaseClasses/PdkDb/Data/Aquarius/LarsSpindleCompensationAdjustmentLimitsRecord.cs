/*
 * Holds the limits that go with a spindle compensation adjustment result: replicate count, maximum
 * standard deviation and adjustment tolerance, with unit fields next to the measured limits. The
 * properties are plain field accessors with no validation.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class LarsSpindleCompensationAdjustmentLimitsRecord : GenericRecord
	{
		/// <summary>
		/// Starts as an empty string rather than null.
		/// </summary>
		private string dummy_keyField = "";

		/// <summary>
		/// Defaults to 3 replicates until set; the setter accepts any int, including zero or
		/// negative values.
		/// </summary>
		private int number_of_replicatesField = 3;

		private decfloat max_abs_std_devField;

		private ECommonUnit max_rel_std_dev_unitField;

		/// <summary>
		/// Read together with max_adjustment_tolerance_unit; the number alone carries no unit.
		/// </summary>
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
	}
}
