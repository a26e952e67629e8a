using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3.Balance.MinWeigh
{
    /// <summary>
    /// The min-weigh settings that share a certificate, weighing tolerance and safety factor.
    /// </summary>
    public interface IMinWeighGroup
    {
        double WeighingTolerance { get; set; }

        double SafetyFactor { get; set; }

        string MinWeighCertificateIdName { get; set; }

        ObservableCollection<IMinWeighSettings> MinWeighSettingsList { get; }
    }
}
