using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Core.Record;
using PRIRONOR.Lars3.History;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Tests.Framework;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Record
{
    /// <summary>
    /// The device history (014 DeviceHistoryProvider, IDeviceHistoryProvider of the program) on the
    /// record the record service wrote for a finished activity.
    /// </summary>
    public class RecordServiceTests
    {
        [Fact]
        public async Task FinishedActivityIsListedInTheDeviceHistoryWithItsRecord()
        {
            using var harness = await OfflineCellula.LoadedAsync();
            var checklist = (ChecklistActivity)await harness.RunActivityAsync(typeof(ClosingStepsRemarkActivity).FullName);
            checklist.Remark = "History remark";
            await checklist.Finish();
            await harness.WaitIdleAsync();
            var recordFile = ((RecordService)harness.Resolve<IRecordService>()).LastRecordFile;

            var history = harness.Resolve<IDeviceHistoryProvider>();
            await history.ReadHistoryAsync(CancellationToken.None);

            var item = Assert.IsType<DeviceHistoryItem>(Assert.Single(history.HistoryItems));
            Assert.True(item.HasDetails);
            Assert.Equal(harness.Core.GetActivityDisplayName(typeof(ClosingStepsRemarkActivity)), item.Activity);
            Assert.Equal(OfflineCellula.Model, item.Model);
            Assert.Equal(harness.Core.Context.DsmDevice.SerialNumber, item.SerialNumber);
            Assert.Contains(item.FormattedResult.Items.OfType<Parameter>(), p => p.Value == "History remark");

            // Without the local file the record is downloaded from the DSM again.
            File.Delete(recordFile);
            Assert.False(history.HasDetails(item));
            await history.DownloadDetails(item);
            Assert.True(File.Exists(recordFile));
        }
    }
}
