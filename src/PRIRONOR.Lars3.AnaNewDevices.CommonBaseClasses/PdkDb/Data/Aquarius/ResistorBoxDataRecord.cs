/*
 * Container record that holds one ResistorBoxRecord through a single property, which is null until
 * assigned.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class ResistorBoxDataRecord : GenericRecord
	{
		private ResistorBoxRecord ResistorBoxRecordField;

		public ResistorBoxRecord ResistorBoxRecord
		{
			get
			{
				return ResistorBoxRecordField;
			}
			set
			{
				ResistorBoxRecordField = value;
			}
		}
	}
}
