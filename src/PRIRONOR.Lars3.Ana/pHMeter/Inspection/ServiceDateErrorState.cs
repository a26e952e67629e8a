namespace PRIRONOR.Lars3.Ana.pHMeter.Inspection
{
    /// <summary>
    /// Which service date the pH meter refused when <see cref="ServiceDateActivity"/> saved them.
    /// </summary>
    public enum ServiceDateErrorState
    {
        NoError,
        InvalidLastServiceDate,
        InvalidNextServiceDate
    }
}
