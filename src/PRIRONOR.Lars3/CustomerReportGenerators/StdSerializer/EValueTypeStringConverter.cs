using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer
{
    /// <summary>
    /// The names the standard serializers write for the value types.
    /// </summary>
    public static class EValueTypeStringConverter
    {
        public static string convertToStdString(EValueType valueType)
        {
            switch (valueType)
            {
                case EValueType.Empty: return "Empty";
                case EValueType.Text: return "Text";
                case EValueType.DezNumber: return "DezNumber";
                case EValueType.IntNumber: return "IntNumber";
                case EValueType.WeightValueInGramm: return "WeightValueInGramm";
                case EValueType.DateYyyyMmDd: return "DateYyyyMmDd";
                case EValueType.KeyValueKey: return "KeyValueKey";
                case EValueType.KeyValueValue: return "KeyValueValue";
                case EValueType.TextKey: return "TextKey";
                default: return "Unknown";
            }
        }
    }
}
