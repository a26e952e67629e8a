/*
 * Holds one terminal test result: method, overall status and finish time, the titrator tested,
 * separate statuses for display, touch and sound, and nested records for the backlight and status
 * light checks. The overall status is stored as given and is not derived from the individual
 * checks.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Serialization members for IXmlSerializable are not declared here and are inherited from
	/// GenericRecord.
	/// </summary>
	public class LarsTerminalTestRecord : GenericRecord, IAquariusResult, IGenericRecord, System.Xml.Serialization.IXmlSerializable
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		/// <summary>
		/// Holds DateTime.MinValue until set.
		/// </summary>
		private System.DateTime finished_date_timeField;

		private LarsTitrator titratorField;

		private EAquariusStatus displayField;

		private EAquariusStatus touchField;

		/// <summary>
		/// Nested records are references that stay null until assigned, so readers need to check
		/// them before use.
		/// </summary>
		private LarsBacklightTestRecord backlightField;

		private LarsStatuslightTestRecord statuslightField;

		private EAquariusStatus soundField;

		public string method_id
		{
			get
			{
				return method_idField;
			}
			set
			{
				method_idField = value;
			}
		}

		public EAquariusStatus overall_status
		{
			get
			{
				return overall_statusField;
			}
			set
			{
				overall_statusField = value;
			}
		}

		public System.DateTime finished_date_time
		{
			get
			{
				return finished_date_timeField;
			}
			set
			{
				finished_date_timeField = value;
			}
		}

		public LarsTitrator titrator
		{
			get
			{
				return titratorField;
			}
			set
			{
				titratorField = value;
			}
		}

		public EAquariusStatus display
		{
			get
			{
				return displayField;
			}
			set
			{
				displayField = value;
			}
		}

		public EAquariusStatus touch
		{
			get
			{
				return touchField;
			}
			set
			{
				touchField = value;
			}
		}

		public LarsBacklightTestRecord backlight
		{
			get
			{
				return backlightField;
			}
			set
			{
				backlightField = value;
			}
		}

		public LarsStatuslightTestRecord statuslight
		{
			get
			{
				return statuslightField;
			}
			set
			{
				statuslightField = value;
			}
		}

		public EAquariusStatus sound
		{
			get
			{
				return soundField;
			}
			set
			{
				soundField = value;
			}
		}
	}
}
