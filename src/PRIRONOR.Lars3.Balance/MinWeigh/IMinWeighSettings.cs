using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.MinWeigh
{
    /// <summary>
    /// A min-weigh setting of a tolerance profile: how the minimum weight is determined, its
    /// certificate and values, and the limits it may be set within.
    /// </summary>
    public interface IMinWeighSettings
    {
        ulong ToleranceProfileId { get; set; }

        int IndexOfMinWeighSetting { get; set; }

        MinWeighType MinWeighType { get; set; }

        string MinWeighCertificateId { get; set; }

        double MinWeighAccuracy { get; set; }

        double MinWeighSafetyFactor { get; set; }

        string MinWeighMinimumWeight { get; set; }

        double MinWeighExpansionFactor { get; set; }

        double MinWeighTareValue { get; set; }

        Unit MinWeighTareUnit { get; set; }

        double MinWeighValue { get; set; }

        Unit MinWeighUnit { get; set; }

        double MinAllowedMinWeight { get; set; }

        double MaxAllowedMinWeight { get; set; }
    }
}
