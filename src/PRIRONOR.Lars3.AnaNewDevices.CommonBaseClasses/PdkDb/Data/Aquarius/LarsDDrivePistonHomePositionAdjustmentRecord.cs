namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the piston home position adjustment of a dDrive.
	/// </summary>
	public class LarsDDrivePistonHomePositionAdjustmentRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsDDrive ddriveField;

		private string service_tool_snrField;

		private decfloat new_positionField;

		private ECommonUnit new_position_unitField;

		private decfloat former_positionField;

		private ECommonUnit former_position_unitField;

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

		public decfloat new_position
		{
			get
			{
				return new_positionField;
			}
			set
			{
				new_positionField = value;
			}
		}

		public ECommonUnit new_position_unit
		{
			get
			{
				return new_position_unitField;
			}
			set
			{
				new_position_unitField = value;
			}
		}

		public decfloat former_position
		{
			get
			{
				return former_positionField;
			}
			set
			{
				former_positionField = value;
			}
		}

		public ECommonUnit former_position_unit
		{
			get
			{
				return former_position_unitField;
			}
			set
			{
				former_position_unitField = value;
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
