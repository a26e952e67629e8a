namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// The balance used by a burette calibration and how it is connected (RS232 settings when the balance
	/// sends its weights over RS232).
	/// </summary>
	public class LarsBalanceInputRecord : GenericRecord
	{
		private string snrField;

		private string infoField;

		private bool connectedField;

		private EBalanceType balance_typeField;

		private EBaudRate baud_rateField;

		private EDataBits data_bitsField;

		private EStopBits stop_bitsField;

		private EParity parityField;

		private EFlowControl flow_controlField;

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

		public string info
		{
			get
			{
				return infoField;
			}
			set
			{
				infoField = value;
			}
		}

		public bool connected
		{
			get
			{
				return connectedField;
			}
			set
			{
				connectedField = value;
			}
		}

		public EBalanceType balance_type
		{
			get
			{
				return balance_typeField;
			}
			set
			{
				balance_typeField = value;
			}
		}

		public EBaudRate baud_rate
		{
			get
			{
				return baud_rateField;
			}
			set
			{
				baud_rateField = value;
			}
		}

		public EDataBits data_bits
		{
			get
			{
				return data_bitsField;
			}
			set
			{
				data_bitsField = value;
			}
		}

		public EStopBits stop_bits
		{
			get
			{
				return stop_bitsField;
			}
			set
			{
				stop_bitsField = value;
			}
		}

		public EParity parity
		{
			get
			{
				return parityField;
			}
			set
			{
				parityField = value;
			}
		}

		public EFlowControl flow_control
		{
			get
			{
				return flow_controlField;
			}
			set
			{
				flow_controlField = value;
			}
		}
	}
}
