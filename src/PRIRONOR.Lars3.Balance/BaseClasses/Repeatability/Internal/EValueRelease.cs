namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal
{
    /// <summary>
    /// The value release used for the weighings of an internal repeatability test.
    /// </summary>
    public enum EValueRelease
    {
        Fixed,
        Free,
        Personal
    }
}
