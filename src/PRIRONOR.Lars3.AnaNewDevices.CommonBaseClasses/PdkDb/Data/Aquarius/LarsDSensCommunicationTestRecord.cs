namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the communication test of a dSens sensor.
	/// </summary>
	public class LarsDSensCommunicationTestRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsSensor sensorField;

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
