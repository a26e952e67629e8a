/*
 * Helpers for building NineFocus report tables. One reads the overall status in a result file and
 * returns it as an executor result. The others turn values and enum members into display strings
 * through the style converter or a Description attribute.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using PRIRONOR.Lars3.Style.Converter;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.NineFocus;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.CustomerReportXmlGenerators
{
    public static class NineFocusTableHelper
    {
        public static ExecutorResult GetExecutorResultFromResultFile(string fullPath)
        {
            ExecutorResult result;
            // Only the first resource is checked: a passed overall status gives Passed, any other
            // status gives Failed, and a first resource of another type gives NotAvailable.
            if (((object[])PdkDbUtility.LoadPdkDb(fullPath).resources)[0] is INineFocusResult testResult)
            {
                result = (testResult.overall_status == ENineFocusStatus.eStatus_Passed)
                    ? ExecutorResult.Passed
                    : ExecutorResult.Failed;
            }
            else
            {
                result = ExecutorResult.NotAvailable;
            }
            return result;
        }

        public static string GetMergedValueAndUnitString(double value, ECommonUnit unit)
        {
            // String concatenation formats the number with the current culture; for example, 7.5
            // and a unit become "7.5 " followed by the unit's display name.
            return value + " " + GetEnumStringName(unit);
        }

        public static string GetMergedValueAndUnitString(decfloat value, ECommonUnit unit)
        {
            return value + " " + GetEnumStringName(unit);
        }

        public static string GetEnumStringName(Enum enumValue)
        {
            return (string)new EnumToDisplayAttributeConverter().Convert(enumValue, enumValue.GetType(), "Name", CultureInfo.InvariantCulture);
        }

        public static string GetEnumStringDescription(Enum enumValue)
        {
            DescriptionAttribute attribute = enumValue.GetType().GetField(enumValue.ToString())
                                                        .GetCustomAttributes(false).OfType<DescriptionAttribute>()
                                                        .FirstOrDefault();

            // The Description attribute is used first; a member without one falls back to the
            // converter's Name text.
            return attribute != null ? attribute.Description : GetEnumStringName(enumValue);
        }
    }
}
