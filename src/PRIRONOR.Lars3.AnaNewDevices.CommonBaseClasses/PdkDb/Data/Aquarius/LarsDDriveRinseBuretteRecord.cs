namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the rinse burette test.
	/// </summary>
	public class LarsDDriveRinseBuretteRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsDDrive ddriveField;

		private LarsBurette buretteField;

		private int cyclesField;

		private bool empty_modeField;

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

		public int cycles
		{
			get
			{
				return cyclesField;
			}
			set
			{
				cyclesField = value;
			}
		}

		public bool empty_mode
		{
			get
			{
				return empty_modeField;
			}
			set
			{
				empty_modeField = value;
			}
		}
	}
}
