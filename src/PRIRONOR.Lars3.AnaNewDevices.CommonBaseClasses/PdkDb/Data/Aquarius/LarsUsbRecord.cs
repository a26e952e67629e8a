using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	[GeneratedCode("xsd", "4.8.3928.0")]
	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlType(Namespace = "")]
	[XmlRoot(Namespace = "", IsNullable = false)]
	public class LarsUsbRecord : GenericRecord, IAquariusResult, IGenericRecord, IXmlSerializable
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsMainResultUsb[] sequence_main_resultField;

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

		[XmlArrayItem("LarsMainResultUsb")]
		public LarsMainResultUsb[] sequence_main_result
		{
			get
			{
				return sequence_main_resultField;
			}
			set
			{
				sequence_main_resultField = value;
			}
		}
	}
}
