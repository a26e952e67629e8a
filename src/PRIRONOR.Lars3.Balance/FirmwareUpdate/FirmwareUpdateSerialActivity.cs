/*
 * Firmware update activity for serial links. After the base activation it inspects the available
 * interface names. A null or empty list sets ErrorState to NoSerialPorts; otherwise the last name
 * in the list becomes InterfaceName. The serial view model reads ErrorState to offer a finish
 * action instead of an update.
 */
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.BaseClasses.FirmwareUpdate;
using PRIRONOR.Lars3.Configuration;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Record;
using System.Linq;
using System.Threading;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Properties;

namespace PRIRONOR.Lars3.Balance.FirmwareUpdate
{
    public class FirmwareUpdateSerialActivity : FirmwareUpdateBaseActivity
    {
        /// <summary>
        /// Only set to NoSerialPorts here; the serial view model reads it while State is
        /// NotStarted.
        /// </summary>
        public ErrorState ErrorState { get; set; }

        public FirmwareUpdateSerialActivity(IFirmwareUpdater firmwareUpdater, IFirmwareArchive firmwareArchive, IRecordService recordService, IBalanceInfo balanceInfo)
            : base(firmwareUpdater, firmwareArchive, recordService, balanceInfo)
        {
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            if (AvailableInterfaceNames == null || !AvailableInterfaceNames.Any())
                ErrorState = ErrorState.NoSerialPorts;
            else
                InterfaceName = AvailableInterfaceNames.Last();
        }
    }
}
