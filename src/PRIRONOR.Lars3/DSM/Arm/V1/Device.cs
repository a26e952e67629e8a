namespace PRIRONOR.Lars3.DSM.Arm.V1
{
  /// <summary>
  /// A device as the database holds it. Modules of a system carry the serial number of the
  /// system's main device as SystemName.
  /// </summary>
  public class Device
  {
    public long Id { get; set; }

    public string CustomerId { get; set; }

    public string SoftwareVersion { get; set; }

    public string SerialNumber { get; set; }

    public string ModelName { get; set; }

    public string ModelType { get; set; }

    public string Manufacturer { get; set; }

    public string SystemName { get; set; }

    public string Building { get; set; }

    /// <summary>
    /// Capacities and readabilities of a balance; null for other devices.
    /// </summary>
    public DeviceConfigurationWeighing DeviceConfigurationWeighingData { get; set; }
  }

  /// <summary>
  /// Weighing ranges of one balance: capacity and readability (D) per range.
  /// </summary>
  public class DeviceConfigurationWeighing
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

    /// <summary>
    /// Accuracy class of the balance.
    /// </summary>
    public string Class { get; set; }
  }
}
