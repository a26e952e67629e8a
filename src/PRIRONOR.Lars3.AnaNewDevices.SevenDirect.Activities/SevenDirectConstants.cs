/*
 * Holds the fixed strings and lookup tables for SevenDirect devices: display names per model,
 * dotted property addresses, and three service tool names, from which underscore-wrapped file name
 * signatures and XML search patterns are built in turn. Each dictionary and array property builds
 * a new instance on every read, so changes made to a returned collection are not seen by later
 * reads.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Certification.TestEquipmentData;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities
{
    public static class SevenDirectConstants
    {
        /// <summary>
        /// SevenDirectModelType reads these fields on each access, so its display strings follow
        /// their current values.
        /// </summary>
        public static string SevenDirectSD20 = "SevenDirect SD20";
        public static string SevenDirectSD23 = "SevenDirect SD23";
        public static string SevenDirectSD30 = "SevenDirect SD30";
        public static string SevenDirectSD50 = "SevenDirect SD50";

        /// <summary>
        /// connects the <see cref="SevenDirectModelList"/> enums with sting values that can be used
        /// to display the enum values. 
        /// 
        /// important: Keyword 'None' MUST be left unchanged.
        /// </summary>
        public static Dictionary<SevenDirectModelList, string> SevenDirectModelType => new Dictionary<SevenDirectModelList, string>
        {
            {SevenDirectModelList.None, ""},
            { SevenDirectModelList.SevenDirectSd20, SevenDirectSD20 },
            { SevenDirectModelList.SevenDirectSd23, SevenDirectSD23 },
            { SevenDirectModelList.SevenDirectSd30, SevenDirectSD30 },
            { SevenDirectModelList.SevenDirectSd50, SevenDirectSD50 },
        };

        public static string SerialNumberPropertyAddress => "Setup.Device.Serialnumber";
        public static string LastServiceDatePropertyAddress => "Service.LastDate";
        public static string NextServiceDatePropertyAddress => "Service.NextDate";
        public static Dictionary<EServiceTool, string> ServiceToolName => new Dictionary<EServiceTool, string>
        {
            {EServiceTool.Multimeter,"Servicetool_voltmeter"},
            {EServiceTool.MeterCalibrationKit,"Servicetool_calibkit_meter_51302410"},
            {EServiceTool.CalibrationKitConductivity,"Servicetool_calibkit_cond_ISFET_51302861"},
        };
        /// <summary>
        /// Wraps each tool name in underscores, e.g. Multimeter gives "_Servicetool_voltmeter_", so
        /// a match needs the name bounded by underscores inside a file name.
        /// </summary>
        public static Dictionary<EServiceTool, string> ServiceToolFileNameSignature => new Dictionary<EServiceTool, string>
        {
            {EServiceTool.Multimeter,"_"+ServiceToolName[EServiceTool.Multimeter]+"_"},
            {EServiceTool.MeterCalibrationKit,"_"+ServiceToolName[EServiceTool.MeterCalibrationKit]+"_"},
            {EServiceTool.CalibrationKitConductivity,"_"+ServiceToolName[EServiceTool.CalibrationKitConductivity]+"_"},
        };

        /// <summary>
        /// Indexing with any TestEquipmentType other than these three throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<TestEquipmentType, EServiceTool> ServiceToolTypeFromTestEquipmentType => new Dictionary<TestEquipmentType, EServiceTool>()
        {
            {TestEquipmentType.DigitalVoltmeter, EServiceTool.Multimeter},
            {TestEquipmentType.MeterCalibrationKit, EServiceTool.MeterCalibrationKit},
            {TestEquipmentType.CalibrationKitConductivity, EServiceTool.CalibrationKitConductivity},
        };
        /// <summary>
        /// Wildcard patterns, one per tool in the order Multimeter, meter kit, conductivity kit;
        /// e.g. "*_Servicetool_voltmeter_*.xml" matches any .xml name containing that signature.
        /// </summary>
        public static string[] ServiceToolFileSignatures => new[]
        {
            "*" + ServiceToolFileNameSignature[EServiceTool.Multimeter] + "*.xml",
            "*" + ServiceToolFileNameSignature[EServiceTool.MeterCalibrationKit] + "*.xml",
            "*" + ServiceToolFileNameSignature[EServiceTool.CalibrationKitConductivity] + "*.xml",
        };
    }
}
