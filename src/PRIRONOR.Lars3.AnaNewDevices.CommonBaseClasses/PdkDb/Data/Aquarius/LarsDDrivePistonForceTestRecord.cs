namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the piston force test of a dDrive: the measured force and its limits.
	/// </summary>
	public class LarsDDrivePistonForceTestRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsDDrive ddriveField;

		private string service_tool_snrField;

		private decfloat forceField;

		private ECommonUnit force_unitField;

		private decfloat upper_limitField;

		private ECommonUnit upper_limit_unitField;

		private decfloat lower_limitField;

		private ECommonUnit lower_limit_unitField;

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

		public decfloat force
		{
			get
			{
				return forceField;
			}
			set
			{
				forceField = value;
			}
		}

		public ECommonUnit force_unit
		{
			get
			{
				return force_unitField;
			}
			set
			{
				force_unitField = value;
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
