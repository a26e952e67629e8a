/*
 * Helpers for the Cellula report tables: they turn a stored result file into a pass or fail
 * verdict, and turn enums and value-unit pairs into display strings through the display-name
 * converter or a Description attribute.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Cellula;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.Style.Converter;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.CustomerReportXmlGenerators
{
    public static class CellulaTableHelper
    {
         public static ExecutorResult GetExecutorResultFromResultFile(string fullPath)
        {
            // Stays NotAvailable unless the first resource is an ICellulaResult. A PASSED overall
            // status gives Passed and any other status gives Failed. The resources must be an
            // object array with at least one element, or the cast or the index throws.
            ExecutorResult executorResult = ExecutorResult.NotAvailable;

                var pdkDb = PdkDbUtility.LoadPdkDb(fullPath);
                var result =  ((object[])pdkDb.resources)[0] as ICellulaResult;
                if (result != null)
                {
                       executorResult = result.overall_status == ECellulaStatus.PASSED ? ExecutorResult.Passed : ExecutorResult.Failed;   
                }
            
            return executorResult;
        }

        public static string GetMergedValueAndUnitString(double value, ECommonUnit unit)
        {
            // The concatenation formats the number with the current culture; for example, 2.5 with
            // a unit whose display name is g gives "2.5 g" under an invariant-style culture.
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
            // Falls back to the display name when the enum field carries no DescriptionAttribute.
            var enumDescription = enumValue.GetType().GetField(enumValue.ToString()).GetCustomAttributes(false).OfType<DescriptionAttribute>().FirstOrDefault();
            if (enumDescription != null)
                return enumDescription.Description;
            return GetEnumStringName(enumValue);
        }
    }
} 
