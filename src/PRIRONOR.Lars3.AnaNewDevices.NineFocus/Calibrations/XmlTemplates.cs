using System.Linq;
using System.Xml.Linq;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using MaintenanceXmlTemplates = PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.XmlTemplates;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Calibrations
{
    /// <summary>
    /// Produces the import files of the calibrations. A calibration measures the same certified
    /// kit resistors or voltages as the maintenance test of its module, so each template is the
    /// maintenance template of that module with the calibration's method code as method_id.
    /// Every call builds a new document.
    /// </summary>
    public class XmlTemplates
    {
        private readonly MaintenanceXmlTemplates _maintenanceTemplates;

        public XmlTemplates(MaintenanceXmlTemplates maintenanceTemplates)
        {
            _maintenanceTemplates = maintenanceTemplates;
        }

        public XDocument GetAmmCondConductivityCalibrationXml() =>
            WithMethodId(_maintenanceTemplates.GetAmmCondConductivityXml(), NineFocusTest.AmmCondConductivityCalibration);

        public XDocument GetAmmCondInternalNtc30kCalibrationXml() =>
            WithMethodId(_maintenanceTemplates.GetAmmCondInternalNtc30KΩXml(), NineFocusTest.AmmCondInternalNtc30kCalibration);

        public XDocument GetAmmCondExternalNtc30kCalibrationXml() =>
            WithMethodId(_maintenanceTemplates.GetAmmCondExternalNtc30KΩXml(), NineFocusTest.AmmCondExternalNtc30kCalibration);

        public XDocument GetAmmPhRedoxIonPhMvCalibrationXml() =>
            WithMethodId(_maintenanceTemplates.GetAmmPhRedoxIonMvXml(), NineFocusTest.AmmPhRedoxIonPhMvCalibration);

        public XDocument GetAmmPhRedoxIonPhNtcCalibrationXml() =>
            WithMethodId(_maintenanceTemplates.GetAmmPhRedoxIonNtc30kXml(), NineFocusTest.AmmPhRedoxIonNtc30kCalibration);

        public XDocument GetAmmPhRedoxIonPt1000CalibrationXml() =>
            WithMethodId(_maintenanceTemplates.GetAmmCondPhRedoxIonPt1000Xml(), NineFocusTest.AmmPhRedoxIonPt1000Calibration);

        public XDocument GetSbDesCondConductivityCalibrationXml() =>
            WithMethodId(_maintenanceTemplates.GetSbDesCondConductivityXml(), NineFocusTest.SbDesCondConductivityCalibration);

        public XDocument GetSbDesCondNtc30kCalibrationXml() =>
            WithMethodId(_maintenanceTemplates.GetSbDesNtc30kConductivityXml(), NineFocusTest.SbDesCondNtc30kCalibration);

        public XDocument GetSbDesPhRedoxPhMvCalibrationXml() =>
            WithMethodId(_maintenanceTemplates.GetSbDesPhRedoxMvXml(), NineFocusTest.SbDesPhRedoxPhMvCalibration);

        public XDocument GetSbDesPhRedoxNtc30kCalibrationXml() =>
            WithMethodId(_maintenanceTemplates.GetSbDesPhRedoxNtc30kXml(), NineFocusTest.SbDesPhRedoxNtc30kCalibration);

        /// <summary>
        /// Sets the record's method_id to the method code NineFocusConstants names for the
        /// calibration.
        /// </summary>
        private static XDocument WithMethodId(XDocument template, NineFocusTest calibration)
        {
            var methodId = template.Descendants("param").FirstOrDefault(p => (string)p.Attribute("name") == "method_id");
            if (methodId != null)
            {
                methodId.Value = NineFocusConstants.MethodName[calibration];
            }
            return template;
        }
    }
}
