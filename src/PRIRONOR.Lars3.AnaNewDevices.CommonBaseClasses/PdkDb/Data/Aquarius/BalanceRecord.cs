namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// The balance of a burette calibration as stored by the calibration tool management: its identity,
	/// certificate and how it is connected.
	/// </summary>
	public class BalanceRecord : GenericRecord
	{
		private string SerialNumberField;

		private string BalanceModelField;

		private string CertificateNumberField;

		private System.DateTime LastCertificationDateField;

		private string BalanceConnectedField;

		private BalanceTypeRecord BalanceTypeRecordField;

		public string SerialNumber
		{
			get
			{
				return SerialNumberField;
			}
			set
			{
				SerialNumberField = value;
			}
		}

		public string BalanceModel
		{
			get
			{
				return BalanceModelField;
			}
			set
			{
				BalanceModelField = value;
			}
		}

		public string CertificateNumber
		{
			get
			{
				return CertificateNumberField;
			}
			set
			{
				CertificateNumberField = value;
			}
		}

		public System.DateTime LastCertificationDate
		{
			get
			{
				return LastCertificationDateField;
			}
			set
			{
				LastCertificationDateField = value;
			}
		}

		public string BalanceConnected
		{
			get
			{
				return BalanceConnectedField;
			}
			set
			{
				BalanceConnectedField = value;
			}
		}

		public BalanceTypeRecord BalanceTypeRecord
		{
			get
			{
				return BalanceTypeRecordField;
			}
			set
			{
				BalanceTypeRecordField = value;
			}
		}
	}
}
