namespace PRIRONOR.Lars3.DSM.Arm.V1
{
  /// <summary>
  /// Weighing ranges and test settings the database holds for a balance model.
  /// </summary>
  public class ConfigurationWeighing
  {
    public decimal Capacity1 { get; set; }

    public decimal? Capacity2 { get; set; }

    public decimal? Capacity3 { get; set; }

    public decimal? Capacity4 { get; set; }

    public decimal D1 { get; set; }

    public decimal? D2 { get; set; }

    public decimal? D3 { get; set; }

    public decimal? D4 { get; set; }

    public string UnitOfMeasure { get; set; }

    public ConfigurationRepeatability Repeatability { get; set; }

    public ConfigurationSensitivity Sensitivity { get; set; }

    public ConfigurationLinearity Linearity { get; set; }

    public ConfigurationEccentricity Eccentricity { get; set; }
  }

  /// <summary>
  /// Repeatability test settings; the fine range and ABA values are optional.
  /// </summary>
  public class ConfigurationRepeatability
  {
    public decimal ReferenceWeight { get; set; }

    public decimal Tolerance { get; set; }

    public int Points { get; set; }

    public decimal? RepRefWtValueFineRange { get; set; }

    public decimal? RepTolWtValuePlusFineRange { get; set; }

    public decimal? Rep5ABARefWtValue { get; set; }

    public decimal? Rep5ABATolWtValuePlus { get; set; }

    /// <summary>
    /// Stabilisation time in seconds for MC balances.
    /// </summary>
    public decimal? McStabilisationTimeValue { get; set; }
  }

  /// <summary>
  /// Sensitivity test settings.
  /// </summary>
  public class ConfigurationSensitivity
  {
    public decimal ReferenceWeight { get; set; }

    public decimal Tolerance { get; set; }

    public string WeightClass { get; set; }
  }

  /// <summary>
  /// Linearity test settings.
  /// </summary>
  public class ConfigurationLinearity
  {
    public decimal ReferenceWeight { get; set; }

    public decimal Tolerance { get; set; }

    public decimal MaxCap { get; set; }

    /// <summary>
    /// True when the linearity is tested against absolute limits.
    /// </summary>
    public bool Absolute { get; set; }
  }

  /// <summary>
  /// Eccentricity test settings.
  /// </summary>
  public class ConfigurationEccentricity
  {
    public decimal ReferenceWeight { get; set; }

    public decimal Tolerance { get; set; }
  }
}
