namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.ExternalCombined
{
    /// <summary>
    /// The settings of the combined test: the ABA settings, whose base tolerance is the tolerance
    /// of the absolute values.
    /// </summary>
    public class ExternalRepeatabilityCombinedTestSettings : RepeatabilityAbaTestSettings
    {
    }
}
