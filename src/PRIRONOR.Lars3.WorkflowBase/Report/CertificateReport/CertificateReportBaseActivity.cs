using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport
{
    /// <summary>
    /// Dashboard of a certificate report. On its first activation it checks that the connected
    /// device is registered in DSM and that the technician has the rights of
    /// <see cref="UserRightsNode"/>; if not, the report cannot be made and the workflow may only be
    /// finished.
    /// </summary>
    public abstract class CertificateReportBaseActivity : WorkflowExecutableActivity
    {
        private readonly ReportBaseExecutable _executable;
        private readonly ICore _core;
        private readonly IDsmService _dsmService;
        private readonly IArmService _armService;
        private bool _isChecked;
        private bool _deviceNotInDsm;
        private bool _hasNoUserRights;

        protected CertificateReportBaseActivity(ReportBaseExecutable executable, ICore core, IDsmService dsmService, IArmService armService)
            : base(executable)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }
            if (dsmService == null)
            {
                throw new ArgumentNullException(nameof(dsmService));
            }
            if (armService == null)
            {
                throw new ArgumentNullException(nameof(armService));
            }

            _executable = executable;
            _core = core;
            _dsmService = dsmService;
            _armService = armService;
        }

        /// <summary>
        /// XPath of the rights node that allows the report; "False" or a missing node denies it.
        /// </summary>
        protected abstract string UserRightsNode { get; }

        /// <summary>
        /// The service tool whose rights hold <see cref="UserRightsNode"/>.
        /// </summary>
        protected virtual ServiceTools UserRightsTool
        {
            get { return ServiceTools.LarsGerMaintenanceII; }
        }

        public bool DeviceNotInDsm
        {
            get { return _deviceNotInDsm; }
            private set
            {
                if (value != _deviceNotInDsm)
                {
                    _deviceNotInDsm = value;
                    RaisePropertyChanged(nameof(DeviceNotInDsm));
                }
            }
        }

        public bool HasNoUserRights
        {
            get { return _hasNoUserRights; }
            private set
            {
                if (value != _hasNoUserRights)
                {
                    _hasNoUserRights = value;
                    RaisePropertyChanged(nameof(HasNoUserRights));
                }
            }
        }

        public bool HasChecksumError
        {
            get { return _executable.HasChecksumError; }
        }

        public bool IsSuspended
        {
            get { return _executable.IsSuspended; }
        }

        public ObservableCollection<string> UpcomingChapters
        {
            get { return _executable.UpcomingChapters; }
        }

        /// <summary>
        /// The serial number the device is looked up with in DSM; by default the one the connection
        /// identified.
        /// </summary>
        protected virtual Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(_core.Connection?.DeviceIdentification?.SerialNumber ?? string.Empty);
        }

        /// <summary>
        /// The checks run once; coming back from an item only refreshes the dashboard. A failed DSM
        /// lookup counts as a device not in DSM.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (!_isChecked)
            {
                if (_core.CoreState != CoreState.Connected)
                {
                    throw new ConnectionRequiredException();
                }

                var serialNumber = await GetSerialNumberAsync(cancellationToken);
                IDsmDevice[] dsmDevices;
                try
                {
                    dsmDevices = await _dsmService.GetDsmDevices(serialNumber);
                }
                catch (Exception)
                {
                    dsmDevices = null;
                }
                DeviceNotInDsm = dsmDevices == null || dsmDevices.Length == 0;

                if (!DeviceNotInDsm)
                {
                    var rightsDocument = new XmlDocument();
                    rightsDocument.LoadXml(await _armService.GetRightsManagementDataAsync(_core.Session.User.TechnicianId, UserRightsTool));
                    var rightsNode = rightsDocument.SelectSingleNode(UserRightsNode);
                    HasNoUserRights = rightsNode == null || rightsNode.InnerText == "False";
                }
                _isChecked = true;
            }
            await base.OnActivateAsync(cancellationToken);
        }
    }
}
