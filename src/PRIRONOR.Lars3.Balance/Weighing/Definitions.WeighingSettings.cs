namespace PRIRONOR.Lars3.Balance.Weighing
{
  /// <summary>
  /// A class which holds options which are related to weighing.
  /// </summary>
  public class WeighingSetting
  {
    /// <summary>
    /// Gets or sets <see cref="AutoZero"/>
    /// </summary>
    public AutoZero AutoZero { get; set; }

    /// <summary>
    /// Gets or sets <see cref="WeighingMode"/>.
    /// </summary>
    public WeighingMode WeighingMode { get; set; } = WeighingMode.NormalWeighing;

    /// <summary>
    /// Gets or sets <see cref="EnvironmentMode"/>
    /// </summary>
    public EnvironmentMode EnvironmentMode { get; set; } = EnvironmentMode.Standard;

    /// <summary>
    /// Gets or sets <see cref="ValueRelease"/>
    /// </summary>
    public ValueRelease ValueRelease { get; set; } = ValueRelease.ReliablyAndFast;

    /// <summary>
    /// Gets or sets <see cref="Weighing.Readability"/>
    /// </summary>
    public Readability Readability { get; set; } = Readability.P1;
  }
}
