/*
 * Selects the XML template for a NineFocus adjustment: CreateAdjustmentXml switches on the
 * NineFocusTest value and calls one getter of the XmlTemplates instance supplied at construction,
 * returning null for values without a case.
 */
using System.Xml.Linq;

using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments
{
    public class AdjustmentXmlHelper
    {
        /// <summary>
        /// Assigned only in the constructor, so every call reads templates from the same
        /// XmlTemplates instance.
        /// </summary>
        private XmlTemplates _xmlTemplates;

        /// <summary>
        /// The argument is not checked; if it is null, any listed case throws
        /// NullReferenceException while unlisted values still return null.
        /// </summary>
        public AdjustmentXmlHelper(XmlTemplates xmlTemplates)
        {
            _xmlTemplates = xmlTemplates;
        }

        /// <summary>
        /// Returns the template matching the adjustment. Unlisted values, including
        /// Ntc30kAdjustment, return null, so callers must check for null.
        /// </summary>
        public XDocument CreateAdjustmentXml(NineFocusTest nineFocusAdjustments)
        {
            // Nine values have a case, served by eight distinct getters; each case returns the
            // getter's result directly, without copying or changing it.
            switch (nineFocusAdjustments)
            {
                case NineFocusTest.InclNtc30kAdjustment:
                    return _xmlTemplates.GetAmmCondInclNtc30KΩXml();
                case NineFocusTest.ExternalNtc30kAdjustment:
                    return _xmlTemplates.GetAmmCondExternalNtc30KΩXml();
                case NineFocusTest.PhMvAdjustment:
                    return _xmlTemplates.GetAmmCondPhMvXml();
                case NineFocusTest.PhNtc30kAdjustment:
                    return _xmlTemplates.GetAmmCondPhNtcXml();
                case NineFocusTest.Pt1000Adjustment:
                    return _xmlTemplates.GetAmmCondPt1000Xml();
                case NineFocusTest.SbDesPhRedoxMvAdjustment:
                    return _xmlTemplates.GetSbDesPhRedoxMvXml();
                // This test value is mapped to the same template as SbDesPhRedoxMvAdjustment.
                case NineFocusTest.SbPhRedoxMvTest:
                    return _xmlTemplates.GetSbDesPhRedoxMvXml();
                case NineFocusTest.SbDesPhRedoxNtc30kAdjustment:
                    return _xmlTemplates.GetSbDesPhRedoxNtcXml();
                case NineFocusTest.SbDesCondNtc30kAdjustment:
                    return _xmlTemplates.GetSbDesCondNtcXml();
                default:
                    return null;
            }
        }
    }
}
