using System;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.WorkflowBase.Report;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Workflow.Maintenance
{
    /// <summary>
    /// Dashboard of the preventive maintenance of an InMotion.
    /// </summary>
    public class MaintenanceActivity : CertificateReportBaseActivity
    {
        public MaintenanceActivity(ReportBaseExecutable executable, ICore core, IInMotionCommunication inMotionCommunication, IDsmService dsmService, IArmService armService)
            : base(executable, core, dsmService, armService)
        {
            if (inMotionCommunication == null) { throw new ArgumentNullException(nameof(inMotionCommunication)); }
        }

        /// <summary>
        /// The rights node of the preventive maintenance, as its preparation checks it.
        /// </summary>
        protected override string UserRightsNode
        {
            get { return "DRM/ApplicationSettings/Application/View1/ServiceDocument115"; }
        }

        /// <summary>
        /// The rights of the preventive maintenance are read under the tool its preparation reads them under.
        /// </summary>
        protected override ServiceTools UserRightsTool
        {
            get { return ServiceTools.BalanceFunctions; }
        }
    }
}
