/*
 * Reads and edits LINQ to XML documents whose data sit in record elements, each marked by a type
 * attribute and holding param elements marked by a name attribute. Instance methods load result
 * and tool files, read single values or value lists, and change param values in place. For
 * example, ChangeAllCalibMeterValues reads each value with ReadXmlParam and writes it with
 * ChangeXmlValue. Static methods split a document into detached copies of its records, key them by
 * an identifier chosen per record type, and turn stored enum or unit codes into localized text. No
 * state is kept between calls, and each method works only on the documents passed to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses
{
	public class XmlHelper
	{
		/// <summary>
		/// These are values of a record's type attribute. GetRecordIdentification and the
		/// record-type mapping methods switch on them.
		/// </summary>
		public const string RECORD_TYPE_LARS_MODULE = "LarsModule";
		public const string RECORD_TYPE_LARS_TOOLBOX = "LarsToolBox";
		public const string RECORD_TYPE_TOOLBOX_VALUES = "ToolBoxValues";

		public const string RECORD_TYPE_LARS_TEMP_FUNCTIONAL_TEST = "LarsTempFunctionalTestRecord";
		public const string RECORD_TYPE_LARS_TEMP_FUNCTIONAL_TEST_PARAMETERS = "LarsTempFunctionalTestParameters";
		public const string RECORD_TYPE_LARS_FUNCTIONAL_TEST_TEMP_TEST_POINT = "LarsFunctionalTestTempTestPoint";

		
		public const string RECORD_TYPE_LARS_COND_FUNCTIONAL_TEST = "LarsCondFunctionalTestRecord";
		public const string RECORD_TYPE_LARS_COND_FUNCTIONAL_TEST_PARAMETERS = "LarsCondFunctionalTestParameters";
		public const string RECORD_TYPE_LARS_COND_FUNCTIONAL_TEST_TEST_POINT = "LarsFunctionalTestCondTestPoint";

		public const string RECORD_TYPE_SERVICE_VALUE_RECORD = "ServiceValuesRecord";

		public XDocument GetResultXml(string xmlPath)
		{
			return XDocument.Load(xmlPath);
		}


		/// <summary>
		/// The result is Passed only when the first param named overall_status has the text "1". A
		/// missing param, any other text such as "0" or "true", or an exception while searching all
		/// give Failed.
		/// </summary>
		public static ExecutorResult GetOverallResult(XDocument doc)
		{
			try
			{
				XElement? element = doc.Descendants("param")
					.FirstOrDefault(p => (string?)p.Attribute("name") == "overall_status");
			
				return element?.Value == "1" ? ExecutorResult.Passed : ExecutorResult.Failed;
			}
			catch (Exception)
			{
				return ExecutorResult.Failed;
			}
		}

		/// <summary>
		/// Load errors for the file are not caught here; only the search inside the static overload
		/// is guarded.
		/// </summary>
		public ExecutorResult GetOverallResult(string xmlPath)
		{
			XDocument doc = XDocument.Load(xmlPath);
			return GetOverallResult(doc);
		}

		public string ReadXmlParam(XDocument doc, string value)
		{
			// Searches every param in the document, whatever record holds it, and returns null
			// when no param has that name.
			return doc.Descendants("param").FirstOrDefault(p => (string)p.Attribute("name") == value)?.Value;
		}

		public XDocument GetToolXml(string XmlName)
		{
			return XDocument.Load(XmlName);
		}

		/// <summary>
		/// The two misses give different results: the empty string when no record has the type, and
		/// null when the record exists but lacks the parameter.
		/// </summary>
		public string ReadXmlParamInSection(XDocument doc, string section, string parameter)
		{
			XElement? record = doc.Descendants("record").FirstOrDefault(r => (string)r.Attribute("type") == section);
			if (record != null)
			{
				return record.Descendants("param").FirstOrDefault(p => (string)p.Attribute("name") == parameter)?.Value;
			}

			return "";
		}

		/// <summary>
		/// Changes only the first matching element in the whole document. No element is added when
		/// none matches. A null value is written as an empty one.
		/// </summary>
		public void ChangeXmlValue(ref XDocument xDocument, string xName, string xmlTag, string newValue)
		{
			var element = xDocument.Descendants(xName)
				.FirstOrDefault(e => (string?)e.Attribute("name") == xmlTag);

			if (element != null)
			{
				element.Value = newValue ?? string.Empty;
			}
		}

		/// <summary>
		/// Only direct param children of the first record's param-list are searched, so other
		/// records of the same type keep their snr. The document is edited in place, and the ref
		/// argument is not reassigned.
		/// </summary>
		public void ChangeSnrValue(ref XDocument xDocument, string device, string newValue)
		{
			var element = xDocument.Descendants("record")
				.FirstOrDefault(r => (string?)r.Attribute("type") == device)?.Element("param-list")?.Elements("param")
				.FirstOrDefault(p => (string?)p.Attribute("name") == "snr");

			if (element != null)
			{
				element.Value = newValue;
			}
		}

		/// <summary>
		/// Only an existing reflection attribute is updated. A param without one is left as is and
		/// no attribute is added.
		/// </summary>
		public void ChangeReflectionValue(ref XDocument xDocument, string paramName, string newReflection) 
		{
			var element = xDocument.Descendants("param")
				.FirstOrDefault(e => (string?)e.Attribute("name") == paramName);

			if (element != null)
			{
				var reflectionAttribute = element.Attribute("reflection");
				if (reflectionAttribute != null)
				{
					reflectionAttribute.Value = newReflection;
				}
			}
		}

		/// <summary>
		/// Takes the certified_value of the first ServiceValuesRecord whose resistor_designation
		/// equals resistorId. A whole number gains a decimal part, so "100" becomes "100.0" while
		/// "100.5" stays as it is. The result is "" when no record matches or the record has no
		/// certified_value.
		/// </summary>
		public string GetCertResistorValueFromToolFile(XDocument xDocument, string resistorId)
		{
			var returnValue = xDocument.Descendants("record")
				.Where(r => (string?)r.Attribute("type") == RECORD_TYPE_SERVICE_VALUE_RECORD)
				.Where(r => r.Descendants("param").Any(p => (string?)p.Attribute("name") == "resistor_designation" && p.Value == resistorId))
				.Select(r => r.Descendants("param").FirstOrDefault(p => (string?)p.Attribute("name") == "certified_value")?.Value)
				.FirstOrDefault();

			if (returnValue != null)
			{
				if (!returnValue.Contains("."))
				{
					returnValue += ".0";
				}

				return returnValue;
			}
			
			return "";
		}

		public List<string> GetAllValuesFromRecord(XDocument xDoc, string recordName, string valueName)
		{
			// The result holds one entry per matching record in document order. First throws
			// InvalidOperationException if a matching record has no param with valueName.
			var returnValue = xDoc.Descendants("record")
				.Where(r => (string?)r.Attribute("type") == recordName)
				.Select(r => r.Descendants("param").First(p => (string?)p.Attribute("name") == valueName).Value)
				.ToList();

			return returnValue;
		}

		public void ChangeResistorCertValues(ref XDocument xDocument, string resistorId, string newValue)
		{
			// Unlike the reader above, this one matches ToolBoxValues records, and only on direct
			// param-list children. certified_value is then looked up among all descendants of that
			// record.
			var element = xDocument.Descendants("record")
				.Where(r => (string?)r.Attribute("type") == RECORD_TYPE_TOOLBOX_VALUES)
				.Where(r => r.Elements("param-list").Elements("param").Any(p => (string?)p.Attribute("name") == "resistor_designation" && p.Value == resistorId)).FirstOrDefault();

			if (element != null)
			{
				XElement? childElement = element.Descendants("param").FirstOrDefault(p => (string?)p.Attribute("name") == "certified_value");
				if (childElement != null)
				{
					childElement.Value = newValue;
				}
			}
		}

		public void ChangeAllCalibMeterValues(XDocument toolXml, ref XDocument outXml)
		{
			// Copies the reference-tool data into the output. The tool file uses article_id,
			// serial_id and certificate_id, and the output file uses manufacture_type,
			// serial_number and certificate_number. A parameter missing from toolXml reads as
			// null and is written as an empty value.
			ChangeXmlValue(ref outXml, "param", "pk", ReadXmlParam(toolXml, "pk"));
			ChangeXmlValue(ref outXml, "param", "manufacturer", ReadXmlParam(toolXml, "manufacturer"));
			ChangeXmlValue(ref outXml, "param", "manufacture_type", ReadXmlParam(toolXml, "article_id"));
			ChangeXmlValue(ref outXml, "param", "serial_number", ReadXmlParam(toolXml, "serial_id"));
			ChangeXmlValue(ref outXml, "param", "certificate_number", ReadXmlParam(toolXml, "certificate_id"));
			ChangeXmlValue(ref outXml, "param", "certificate_date", ReadXmlParam(toolXml, "certificate_date"));
			ChangeXmlValue(ref outXml, "param", "expired_date", ReadXmlParam(toolXml, "expired_date"));
		}

		/// <summary>
		/// Delegates to ChangeAllCalibMeterValues, so both calibration kinds get exactly the same
		/// seven fields.
		/// </summary>
		public void ChangeAllCalibIsfetValues(XDocument toolXml, ref XDocument outXml)
		{
			ChangeAllCalibMeterValues(toolXml, ref outXml);
		}

		public List<string> ReadToolBoxValues(XDocument xDoc)
		{
			// The position in this array fixes the position in the returned list, so callers read
			// the certificate date at index 3.
			var fields = new[] { "manufacturer", "certificate_number", "manufacture_type", "certificate_date", "serial_number" };
			var results = fields.Select(name => xDoc.Descendants("param").FirstOrDefault(e => (string?)e.Attribute("name") == name)?.Value ?? string.Empty).ToList();
			try
			{
				// Keeps only the text before the first 'T', cutting a time part from a combined
				// date-time value. A value without 'T' is kept whole.
				results[3] = results.ElementAt(3).Split('T')[0];
			}
			catch (Exception)
			{
			}

			return results;
		}

		public List<string> ReadDvmValues(XDocument xDoc)
		{
			// This follows the same layout as ReadToolBoxValues but uses the tool-file names
			// (certificate_id, article_id, serial_id) in the same slots.
			var fields = new[] { "manufacturer", "certificate_id", "article_id", "certificate_date", "serial_id" };
			var results = fields.Select(name => xDoc.Descendants("param").FirstOrDefault(e => (string?)e.Attribute("name") == name)?.Value ?? string.Empty).ToList();
			try
			{
				results[3] = results.ElementAt(3).Split('T')[0];
			}
			catch (Exception)
			{
			}

			return results;
		}
		
		public string GetHighImpedanceNominalValue(XDocument xDoc)
		{
			// The first LarsCalibrationmVParameters record is selected whose direct
			// is_high_impedence_point param parses as true. "True" and "true" both qualify, while
			// a missing or unparsable value does not.
			var element = xDoc.Descendants("record")
				.FirstOrDefault(r => (string?)r.Attribute("type") == "LarsCalibrationmVParameters" && bool.TryParse( r.Element("param-list")?.Elements("param").FirstOrDefault(p => (string?)p.Attribute("name") == "is_high_impedence_point")?.Value, out var b) && b) ;
			if (element == null)
			{
				return "";
			}

			// The result is null when the selected record has no nominal_value, as distinct from
			// "" when no record qualifies.
			return element.Element("param-list")?.Elements("param").FirstOrDefault(p => (string?)p.Attribute("name") == "nominal_value")?.Value;
		}

		public string GetHighImpedanceMeasuredValue(XDocument xDoc)
		{
			// A missing or unparsable is_high_impedence_point counts as false. Using & instead of
			// && gives the same result here because TryParse leaves b false on failure.
			var element = xDoc.Descendants("record")
				.Where(r => (string?)r.Attribute("type") == "LarsCalibrationmVParameters").FirstOrDefault(r => bool.TryParse( r.Element("param-list")?.Elements("param").FirstOrDefault(p => (string?)p.Attribute("name") == "is_high_impedence_point")?.Value, out var b) & b);

			if (element == null)
			{
				return "";
			}
			
			// Test points are looked for inside the selected parameters record, and the first
			// measured_value found in document order is returned.
			return element.Descendants("record")
				.Where(r => (string?)r.Attribute("type") == "LarsCalibrationmVTestPoint")
				.SelectMany(r => r.Element("param-list")?.Elements("param").Where(p => (string?)p.Attribute("name") == "measured_value").Select(p => p.Value)).FirstOrDefault();
		}


		public static string? GetTypeOfTheFirstRecord(XDocument? doc)
		{
			if (doc == null)
			{
				return null;
			}

			XElement? recordElement = doc.Descendants("record").FirstOrDefault();
			return recordElement?.Attribute("type")?.Value;
		}

		/// <summary>
		/// The records are detached copies, so changing them leaves doc untouched. A later record
		/// with the same identifier replaces the earlier one in the dictionary.
		/// </summary>
		public static Dictionary<string, XDocument>? GetRecordDictionaryByType(XDocument? doc, string recordType)
		{
			if (doc == null)
			{
				return null;
			}

			List<XDocument>? documents = GetRecordsByType(doc, recordType);
			Dictionary<string, XDocument> r = new Dictionary<string, XDocument>();

			int index = 0;
			foreach (XDocument d in documents)
			{
				index++;
				// index starts at 1 here, so fallback keys read NoRecord_1, unknownRecord_2 and so
				// on.
				string id = GetRecordIdentification(d, index);
				r[id] = d;
			}
			return r;
		}

		public static List<XDocument>? GetRecordsByType(XDocument doc, string recordType)
		{
			return GetElementsIdentifiedByAttribute(doc, "record", "type", recordType);
		}

		public static XDocument? GetFirstRecordByType(XDocument? doc, string recordType)
		{
			if (doc == null)
			{
				return null;
			}

			XElement? element = doc.Descendants("record").FirstOrDefault(r => (string?)r.Attribute("type") == recordType);
			if (element == null)
			{
				return null;
			}
			// The copy constructor duplicates the whole subtree, so the returned document can be
			// edited without affecting doc.
			return new XDocument(new XElement(element));
		}

		private static string? GetRecordIdentification(XDocument? record, int index)
		{
			if (record == null)
			{
				return null;
			}
			
			// On a copy from GetElementsIdentifiedByAttribute, the first record element is the
			// root, so this is the record's own type.
			string? recordType = GetRecordType(record);
			if (String.IsNullOrEmpty(recordType))
			{
				return "NoRecord_" + index;
			}
			string? id;
			switch (recordType)
			{
				case RECORD_TYPE_LARS_TEMP_FUNCTIONAL_TEST:
				case "LarsCalibrationCondRecord":
					id = GetFirstParamValue(record, "method_id");
					break;
				case RECORD_TYPE_LARS_MODULE:
					id = GetFirstParamValue(record, "snr");
					break;
				case RECORD_TYPE_LARS_TOOLBOX:
					// Concatenation turns a missing part into an empty one. Pk "A" and a missing
					// serial give "A-", so the unknownIdParameter fallback does not apply here.
					id = GetFirstParamValue(record, "Pk") + "-" +
						 GetFirstParamValue(record, "serial_number");
					break;
				case RECORD_TYPE_TOOLBOX_VALUES:
					id = GetFirstParamValue(record, "resistor_designation");
					break;
				case "LarsCalibrationResParameters":
				case RECORD_TYPE_LARS_COND_FUNCTIONAL_TEST_PARAMETERS:
				case RECORD_TYPE_LARS_TEMP_FUNCTIONAL_TEST_PARAMETERS:
					id = GetFirstParamValue(record, "nominal_value");
					break;
				case "LarsFunctionalTestmVParameters":
					// For example, nominal_value "500" with the flag "true" gives the key "500
					// is_high_impedence_point = true", so two points with the same nominal value
					// stay apart.
					id = GetFirstParamValue(record, "nominal_value") + " is_high_impedence_point = " +
						 GetFirstParamValue(record, "is_high_impedence_point");
					break;
				case RECORD_TYPE_LARS_FUNCTIONAL_TEST_TEMP_TEST_POINT:
				case RECORD_TYPE_LARS_COND_FUNCTIONAL_TEST_TEST_POINT:
				case "LarsCalibrationResTestPoint":
				case "LarsFunctionalTestmVTestPoint":
					id = GetFirstParamValue(record, "index");
					break;
				case RECORD_TYPE_SERVICE_VALUE_RECORD:
					id = GetFirstParamValue(record, "resistor_designation");
					break;
				default:
					id = "unknownRecord_" + index;
					break;
			}
			// Reached when the chosen param is absent. The unknownRecord case never gets here,
			// because that case already set id.
			if (id == null)
				id = "unknownIdParameter_" + index;


			return id;
		}

		private static string? GetRecordType(XDocument record)
		{
			return GetAttributeValueOfFirstElement(record, "record", "type");
		}

		/// <summary>
		/// Searches all descendants in document order, which can reach params of a nested record.
		/// </summary>
		public static string? GetFirstParamValue(XDocument doc, string param_name)
		{
			return GetFirstElementValue(doc, "param", "name", param_name);
		}

		public static string? GetFirstParamValue(Dictionary<string, XDocument>? docDic, string param_name)
		{
			if (docDic == null)
			{
				return null;
			}
			// Which document answers when several hold the param follows the dictionary's
			// enumeration order.
			foreach (KeyValuePair<string, XDocument> pair in docDic)
			{
				string? r = GetFirstParamValue(pair.Value, param_name);
				if (r != null)
				{
					return r;
				}
			}

			return null;
		}

		public static string? GetFirstValueOfParamWithAttribute(XDocument? doc, XName attributeName, string attributeValue)
		{
			if (doc == null)
			{
				return null;
			}
			return doc.Descendants("param").Where(r => (string?)r.Attribute(attributeName) == attributeValue).Select(r => r.Value).FirstOrDefault();
		}

		public static List<string>? GetListValuesOfAllParamWithAttribute(XDocument? doc, XName attributeName, string attributeValue)
		{
			if (doc == null)
			{
				return null;
			}
			return doc.Descendants("param").Where(r => (string?)r.Attribute(attributeName) == attributeValue).Select(r => r.Value).ToList();
		}

		public static string? GetTypeOfFirstParam(XDocument doc, XName paramName)
		{
			return doc.Descendants("param").FirstOrDefault(p => (XName)(string?)p.Attribute("name") == paramName)?.Attribute("type")?.Value;
		}

		public static string? GetSubtypeOfFirstParam(XDocument? doc, XName paramName)
		{
			if (doc == null)
			{
				return null;
			}
			// Compares names as XName, so a param without a name attribute never matches.
			return doc.Descendants("param").FirstOrDefault(p => (XName)(string?)p.Attribute("name") == paramName)?.Attribute("subtype")?.Value;
		}

		public static List<XDocument>? GetElementsIdentifiedByAttribute(XDocument doc, XName elementName, XName attributeName,
			string attributeValue)
		{
			if (doc == null)
			{
				return null;
			}
			// Each match is copied into its own XDocument. Nested matches are returned both on
			// their own and inside their parent's copy.
			return doc.Descendants(elementName).Where(r => (string?)r.Attribute(attributeName) == attributeValue)
				.Select(r => new XDocument(new XElement(r))).ToList();
		}

		public static List<string>? GetListOfElementValues(XDocument doc, XName elementName, XName attributeName,
			string attributeValue)
		{
			if (doc == null)
			{
				return null;
			}
			return doc.Descendants(elementName).Where(r => (string?)r.Attribute(attributeName) == attributeValue)
				.Select(r => r.Value).ToList();
		}

		public static string? GetAttributeValueOfFirstElement(XDocument? doc, XName elementName, XName attributeName)
		{
			if (doc == null)
			{
				return null;
			}
			return doc.Descendants(elementName).FirstOrDefault()?.Attribute(attributeName)?.Value;
		}

		public static string? GetFirstElementValue(XDocument doc, XName elementName, XName attributeName, string attributeValue)
		{
			if (doc == null)
			{
				return null;
			}
			return doc.Descendants(elementName).FirstOrDefault( e => (string?)e.Attribute(attributeName) == attributeValue)?.Value;
		}

		public static string? GetFirstElementValue(Dictionary<string, XDocument>? docDic, XName elementName, XName attributeName, string attributeValue)
		{
			if (docDic == null)
			{
				return null;
			}
			foreach (KeyValuePair<string, XDocument> pair in docDic)
			{
				string? r = GetFirstElementValue(pair.Value, elementName, attributeName, attributeValue);
				if (r != null)
				{
					return r;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns "?" when the text is not an integer or not a defined ENineFocusStatus value. The
		/// IsDefined check keeps undefined numbers from reaching the key lookup. With asTextKey the
		/// untranslated key is returned.
		/// </summary>
		public static string GetTextFromENineFocusStatusValue(string ENineFocusStatusValue, bool asTextKey = false)
		{
			if (!int.TryParse(ENineFocusStatusValue, out int val))
			{
				return "?";
			}
			if (!Enum.IsDefined(typeof(ENineFocusStatus), val))
			{
				return "?";
			}
			string key= EnumToTranslatableKey.GetKey((ENineFocusStatus)val);
			return asTextKey ? key : LocalizationManager.Translate(key);
		}

		/// <summary>
		/// Same lookup as the method above, but both failure cases give null instead of "?".
		/// </summary>
		public static string? GetTextFromNineFocusEStatusValue(string enumEStatusValue, bool asTextKey = false)
		{
			if (!int.TryParse(enumEStatusValue, out int val))
			{
				return null;
			}
			if (!Enum.IsDefined(typeof(ENineFocusStatus), val))
			{
				return null;
			}
			string key = EnumToTranslatableKey.GetKey((ENineFocusStatus)val);
			return asTextKey ? key : LocalizationManager.Translate(key);
		}

		public static string? GetTextFromNineFocus_ECommonUnitValue(string enumECommonUnitValue, bool asTextKey = false)
		{
			if (!int.TryParse(enumECommonUnitValue, out int val))
			{
				return null;
			}
			if (!Enum.IsDefined(typeof(ECommonUnit), val))
			{
				return null;
			}
			string key = EnumToTranslatableKey.GetKey((ECommonUnit)val);
			return asTextKey ? key : LocalizationManager.Translate(key);
		}

		public static string GetTestParametersRecordTypeFromTestRecordType(string recordTyp)
		{
			// Every "Record" in the name is replaced, so LarsTempFunctionalTestRecord becomes
			// LarsTempFunctionalTestParameters.
			return recordTyp.Replace("Record", "Parameters");
		}

		public static string GetTestPointRecordTypeFromTestParametersRecordType(string testParametersRecordType)
		{
			// These three types are listed because their point names are not built by a plain
			// substitution. Elsewhere "XTestParameters" becomes "XTestPoint", and a name without
			// "TestParameters" comes back unchanged.
			switch (testParametersRecordType)
			{
				case RECORD_TYPE_LARS_TEMP_FUNCTIONAL_TEST_PARAMETERS:
					return RECORD_TYPE_LARS_FUNCTIONAL_TEST_TEMP_TEST_POINT;
				case RECORD_TYPE_LARS_COND_FUNCTIONAL_TEST_PARAMETERS:
					return RECORD_TYPE_LARS_COND_FUNCTIONAL_TEST_TEST_POINT;
				case "LarsFunctionalTestmVParameters":
					return "LarsFunctionalTestmVTestPoint";
				default:
					return testParametersRecordType.Replace("TestParameters", "TestPoint");
			}
		}

		public static string GetDefaultParamNameOfCertifiedValueFromTestPointRecordType(string testPointRecordType)
		{
			switch (testPointRecordType)
			{
				case RECORD_TYPE_LARS_FUNCTIONAL_TEST_TEMP_TEST_POINT:
					return "certified_value_in_centidegree";
				case "LarsFunctionalTestmVTestPoint":
					return "dmm_value";
				default:
					return "certified_value";
			}
		}

		public static string GetDefaultParamNameOfCertifiedValueUnitFromTestPointRecordType(string testPointRecordType)
		{
			switch (testPointRecordType)
			{
				case RECORD_TYPE_LARS_FUNCTIONAL_TEST_TEMP_TEST_POINT:
					return "certified_value_unit_centidegree";
				case "LarsFunctionalTestmVTestPoint":
					return "dmm_value_unit";
				default:
					return "certified_value_unit";
			}
		}

		public static string GetEServiceFTUnitStringFromIntegerString(string eServiceFTUnitIntegerString)
		{
			// Unknown codes give the empty string rather than a marker.
			switch (eServiceFTUnitIntegerString)
			{
				case "0":
					return CommonBaseClassesText.UnitPercent;
				case "1":
					return CommonBaseClassesText.UnitMbar;
				default:
					return "";
			}
		}

		public static string GetEServiceResistorUnitStringFromIntegerString(string EServiceResistorUnitIntegerString)
		{
			switch (EServiceResistorUnitIntegerString)
			{
				case "0":
					return CommonBaseClassesText.UnitOhm;
				case "1":
					return CommonBaseClassesText.UnitKOhm;
				case "2":
					return CommonBaseClassesText.UnitMOhm;
				default:
					return "";
			}
		}

		/// <summary>
		/// Returns the unit a value ends up in after being multiplied by convFactor, matched within
		/// a tolerance band around each power of a thousand. For example, "Ohm" with 0.001 falls
		/// between 0.0009 and 0.0011 and gives kOhm, while "MOhm" with 1000000 gives Ohm. Any
		/// factor outside the bands, or an unknown unit text, gives "?".
		/// </summary>
		public static string ConvertEServiceResistorUnitString(string unitValue, double convFactor)
		{
			if (unitValue.Equals(CommonBaseClassesText.UnitOhm))
			{
				// Around 1e-6, 1e-3 and 1 the band is ±10%. Around 1000 and 1000000 it is ±1
				// absolute, which is much narrower in relative terms.
				if (convFactor < 0.0000011 && convFactor > 0.0000009)
				{
					return CommonBaseClassesText.UnitMOhm;
				}

				if (convFactor < 0.0011 && convFactor > 0.0009)
				{
					return CommonBaseClassesText.UnitKOhm;
				}

				if (convFactor < 1.1 && convFactor > 0.9)
				{
					return CommonBaseClassesText.UnitOhm;
				}
			}
			if (unitValue.Equals(CommonBaseClassesText.UnitKOhm))
			{
				if (convFactor < 0.0011 && convFactor > 0.0009)
				{
					return CommonBaseClassesText.UnitMOhm;
				}
				if (convFactor < 1.1 && convFactor > 0.9)
				{
					return CommonBaseClassesText.UnitKOhm;
				}
				if (convFactor < 1001 && convFactor > 999)
				{
					return CommonBaseClassesText.UnitOhm;
				}
			}
			if (unitValue.Equals(CommonBaseClassesText.UnitMOhm))
			{
				if (convFactor < 1.1 && convFactor > 0.9)
				{
					return CommonBaseClassesText.UnitMOhm;
				}
				if (convFactor < 1001 && convFactor > 999)
				{
					return CommonBaseClassesText.UnitKOhm;
				}
				if (convFactor < 1000001 && convFactor > 999999)
				{
					return CommonBaseClassesText.UnitOhm;
				}
			}

			return "?";
		}
	}
}
