namespace PRIRONOR.Lars3.Balance.Weighing
{
  /// <summary>
  /// A weight sample class which implements <see cref="IWeightSample"/>.
  /// </summary>
  public class WeightSample : IWeightSample
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="WeightSample"/> class.
    /// </summary>
    /// <param name="weight"> A <see cref="Weight"/> object. </param>
    /// <param name="loadRange"> The <see cref="LoadRange" /> of the weight sample. </param>
    /// <param name="isStable"> When is true then the scale is stable in that moment otherwise false. </param>
    /// <param name="displayUnit">The currently by the scale shown unit.</param>
    public WeightSample(Weight weight, LoadRange loadRange, bool isStable, Unit displayUnit)
    {
      // The references are stored as given. null is not rejected for weight.
      this.Reading = weight;
      this.LoadRange = loadRange;
      this.IsStable = isStable;
      this.DisplayUnit = displayUnit;
    }

    /// <summary>
    /// Gets the <see cref="Weight"/>.
    /// </summary>
    public Weight Reading { get; }

    /// <summary>
    /// Gets a value indicating whether gets the boolean information if the scale is stable in that moment.
    /// </summary>
    public bool IsStable { get; }

    /// <summary>
    /// Gets the scale's current displayed <see cref="Unit"/>.
    /// </summary>
    public Unit DisplayUnit { get; }

    /// <summary>
    /// Gets the load range.
    /// </summary>
    public LoadRange LoadRange { get; }
  }
}
