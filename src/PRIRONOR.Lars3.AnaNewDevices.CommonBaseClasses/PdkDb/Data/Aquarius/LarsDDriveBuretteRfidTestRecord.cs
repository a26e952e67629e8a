namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the RFID test of a dDrive reading the chip of its burette.
	/// </summary>
	public class LarsDDriveBuretteRfidTestRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsDDrive ddriveField;

		private LarsBurette buretteField;

		private EAquariusStatus detection_statusField;

		private EAquariusStatus data_integrity_statusField;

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

		public EAquariusStatus detection_status
		{
			get
			{
				return detection_statusField;
			}
			set
			{
				detection_statusField = value;
			}
		}

		public EAquariusStatus data_integrity_status
		{
			get
			{
				return data_integrity_statusField;
			}
			set
			{
				data_integrity_statusField = value;
			}
		}
	}
}
