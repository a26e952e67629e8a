/*
 * A concrete weighing-settings report activity that adds nothing of its own. Its constructor
 * passes every service to WeighingSettingsReportBaseActivity, whose constructor leaves
 * BalanceState null.
 */
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    public class WeighingSettingsReportActivity : WeighingSettingsReportBaseActivity
    {
        #region Constructors

        public WeighingSettingsReportActivity(ICore core, IArmService armService, IRecordService recordService, IReportCreator reportCreator, IBalance balance, IDsmService dsmService)
            : base(core, armService, recordService, reportCreator, balance, dsmService)
        {
        }

        #endregion Constructors
    }
}
