using System;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;

namespace PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator
{
    /// <summary>
    /// Writes the items of a mass comparator certificate report as the standard XML elements.
    /// </summary>
    [Serializable]
    public class MassComparatorXmlSerializer : XMLSerializer
    {
    }
}
