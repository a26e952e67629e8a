using System.Windows;
using System.Xml.Serialization;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.AnaNewDevicesCertificateReport;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Report;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport
{
    /// <summary>
    /// Representation of the maintenance report
    /// </summary>
    public class MaintenanceReportActivity : AnaNewDevicesCertificateReportBaseActivity
    {
        /// <summary>
        /// Gets the node for user rights
        /// </summary>
        protected override string UserRightsNode
        {
            // Settings node that decides which users may open this report.
            get { return "DRM/ApplicationSettings/Application/View1/ServiceDocument113"; }
        }

        /// <summary>
        /// Gets the property address for serial number
        /// </summary>
        protected override string SerialNumberPropertyAddress
        {
            // The report takes its serial number from the main device, not from the serviced
            // module.
            get { return AquariusConstants.MainDeviceSerialNumberPropertyAddress; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceReportActivity"/> class
        /// </summary>
        /// <param name="executable">
        /// The executable
        /// </param>
        /// <param name="core">
        /// The core service
        /// </param>
        /// <param name="dsmService">
        /// The device setting manager service
        /// </param>
        /// <param name="armService">
        /// The arm service
        /// </param>
        /// <param name="deviceCommunication">
        /// The device communication
        /// </param>
        public MaintenanceReportActivity(MaintenanceReportExecutable executable, ICore core, IDsmService dsmService, IArmService armService, IDeviceCommunication deviceCommunication)
            : base(executable, core, dsmService, armService, deviceCommunication)
        {
        }
    }
}
