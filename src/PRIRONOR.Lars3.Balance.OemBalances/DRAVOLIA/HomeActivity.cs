/*
 * Home screen activity for DRAVOLIA balances that reads the load cell material number before the
 * base initialization runs. For matching numbers it replaces the device-info exclusion list with
 * one firmware-update entry, and subclasses can then add more exclusions through an overridable
 * hook.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA
{
    public class HomeActivity : OemBalances.HomeActivity
    {
        private IBalance _balance;
        protected static readonly ILogger Logger = new Logger();

        public HomeActivity(ICore core, IBalance balance, OemBalanceState balanceState)
            : base(core, balanceState)
        {
            if (balance == null) throw new ArgumentNullException("balance");

            _balance = balance;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Starts empty, so a failed read leaves a value that fails the length check below and
            // leaves the exclusion list untouched.
            string loadCellMaterialNumber = string.Empty;

            try
            {
                loadCellMaterialNumber = await _balance.
                    GetLoadCellMaterialNumberAsync(cancellationToken);
            }
            catch (Exception exception)
            {
                Logger.Error(exception.Message);
            }

            // Only an 8-character number beginning "30301", such as "30301234", clears the list
            // and excludes the firmware update title.
            if (loadCellMaterialNumber.Length == 8 && loadCellMaterialNumber.StartsWith("30301"))
            {
                Core.Context.DeviceInfoExclusionList.ClearAllExclusions();
                Core.Context.DeviceInfoExclusionList.AddExclusion(PRIRONOR.Lars3.Properties.Text.FirmwareUpdateTitle);
            }

            await AddMoreExclusionAsync();
            await base.OnInitializeAsync(cancellationToken);


        }

        protected virtual async Task AddMoreExclusionAsync()
        {
            await Task.FromResult(0);
        }
    }
}
