namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// DC voltage accuracy of a multimeter used as reference equipment, kept as text.
	/// </summary>
	public class DcVoltageAccuracyRecord : GenericRecord
	{
		private string AccuracyField;

		public string Accuracy
		{
			get
			{
				return AccuracyField;
			}
			set
			{
				AccuracyField = value;
			}
		}
	}
}
