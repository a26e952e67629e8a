namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// How the opening width of the draft shield doors can be set.
    /// </summary>
    public enum OpeningWidthOptions
    {
        None,
        FullOpeningWidth,
        OpeningPercentage,
        PercentageU
    }
}
