namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Burette calibration: the settings sent to the device and, in the result, the weighed test points.
	/// </summary>
	public class LarsBuretteCalibrationRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsBurette buretteField;

		private LarsDDrive ddriveField;

		private LarsBalanceInputRecord balanceField;

		private System.DateTime begin_date_timeField;

		private string titrator_swField;

		private string ddrive_swField;

		private LarsBuretteCalibrationParameters[] sequence_main_resultField;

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

		public LarsBurette burette
		{
			get
			{
				return buretteField;
			}
			set
			{
				buretteField = value;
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

		public LarsBalanceInputRecord balance
		{
			get
			{
				return balanceField;
			}
			set
			{
				balanceField = value;
			}
		}

		public System.DateTime begin_date_time
		{
			get
			{
				return begin_date_timeField;
			}
			set
			{
				begin_date_timeField = value;
			}
		}

		public string titrator_sw
		{
			get
			{
				return titrator_swField;
			}
			set
			{
				titrator_swField = value;
			}
		}

		public string ddrive_sw
		{
			get
			{
				return ddrive_swField;
			}
			set
			{
				ddrive_swField = value;
			}
		}

		public LarsBuretteCalibrationParameters[] sequence_main_result
		{
			get
			{
				return sequence_main_resultField;
			}
			set
			{
				sequence_main_resultField = value;
			}
		}
	}
}
