/*
 * On each activation, asks I14Reader whether the balance reports a LabX component and updates the
 * shared device-info exclusion list before the base activation runs. A ConnectorException from
 * that check counts as a disconnected device rather than as an error.
 */
namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno
{
    using Connector;
    using PRIRONOR.Lars3.Balance.MarcoPolo.Properties;
    using PRIRONOR.Lars3.Sics.Balance;
    using System.Threading;
    using System.Threading.Tasks;

    public class HomeActivity : MarcoPolo.HomeActivity
    {
        private readonly I14Reader _i14Reader = new I14Reader();
        private readonly Sics.ISicsClient _sicsClient;
        private readonly ICore _core;

        public HomeActivity(ICore core, JunoBalanceState balanceState, Sics.ISicsClient sicsClient) : base(core, balanceState)
        {
            _sicsClient = sicsClient;
            _core = core;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            var hasLabXComponent = false;
            var isDeviceConnected = true;
            try
            {
                hasLabXComponent = await _i14Reader.HasLabXComponent(_sicsClient, cancellationToken);
            }
            catch (ConnectorException)
            {
                isDeviceConnected = false;
            }
            // Clearing first means exclusions from an earlier activation do not remain when
            // neither condition below holds any more.
            _core.Context.DeviceInfoExclusionList.ClearAllExclusions();
            // The weighing-profile and reports entries are hidden both for a LabX component and
            // when the device could not be reached.
            if (hasLabXComponent || !isDeviceConnected)
            {
                _core.Context.DeviceInfoExclusionList.AddExclusion(MarcoPoloText.ManageWeighingProfilesTitle);
                _core.Context.DeviceInfoExclusionList.AddExclusion(PRIRONOR.Lars3.Balance.Properties.Text.ReportsMenuGroup);
            }
            await base.OnActivateAsync(cancellationToken);
        }
    }
}
