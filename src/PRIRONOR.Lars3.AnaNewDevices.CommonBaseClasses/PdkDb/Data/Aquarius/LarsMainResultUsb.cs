namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of one USB port in a USB test: whether a device was detected on the port and whether
	/// it communicated.
	/// </summary>
	public class LarsMainResultUsb : GenericRecord
	{
		private string usb_portField;

		private EAquariusStatus detectionField;

		private EAquariusStatus communicationField;

		public string usb_port
		{
			get
			{
				return usb_portField;
			}
			set
			{
				usb_portField = value;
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

		public EAquariusStatus communication
		{
			get
			{
				return communicationField;
			}
			set
			{
				communicationField = value;
			}
		}
	}
}
