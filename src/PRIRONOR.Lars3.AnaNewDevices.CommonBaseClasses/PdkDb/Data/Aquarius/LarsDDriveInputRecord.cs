namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Settings of the dDrive tests: the drive and the service tools used.
	/// </summary>
	public class LarsDDriveInputRecord : GenericRecord
	{
		private string drive_snrField;

		private string micrometer_adapter_snrField;

		private string piston_force_tool_snrField;

		private string homeposition_adjustment_tool_snrField;

		private string micrometer_snrField;

		public string drive_snr
		{
			get
			{
				return drive_snrField;
			}
			set
			{
				drive_snrField = value;
			}
		}

		public string micrometer_adapter_snr
		{
			get
			{
				return micrometer_adapter_snrField;
			}
			set
			{
				micrometer_adapter_snrField = value;
			}
		}

		public string piston_force_tool_snr
		{
			get
			{
				return piston_force_tool_snrField;
			}
			set
			{
				piston_force_tool_snrField = value;
			}
		}

		public string homeposition_adjustment_tool_snr
		{
			get
			{
				return homeposition_adjustment_tool_snrField;
			}
			set
			{
				homeposition_adjustment_tool_snrField = value;
			}
		}

		public string micrometer_snr
		{
			get
			{
				return micrometer_snrField;
			}
			set
			{
				micrometer_snrField = value;
			}
		}
	}
}
