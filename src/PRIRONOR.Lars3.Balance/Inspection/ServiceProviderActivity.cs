/*
 * Edits the service provider address and the technician name stored on the balance. Activation
 * takes the technician name from the current DSM session user, tries to switch the balance on, and
 * copies the stored address lines into a working array. The Line1 to Line8 setters check their
 * input and write into that copy, and HasUnsavedData compares the copy with the stored lines.
 * Finish switches the balance on again, shortens the technician name, writes the name and then the
 * address, and records every value before completing as Passed. A lost connection throws
 * ConnectionRequiredException during activation, but publishes ConnectionRequiredEvent during
 * Finish.
 */
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Record;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Activity;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class ServiceProviderActivity : BaseActivity
    {
        /// <summary>
        /// The limit on every address line, enforced in SetLine, which Line8 also passes through.
        /// </summary>
        private const int MaxAddressLineLength = 40;
        /// <summary>
        /// Finish shortens a longer technician name to exactly this length.
        /// </summary>
        private const int MaxTechnicianLength = 20;

        private readonly IDsmService _dsmService;
        private readonly IBalanceMaintenanceInfo _balanceMaintenanceInfo;
        private readonly IRecordService _recordService;
        private readonly IBalance _balance;
        private readonly IEventNotifier _eventNotifier;
        /// <summary>
        /// The address as read on activation; nothing in this class changes it afterwards, so it
        /// stays the baseline for HasUnsavedData.
        /// </summary>
        private string[] _storedLines;
        /// <summary>
        /// The working copy edited by the Line setters. Line1 to Line8 use indexes 0 to 7, so the
        /// balance must return at least eight lines. Before activation it is null.
        /// </summary>
        private string[] _lines;

        public override string Name => Text.ServiceProviderTitle;

        public ServiceProviderActivity(IBalanceMaintenanceInfo balanceMaintenanceInfo, IDsmService dsmService, IEventNotifier eventNotifier, IRecordService recordService, IBalance balance)
        {
            _balanceMaintenanceInfo = balanceMaintenanceInfo ?? throw new ArgumentNullException(nameof(balanceMaintenanceInfo));
            _dsmService = dsmService ?? throw new ArgumentNullException(nameof(dsmService));
            _recordService = recordService ?? throw new ArgumentNullException(nameof(recordService));
            _balance = balance ?? throw new ArgumentNullException(nameof(balance));
            _eventNotifier = eventNotifier ?? throw new ArgumentNullException(nameof(eventNotifier));
        }

        /// <summary>
        /// Rejects null and anything over 40 characters; for example, 40 characters are stored and
        /// 41 throw with the limit in the message. Only HasUnsavedData is raised, not the changed
        /// Line property.
        /// </summary>
        private void SetLine(int line, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            if (value.Length > MaxAddressLineLength)
                throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, MaxAddressLineLength));

            _lines[line] = value;
            RaisePropertyChanged(nameof(HasUnsavedData));
        }

        public string ServiceTechnicianName { get; private set; }

        /// <summary>
        /// The getters read _lines, so they are usable only after activation has filled it.
        /// </summary>
        public string Line1
        {
            get { return _lines[0]; }
            set { SetLine(0, value); }
        }

        public string Line2
        {
            get { return _lines[1]; }
            set { SetLine(1, value); }
        }

        public string Line3
        {
            get { return _lines[2]; }
            set { SetLine(2, value); }
        }

        public string Line4
        {
            get { return _lines[3]; }
            set { SetLine(3, value); }
        }

        public string Line5
        {
            get { return _lines[4]; }
            set { SetLine(4, value); }
        }

        public string Line6
        {
            get { return _lines[5]; }
            set { SetLine(5, value); }
        }

        public string Line7
        {
            get { return _lines[6]; }
            set { SetLine(6, value); }
        }

        /// <summary>
        /// Line8 also requires an "@" before SetLine runs its checks: "a@b" passes, "ab" throws.
        /// </summary>
        public string Line8
        {
            get { return _lines[7]; }
            set 
            {
                if (!value.Contains("@"))
                    throw new ArgumentException(Text.ArgumentExceptionRequiresEmail);

                SetLine(7, value);
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Read outside the try blocks, so a failure to get the session propagates unwrapped.
            ServiceTechnicianName = (await _dsmService.GetDsmSessionAsync()).User.DisplayName;

            // A connector failure on switch-on aborts activation, and any other switch-on failure
            // is ignored. This call uses the activity's CancellationTokenSource token, not the
            // activation token.
            try
            {
                //switch on balance
                await _balance.SwitchBalanceOnAsync(CancellationTokenSource.Token);
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {
                //not important
            }

            try
            {
                _storedLines = await _balanceMaintenanceInfo.GetServiceProviderAddress(cancellationToken);
                // Copies into a separate array so edits leave _storedLines unchanged for the
                // comparison in HasUnsavedData.
                _lines = new string[_storedLines.Length];
                _storedLines.CopyTo(_lines, 0);
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception ex)
            {
                throw new Exception(Text.InstrumentBusyInstruction, ex);
            }
        }

        public async Task Finish()
        {
            try
            {
                //switch on balance
                await _balance.SwitchBalanceOnAsync(CancellationTokenSource.Token);
            }
            catch (ConnectorException)
            {
                // A connector failure here publishes the event and returns, so nothing is written,
                // recorded or completed.
                _eventNotifier.Publish(new ConnectionRequiredEvent());
                return;
            }
            catch (Exception)
            {
                //not important
            }

            // Example: a 25-character name becomes its first 17 characters plus "...", which gives
            // exactly 20. The property itself is overwritten, so the shortened name is what gets
            // written and recorded.
            if (ServiceTechnicianName.Length > MaxTechnicianLength)
                ServiceTechnicianName = ServiceTechnicianName.Substring(0, MaxTechnicianLength - 3) + "...";

            // The name is written before the address. If either write throws, the exception goes
            // to the caller and no record is made.
            CurrentTask = _balanceMaintenanceInfo.SetServiceTechnicianName(ServiceTechnicianName, CancellationTokenSource.Token);
            await CurrentTask;

            CurrentTask = _balanceMaintenanceInfo.SetServiceProviderAddress(_lines, CancellationTokenSource.Token);
            await CurrentTask;

            var result = new FormattedResult();
            result.AppendTitle(new Title { Key = "Balance:ServiceProviderTitle" });
            result.AppendParameter(new Parameter { Key = "Balance:ServiceTechnician", Value = ServiceTechnicianName });
            result.AppendParameter(new Parameter { Key = "1", Value = Line1 });
            result.AppendParameter(new Parameter { Key = "2", Value = Line2 });
            result.AppendParameter(new Parameter { Key = "3", Value = Line3 });
            result.AppendParameter(new Parameter { Key = "4", Value = Line4 });
            result.AppendParameter(new Parameter { Key = "5", Value = Line5 });
            result.AppendParameter(new Parameter { Key = "6", Value = Line6 });
            result.AppendParameter(new Parameter { Key = "7", Value = Line7 });
            result.AppendParameter(new Parameter { Key = "Balance:EMailAddress", Value = Line8 });

            // The record is created only after both writes have completed.
            _recordService.StartRecord(this.GetType().FullName);
            _recordService.AppendPart(result);
            _recordService.FinishRecord();

            Result = ExecutorResult.Passed;
            RaiseCompleted();
        }

        /// <summary>
        /// Null until activation loads _storedLines, and then reported as false. After that it is
        /// true once any line differs from the stored one.
        /// </summary>
        public override bool HasUnsavedData => !_storedLines?.SequenceEqual(_lines) ?? false;
    }
}
