namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// The internal weight on the load cell when a temperature drift run starts.
    /// </summary>
    public enum HooverStartWeight
    {
        FirstInternalWeight,
        SecondInternalWeight
    }
}
