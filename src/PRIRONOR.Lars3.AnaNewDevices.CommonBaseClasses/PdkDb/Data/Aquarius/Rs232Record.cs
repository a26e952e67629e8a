/*
 * Holds RS-232 port settings (baud rate, data bits, stop bits, parity and flow control) all as
 * strings.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class Rs232Record : GenericRecord
	{
		/// <summary>
		/// Numeric settings such as baud rate are stored as text, so converting them and rejecting
		/// invalid values is left to the code that reads this record.
		/// </summary>
		private string BaudRateField;

		private string DataBitsField;

		private string StopBitsField;

		private string ParityField;

		private string FlowControlField;

		public string BaudRate
		{
			get
			{
				return BaudRateField;
			}
			set
			{
				BaudRateField = value;
			}
		}

		public string DataBits
		{
			get
			{
				return DataBitsField;
			}
			set
			{
				DataBitsField = value;
			}
		}

		public string StopBits
		{
			get
			{
				return StopBitsField;
			}
			set
			{
				StopBitsField = value;
			}
		}

		public string Parity
		{
			get
			{
				return ParityField;
			}
			set
			{
				ParityField = value;
			}
		}

		public string FlowControl
		{
			get
			{
				return FlowControlField;
			}
			set
			{
				FlowControlField = value;
			}
		}
	}
}
