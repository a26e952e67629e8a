namespace PRIRONOR.Lars3.Balance.Inspection
{
    /// <summary>
    /// The step the factory language activity is at.
    /// </summary>
    public enum FactoryLanguageState
    {
        Downloading,
        Editing,
        Error,
        Finished
    }
}
