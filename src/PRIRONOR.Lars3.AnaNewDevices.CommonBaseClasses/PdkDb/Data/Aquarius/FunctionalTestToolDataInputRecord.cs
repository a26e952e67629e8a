namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Serial numbers (and the names of the micrometer and the digital multimeter) of the service tools for the functional tests, as stored by the service tool management.
	/// </summary>
	public class FunctionalTestToolDataInputRecord : GenericRecord
	{
		private string PistonForceToolField;

		private string MicrometerAdapterField;

		private string HomePositionAdjustmentToolField;

		private string ResistorAdapterBoxField;

		private string MicrometerField;

		private string DigitalMultimeterField;

		private string MicrometerNameField;

		private string DigitalMultimeterNameField;

		public string PistonForceTool
		{
			get
			{
				return PistonForceToolField;
			}
			set
			{
				PistonForceToolField = value;
			}
		}

		public string MicrometerAdapter
		{
			get
			{
				return MicrometerAdapterField;
			}
			set
			{
				MicrometerAdapterField = value;
			}
		}

		public string HomePositionAdjustmentTool
		{
			get
			{
				return HomePositionAdjustmentToolField;
			}
			set
			{
				HomePositionAdjustmentToolField = value;
			}
		}

		public string ResistorAdapterBox
		{
			get
			{
				return ResistorAdapterBoxField;
			}
			set
			{
				ResistorAdapterBoxField = value;
			}
		}

		public string Micrometer
		{
			get
			{
				return MicrometerField;
			}
			set
			{
				MicrometerField = value;
			}
		}

		public string DigitalMultimeter
		{
			get
			{
				return DigitalMultimeterField;
			}
			set
			{
				DigitalMultimeterField = value;
			}
		}

		public string MicrometerName
		{
			get
			{
				return MicrometerNameField;
			}
			set
			{
				MicrometerNameField = value;
			}
		}

		public string DigitalMultimeterName
		{
			get
			{
				return DigitalMultimeterNameField;
			}
			set
			{
				DigitalMultimeterNameField = value;
			}
		}
	}
}
