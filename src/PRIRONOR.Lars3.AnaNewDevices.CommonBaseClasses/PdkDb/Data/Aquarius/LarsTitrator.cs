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
	public class LarsTitrator : GenericRecord
	{
		private string snrField;

		private string type_infoField;

		private string sw_versionField;

		public string snr
		{
			get
			{
				return snrField;
			}
			set
			{
				snrField = value;
			}
		}

		public string type_info
		{
			get
			{
				return type_infoField;
			}
			set
			{
				type_infoField = value;
			}
		}

		public string sw_version
		{
			get
			{
				return sw_versionField;
			}
			set
			{
				sw_versionField = value;
			}
		}
	}
}
