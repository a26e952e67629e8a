namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Settings of the burette tests: the burette tested.
	/// </summary>
	public class LarsBuretteInputRecord : GenericRecord
	{
		private string burette_snrField;

		public string burette_snr
		{
			get
			{
				return burette_snrField;
			}
			set
			{
				burette_snrField = value;
			}
		}
	}
}
