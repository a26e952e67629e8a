namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Identity of a sensor (dSens) in a result record: its input, chip, serial number and type.
	/// </summary>
	public class LarsSensor : GenericRecord
	{
		private string sensor_inputField;

		private string chip_idField;

		private string snrField;

		private string sensor_typField;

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
	}
}
