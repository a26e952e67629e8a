/*
 * Picks the XML document for a NineFocus maintenance or stirrer test. It maps the test enum value
 * to the matching getter on the TestXmlTemplates instance passed to the constructor. Test values
 * with no mapping yield null.
 */
using System.Xml.Linq;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance
{
    public class MaintenanceXmlHelper
    {
        #region Member

        /// <summary>
        /// Sole source of every returned document, set once in the constructor and never replaced.
        /// </summary>
        private TestXmlTemplates _xmlTemplates;

        #endregion

        #region Constructor

        public MaintenanceXmlHelper(TestXmlTemplates xmlTemplates)
        {
            _xmlTemplates = xmlTemplates;
        }

        #endregion

        #region Public Methods

        #region Xml Methods

        /// <summary>
        /// Each listed maintenance value returns the function test template for the same sensor
        /// setup. Any other NineFocusTest value falls through to null, so callers must check the
        /// result before using it.
        /// </summary>
        public XDocument CreateMaintenanceXml(NineFocusTest nineFocusMaintenance)
        {
            switch (nineFocusMaintenance)
            {
                case NineFocusTest.AmmPhRedoxIonMvMaintenance:
                    return _xmlTemplates.GetAmmPhRedoxIonMvFunctionTestXml();
                case NineFocusTest.AmmPhRedoxIonPhNtc30kMaintenance:
                    return _xmlTemplates.GetAmmPhRedoxIonNtcFunctionTestXml();
                case NineFocusTest.AmmPhRedoxIonPhPt1000Maintenance:
                    return _xmlTemplates.GetAmmPhRedoxIonPt1000FunctionTestXml();
                case NineFocusTest.ConductivityMaintenance:
                    return _xmlTemplates.GetConductivityFunctionTestXml();
                case NineFocusTest.InternalNtc30kMaintenance:
                    return _xmlTemplates.GetInternalNtc30kFunctionTestXml();
                case NineFocusTest.ExternalNtc30kMaintenance:
                    return _xmlTemplates.GetExternalNtc30kFunctionTestXml();
                case NineFocusTest.SbDesPhRedoxMvMaintenance:
                    return _xmlTemplates.GetSbDesPhRedoxMvFunctionTestXml();
                case NineFocusTest.SbDesPhRedoxNtc30kMaintenance:
                    return _xmlTemplates.GetSbDesPhRedoxNtc30kFunctionTestXml();
                case NineFocusTest.SbDesConductivityMaintenance:
                    return _xmlTemplates.GetSbDesConductivityFunctionTestXml();
                case NineFocusTest.SbDesNtc30kMaintenance:
                    return _xmlTemplates.GetSbDesCondNtc30kFunctionTestXml();
                // The stirrer test gets the EasyMix channel id XML instead of a function test
                // template.
                case NineFocusTest.StirrerTest:
                    return _xmlTemplates.GetEasyMixChannelIdXml();
                default:
                    return null;
            }
        }

        #endregion

        #endregion
    }
}
