namespace PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator
{
    /// <summary>
    /// The tests of a mass comparator certificate; each names its section of the report.
    /// </summary>
    public enum MassComparatorTest
    {
        Eccentricity,
        McEccentricity,
        Sensitivity,
        McSensitivity,
        LinearityDifferential,
        ExternalRepeatabilityAba,
        ExternalRepeatabilityAbaOptional,
        ExternalRepeatabilityCombined,
        ExternalRepeatabilityCombinedOptional,
        McExternalRepeatabilityAbaMandatory,
        McExternalRepeatabilityAbaOptional,
        McExternalRepeatabilityCombinedMandatory,
        McExternalRepeatabilityCombinedOptional,
        McExternalRepeatabilityWindow,
        McInternalRepeatabilityAba
    }
}
