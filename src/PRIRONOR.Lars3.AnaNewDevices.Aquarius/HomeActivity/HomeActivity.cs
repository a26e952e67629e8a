/*
 * Home screen activity for the Aquarius that hides device info titles by firmware generation
 * before the base activity loads its content. On initialization it hides the V2 titles by default.
 * On each content update it asks the firmware checker and clears the shared exclusion list in the
 * core context. It then hides either the V2 set or the older set of five titles and lets the base
 * update run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.Record;


namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.HomeActivity
{
    public class HomeActivity : HomeBaseActivity
    {
        #region Fields

        private readonly ICore _core;
        private readonly IFirmwareChecker _firmwareChecker;

        public HomeActivity(IStatusAndStatistics statusAndStatistics, ISystemOverview systemOverview, ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IFirmwareChecker firmwareChecker)
            : base(statusAndStatistics, systemOverview, core, deviceCommunication, recordService)
        {
            if (firmwareChecker == null)
                throw new ArgumentNullException("firmwareChecker");
            _core = core;
            _firmwareChecker = firmwareChecker;
        }

        #endregion

        #region Methods

        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Clearing first drops any exclusions left from an earlier update. The V2 titles stay
            // hidden until UpdateContent has read the firmware version.
            _core.Context.DeviceInfoExclusionList.ClearAllExclusions();
            _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:DDrivesV2Title");
            _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:TerminalV2Title");
            _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:DPumpKfV2Title");
            _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:SpindleCompensationV2Title");
            _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:PistonForceV2AdjustmentTitle");
            return base.OnInitializeAsync(cancellationToken);
        }

        public override async Task UpdateContent(CancellationToken cancellationToken)
        {
            // The check is awaited before the list is touched. If it throws or is cancelled, the
            // previous exclusions stay and the base update does not run.
            bool firmwareIsV2AndAbove = await _firmwareChecker.FirmwareIsV2AndAbove(cancellationToken);
            _core.Context.DeviceInfoExclusionList.ClearAllExclusions();

            if (firmwareIsV2AndAbove)
            {
                _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:DDrivesTitle");
                _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:TerminalTitle");
                _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:DPumpKfTitle");
                _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:SpindleCompensationTitle");
                _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:PistonForceAdjustmentTitle");
            }
            else
            {
                _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:DDrivesV2Title");
                _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:TerminalV2Title");
                _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:DPumpKfV2Title");
                _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:SpindleCompensationV2Title");
                _core.Context.DeviceInfoExclusionList.AddExclusion("Aquarius:PistonForceV2AdjustmentTitle");
            }
            // The exclusion list is complete before the base content update runs.
            await base.UpdateContent(cancellationToken);
        }

        #endregion
    }
}
