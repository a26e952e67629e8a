/*
 * Holds one spindle compensation adjustment result: method, overall status and finish time, the
 * drive and micrometer involved, the service tool serial, the adjustment and its absolute standard
 * deviation each with a unit, and the limits they are judged against. Each property only reads or
 * writes its backing field.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Declares IXmlSerializable but defines no serialization methods itself, so those come from
	/// GenericRecord.
	/// </summary>
	public class LarsSpindleCompensationAdjustmentRecord : GenericRecord, IAquariusResult, IGenericRecord, System.Xml.Serialization.IXmlSerializable
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		/// <summary>
		/// Left unset, this holds DateTime.MinValue rather than null.
		/// </summary>
		private System.DateTime finished_date_timeField;

		private LarsDDrive ddriveField;

		private LarsMicrometer micrometerField;

		private string service_tool_snrField;

		/// <summary>
		/// Read together with spindle_adjustment_unit.
		/// </summary>
		private decfloat spindle_adjustmentField;

		private ECommonUnit spindle_adjustment_unitField;

		private decfloat abs_std_devField;

		private ECommonUnit abs_std_dev_unitField;

		/// <summary>
		/// Holds a reference to a separate limits object; it is null until assigned, and the same
		/// instance can be shared by several results.
		/// </summary>
		private LarsSpindleCompensationAdjustmentLimitsRecord limitsField;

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

		public LarsDDrive ddrive
		{
			get
			{
				return ddriveField;
			}
			set
			{
				ddriveField = value;
			}
		}

		public LarsMicrometer micrometer
		{
			get
			{
				return micrometerField;
			}
			set
			{
				micrometerField = value;
			}
		}

		public string service_tool_snr
		{
			get
			{
				return service_tool_snrField;
			}
			set
			{
				service_tool_snrField = value;
			}
		}

		public decfloat spindle_adjustment
		{
			get
			{
				return spindle_adjustmentField;
			}
			set
			{
				spindle_adjustmentField = value;
			}
		}

		public ECommonUnit spindle_adjustment_unit
		{
			get
			{
				return spindle_adjustment_unitField;
			}
			set
			{
				spindle_adjustment_unitField = value;
			}
		}

		public decfloat abs_std_dev
		{
			get
			{
				return abs_std_devField;
			}
			set
			{
				abs_std_devField = value;
			}
		}

		public ECommonUnit abs_std_dev_unit
		{
			get
			{
				return abs_std_dev_unitField;
			}
			set
			{
				abs_std_dev_unitField = value;
			}
		}

		public LarsSpindleCompensationAdjustmentLimitsRecord limits
		{
			get
			{
				return limitsField;
			}
			set
			{
				limitsField = value;
			}
		}
	}
}
