namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Settings of the dSens tests: the sensor and the service tools used.
	/// </summary>
	public class LarsDSensInputRecord : GenericRecord
	{
		private string sensor_snrField;

		private string resistor_adapter_box_snrField;

		private string dvm_snrField;

		public string sensor_snr
		{
			get
			{
				return sensor_snrField;
			}
			set
			{
				sensor_snrField = value;
			}
		}

		public string resistor_adapter_box_snr
		{
			get
			{
				return resistor_adapter_box_snrField;
			}
			set
			{
				resistor_adapter_box_snrField = value;
			}
		}

		public string dvm_snr
		{
			get
			{
				return dvm_snrField;
			}
			set
			{
				dvm_snrField = value;
			}
		}
	}
}
