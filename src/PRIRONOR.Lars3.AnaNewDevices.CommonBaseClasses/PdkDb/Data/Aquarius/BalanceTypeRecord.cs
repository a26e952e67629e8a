namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// How the balance of a burette calibration is connected, with its RS232 settings.
	/// </summary>
	public class BalanceTypeRecord : GenericRecord
	{
		private string BalanceTypeField;

		private Rs232Record Rs232RecordField;

		public string BalanceType
		{
			get
			{
				return BalanceTypeField;
			}
			set
			{
				BalanceTypeField = value;
			}
		}

		public Rs232Record Rs232Record
		{
			get
			{
				return Rs232RecordField;
			}
			set
			{
				Rs232RecordField = value;
			}
		}
	}
}
