namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.Internal
{
    /// <summary>
    /// The settings the internal ABA repeatability test uses unless a balance family brings its
    /// own.
    /// </summary>
    public class InternalRepeatabilityAbaTestSettings : InternalRepeatabilityAbaBaseTestSettings
    {
    }
}
