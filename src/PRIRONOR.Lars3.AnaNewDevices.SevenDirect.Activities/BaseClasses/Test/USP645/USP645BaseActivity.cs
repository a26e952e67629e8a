/*
 * Sets up the USP645 test step. It gives separate title and records text ids, the Usp645 test
 * type, and a first tool shown as the conductivity calibration kit with the conductivity service
 * tool type. On activation it assigns the SpHSDUSPTest method name, the general test format and an
 * empty comment before the base activation. No tool file count is set here. The view and view
 * model only forward to their base classes.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.USP645
{
    using System.Windows.Controls;

    /// <summary>
    /// Abstract class for USP645 test activities
    /// </summary>
    public abstract class USP645BaseActivity : ExecutorBaseActivity
    {
        #region Properties

        public override string ActivityNameTextId
        {
            get { return "Activities:USP645Title"; }
        }

        public override string ActivityNameTextIdForRecords
        {
            // Records use a separate text id from the title.
            get { return "Activities:USP645Test"; }
        }

        protected override SevenDirectTest TestType
        {
            // Fixed to Usp645 for every derived USP645 activity.
            get { return SevenDirectTest.Usp645; }
        }

        public override string ToolText1
        {
            // The conductivity calibration kit text, unlike the meter calibration kit used by the
            // NTC and Pt1000 tests.
            get { return AnaSevenText.ConductivityCalibrationKit; }
        }

        /// <summary>
        /// Type of the service tool
        /// </summary>
        public override EServiceTool ServiceToolType1
        {
            // The conductivity service tool type rather than the pH type used by the temperature
            // tests.
            get { return EServiceTool.Conductivity; }
        }

        #endregion

        #region Constructor

        public USP645BaseActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
            : base(core, deviceCommunication, recordService)
        {
        }

        #endregion

        #region Lifecycle implementation

        /// <param name="cancellationToken"> cancellationToken </param>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            this.MethodName = SevenDirectMethods.SpHSDUSPTest.ToString();
            this.ActualDataClassFormat = DataClassFormat.TestFormat;
            // The comment is empty here, as in the inputs and interface tests, rather than the
            // literal the temperature and pH/mV tests use.
            this.MethodComment = "";
            await base.OnActivateAsync(cancellationToken);
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for USP645BaseActivityView.xaml
    /// </summary>
    public partial class USP645BaseActivityView : UserControl
    {
        #region Constructor(s)

        public USP645BaseActivityView()
        {
            this.InitializeComponent();
        }

        #endregion
    }

    /// <summary>
    /// Implementation of the ViewModel for USP645 test activity view.
    /// </summary>
    public abstract class USP645BaseActivityViewModel : ExecutorBaseActivityViewModel
    {
        /// <summary>
        /// Narrows the activity parameter to a USP645 activity and forwards both arguments to the
        /// base view model.
        /// </summary>
        public USP645BaseActivityViewModel(USP645BaseActivity activity, ICore core)
            : base(activity, core)
        {
        }
    }
}
