using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.HomeActivity;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Tests.Framework;
using PRIRONOR.Lars3.Tests.Harness;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.ClosingStepsRemark;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.Preparation;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Workflow
{
    /// <summary>
    /// The WorkflowBase jobs (029), each started by name on a Cellula loaded offline (its device
    /// info lists them), answered as the user does and checked in its result and its record.
    /// </summary>
    public class WorkflowBaseJobsTests
    {
        [Theory]
        [InlineData(typeof(ClosingStepsRemarkActivity))]
        [InlineData(typeof(PreparationActivity))]
        public async Task ChecklistIsConfirmedFinishedAndRecorded(Type job)
        {
            using var harness = await OfflineCellula.LoadedAsync();
            var checklist = (ChecklistActivity)await harness.RunActivityAsync(job.FullName);
            // Its items are instructions without options: nothing is left to answer but the remark.
            Assert.Equal(ChecklistActivityState.ReadyToFinish, checklist.State);

            checklist.Remark = "Checked by the test";
            await checklist.Finish();
            await harness.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Passed, checklist.Result);
            Assert.IsType<HomeActivity>(harness.Executor.CurrentActivity);
            Assert.Contains("<Type>" + job.FullName + "</Type>", harness.LastRecord);
            Assert.Contains("Checked by the test", harness.LastRecord);
        }

        [Fact]
        public async Task ChecklistFollowsTheItemsOfAConfigurationAppliedAfterActivation()
        {
            using var harness = await OfflineCellula.LoadedAsync();
            var checklist = (ClosingStepsRemarkActivity)await harness.RunActivityAsync(typeof(ClosingStepsRemarkActivity).FullName);
            await ProgramHarness.ActivatedAsync(checklist);
            var screen = (ChecklistActivityViewModel)new ViewModelLocator(harness.Core).ResolveViewModel(checklist);
            var pass = new ChecklistItemOption { Name = "Base:Pass" };
            var fail = new ChecklistItemOption { Name = "Base:Fail", RelatedResult = ExecutorResult.Failed };

            // A workflow applies its chapter's configuration once the step is activated.
            checklist.SetConfiguration(new ClosingStepsRemarkConfiguration { Items = new[] { new ChecklistItem("A", "Lamp", "Test:LampIsIntact", new IChecklistItemOption[] { pass, fail }) } });
            Assert.Equal(ChecklistActivityState.Started, checklist.State);
            Assert.False(screen.ProceedCommand.CanExecute());

            pass.IsChecked = true;
            fail.IsChecked = true;
            Assert.False(pass.IsChecked);
            Assert.True(screen.ProceedCommand.CanExecute());
            screen.ProceedCommand.Execute();
            await harness.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Failed, checklist.Result);
            Assert.Contains("Base:Fail", harness.LastRecord);
            Assert.DoesNotContain("Base:Pass", harness.LastRecord);
        }

        [Fact]
        public async Task ReportIsCreatedThenFinishedWithItsRemarkRecorded()
        {
            using var harness = await OfflineCellula.LoadedAsync();
            var report = (CreateReportActivity)await harness.RunActivityAsync(typeof(CreateReportActivity).FullName);
            report.Remark = "Report remark";

            await report.ProceedAsync();
            Assert.Equal(CreateReportState.Created, report.State);
            await report.ProceedAsync();
            await harness.WaitIdleAsync();

            Assert.Equal(CreateReportState.Finished, report.State);
            Assert.Equal(ExecutorResult.Passed, report.Result);
            Assert.IsType<HomeActivity>(harness.Executor.CurrentActivity);
            Assert.Contains("Report remark", harness.LastRecord);
        }

        [Fact]
        public async Task ReportWithoutPermissionFailsAtOnce()
        {
            using var harness = await OfflineCellula.LoadedAsync();
            var report = (CreateReportActivity)await harness.RunActivityAsync(typeof(CreateReportActivity).FullName);
            report.SetConfiguration(new CreateReportActivityConfiguration { HasPermission = false });

            await report.ProceedAsync();
            await harness.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Failed, report.Result);
            Assert.IsType<HomeActivity>(harness.Executor.CurrentActivity);
        }

        [Fact]
        public async Task NamedTableWrittenWithTheToolIsReadBackRowByRow()
        {
            using var harness = await OfflineCellula.LoadedAsync();
            var section = new BinSection(await harness.RunActivityAsync(typeof(PreparationActivity).FullName));
            BinSectionCreatorTool.NamedTableCreator_AddTableHeaderToBinSection(ref section, "Checks", "checks", "Check", "Result");
            BinSectionCreatorTool.NamedTableCreator_AddTableMappingToBinSection(ref section, "Check", "Result");
            foreach (var check in new[] { "Door", "Lamp" })
            {
                BinSectionCreatorTool.NamedTableCreator_AddTableRowToBinSection(ref section, check, check);
                BinSectionCreatorTool.NamedTableCreator_AddCellToLastTableRowOfBinSection(ref section, "Check", check);
                BinSectionCreatorTool.NamedTableCreator_AddCellToLastTableRowOfBinSection(ref section, 2, check + " passed");
                // A column without mapping keeps its cell per row as well.
                BinSectionCreatorTool.NamedTableCreator_AddCellToLastTableRowOfBinSection(ref section, 3, check + " note");
            }

            var table = BinSectionConverter.ConverterBinSectionToNamedTableWithRow(section, NamedTableType.TwoColumnTable);

            Assert.Equal("Result", table.getMetaDataValue("Column2Label"));
            Assert.Equal(new[] { "Door: Door passed", "Lamp: Lamp passed" }, Enumerable.Range(0, table.getNoOfChildren())
                .Select(i => table.getChild(i)).Select(row => row.getMetaDataValue("Column1") + ": " + row.getMetaDataValue("Column2")));
            Assert.Equal("Lamp note", section.GetValueAsString("ANONYM_COLUMN_3_2"));
        }

        [Fact]
        public async Task XmlDocumentsAddedWithTheToolAreCountedAsSubSections()
        {
            using var harness = await OfflineCellula.LoadedAsync();
            var activity = await harness.RunActivityAsync(typeof(PreparationActivity).FullName);
            var section = new BinSection(activity);
            section.AddKeyValue(BinReportReader.NoOfAdditionalActivityDataKey, 0);
            foreach (var name in new[] { "Meter", "Probe" })
                BinSectionCreatorTool.BinSection_AddXDocument(activity, ref section, new XDocument(new XElement(name)), name);

            Assert.Equal(2, section.GetValueAsInt(BinReportReader.NoOfSubBinSectionDataKey));
            Assert.Equal(0, section.GetValueAsInt(BinReportReader.NoOfAdditionalActivityDataKey));
        }
    }
}
