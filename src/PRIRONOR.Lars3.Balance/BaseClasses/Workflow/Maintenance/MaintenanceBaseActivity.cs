/*
 * Initializes maintenance workflow activities. Only for the droplet maintenance executable, it
 * first checks that the connected device is listed by the DSM service, and only then runs the base
 * initialization. The result of the check is kept in HasDsmProblems, which the view model reads to
 * choose its instruction text. The upcoming chapter list is passed straight through from the
 * executable.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Workflow;
using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance
{
    public abstract class MaintenanceBaseActivity : WorkflowExecutableActivity
    {

        private readonly MaintenanceBaseExecutable _executable;
        private readonly ICore _core;
        private IDsmService _dsmService;

        public bool HasDsmProblems { get; private set; }

        public MaintenanceBaseActivity(MaintenanceBaseExecutable workflow, ICore core, IDsmService dsmService) : base(workflow)
        {
            _executable = workflow;
            _core = core;
            _dsmService = dsmService;
        }


        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Reset on every initialization so that a result from an earlier run does not carry
            // over.
            HasDsmProblems = false;

            // Compares the runtime type name as a string, so any executable whose type has a
            // different name skips the DSM check entirely.
            if (this._executable.GetType().Name == "MaintenanceDropletExecutable")
            {
                if (_core.CoreState != CoreState.Connected)
                {
                    throw new ConnectionRequiredException();
                }

                // Stays empty when there is no connection object; a null serial number also
                // becomes an empty string.
                string serialNumber = "";
                if (_core.Connection != null)
                {
                    serialNumber = _core.Connection.DeviceIdentification.SerialNumber ?? "";
                }


                IDsmDevice[] devices = null;
                string exceptionMessage;
                // Any exception from the lookup is caught and only its message kept, and devices
                // then stays null.
                try
                {
                    devices = await _dsmService.GetDsmDevices(serialNumber);
                    exceptionMessage = "";
                }
                catch (System.Exception e)
                {
                    exceptionMessage = e.Message;
                }

                // Flags a problem when the service returned an empty array or threw; a null result
                // returned without an exception is not flagged.
                if ((devices != null && devices.Length == 0) || !string.IsNullOrEmpty(exceptionMessage))
                {
                    HasDsmProblems = true;
                }
            }
        

            await base.OnInitializeAsync(cancellationToken);
        }
        public ObservableCollection<string> UpcomingChapters => _executable.UpcomingChapters;
    }
}
