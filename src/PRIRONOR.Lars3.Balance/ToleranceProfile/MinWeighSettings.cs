using PRIRONOR.Lars3.Balance.MinWeigh;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
  #region Min weigh class

  /// <summary>
  /// This class represents the <see cref="IMinWeighSettings"/>.
  /// </summary>
  internal class MinWeighSettings : IMinWeighSettings
  {
    /// <summary>
    /// Gets or sets the id of the tolerance profile in which this <see cref="IMinWeighSettings"/> was stored.
    /// </summary>
    public ulong ToleranceProfileId { get; set; }

    /// <summary>
    /// Gets or sets the index of min weigh data.
    /// </summary>  
    public int IndexOfMinWeighSetting { get; set; }

    /// <summary>
    /// Gets or sets <see cref="MinWeighType"/>
    /// </summary>
    public MinWeighType MinWeighType { get; set; }

    /// <summary>
    /// Gets or sets min weigh certificate id
    /// </summary>
    public string MinWeighCertificateId { get; set; }

    /// <summary>
    /// Gets or sets MinWeigh Accuracy.
    /// </summary>
    public double MinWeighAccuracy { get; set; }

    /// <summary>
    /// Gets or sets MinWeigh Safties Factor.
    /// </summary>
    public double MinWeighSafetyFactor { get; set; }

    /// <summary>
    /// Gets or sets the WarnLimit.(see <see cref="IMinWeigh.SmallestNetWeight"/>)
    /// </summary>
    public double WarnLimit { get; set; }

    /// <summary>
    /// Gets or sets the ErrorLimit.(a third of <see cref="IMinWeigh.SmallestNetWeight"/>)
    /// </summary>
    public double ErrorLimit { get; set; }

    /// <summary>
    /// Gets or sets Min weigh value.
    /// Property type must be string, to verify the null and empty state during use.
    /// </summary>
    public string MinWeighMinimumWeight { get; set; }

    /// <summary>
    /// Gets or sets the min allowed min weigh.
    /// </summary>
    public double MinAllowedMinWeight { get; set; }

    /// <summary>
    /// Gets or sets the max allowed mind weigh.
    /// </summary>
    public double MaxAllowedMinWeight { get; set; }

    /// <summary>
    /// Gets or sets MinWeigh expansion factor.
    /// </summary>
    public double MinWeighExpansionFactor { get; set; }

    /// <summary>
    /// Gets or sets MinWeigh tare value.
    /// </summary>
    public double MinWeighTareValue { get; set; }

    /// <summary>
    /// Gets or sets MinWeigh tare unit.
    /// </summary>
    public Weighing.Unit MinWeighTareUnit { get; set; }

    /// <summary>
    /// Gets or sets MinWeigh weigh value.
    /// </summary>
    public double MinWeighValue { get; set; }

    /// <summary>
    /// Gets or sets MinWeigh weigh unit.
    /// </summary>
    public Weighing.Unit MinWeighUnit { get; set; }
  }

  #endregion
}
