namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the adjustment of a polarized dSens sensor input: the adjustment values before and after.
	/// </summary>
	public class LarsPolarizedDSensAdjustmentRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsSensor sensorField;

		private LarsDvm dvmField;

		private PolarizedDSensAdjustmentValues new_adjustment_valuesField;

		private PolarizedDSensAdjustmentValues old_adjustment_valuesField;

		public string method_id
		{
			get
			{
				return method_idField;
			}
			set
			{
				method_idField = value;
			}
		}

		public EAquariusStatus overall_status
		{
			get
			{
				return overall_statusField;
			}
			set
			{
				overall_statusField = value;
			}
		}

		public System.DateTime finished_date_time
		{
			get
			{
				return finished_date_timeField;
			}
			set
			{
				finished_date_timeField = value;
			}
		}

		public LarsSensor sensor
		{
			get
			{
				return sensorField;
			}
			set
			{
				sensorField = value;
			}
		}

		public LarsDvm dvm
		{
			get
			{
				return dvmField;
			}
			set
			{
				dvmField = value;
			}
		}

		public PolarizedDSensAdjustmentValues new_adjustment_values
		{
			get
			{
				return new_adjustment_valuesField;
			}
			set
			{
				new_adjustment_valuesField = value;
			}
		}

		public PolarizedDSensAdjustmentValues old_adjustment_values
		{
			get
			{
				return old_adjustment_valuesField;
			}
			set
			{
				old_adjustment_valuesField = value;
			}
		}
	}
}
