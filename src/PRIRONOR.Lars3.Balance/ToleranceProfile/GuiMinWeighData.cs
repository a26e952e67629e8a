namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
  /// <summary>
  /// A class which holds the upgraded GUI related minWeighData.
  /// </summary>
  public class GuiMinWeighData
  {
    /// <summary>
    /// Gets or sets the GUI tolerance profile Id.
    /// </summary>
    public string ToleranceProfileId { get; set; } = "";

    /// <summary>
    /// Gets or sets MinWeigh Setting index.
    /// </summary>
    public string Index { get; set; } = "";

    /// <summary>
    /// Gets or sets MinWeigh Setting type.
    /// </summary>
    public string Type { get; set; } = "1";

    /// <summary>
    /// Gets or sets MinWeigh Certificate id.
    /// </summary>
    public string CertificateId { get; set; } = "";

    /// <summary>
    /// Gets or sets MinWeigh accurcy in %.
    /// </summary>
    public string Tolerance { get; set; } = "";

    /// <summary>
    /// Gets or sets MinWeigh Factory in %.
    /// </summary>
    public string SafetyFactor { get; set; } = "";

    /// <summary>
    /// Gets or sets MinWeigh Expansion factor.
    /// </summary>
    public string ExpansionFactor { get; set; } = "";

    /// <summary>
    /// Gets or sets MinWeigh Tare value.
    /// </summary>
    public string TareValue { get; set; } = "";

    /// <summary>
    /// Gets or sets MinWeigh Min weigh tare unit.
    /// </summary>
    public Weighing.Unit TareUnit { get; set; } = Weighing.Unit.None;

    /// <summary>
    /// Gets or sets MinWeigh weigh value.
    /// </summary>
    public string SmallestNetWeightValue { get; set; } = "";

    /// <summary>
    /// Gets or sets MinWeigh Min weigh unit.
    /// </summary>
    public Weighing.Unit SmallestNetWeightUnit { get; set; } = Weighing.Unit.None;
  }
}
