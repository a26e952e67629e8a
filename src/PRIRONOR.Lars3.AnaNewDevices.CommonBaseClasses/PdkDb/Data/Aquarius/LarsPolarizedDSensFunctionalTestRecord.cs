namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the functional test of a polarized dSens sensor input: gain and offset of the
	/// polarization and of the measurement, checked against the multimeter.
	/// </summary>
	public class LarsPolarizedDSensFunctionalTestRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsSensor sensorField;

		private LarsDvm dvmField;

		private EAquariusStatus dvm_value_upol_diff_statusField;

		private EAquariusStatus dvm_value_upol_zero_statusField;

		private EAquariusStatus adc_value_upol_diff_statusField;

		private EAquariusStatus adc_value_upol_zero_statusField;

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

		public LarsDvm dvm
		{
			get
			{
				return dvmField;
			}
			set
			{
				dvmField = value;
			}
		}

		public EAquariusStatus dvm_value_upol_diff_status
		{
			get
			{
				return dvm_value_upol_diff_statusField;
			}
			set
			{
				dvm_value_upol_diff_statusField = value;
			}
		}

		public EAquariusStatus dvm_value_upol_zero_status
		{
			get
			{
				return dvm_value_upol_zero_statusField;
			}
			set
			{
				dvm_value_upol_zero_statusField = value;
			}
		}

		public EAquariusStatus adc_value_upol_diff_status
		{
			get
			{
				return adc_value_upol_diff_statusField;
			}
			set
			{
				adc_value_upol_diff_statusField = value;
			}
		}

		public EAquariusStatus adc_value_upol_zero_status
		{
			get
			{
				return adc_value_upol_zero_statusField;
			}
			set
			{
				adc_value_upol_zero_statusField = value;
			}
		}
	}
}
