/*
 * Drives the inputs test step of the executor and chooses one of two paths at startup. When the
 * certificate report data manager reports a valid certificate report, the test is not run again.
 * Instead, its result items and a record section are built from that report. Otherwise the base
 * executor runs the test with amountToolFiles tool files. The flag set in OnInitializeAsync is
 * read by OnActivateAsync and OnActivatedAsync, and through the executor state by Proceed, so
 * initialization must run first. The view lets the user pick up to three XML files, each filtered
 * by a signature from the view model, and writes the chosen names back to it.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Windows.Controls;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Certification.Report.CertificateReport.DataManager;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Properties;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.InputsTest
{
    /// <summary>
    /// Abstract class for inputs test activities
    /// </summary>
    public abstract class InputsTestBaseActivity : ExecutorBaseActivity
    {
        #region Fields

        /// <summary>
        /// Answers whether a valid certificate report exists and builds the method result items
        /// from it.
        /// </summary>
        protected readonly ISevenDirectCertificateReportDataManager _certificateReportDataManager;
        /// <summary>
        /// True when a valid certificate report was found during initialization. It selects the
        /// shortcut path in both activation methods and stays false until OnInitializeAsync runs.
        /// </summary>
        private bool _hasFinishedCertificateReport = false;
        protected readonly IDsmService _dsmService;

        #endregion

        #region Properties

        /// <summary>
        /// Number of tool files requested when no finished certificate report exists; derived
        /// classes can override the default of three.
        /// </summary>
        protected virtual int amountToolFiles
        {
            get { return 3; }
        }
        
        public override string ActivityNameTextId
        {
            get { return "Activities:FunctionalTestInput"; }
        }

        public override string ActivityNameTextIdForRecords
        {
            get { return this.ActivityNameTextId; }
        }

        /// <summary>
        /// Handles the CustomerReport
        /// </summary>
        protected ICustomerReportFileHandler CustomerReportFileHandler { get; }

        /// <summary>
        /// Starts empty and is replaced, not filled, by the out argument in OnInitializeAsync, so
        /// it holds no items unless a valid certificate report exists.
        /// </summary>
        private List<CertificateTestResultItem> _testResultItems = new List<CertificateTestResultItem>();

        public List<CertificateTestResultItem> TestResultItems
        {
            get { return _testResultItems; }
        }

        #endregion

        #region Constructor

        /// <inheritdoc />
        public InputsTestBaseActivity(ICore core,
                                        IDeviceCommunication deviceCommunication,
                                        IDsmService dsmService,
                                        IRecordService recordService,
                                        ISevenDirectCertificateReportDataManager certificateReportDataManager,
                                        ICustomerReportFileHandler customerReportFileHandler)
            : base(core, deviceCommunication, recordService)
        {
            // Both dependencies are dereferenced on the certificate path, so a null is rejected
            // here with ArgumentNullException rather than failing on first use.
            if (customerReportFileHandler == null)
            {
                throw new ArgumentNullException(nameof(customerReportFileHandler));
            }
            if (certificateReportDataManager == null)
            {
                throw new ArgumentNullException(nameof(certificateReportDataManager));
            }
            _dsmService = dsmService;
            _certificateReportDataManager = certificateReportDataManager;
            this.CustomerReportFileHandler = customerReportFileHandler;
        }

        #endregion

        #region Lifecycle implementation

        /// <param name="cancellationToken"> cancellationToken </param>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // The base initializes first. MethodName is then set so the result XML below is built
            // for the inputs test method.
            await base.OnInitializeAsync(cancellationToken);
            this.MethodName = SevenDirectMethods.SpHSDInputsTest.ToString();
            // Read once here and cached; the later lifecycle calls do not ask the data manager
            // again.
            _hasFinishedCertificateReport = _certificateReportDataManager.ValidCertificateReportExists();
            if (_hasFinishedCertificateReport)
            {
                // The session supplies the current user's display name, which is passed along with
                // the method name.
                var dsmSession = await _dsmService.GetDsmSessionAsync();
                // The out argument replaces _testResultItems with a new list, hence the property
                // change raised next; without it, bindings would keep showing the old list.
                this._certificateReportDataManager.CreateMethodResultXml(this.MethodName, dsmSession.User.DisplayName, out this._testResultItems);
                this.RaisePropertyChanged(nameof(TestResultItems));
                this.CustomerReportFileHandler.SetActTypeOfCustomerReport(TypeOfReport.AsShipped);
            }
        }

        /// <param name="cancellationToken"> cancellationToken </param>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // MethodName, tool file count, data format and an empty comment are all assigned
            // before base.OnActivateAsync runs, so the base activation starts with the inputs test
            // settings.
            this.MethodName = SevenDirectMethods.SpHSDInputsTest.ToString();
            // A finished certificate needs no tool files: 0 instead of amountToolFiles, for
            // example 0 rather than 3 with the default.
            this.AmountOfToolFiles = _hasFinishedCertificateReport ? 0 : amountToolFiles;
            this.ActualDataClassFormat = DataClassFormat.InputsTestFormat;
            this.MethodComment = "";
            await base.OnActivateAsync(cancellationToken);
        }

        /// <inheritdoc />
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // With a finished certificate the base executor is skipped entirely. No method is
            // selected, the state marks the existing certificate, and the result comes from the
            // record section built here.
            if (_hasFinishedCertificateReport)
            {
                this.SelectedSevenDirectMethod = SevenDirectMethods.SpHSDNone;
                this.AnaSevenExecutorState = AnaSevenExecutorState.AsFoundCertificateExists;
                string resultsFolder = CommonBaseConstants.CertificateTempPath;
                // The temp folder may not exist yet, so it is created before the record file is
                // written into it.
                if (!Directory.Exists(resultsFolder))
                {
                    Directory.CreateDirectory(resultsFolder);
                }
                ExecutorResult result;
                // Writes to the temp folder as MethodName plus .xml, for example
                // SpHSDInputsTest.xml, and reports the outcome through result, which becomes
                // this.Result.
                this.CreateSensorTestRecordDataSection(Path.Combine(resultsFolder, this.MethodName + ".xml"), out result);
                // A customer report entry is made only when one is needed and the test type is not
                // the executor test.
                if (_needsCustomerReportEntry && (TestType != SevenDirectTest.ExecutorTest))
                    this.CreateCustomerReportEntry(this.MethodName + ".xml");
                this.Result = result;
            }
            else
            {
                await base.OnActivatedAsync(cancellationToken);
            }
        }

        /// <inheritdoc />
        public override async Task Proceed()
        {
            // From the certificate-exists state the executor first moves to the finished state, so
            // the base proceed treats it like a completed method. Every other state goes straight
            // to the base.
            if (AnaSevenExecutorState == AnaSevenExecutorState.AsFoundCertificateExists)
            {
                this.AnaSevenExecutorState = AnaSevenExecutorState.MethodFinishedState;
                await base.Proceed();
            }
            else
            {
                await base.Proceed();
            }
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for inputs test activity view.
    /// </summary>
    public partial class InputsTestBaseActivityView : ActivityView
    {
        #region Fields

        /// <summary>
        /// Start folder for all three file dialogs.
        /// </summary>
        private readonly string _path = CommonBaseConstants.ConfigDataPath;

        #endregion

        public InputsTestBaseActivityView()
        {
            this.InitializeComponent();

        }

        #region Handler

        /// <summary>
        /// The three handlers differ only in which signature filters the dialog and which name pair
        /// they set. DataContext must be an InputsTestBaseActivityViewModel, or the cast throws.
        /// </summary>
        private void OnOpenDialogClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            var openDialog = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = false,
                DefaultExt = ".xml",
                InitialDirectory = this._path,
                Filter = "XML documents (.xml)|" + ((InputsTestBaseActivityViewModel)this.DataContext).FileSignature1
            };
            // ShowDialog returns a nullable bool, so only an explicit confirmation writes back;
            // cancelling leaves the view model unchanged. SafeFileName is the bare name and
            // FileName the full path.
            if (openDialog.ShowDialog() == true)
            {
                ((InputsTestBaseActivityViewModel)this.DataContext).FileName = openDialog.SafeFileName;
                ((InputsTestBaseActivityViewModel)this.DataContext).FullFileName = openDialog.FileName;
            }
        }

        /// <summary>
        /// Same as the first handler, using FileSignature2 and the FileName2/FullFileName2 pair.
        /// </summary>
        private void OnOpenDialogClicked2(object sender, System.Windows.RoutedEventArgs e)
        {
            var openDialog = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = false,
                DefaultExt = ".xml",
                InitialDirectory = this._path,
                Filter = "XML documents (.xml)|" + ((InputsTestBaseActivityViewModel)this.DataContext).FileSignature2
            };
            if (openDialog.ShowDialog() == true)
            {
                ((InputsTestBaseActivityViewModel)this.DataContext).FileName2 = openDialog.SafeFileName;
                ((InputsTestBaseActivityViewModel)this.DataContext).FullFileName2 = openDialog.FileName;
            }
        }

        /// <summary>
        /// Same as the first handler, using FileSignature3 and the FileName3/FullFileName3 pair.
        /// </summary>
        private void OnOpenDialogClicked3(object sender, System.Windows.RoutedEventArgs e)
        {
            var openDialog = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = false,
                DefaultExt = ".xml",
                InitialDirectory = this._path,
                Filter = "XML documents (.xml)|" + ((InputsTestBaseActivityViewModel)this.DataContext).FileSignature3
            };

            if (openDialog.ShowDialog() == true)
            {
                ((InputsTestBaseActivityViewModel)this.DataContext).FileName3 = openDialog.SafeFileName;
                ((InputsTestBaseActivityViewModel)this.DataContext).FullFileName3 = openDialog.FileName;
            }
        }

        #endregion
    }
}
