/*
 * Picks the calibration XML document for a NineFocusTest value from the injected XmlTemplates, so
 * this helper only chooses which template getter to call and builds no XML itself. The constructor
 * stores the templates object, and CreateCalibrationXml reads it again on each call.
 */
using System.Xml.Linq;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Calibrations
{
    /// <summary>
    /// Helper class for calibration xml creation. Converts an calibration to an calibration xml.
    /// </summary>
    public class CalibrationXmlHelper
    {
        /// <summary>
        /// Supplies every document this helper returns; it is set once in the constructor and not
        /// replaced afterwards.
        /// </summary>
        private XmlTemplates _xmlTemplates;

        #region Constructors

        /// <summary>
        /// Initializes instance.
        /// </summary>
        public CalibrationXmlHelper(XmlTemplates xmlTemplates)
        {
            _xmlTemplates = xmlTemplates;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Converts a calibration to an calibration xml.
        /// </summary>
        public XDocument CreateCalibrationXml(NineFocusTest nineFocusCalibration)
        {
            // Each of the ten calibration values maps to exactly one template getter. For example,
            // AmmPhRedoxIonNtc30kCalibration is served by GetAmmPhRedoxIonPhNtcCalibrationXml.
            switch (nineFocusCalibration)
            {
                case NineFocusTest.AmmCondConductivityCalibration:
                    return _xmlTemplates.GetAmmCondConductivityCalibrationXml();
                case NineFocusTest.AmmCondInternalNtc30kCalibration:
                    return _xmlTemplates.GetAmmCondInternalNtc30kCalibrationXml();
                case NineFocusTest.AmmCondExternalNtc30kCalibration:
                    return _xmlTemplates.GetAmmCondExternalNtc30kCalibrationXml();
                case NineFocusTest.AmmPhRedoxIonPhMvCalibration:
                    return _xmlTemplates.GetAmmPhRedoxIonPhMvCalibrationXml();
                case NineFocusTest.AmmPhRedoxIonNtc30kCalibration:
                    return _xmlTemplates.GetAmmPhRedoxIonPhNtcCalibrationXml();
                case NineFocusTest.AmmPhRedoxIonPt1000Calibration:
                    return _xmlTemplates.GetAmmPhRedoxIonPt1000CalibrationXml();
                case NineFocusTest.SbDesCondConductivityCalibration:
                    return _xmlTemplates.GetSbDesCondConductivityCalibrationXml();
                case NineFocusTest.SbDesCondNtc30kCalibration:
                    return _xmlTemplates.GetSbDesCondNtc30kCalibrationXml();
                case NineFocusTest.SbDesPhRedoxPhMvCalibration:
                    return _xmlTemplates.GetSbDesPhRedoxPhMvCalibrationXml();
                case NineFocusTest.SbDesPhRedoxNtc30kCalibration:
                    return _xmlTemplates.GetSbDesPhRedoxNtc30kCalibrationXml();
                // Any test value not listed above, including tests that are not calibrations,
                // yields null rather than an exception, so callers must check the result before
                // using it.
                default:
                    return null;
            }
        }

        #endregion
    }
}
