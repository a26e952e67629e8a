namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    /// <summary>
    /// What the type data search looks for.
    /// </summary>
    public enum SearchType
    {
        SearchByTDNR,
        SearchByTypeName
    }
}
