namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the piston force adjustment of a dDrive (firmware V2 and later).
	/// </summary>
	public class LarsDDrivePistonForceAdjustmentRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsDDrive ddriveField;

		private string service_tool_snrField;

		private decfloat force_adjustmentField;

		private ECommonUnit force_adjustment_unitField;

		private LarsDDrivePistonForceAdjustmentLimitsRecord limitsField;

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

		public decfloat force_adjustment
		{
			get
			{
				return force_adjustmentField;
			}
			set
			{
				force_adjustmentField = value;
			}
		}

		public ECommonUnit force_adjustment_unit
		{
			get
			{
				return force_adjustment_unitField;
			}
			set
			{
				force_adjustment_unitField = value;
			}
		}

		public LarsDDrivePistonForceAdjustmentLimitsRecord limits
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
