/*
 * Records one status for each status light colour (red, green, yellow and blue) as four
 * independent EAquariusStatus values.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class LarsStatuslightTestRecord : GenericRecord
	{
		/// <summary>
		/// Each colour is set separately, and nothing here combines them into a single pass or
		/// fail.
		/// </summary>
		private EAquariusStatus redField;

		private EAquariusStatus greenField;

		private EAquariusStatus yellowField;

		private EAquariusStatus blueField;

		public EAquariusStatus red
		{
			get
			{
				return redField;
			}
			set
			{
				redField = value;
			}
		}

		public EAquariusStatus green
		{
			get
			{
				return greenField;
			}
			set
			{
				greenField = value;
			}
		}

		public EAquariusStatus yellow
		{
			get
			{
				return yellowField;
			}
			set
			{
				yellowField = value;
			}
		}

		public EAquariusStatus blue
		{
			get
			{
				return blueField;
			}
			set
			{
				blueField = value;
			}
		}
	}
}
