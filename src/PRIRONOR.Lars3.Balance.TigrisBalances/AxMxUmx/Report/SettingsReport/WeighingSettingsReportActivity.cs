/*
 * Builds the settings report for this balance family, reusing the base activity and overriding
 * only how the software version is read: it queries the balance's weighing bridge and returns it
 * as a single report entry.
 */
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Report.SettingsReport;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Report.SettingsReport
{
    public class WeighingSettingsReportActivity : WeighingSettingsReportBaseActivity
    {
        public WeighingSettingsReportActivity(ICore core, IArmService armService, IRecordService recordService, IReportCreator reportCreator, IBalance balance, IDsmService dsmService) : base(core, armService, recordService, reportCreator, balance, dsmService)
        {
        }

        /// <summary>
        /// Precondition: Balance must implement IModularBalance, or the cast below throws
        /// InvalidCastException before any query is made.
        /// </summary>
        protected override async Task<Tuple<string, string, string>[]> GetSoftwareVersion(CancellationToken cancellationToken)
        {
            // The balance of this family is modular (AxMxUmx.Balance): its software version is the
            // one of its weighing bridge.
            var softwareVersion = await ((IModularBalance)Balance).GetBridgeSoftwareVersionAsync(cancellationToken);

            // Each tuple holds a key, a localized label and a value; only one entry is returned
            // here.
            return new Tuple<string, string, string>[]
            {
                    new Tuple<string, string, string>("SoftwareVersion", PRIRONOR.Lars3.Balance.Properties.Text.SoftwareVersion, softwareVersion),
            };
        }
    }
}
