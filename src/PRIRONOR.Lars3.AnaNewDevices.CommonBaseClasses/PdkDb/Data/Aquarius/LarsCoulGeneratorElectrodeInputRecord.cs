namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Settings of the generator electrode tests: the electrode tested.
	/// </summary>
	public class LarsCoulGeneratorElectrodeInputRecord : GenericRecord
	{
		private string electrode_snrField;

		public string electrode_snr
		{
			get
			{
				return electrode_snrField;
			}
			set
			{
				electrode_snrField = value;
			}
		}
	}
}
