namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of one sensor input: the sensor found on it and its signal check.
	/// </summary>
	public class LarsMainResultSensorInputCom : GenericRecord
	{
		private string sensor_inputField;

		private string chip_idField;

		private string snrField;

		private string sensor_typField;

		private EAquariusStatus detectionField;

		private EAquariusStatus signal_checkField;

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

		public string sensor_typ
		{
			get
			{
				return sensor_typField;
			}
			set
			{
				sensor_typField = value;
			}
		}

		public EAquariusStatus detection
		{
			get
			{
				return detectionField;
			}
			set
			{
				detectionField = value;
			}
		}

		public EAquariusStatus signal_check
		{
			get
			{
				return signal_checkField;
			}
			set
			{
				signal_checkField = value;
			}
		}
	}
}
