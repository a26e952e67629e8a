namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the sensor cable test.
	/// </summary>
	public class LarsSensorCableFunctionalTestRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private string sensor_inputField;

		private string chip_idField;

		private string snrField;

		private EAquariusStatus communication_statusField;

		private EAquariusStatus signal_check_statusField;

		private int test_duration_secondsField;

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

		public string sensor_input
		{
			get
			{
				return sensor_inputField;
			}
			set
			{
				sensor_inputField = value;
			}
		}

		public string chip_id
		{
			get
			{
				return chip_idField;
			}
			set
			{
				chip_idField = value;
			}
		}

		public string snr
		{
			get
			{
				return snrField;
			}
			set
			{
				snrField = value;
			}
		}

		public EAquariusStatus communication_status
		{
			get
			{
				return communication_statusField;
			}
			set
			{
				communication_statusField = value;
			}
		}

		public EAquariusStatus signal_check_status
		{
			get
			{
				return signal_check_statusField;
			}
			set
			{
				signal_check_statusField = value;
			}
		}

		public int test_duration_seconds
		{
			get
			{
				return test_duration_secondsField;
			}
			set
			{
				test_duration_secondsField = value;
			}
		}
	}
}
