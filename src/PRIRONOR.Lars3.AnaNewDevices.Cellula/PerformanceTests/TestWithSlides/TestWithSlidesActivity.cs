/*
 * Runs slide concentration tests as a checklist activity: each test goes through the injected
 * method executor, and its pass or fail outcome is written back into the matching checklist item.
 * StartConcentrationJob marks the chosen item NotAvailable and calls DoCellulaJob, which clears
 * the current collections, stores the item identifier in actTestString and starts the executor.
 * The executor's PropertyChanged events, subscribed in OnActivatedAsync and removed in
 * OnCancelAsync, deliver the outcome. On a finished or wrong-slide state the handler copies the
 * executor's slide data and results into the bound collections and into two parallel record lists.
 * CreateRecord and AddMoreActivityResultData later write those recorded runs out, one entry per
 * run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.PerformanceTests.TestWithSlides
{
    public class TestWithSlidesActivity : ChecklistReportActivity
    {
        /// <summary>
        /// Core whose connection state gates both OnInitializeAsync and OnActivatedAsync.
        /// </summary>
        private readonly ICore _core; 
        private IRecordService _recordService;
        public IMethodExecutor MethodExecutor;
        /// <summary>
        /// Backing field for TestIsRunning; change it through the property so the PropertyChanged
        /// notification is raised.
        /// </summary>
        private bool testIsRunning;

        /// <summary>
        /// Identifier of the checklist item whose job was started last. DoCellulaJob sets it, and
        /// both the executor event handler and the exception path in StartConcentrationJob use it
        /// to decide which item gets the result.
        /// </summary>
        private string actTestString = "";
        /// <summary>
        /// Bound collections for the current run only. DoCellulaJob clears them before a run, and
        /// the event handler replaces them with new instances when a run ends.
        /// </summary>
        public ObservableCollection<ISlideTestData> SlideTestDataCollection = new ObservableCollection<ISlideTestData>();
        public ObservableCollection<ISlideTestResults> SlideTestResultsCollection = new ObservableCollection<ISlideTestResults>();

        /// <summary>
        /// Snapshots of every finished or wrong-slide run, added in pairs so that entry i of this
        /// list and entry i of the results list belong to the same run. Nothing in this class
        /// removes entries, so they accumulate across runs and resets.
        /// </summary>
        private List<ObservableCollection<ISlideTestData>> SlideTestDataCollectionRecord =
            new List<ObservableCollection<ISlideTestData>>();

        private List<ObservableCollection<ISlideTestResults>> SlideTestResultsCollectionRecord =
            new List<ObservableCollection<ISlideTestResults>>();

        /// <summary>
        /// Set when the executor reports a wrong test slide, and cleared again in DoCellulaJob
        /// before each run. While it is set, the handler writes no pass or fail result.
        /// </summary>
        public bool WrongSlidePackageDetected = false;

        /// <summary>
        /// Checklist items built in OnReset and exposed through Checklist; null until OnReset has
        /// run.
        /// </summary>
        private ChecklistItem[] _items;

        public override string Name
        {
            get
            {
                return CellulaText.TestWithPvkTestSlides;
            }
        }

        public override IEnumerable<IChecklistItem> Checklist
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Each read returns a fresh option set from CreateOptions, so callers never share option
        /// instances with the items.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get
            {
                return CreateOptions();
            }
        }

        public bool TestIsRunning
        {
            get { return testIsRunning; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set {testIsRunning = value;RaisePropertyChanged("TestIsRunning");}
        }

        /// <summary>
        /// Builds a new array of Pass, Fail and NA options on each call, in that order. The order
        /// matters because GetResult returns the first checked option it finds. NA starts checked,
        /// so a new item reads as NotAvailable until a run changes it.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption()
                {
                    Name = "Balance:ChecklistResultPass",
                    RelatedResult=ExecutorResult.Passed
                },
                new ChecklistItemOption()
                {
                    Name = "Balance:ChecklistResultFail",
                    RelatedResult=ExecutorResult.Failed
                },
                new ChecklistItemOption()
                {
                    Name = "Balance:NA",
                    RelatedResult=ExecutorResult.NotAvailable,
                    IsChecked = true
                }
            };
        }

        /// <summary>
        /// Starts the base checklist activity in the Started state with the same record service
        /// that this class later uses in CreateRecord.
        /// </summary>
        public TestWithSlidesActivity(IRecordService recordService, IMethodExecutor methodExecutor, ICore core)
            : base(Activity.Checklist.ChecklistActivityState.Started, recordService)
        {
            _recordService = recordService;
            MethodExecutor = methodExecutor;
            _core = core;
        }

        /// <summary>
        /// Initializes the external device.
        /// Throws an exception if required device is not connected.
        /// </summary>
        /// <param name="cancellationToken">Is used to support TaskCancellation.</param>
        /// <returns>Returns the started async Task.</returns>
        protected override Task OnInitializeAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Initialization refuses to proceed unless the core is connected, surfacing the
            // problem as ConnectionRequiredException before base initialization runs.
            if (_core.CoreState != PRIRONOR.Lars3.CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            return base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Turns executor state changes into activity state. A cancelled state only clears
        /// TestIsRunning. A finished or wrong-slide state copies the data, records the run and,
        /// unless the slide was wrong, sets the result on the item named by actTestString.
        /// </summary>
        private void MethodExecutorOnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Events for other properties are ignored, and the property name is compared as a
            // plain string.
            if (e.PropertyName == "MethodExecutorState")
            {
                if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
                {
                    TestIsRunning = false;
                }

                // A wrong slide is handled like a finished run, so its data is still shown and
                // recorded; only the checklist result is withheld.
                if ((MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState) ||
                    (MethodExecutor.MethodExecutorState == MethodExecutorState.WrongTestSlideUsed))
                {
                    // Each copy is a new collection instance, so the bound field now points to a
                    // different object; that is why the notifications further down are raised.
                    SlideTestDataCollection =
                        new ObservableCollection<ISlideTestData>(MethodExecutor.SlideTestDataCollection);
                    SlideTestResultsCollection =
                        new ObservableCollection<ISlideTestResults>(MethodExecutor.SlideTestResultsCollection);

                    // The record lists get their own copies, separate from the displayed ones. The
                    // Clear calls in DoCellulaJob empty only the displayed collections and leave
                    // the recorded runs intact.
                    SlideTestDataCollectionRecord.Add(
                        new ObservableCollection<ISlideTestData>(MethodExecutor.SlideTestDataCollection)
                        );
                    SlideTestResultsCollectionRecord.Add(
                        new ObservableCollection<ISlideTestResults>(MethodExecutor.SlideTestResultsCollection)
                        );
                    RaisePropertyChanged("SlideTestDataCollection");
                    RaisePropertyChanged("SlideTestResultsCollection");

                    // This flag is reset in DoCellulaJob, so it reflects only the run that just
                    // ended.
                    if (MethodExecutor.MethodExecutorState == MethodExecutorState.WrongTestSlideUsed)
                    {
                        WrongSlidePackageDetected = true;
                    }

                    if (!WrongSlidePackageDetected)
                    {
                        // Any executor result other than Passed becomes Failed. For example, an
                        // executor result of NotAvailable marks the item's Fail option.
                        SetResult(MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed,
                            actTestString);
                    }
                    

                    TestIsRunning = false;
                }
            }
        }

        /// <summary>
        /// Called when Activity is activated.
        /// </summary>
        /// <param name="cancellationToken">Is used to support controlled Activity termination.</param>
        /// <returns>The Task.</returns>
        protected override async Task OnActivatedAsync(System.Threading.CancellationToken cancellationToken)
        {
            // When the core is not connected, the activity completes right away and never
            // subscribes to the executor, so no test results can arrive.
            if (_core.CoreState != PRIRONOR.Lars3.CoreState.Connected)
            {
                // Raise completed event
                RaiseCompleted();
                return;
            }
            // Subscribing before the base activation means executor state changes are already
            // handled once the activity is active. OnCancelAsync is the place in this class where
            // the handler is removed.
            MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;

            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// Detaches from the method executor and cancels the activity.
        /// </summary>
        protected override async Task OnCancelAsync()
        {
            // Detaches before base cancellation so that executor events arriving afterwards no
            // longer change this activity's checklist.
            MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;

            await base.OnCancelAsync();
        }

        /// <summary>
        /// Scans every checklist item and sets IsChecked to true on each option of the matching
        /// item whose RelatedResult equals result. Only matching options are touched and only set
        /// to true; other options are not changed here. If no item has testIdentifier, nothing
        /// happens.
        /// </summary>
        private void SetResult(ExecutorResult result, string testIdentifier)
        {
            // Mark the correct check for the correct test
            foreach (IChecklistItem item in Checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (IChecklistItemOption option in item.Options)
                    {
                        if (option.RelatedResult == result)
                        {
                            option.IsChecked = true;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Appends the checklist result to the record result.
        /// </summary>
        /// <param name="formattedResult">The formatted result, which will be recorded as part of the record.</param>
        protected override void AppendChecklistTable(FormattedResult formattedResult)
        {
            // Writes one translatable parameter per item that has options: the item identifier as
            // key and the NameKey of its first checked option as value.
            foreach (IChecklistItem checklistItem in Checklist)
            {
                if (checklistItem.Options.Any())
                {
                    // First throws InvalidOperationException when an item has options but none is
                    // checked. Items from OnReset start with NA checked, which meets this
                    // requirement.
                    formattedResult.AppendParameter(new TranslatableParameter
                    {
                        Key = checklistItem.Identifier,
                        Value =
                            checklistItem.Options.First(option => option.IsChecked)
                                .NameKey
                    });
                }
            }
            formattedResult.AppendTitle(new Title() { Key = "Cellula:EmptyString" });

        }
        /// <summary>
        /// Exceptions from the run are written to the console and not rethrown; the item then fails
        /// and TestIsRunning is cleared.
        /// </summary>
        public async Task StartConcentrationJob(CellulaTest test)
        {
            // Marks the chosen item NotAvailable, then awaits the executor run. The pass or fail
            // result is set later by the event handler, not here.
            try
            {
                TestIsRunning = true;
                // Maps each test value to its checklist identifier. A value with no case starts no
                // run, and SetResult affects only identifiers present in the current checklist.
                switch (test)
                {
                    case CellulaTest.Concentration_1_Test:
                        SetResult(ExecutorResult.NotAvailable, CellulaText.Concentration_1);
                        await DoCellulaJob(CellulaTest.Concentration_1_Test, CellulaText.Concentration_1);
                        break;
                    case CellulaTest.Concentration_2_Test:
                        SetResult(ExecutorResult.NotAvailable, CellulaText.Concentration_2);
                        await DoCellulaJob(CellulaTest.Concentration_2_Test, CellulaText.Concentration_2);
                        break;
                    case CellulaTest.Concentration_3_Test:
                        SetResult(ExecutorResult.NotAvailable, CellulaText.Concentration_3);
                        await DoCellulaJob(CellulaTest.Concentration_3_Test, CellulaText.Concentration_3);
                        break;
                    case CellulaTest.Concentration_4_Test:
                        SetResult(ExecutorResult.NotAvailable, CellulaText.Concentration_4);
                        await DoCellulaJob(CellulaTest.Concentration_4_Test, CellulaText.Concentration_4);
                        break;
                    case CellulaTest.Concentration_5_Test:
                        SetResult(ExecutorResult.NotAvailable, CellulaText.Concentration_5);
                        await DoCellulaJob(CellulaTest.Concentration_5_Test, CellulaText.Concentration_5);
                        break;
                    case CellulaTest.Concentration_6_Test:
                        SetResult(ExecutorResult.NotAvailable, CellulaText.Concentration_6);
                        await DoCellulaJob(CellulaTest.Concentration_6_Test, CellulaText.Concentration_6);
                        break;
                }
                
            }
            catch (Exception taskException)
            {
                // The exception is logged to the console and not rethrown. The item named by
                // actTestString is marked Failed and TestIsRunning is cleared, so the UI leaves
                // the running state.
                Console.WriteLine(taskException);
                SetResult(ExecutorResult.Failed, actTestString);
                TestIsRunning = false;
            }
        }

        /// <summary>
        /// Rebuilds the checklist with three concentration items, labelled Mandatory when the
        /// activity is part of a workflow and Optional otherwise. Each item gets its own options
        /// from CreateOptions, so checking an option on one item never affects another.
        /// </summary>
        protected override void OnReset()
        {
            string optional = CellulaText.Optional;
            if (IsPartOfAWorkflow)
            {
                optional = CellulaText.Mandatory;
            }
            _items = new[]
            {
                new ChecklistItem(
                    "A)",
                    CellulaText.Concentration_1,
                    optional,
                    CreateOptions(),
                    true,
                    null),
                new ChecklistItem(
                    "B)",
                    CellulaText.Concentration_2,
                    optional,
                    CreateOptions(),
                    true,
                    null),
                new ChecklistItem(
                    "C)",
                    CellulaText.Concentration_3,
                    optional,
                    CreateOptions(),
                    true,
                    null)
            };
                       
            // The base reset runs after _items is replaced, so it already sees the new checklist.
            base.OnReset();
        }

        /// <summary>
        /// Outside a workflow nothing is mandatory, so this returns true. Inside a workflow, each
        /// of the three concentration items must read Passed or Failed. For example, Passed, Failed
        /// and NotAvailable gives false.
        /// </summary>
        public bool AreAllMandatoryTestsDone()
        {
            if (!IsPartOfAWorkflow)
            {
                return true;
            }
            return GetResult(CellulaText.Concentration_1, Checklist) != ExecutorResult.NotAvailable &&
                   GetResult(CellulaText.Concentration_2, Checklist) != ExecutorResult.NotAvailable &&
                   GetResult(CellulaText.Concentration_3, Checklist) != ExecutorResult.NotAvailable;
        }

        /// <summary>
        /// Returns the RelatedResult of the first checked option on a matching item, checking
        /// options in their stored order. With the CreateOptions order, an item with both Pass and
        /// NA checked reads as Passed.
        /// </summary>
        public ExecutorResult GetResult(string testIdentifier, IEnumerable<IChecklistItem> checklist)
        {
            // Find the checked option of the requested test
            foreach (IChecklistItem item in checklist)
            {
                if (item.Identifier == testIdentifier)
                {
                    foreach (IChecklistItemOption option in item.Options)
                    {
                        if (option.IsChecked)
                        {
                            return option.RelatedResult;
                        }
                    }
                }
            }

            // No matching item, or a matching item with nothing checked, reads as NotAvailable.
            return ExecutorResult.NotAvailable;
        }

        /// <summary>
        /// Prepares shared state for one run and awaits the executor, using the activity's
        /// cancellation token so cancelling the activity can stop the run. The result itself
        /// arrives through the PropertyChanged handler.
        /// </summary>
        private async Task DoCellulaJob(CellulaTest actJob, string textIdentifier)
        {
            // Clearing the displayed collections does not touch the recorded snapshots, because
            // those are separate copies.
            SlideTestDataCollection.Clear();
            SlideTestResultsCollection.Clear();
            actTestString = textIdentifier;
            TestIsRunning = true;
            WrongSlidePackageDetected = false;
            await MethodExecutor.ExecuteMethod(actJob,null, this.CancellationTokenSource.Token);
        }

        /// <summary>
        /// Builds the record in three parts: instrument information from the latest results, the
        /// checklist results with remarks, and raw data for every recorded run. It then appends the
        /// part and finishes the record.
        /// </summary>
        protected override void CreateRecord()
        {
            /// start recording
            _recordService.StartRecord(this.GetType().FullName);
            FormattedResult formattedResult = new FormattedResult();

            /// -----------------------------------------
            /// Instrument information from xml
            /// -----------------------------------------
            if (SlideTestResultsCollection.Any())
            {
                // Instrument details come from the first result of the current collection, which
                // holds only the most recent run. The section is skipped when that collection is
                // empty, for example before any run finishes.
                formattedResult.AppendTitle(new Title() { Key = "Cellula:InstrumentInformationFromXml" });
                formattedResult.AppendTableRow(new TableRow()
                {
                    Values = new[]
                    {
                        CellulaText.PlatformVersion,
                        SlideTestResultsCollection[0].DevicePlatformVersion
                    }
                });
                formattedResult.AppendTableRow(new TableRow()
                {
                    Values = new[]
                    {
                        CellulaText.AppAlgoVersion,
                        SlideTestResultsCollection[0].AppAlgoVersion
                    }
                });
                formattedResult.AppendTableRow(new TableRow()
                {
                    Values = new[]
                    {
                        CellulaText.AppVersion,
                        SlideTestResultsCollection[0].AppVersion
                    }
                });
                formattedResult.AppendTableRow(new TableRow()
                {
                    Values = new[]
                    {
                        CellulaText.AppVersion,
                        SlideTestResultsCollection[0].AppVersion
                    }
                });
                formattedResult.AppendTableRow(new TableRow()
                {
                    Values = new[]
                    {
                        CellulaText.HardwareVersion,
                        SlideTestResultsCollection[0].DeviceHardwareVersion
                    }
                });
            }

            /// -----------------------------------------
            /// Results
            /// -----------------------------------------
            formattedResult.AppendTitle(new Title() {Key = "Base:Results"});
            // Relies on every optioned item having a checked option; see AppendChecklistTable.
            AppendChecklistTable(formattedResult);
            AppendRemarks(formattedResult);


            /// -----------------------------------------
            /// RawData
            /// -----------------------------------------
            if (SlideTestDataCollectionRecord.Any())
            {
                // The raw data title appears only when at least one run was recorded.
                formattedResult.AppendTitle(new Title() { Key = "Cellula:RawData" });
            }
            int x = 0;
            foreach (var slideTestData in SlideTestDataCollectionRecord)
            {
                formattedResult.AppendTableHeader(
                   new TableHeader() { Keys = getSlideTestDataHeaderKeys() });
                formattedResult.AppendTableRow(
                    new TableRow()
                    {
                        Values = getSlideTestDataRowValues(slideTestData)
                    });
                // x walks the results list in step with the data list; both receive one entry per
                // run in the same handler call, so the same index refers to the same run.
                var actSlideTestResult = SlideTestResultsCollectionRecord[x];
                formattedResult.AppendTableHeader(
                    new TableHeader() { Keys = getSlideTestResultHeaderKeys() });

                foreach (var actData in actSlideTestResult)
                {
                    formattedResult.AppendTableRow(
                        new TableRow()
                        {
                            Values = getSlideTestResultRowValues(actData)
                        });

                }
                x++;
            }
            // The formatted part must be appended before FinishRecord, which closes the record
            // started at the top.
            _recordService.AppendPart(formattedResult);
            /// write the record
            _recordService.FinishRecord(null);
        }

        /// <summary>
        /// Adds two named-table sections per recorded run, one for slide data and one for
        /// repetition results, both named after the Id of the run's first slide data entry. It then
        /// stores the section count. For example, three recorded runs add six sections and write 6
        /// to AdditionalActivityData.
        /// </summary>
        protected override void AddMoreActivityResultData(ref BinSection BinEntry)
        {
            int x = 0;
            int y = 0;
            int z = 0;
            foreach (var slideTestData in SlideTestDataCollectionRecord)
            {
                string[] keys;
                string[] row;
                keys = getSlideTestDataHeaderKeys();
                row = getSlideTestDataRowValues(slideTestData);
                // Reads element 0 of each recorded data collection, so every recorded run must
                // contain at least one slide data entry.
                BinSection SlideSection = new BinSection(this, "Data_" + slideTestData[0].Id);
                SlideSection.AddKeyValue("BinSectionConverter", "NamedTable", EValueType.String);
                SlideSection.AddKeyValue("TableLabel", slideTestData[0].Id, EValueType.String);
                SlideSection.AddKeyValue("TableKey", "", EValueType.String);
                SlideSection.AddKeyValue("TableColumnLabel_1", " ", EValueType.String);
                SlideSection.AddKeyValue("TableColumnLabel_2", " ", EValueType.String);
                      
                SlideSection.AddKeyValue("NoOfRows", keys.Length.ToString(), EValueType.INTEGER);
                SlideSection.AddKeyValue("TableColumnMappingKey_1", "Name", EValueType.String);
                SlideSection.AddKeyValue("TableColumnMappingKey_2", "Value", EValueType.String);
                y = 0;
                // One row per data header key: Name holds the header key and Value holds the value
                // at the same position. Row suffixes start at _1, so the seven keys give _1 to _7.
                foreach (var key in keys)
                {
                    string rowLabel = "_" + (y + 1).ToString();
                    SlideSection.AddKeyValue("RowLabel" + rowLabel, "", EValueType.String);
                    SlideSection.AddKeyValue("RowKey" + rowLabel, "", EValueType.String);
                    SlideSection.AddKeyValue("Name" + rowLabel, key, EValueType.CULTURE_DEPENDEND_STRING);
                    SlideSection.AddKeyValue("Value" + rowLabel, row[y], EValueType.String);
                    y++;
                }
                BinEntry.addChild(ref SlideSection);
                z++;
                var actSlideTestResult = SlideTestResultsCollectionRecord[x];
                string[] keysResult;

                keysResult = getSlideTestResultHeaderKeys();
                // Reorders the result header keys. Columns 1 to 4 become MeasuredConcentration,
                // DifferenceConcentration, Tolerance and Result, taken from positions 1, 2, 3 and
                // 5, while TimeStampTestComplete and Repetitions are stored only as extra row
                // keys. The value indexes used below follow the same mapping.
                string keysResult_1 = keysResult[1], keysResult_2 = keysResult[2], keysResult_3 = keysResult[3], keysResult_4 = keysResult[5], keysResult_5 = keysResult[4], keysResult_6 = keysResult[0];
                BinSection ResultSection = new BinSection(this, "Result_" + slideTestData[0].Id);
                ResultSection.AddKeyValue("BinSectionConverter", "NamedTable", EValueType.String);
                ResultSection.AddKeyValue("TableLabel", slideTestData[0].Id, EValueType.String);
                ResultSection.AddKeyValue("TableKey", "", EValueType.String);
                ResultSection.AddKeyValue("TableColumnLabel_1", keysResult_1, EValueType.CULTURE_DEPENDEND_STRING);
                ResultSection.AddKeyValue("TableColumnLabel_2", keysResult_2, EValueType.CULTURE_DEPENDEND_STRING);
                ResultSection.AddKeyValue("TableColumnLabel_3", keysResult_3, EValueType.CULTURE_DEPENDEND_STRING);
                ResultSection.AddKeyValue("TableColumnLabel_4", keysResult_4, EValueType.CULTURE_DEPENDEND_STRING);
                ResultSection.AddKeyValue("NoOfRows", keysResult.Length.ToString(), EValueType.INTEGER);
                ResultSection.AddKeyValue("TableColumnMappingKey_1", keysResult_1, EValueType.String);
                ResultSection.AddKeyValue("TableColumnMappingKey_2", keysResult_2, EValueType.String);
                ResultSection.AddKeyValue("TableColumnMappingKey_3", keysResult_3, EValueType.String);
                ResultSection.AddKeyValue("TableColumnMappingKey_4", keysResult_4, EValueType.String);

                y = 0;
                foreach (var actData in actSlideTestResult)
                {
                    // Each result row is labelled with "Repetition " followed by that row's
                    // repetition value, and every value key is a header key plus the row suffix,
                    // for example the measured concentration key followed by _1.
                    string actRow = "_" + (y + 1).ToString(), actTranslateKey = "Repetition ";
                    actTranslateKey += getSlideTestResultRowValues(actData)[0];
                    ResultSection.AddKeyValue("RowLabel" + actRow, actTranslateKey, EValueType.String);
                    ResultSection.AddKeyValue("RowKey" + actRow, "", EValueType.String);
                    ResultSection.AddKeyValue(keysResult_1 + actRow, getSlideTestResultRowValues(actData)[1], EValueType.String);
                    ResultSection.AddKeyValue(keysResult_2 + actRow, getSlideTestResultRowValues(actData)[2], EValueType.String);
                    ResultSection.AddKeyValue(keysResult_3 + actRow, getSlideTestResultRowValues(actData)[3], EValueType.String);
                    ResultSection.AddKeyValue(keysResult_4 + actRow, getSlideTestResultRowValues(actData)[5], EValueType.String);
                    ResultSection.AddKeyValue(keysResult_5 + actRow, getSlideTestResultRowValues(actData)[4], EValueType.String);
                    ResultSection.AddKeyValue(keysResult_6 + actRow, getSlideTestResultRowValues(actData)[0], EValueType.String);
                    y++;
                }
                BinEntry.addChild(ref ResultSection);
                z++;
                x++;
            }
            // z is incremented once for each data section and once for each result section added.
            BinEntry.AddKeyValue("AdditionalActivityData", z.ToString(), EValueType.INTEGER);
        }

        /// <summary>
        /// Header keys for a result row. They are matched by position with
        /// getSlideTestResultRowValues, and the reordering in AddMoreActivityResultData uses these
        /// positions, so all three must change together.
        /// </summary>
        protected static string[] getSlideTestResultHeaderKeys()
        {
            return new string[] {
                "Cellula:Repetitions",
                "Cellula:MeasuredConcentration",
                "Cellula:DifferenceConcentration",
                "Cellula:Tolerance",
                "Cellula:TimeStampTestComplete",
                "Cellula:Result"};
        }

        /// <summary>
        /// Values in the same order as getSlideTestResultHeaderKeys; for example, Total fills the
        /// MeasuredConcentration column.
        /// </summary>
        protected static string[] getSlideTestResultRowValues(ISlideTestResults slideTestResults)
        {
            return new string[] {
                slideTestResults.Repetition,
                slideTestResults.Total,
                slideTestResults.DifferenceConcentration,
                slideTestResults.Tolereance,
                slideTestResults.TimeStamp,
                slideTestResults.OverallStateString};
        }

        /// <summary>
        /// Header keys for the slide data row, matched by position with getSlideTestDataRowValues.
        /// </summary>
        protected static string[] getSlideTestDataHeaderKeys()
        {
            return new string[] {
                "Cellula:TestSlideType",
                "Cellula:SerialNumber",
                "Cellula:LotNumber",
                "Cellula:ExpiryDate",
                "Cellula:NominalConcentration",
                "Cellula:ReferenceConcentration",
                "Cellula:PvkDefaultTolerance"
            };
        }

        /// <summary>
        /// Reads one slide data entry, element 0 by default, and returns its fields in header
        /// order; the index must be within the collection.
        /// </summary>
        protected static string[] getSlideTestDataRowValues(ObservableCollection<ISlideTestData> slideTestData, int arrayIndex = 0)
        {
            return new string[]
            {
                slideTestData[arrayIndex].Id,
                slideTestData[arrayIndex].SerialNumber,
                slideTestData[arrayIndex].LotNumber,
                slideTestData[arrayIndex].ExpiryDate,
                slideTestData[arrayIndex].NominalReferenceConcentration,
                slideTestData[arrayIndex].ReferenceConcentration,
                slideTestData[arrayIndex].RfidTolerance
            };
        }
    }

    /// <summary>
    /// Maps a bound value to a visibility name: true gives Visible, while false or null gives
    /// Collapsed.
    /// </summary>
    public class IsResultGridVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {   
                // A non-null value that is not a bool makes this cast throw InvalidCastException.
                if((bool)value)
                {
                    return "Visible";
                }
                return "Collapsed";
            }
            return "Collapsed";
        }

        /// <summary>
        /// Only one-way use is supported; converting back always throws NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
