/*
 * Concrete firmware update activity that adds nothing to its base. It only forwards the updater,
 * archive, record service and balance info so FirmwareUpdateActivityViewModel can take this
 * specific type.
 */
using System.Runtime.CompilerServices;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.BaseClasses.FirmwareUpdate;
using PRIRONOR.Lars3.Configuration;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Record;
using Prism.Commands;
using Prism.Events;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.FirmwareUpdate
{
    public class FirmwareUpdateActivity : FirmwareUpdateBaseActivity
    {
        public FirmwareUpdateActivity(IFirmwareUpdater firmwareUpdater, IFirmwareArchive firmwareArchive, IRecordService recordService, IBalanceInfo balanceInfo)
            : base(firmwareUpdater, firmwareArchive, recordService, balanceInfo)
        {
        }
    }
}
