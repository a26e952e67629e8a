using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// One dose of the powder dosing test: the dosed weight, its deviation from the target, the
    /// dosing time and whether they are within tolerance. A priming dose of an unused head has the
    /// index "P n".
    /// </summary>
    public interface IPowderTestDosage
    {
        string DosageIndexString { get; }

        Weight DosedValue { get; }

        string DosedValueString { get; }

        Weight Deviation { get; }

        string DeviationString { get; }

        string DosageDurationString { get; }

        string DosageTimestamp { get; }

        bool IsDosedValueNotInTolerance { get; }

        bool IsDosageTimeNotInTolerance { get; }
    }

    /// <summary>
    /// A dose line of the powder dosing test, filled by PowderTestActivity.
    /// </summary>
    public class PowderTestDosage : IPowderTestDosage
    {
        public string DosageIndexString { get; set; }

        public Weight DosedValue { get; set; }

        public string DosedValueString { get; set; }

        public Weight Deviation { get; set; }

        public string DeviationString { get; set; }

        public string DosageDurationString { get; set; }

        public string DosageTimestamp { get; set; }

        public bool IsDosedValueNotInTolerance { get; set; }

        public bool IsDosageTimeNotInTolerance { get; set; }
    }

    /// <summary>
    /// A result row of the powder dosing test: the checked parameter, its value, the limit and
    /// pass or fail (an empty row separates the checks from the overall result).
    /// </summary>
    public interface IPowderTestResults
    {
        string ParameterText { get; }

        string ValueString { get; }

        string ToleranceLimitString { get; }

        string PassedNotPassedString { get; }

        bool HasError { get; }
    }

    /// <summary>
    /// A result row of the powder dosing test, filled by PowderTestActivity.
    /// </summary>
    public class PowderTestResults : IPowderTestResults
    {
        public string ParameterText { get; set; }

        public string ValueString { get; set; }

        public string ToleranceLimitString { get; set; }

        public string PassedNotPassedString { get; set; }

        public bool HasError { get; set; }
    }
}
