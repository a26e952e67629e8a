namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// The tests whose specification GetTestSpecification builds.
    /// </summary>
    public enum SpecificationTest
    {
        LevelSensitivityAxWindowMC,
        RepeatabilityAbaMC,
        RepeatabilityAbaWindowMC,
        Sensitivity
    }
}
