using System;
using System.IO;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.Preparation;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdChapter;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdDashboard;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Workflow
{
    /// <summary>
    /// A workflow pro of a preparation and a report chapter runs from its dashboard to the end, and
    /// a report with a bin section survives the interim report file.
    /// </summary>
    public class WorkflowProTests
    {
        [Fact]
        public async Task ChaptersRunInOrderUntilTheDashboardCompletesTheWorkflow()
        {
            var records = new CountingRecordService();
            var factory = new ActivityFactory(records);
            var executable = new PreparationAndReportExecutable(records, factory);
            var completed = false;
            executable.Completed += (sender, args) => completed = true;

            await executable.InitializeAsync();
            var dashboard = Assert.IsType<StdWorkflowDashboardActivity>(executable.CurrentActivity);
            var preparationItem = executable.Chapters[0].Items[0];
            var reportItem = executable.Chapters[1].Items[0];
            Assert.True(dashboard.CanStartItem(preparationItem));
            Assert.False(dashboard.CanStartItem(reportItem));

            dashboard.StartItem(preparationItem);
            var preparation = Assert.IsType<PreparationActivity>(executable.CurrentActivity);
            await preparation.InitializeAsync();
            await preparation.ActivateAsync();
            await preparation.Finish();

            Assert.Equal(ExecutorResult.Passed, preparationItem.Result);
            Assert.Same(dashboard, executable.CurrentActivity);
            Assert.True(dashboard.CanStartItem(reportItem));

            dashboard.StartItem(reportItem);
            var report = Assert.IsType<CreateReportActivity>(executable.CurrentActivity);
            await report.InitializeAsync();
            await report.ActivateAsync();
            await report.ProceedAsync();
            await report.ProceedAsync();

            Assert.True(dashboard.CanFinish);
            dashboard.Finish();
            Assert.True(completed);
            Assert.Equal(ExecutorResult.Passed, executable.Result);
            Assert.Equal(2, records.Finished);
        }

        [Fact]
        public void BinSectionIsReadBackFromTheInterimReportFile()
        {
            var records = new CountingRecordService();
            var report = new CustomerReport();
            var section = new BinSection(new PreparationActivity(records));
            section.AddKeyValue("Remark", "checked", EValueType.String);
            report.addItemToMainContent(section);

            var path = Path.Combine(Path.GetTempPath(), "WorkflowProTests_" + Guid.NewGuid().ToString("N") + ".bin");
            try
            {
                BinarySerializer.WriteToBinaryFile(path, report);
                var readBack = BinarySerializer.ReadFromBinaryFile<CustomerReport>(path);

                var mainContent = readBack.getChild(2);
                Assert.Equal("MainContent_Id", mainContent.getItemId());
                var readSection = Assert.IsType<BinSection>(BinReportReader.GetFirstBinSelection(mainContent));
                Assert.Equal("checked", readSection.GetValueAsString("Remark"));
                Assert.Equal(typeof(PreparationActivity), readSection.BinSectionCreatorType);
            }
            finally
            {
                File.Delete(path);
            }
        }

        private class PreparationAndReportWorkflow : WorkflowBasePro
        {
            public PreparationAndReportWorkflow(IActivityFactory factory) : base("Test workflow", factory, null)
            {
                AddChapter(new StdPreparationChapter("Preparation", factory, this, "Preparation"));
                AddChapter(new StdCreateReportChapter("Report", factory, this, "Create report"));
            }
        }

        private class PreparationAndReportExecutable : WorkflowBaseProExecutable
        {
            public PreparationAndReportExecutable(IRecordService records, IActivityFactory factory) : base("Test", records, factory)
            {
                Workflow = new PreparationAndReportWorkflow(factory);
                DashBoard = new StdWorkflowDashboardActivity(this);
            }
        }

        private class ActivityFactory : IActivityFactory
        {
            private readonly IRecordService _records;

            public ActivityFactory(IRecordService records)
            {
                _records = records;
            }

            public IActivity CreateActivity(Type type)
            {
                return (IActivity)Activator.CreateInstance(type, _records);
            }

            public string GetActivityDisplayName(Type type)
            {
                return type.Name;
            }
        }

        private class CountingRecordService : IRecordService
        {
            public int Finished { get; private set; }

            public void StartRecord(string type)
            {
            }

            public void AppendPart(FormattedResult formattedResult)
            {
            }

            public void AppendPart(NamedRecordPart part)
            {
            }

            public void AddConversionDictionary(System.Collections.Generic.IDictionary<string, string> conversionDictionary)
            {
            }

            public void FinishRecord(string taskName = null)
            {
                Finished++;
            }

            public void FinishRecord<TDevice>(TDevice device, string taskName = null) where TDevice : Device
            {
                Finished++;
            }
        }
    }
}
