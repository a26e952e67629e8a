namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Settings of the dPump tests: the pump tested.
	/// </summary>
	public class LarsPumpInputRecord : GenericRecord
	{
		private string pump_snrField;

		public string pump_snr
		{
			get
			{
				return pump_snrField;
			}
			set
			{
				pump_snrField = value;
			}
		}
	}
}
