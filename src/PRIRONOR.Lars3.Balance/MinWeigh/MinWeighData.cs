namespace PRIRONOR.Lars3.Balance.MinWeigh
{
  #region Min weigh data struct

  /// <summary>
  /// This struct represents the internal used Min weigh.
  /// </summary>
  public struct MinWeighData
  {
    /// <summary>
    /// Range level an earlier minWeigh data.
    /// </summary>
    public int IndexOfMinWeighData;

    /// <summary>
    /// Gets or sets the MinWeigh type return value. See <see cref="MinWeighType"/> to inter-connect MinWeigh <see cref="IMinWeighSettings.MinWeighType"/> and <see cref="IMinWeigh.GetMinWeight"/> type
    /// </summary>
    public double MinWeighTypeBasedReturnValue;

    /// <summary>
    /// Gets or sets the Status of MinWeigh, see <see cref="MinWeighStatus"/>
    /// </summary>
    public MinWeighStatus MinWeighStatus;
  }

  #endregion
}
