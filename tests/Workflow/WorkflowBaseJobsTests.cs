using System;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.Tests.Framework;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingSteps;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.Preparation;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Workflow
{
    /// <summary>
    /// The WorkflowBase jobs (029), each started by name on a device of the test family loaded
    /// offline, answered as the user does and checked in its result and its record.
    /// </summary>
    public class WorkflowBaseJobsTests
    {
        [Theory]
        [InlineData(typeof(ClosingStepsActivity))]
        [InlineData(typeof(ClosingStepsRemarkActivity))]
        [InlineData(typeof(PreparationActivity))]
        public async Task ChecklistIsConfirmedFinishedAndRecorded(Type job)
        {
            using var harness = await TestFamily.LoadedAsync();
            var checklist = (ChecklistActivity)await harness.RunActivityAsync(job.FullName);
            // Its items are instructions without options: nothing is left to answer but the remark.
            Assert.Equal(ChecklistActivityState.ReadyToFinish, checklist.State);

            checklist.Remark = "Checked by the test";
            await checklist.Finish();
            await harness.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Passed, checklist.Result);
            Assert.Null(harness.Executor.CurrentExecutable);
            Assert.Contains("<Type>" + job.FullName + "</Type>", harness.LastRecord);
            Assert.Contains("Checked by the test", harness.LastRecord);
        }

        [Fact]
        public async Task FailedAnswerFailsTheChecklistAndIsRecorded()
        {
            using var harness = await TestFamily.LoadedAsync();
            var checklist = (ClosingStepsActivity)await harness.RunActivityAsync(typeof(ClosingStepsActivity).FullName);
            var fail = new ChecklistItemOption { Name = "Base:Fail", RelatedResult = ExecutorResult.Failed };
            var options = new IChecklistItemOption[] { new ChecklistItemOption { Name = "Base:Pass" }, fail };
            checklist.SetConfiguration(new ClosingStepsConfiguration { Items = new[] { new ChecklistItem("A", "Lamp", "Test:LampIsIntact", options) } });

            fail.IsChecked = true;
            await checklist.Finish();
            await harness.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Failed, checklist.Result);
            Assert.Contains("Test:LampIsIntact", harness.LastRecord);
            Assert.Contains("Base:Fail", harness.LastRecord);
        }

        [Fact]
        public async Task ReportIsCreatedThenFinishedWithItsRemarkRecorded()
        {
            using var harness = await TestFamily.LoadedAsync();
            var report = (CreateReportActivity)await harness.RunActivityAsync(typeof(CreateReportActivity).FullName);
            report.Remark = "Report remark";

            await report.ProceedAsync();
            Assert.Equal(CreateReportState.Created, report.State);
            await report.ProceedAsync();
            await harness.WaitIdleAsync();

            Assert.Equal(CreateReportState.Finished, report.State);
            Assert.Equal(ExecutorResult.Passed, report.Result);
            Assert.Null(harness.Executor.CurrentExecutable);
            Assert.Contains("Report remark", harness.LastRecord);
        }

        [Fact]
        public async Task ReportWithoutPermissionFailsAtOnce()
        {
            using var harness = await TestFamily.LoadedAsync();
            var report = (CreateReportActivity)await harness.RunActivityAsync(typeof(CreateReportActivity).FullName);
            report.SetConfiguration(new CreateReportActivityConfiguration { HasPermission = false });

            await report.ProceedAsync();
            await harness.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Failed, report.Result);
            Assert.Null(harness.Executor.CurrentExecutable);
        }

        [Fact]
        public async Task NamedTableWrittenWithTheToolIsReadBackRowByRow()
        {
            using var harness = await TestFamily.LoadedAsync();
            var section = new BinSection(await harness.RunActivityAsync(typeof(PreparationActivity).FullName));
            BinSectionCreatorTool.NamedTableCreator_AddTableHeaderToBinSection(ref section, "Checks", "checks", "Check", "Result");
            BinSectionCreatorTool.NamedTableCreator_AddTableMappingToBinSection(ref section, "Check", "Result");
            foreach (var check in new[] { "Door", "Lamp" })
            {
                BinSectionCreatorTool.NamedTableCreator_AddTableRowToBinSection(ref section, check, check);
                BinSectionCreatorTool.NamedTableCreator_AddCellToLastTableRowOfBinSection(ref section, "Check", check);
                BinSectionCreatorTool.NamedTableCreator_AddCellToLastTableRowOfBinSection(ref section, 2, check + " passed");
            }

            var table = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(section, NamedTableType.TwoColumnTable);

            Assert.Equal("Result", table.getMetaDataValue("Column2Label"));
            Assert.Equal(new[] { "Door: Door passed", "Lamp: Lamp passed" }, Enumerable.Range(0, table.getNoOfChildren())
                .Select(i => table.getChild(i)).Select(row => row.getMetaDataValue("Column1") + ": " + row.getMetaDataValue("Column2")));
        }
    }
}
