using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses
{
    /// <summary>
    /// Writes calibration results into a report BinSection under fixed key prefixes, each followed
    /// by the NineFocusTest name or a data hash.
    /// </summary>
    public class NineFocusActivityReportHelper
    {
        public const string KEY_METHOD_RESULT_ = "MethodResult_";
        public const string KEY_METHOD_RESULT_TOOL_FILEDATA_ = "MethodResultToolData_";
        public const string KEY_METHOD_RESULT_TOOL_FILEDATA_SHA_= "MethodResultToolDataSha_";
        public const string KEY_METHOD_RESULT_TOOL_Type_ = "MethodResultToolType_";
        

        /// <summary>
        /// Add the result xml of each TestMethod in methodResultDictionary to the binEntry, log an error message if the result xml is missing
        /// </summary>
        /// <param name="activity">Parent activty for logging and/or useractionlogging</param>
        /// <param name="BinEntry">BinEntry that should contain the data</param>
        /// <param name="methodResultDictionary">Dictionary of NineFocusTest to result XDocument</param>
        public static void AddMethodResultsToBinEntry(
            IActivity activity,
            ref BinSection BinEntry,
            Dictionary<NineFocusTest, XDocument> methodResultDictionary)
        {
            foreach (KeyValuePair<NineFocusTest, XDocument> kvp in methodResultDictionary)
            {
                // A null result is logged but still passed on, so the key is attempted for every
                // test in the dictionary.
                if (kvp.Value == null)
                {
                    Logger logger = new Logger();
                    logger.Error("Error: Method Result XDocument is null for " + kvp.Key.ToString());
                }
                string key = KEY_METHOD_RESULT_ + kvp.Key.ToString();
                BinSectionCreatorTool.BinSection_AddXDocument(activity, ref BinEntry, kvp.Value, key);
            }
        }


        /// <summary>
        /// Add the tool type and, if present, the tool data xml of each TestMethod in methodResultToolDataDictionary to the binEntry, otherwise log an error message
        /// </summary>
        /// <param name="activity">Parent activty for logging and/or useractionlogging</param>
        /// <param name="BinEntry">BinEntry that should contain the data</param>
        /// <param name="methodResultToolDataDictionary">Dictionary of NineFocusTest to tool data XDocument</param>
        public static void AddMethodResultToolDataToBinEntry(
            IActivity activity,
            ref BinSection BinEntry,
            Dictionary<NineFocusTest, XDocument> methodResultToolDataDictionary)
        {
            // A null dictionary is treated as having no tool data; unlike
            // AddMethodResultsToBinEntry, this method tolerates it.
            if (methodResultToolDataDictionary == null)
                return;
            HashSet<string> toolDataShaInDictionary = new HashSet<string>();
            foreach (KeyValuePair<NineFocusTest, XDocument> kvp in methodResultToolDataDictionary)
            {
                string key = KEY_METHOD_RESULT_TOOL_Type_ + kvp.Key.ToString();
                // The indexer throws KeyNotFoundException for a test missing from
                // ToolTypeDirectory, so every test present in the dictionary needs an entry there.
                string value = NineFocusConstants.ToolTypeDirectory[kvp.Key].ToString();
                if (value.Equals("Unknown"))
                {
                    Logger logger = new Logger();
                    logger.Error("Error: Tool Type is unknown for " + kvp.Key.ToString() + ", it must be either None or a valid tool type");
                }
                BinEntry.AddKeyValue(key, value, EValueType.String);
                if (kvp.Value != null)
                {
                    key = KEY_METHOD_RESULT_TOOL_FILEDATA_SHA_ + kvp.Key.ToString();
                    // The hash is taken over the unformatted XML as UTF-8, so identical documents
                    // yield the same 64-character uppercase hex key whatever their original
                    // whitespace.
                    string toolData = kvp.Value.ToString(SaveOptions.DisableFormatting);
                    string sha256;
                    using (SHA256 sha256Hash = SHA256.Create())
                        sha256 = BitConverter.ToString(sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(toolData))).Replace("-", "");
                    BinEntry.AddKeyValue(key, sha256, EValueType.String);
                    // Tool data is stored once per distinct hash. Tests sharing the same tool file
                    // each get their own SHA key pointing at that single copy, for example two
                    // tests with the same meter file give two SHA entries and one data entry.
                    if (!toolDataShaInDictionary.Contains(sha256))
                    {
                        toolDataShaInDictionary.Add(sha256);
                        key = KEY_METHOD_RESULT_TOOL_FILEDATA_ + sha256;
                        BinSectionCreatorTool.BinSection_AddXDocument(activity, ref BinEntry, kvp.Value, key);
                    }
                }
                else //Log Error if the ToolType for a Method was not None and there is no ToolData
                {
                    // A tool type of "None" legitimately has no data; only other types are
                    // reported as missing a file.
                    if (!value.Equals("None"))
                    {
                        Logger logger = new Logger();
                        logger.Error("Error: Tool Type is not None for " + kvp.Key.ToString() + ", but no tool file available!");
                    }
                }
            }
        }

        /// <summary>
        /// Add the channel to the BinEntry as "Channel"
        /// </summary>
        /// <param name="channel">channel string (e.g. "2" for Meter Tool, "4" for IsFet Tool</param>
        /// <param name="BinEntry">BinEntry that should contain the data</param>
        public static void AddChannelToBinEntry(string channel, ref BinSection BinEntry)
        {
            BinEntry.AddKeyValue("Channel", channel, EValueType.String);
        }

        /// <summary>
        /// Add module serial number to the BinEntry as "SensorSerialNumber"
        /// </summary>
        /// <param name="serialNo">module serial number</param>
        /// <param name="BinEntry">BinEntry that should contain the data</param>
        public static void AddSerialNoToBinEntry(string serialNo, ref BinSection BinEntry)
        {
            BinEntry.AddKeyValue("SensorSerialNumber", serialNo, EValueType.String);
        }

        /// <summary>
        /// Add module ModuleType to the BinEntry as "SensorType"
        /// </summary>
        /// <param name="modulType">module type</param>
        /// <param name="BinEntry">BinEntry that should contain the data</param>
        public static void AddModulTypeToBinEntry(ModuleType modulType, ref BinSection BinEntry)
        {
            string value = $"{modulType.ToString()}";
            BinEntry.AddKeyValue("SensorType", value, EValueType.String);
        }

    }
}
