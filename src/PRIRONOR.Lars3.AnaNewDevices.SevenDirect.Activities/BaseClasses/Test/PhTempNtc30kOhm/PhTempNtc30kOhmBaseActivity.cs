/*
 * Sets up the NTC 30 kΩ temperature test step. It gives text ids for the title and for records,
 * the PhTempNtc30kOhm test type, and a first tool shown as the meter calibration kit with the pH
 * service tool type. On activation it assigns the SpHSDCalNTC method name, the general test format
 * and a fixed comment, then hands over to the base activation. No tool file count is set here, so
 * the base value stands. The view and view model only pass through to their base classes.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Certification.Report.CertificateReport.DataManager;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.PhTempNtc30kOhm
{
    using System.Windows.Controls;

    /// <summary>
    /// Abstract class for NTC 30 kOhm temperature test activities
    /// </summary>
    public abstract class PhTempNtc30kOhmBaseActivity : ExecutorBaseActivity
    {
        #region Properties

        public override string ActivityNameTextId
        {
            // The text id is written with the Ω sign, not the letters Ohm used in the type name,
            // so any lookup key must match that spelling.
            get { return "Activities:PhTempNtc30kΩTitle"; }
        }

        public override string ActivityNameTextIdForRecords
        {
            get { return "Activities:PhTempNtc30kΩTest"; }
        }

        protected override SevenDirectTest TestType
        {
            get { return SevenDirectTest.PhTempNtc30kOhm; }
        }

        /// <summary>
        /// The first tool is described with the meter calibration kit text, the same text the
        /// Pt1000 test uses.
        /// </summary>
        public override string ToolText1
        {
            get { return AnaSevenText.MeterCalibrationKit; }
        }

        /// <summary>
        /// Type of the service tool
        /// </summary>
        public override EServiceTool ServiceToolType1
        {
            // The pH service tool type, shared with the Pt1000 test; the USP645 test uses the
            // conductivity type instead.
            get { return EServiceTool.Ph; }
        }

        #endregion

        #region Constructor

        public PhTempNtc30kOhmBaseActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
            : base(core, deviceCommunication, recordService)
        {
        }

        #endregion

        #region Lifecycle implementation

        /// <param name="cancellationToken"> cancellationToken </param>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Method name, format and comment are set before base.OnActivateAsync so the base
            // activation sees them.
            this.MethodName = SevenDirectMethods.SpHSDCalNTC.ToString();
            this.ActualDataClassFormat = DataClassFormat.TestFormat;
            this.MethodComment = "Hallo";
            await base.OnActivateAsync(cancellationToken);
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for PhTempNtc30kOhmBaseActivityView.xaml
    /// </summary>
    public partial class PhTempNtc30kOhmBaseActivityView : UserControl
    {
        #region Constructor(s)

        public PhTempNtc30kOhmBaseActivityView()
        {
            this.InitializeComponent();
        }

        #endregion
    }

    /// <summary>
    /// Implementation of the ViewModel for NTC 30 kOhm temperature test activity view.
    /// </summary>
    public abstract class PhTempNtc30kOhmBaseActivityViewModel : ExecutorBaseActivityViewModel
    {
        /// <summary>
        /// Narrows the activity parameter to an NTC 30 kΩ activity and forwards the activity and
        /// core to the base view model unchanged.
        /// </summary>
        public PhTempNtc30kOhmBaseActivityViewModel(PhTempNtc30kOhmBaseActivity activity, ICore core)
            : base(activity, core)
        {
        }
    }
}
