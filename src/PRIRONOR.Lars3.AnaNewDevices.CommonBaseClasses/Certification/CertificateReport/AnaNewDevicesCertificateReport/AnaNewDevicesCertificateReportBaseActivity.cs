using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.WorkflowBase.Report;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.AnaNewDevicesCertificateReport
{
    /// <summary>
    /// Dashboard activity of the certificate and maintenance reports of the analytical devices. The
    /// device is identified by the serial number it holds in the device property at
    /// <see cref="SerialNumberPropertyAddress"/>; the base class checks it against DSM and the user
    /// rights.
    /// </summary>
    public abstract class AnaNewDevicesCertificateReportBaseActivity : CertificateReportBaseActivity
    {
        private readonly IDeviceCommunication _deviceCommunication;

        /// <summary>
        /// Gets the address of the device property that holds the serial number of the device.
        /// </summary>
        protected abstract string SerialNumberPropertyAddress { get; }

        /// <summary>
        /// Gets the communication with the device.
        /// </summary>
        protected IDeviceCommunication DeviceCommunication => _deviceCommunication;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnaNewDevicesCertificateReportBaseActivity"/> class.
        /// </summary>
        /// <param name="executable">The report executable the activity is the dashboard of.</param>
        /// <param name="core">The core.</param>
        /// <param name="dsmService">The DSM service.</param>
        /// <param name="armService">The ARM service.</param>
        /// <param name="deviceCommunication">The communication with the device.</param>
        /// <exception cref="ArgumentNullException">deviceCommunication is null.</exception>
        protected AnaNewDevicesCertificateReportBaseActivity(ReportBaseExecutable executable, ICore core, IDsmService dsmService, IArmService armService, IDeviceCommunication deviceCommunication)
            : base(executable, core, dsmService, armService)
        {
            if (deviceCommunication == null)
            {
                throw new ArgumentNullException(nameof(deviceCommunication));
            }
            _deviceCommunication = deviceCommunication;
        }

        /// <summary>
        /// Reads the serial number of the device from the device property at
        /// <see cref="SerialNumberPropertyAddress"/>.
        /// </summary>
        protected override async Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            return (string)await _deviceCommunication.GetProperty(cancellationToken, SerialNumberPropertyAddress);
        }
    }
}
