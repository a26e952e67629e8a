/*
 * Lets the user confirm or edit the service technician name and writes it to the balance
 * maintenance information. The name is pre-filled from the display name of the current DSM
 * session's user. Both activation and Finish try to switch the balance on, treating connector
 * errors as a missing connection and ignoring any others. Finish shortens long names to 20
 * characters, writes and records the name, then marks the activity passed. HasUnsavedData compares
 * the name with the session value.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Base;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class ServiceTechnicianActivity : BaseActivity
    {
        private readonly IDsmService _dsmService;
        private readonly IBalanceMaintenanceInfo _balanceMaintenanceInfo;
        private readonly IRecordService _recordService;
        private readonly IBalance _balance;
        private readonly IEventNotifier _eventNotifier;
        public override string Name => Properties.Text.ServiceTechnician;

        private string _serviceTechnicianName;

        /// <summary>
        /// The setter raises no change notification.
        /// </summary>
        public string ServiceTechnicianName
        {
            get { return _serviceTechnicianName; }
            set { _serviceTechnicianName = value; }
        }

        /// <summary>
        /// Session display name captured at activation; the baseline for HasUnsavedData.
        /// </summary>
        private string _originalValue;


        public ServiceTechnicianActivity(IBalanceMaintenanceInfo balanceMaintenanceInfo, IDsmService dsmService,
            IEventNotifier eventNotifier, IRecordService recordService, IBalance balance)
        {
            if (balanceMaintenanceInfo == null) throw new ArgumentNullException(nameof(balanceMaintenanceInfo));
            if (dsmService == null) throw new ArgumentNullException(nameof(dsmService));
            if (recordService == null) throw new ArgumentNullException(nameof(recordService));
            if (balance == null) throw new ArgumentNullException(nameof(balance));
            if (eventNotifier == null) throw new ArgumentNullException(nameof(eventNotifier));

            _dsmService = dsmService;
            _recordService = recordService;
            _balanceMaintenanceInfo = balanceMaintenanceInfo;
            _balance = balance;
            _eventNotifier = eventNotifier;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The session is fetched first, so a failure here ends activation before the balance
            // is switched on.
            var dsmSession = await _dsmService.GetDsmSessionAsync();
            ServiceTechnicianName = dsmSession.User.DisplayName;
            _originalValue = dsmSession.User.DisplayName;

            try
            {
                // Uses the activity's own token, not the cancellationToken parameter.
                await _balance.SwitchBalanceOnAsync(CancellationTokenSource.Token);
            }
            catch (ConnectorException)
            {
                // Connector failures become ConnectionRequiredException. Any other error from
                // switching on is ignored, and activation still succeeds.
                throw new ConnectionRequiredException();
            }
            catch
            {
                //ignore
            }
        }


        public async Task Finish()
        {
            try
            {
                await _balance.SwitchBalanceOnAsync(CancellationTokenSource.Token);
            }
            catch (ConnectorException)
            {
                // A connector failure is reported as ConnectionRequiredEvent and Finish returns
                // without writing, leaving Result and completion untouched.
                _eventNotifier.Publish(new ConnectionRequiredEvent());
                return;
            }
            catch
            {
                //ignore
            }

            // Names over 20 characters become their first 17 characters plus "...", exactly 20 in
            // total; a 25-character name keeps characters 1 to 17. Length is read directly, so the
            // name must not be null here.
            if (ServiceTechnicianName.Length > 20)
            {
                // The shortened name replaces the property value, so HasUnsavedData then compares
                // the shortened form.
                ServiceTechnicianName = ServiceTechnicianName.Substring(0, 17) + "...";
            }
            CurrentTask = _balanceMaintenanceInfo.SetServiceTechnicianName(ServiceTechnicianName,
                CancellationTokenSource.Token);
            await CurrentTask;

            // The record stores the name as written, after any shortening.
            var result = new FormattedResult();
            result.AppendTitle(new Title {Key = "Balance:ServiceTechnician"});
            result.AppendParameter(new Parameter {Key = "Balance:ServiceTechnician", Value = ServiceTechnicianName});

            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(result);
            _recordService.FinishRecord();

            // Reached only after a successful write and record.
            Result = ExecutorResult.Passed;
            RaiseCompleted();
        }

        public override bool HasUnsavedData
        {
            // Plain string comparison; a name edited back to the session value counts as
            // unchanged.
            get { return ServiceTechnicianName != _originalValue; }
        }
    }
}
