namespace PRIRONOR.Lars3.Balance.Weighing
{
  /// <summary>
  /// Represents a weight reading sample which contains a <see cref="Weight"/> and a <see cref="IsStable"/> state.
  /// </summary>
  public interface IWeightSample
  {
    /// <summary>
    /// Gets the <see cref="Weight"/>.
    /// </summary>
    Weight Reading { get; }

    /// <summary>
    /// Gets the boolean information if the scale is stable in that moment.
    /// </summary>
    bool IsStable { get; }

    /// <summary>
    /// Gets the scale's current displayed <see cref="Unit"/>.
    /// </summary>
    Unit DisplayUnit { get; }

    /// <summary>
    /// Gets the load range.
    /// </summary>
    LoadRange LoadRange { get; }
  }
}
