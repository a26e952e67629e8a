/*
 * Sets up the pH/mV input test step of the executor. It gives a title text id, a separate records
 * text id and the PhMvInput test type. On activation it assigns the SpHSDCalmV method name, the
 * general test data format and a fixed method comment, all before the base activation runs.
 * AmountOfToolFiles is not touched here, so the value held by the base applies. The view and view
 * model add nothing beyond their base classes.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.PhMvInput
{
    using System.Windows.Controls;

    /// <summary>
    /// Abstract class for pH/mV input test activities
    /// </summary>
    public abstract class PhMvInputBaseActivity : ExecutorBaseActivity
    {
        #region Properties

        public override string ActivityNameTextId
        {
            get { return "Activities:PhMvInputTitle"; }
        }

        public override string ActivityNameTextIdForRecords
        {
            // Records get their own text id, unlike the interface and inputs tests, which reuse
            // the title id.
            get { return "Activities:PhMvInputTest"; }
        }

        protected override SevenDirectTest TestType
        {
            // Fixed to PhMvInput for every derived pH/mV input activity.
            get { return SevenDirectTest.PhMvInput; }
        }

        #endregion

        #region Constructor

        public PhMvInputBaseActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
            : base(core, deviceCommunication, recordService)
        {
        }

        #endregion

        #region Lifecycle implementation

        /// <param name="cancellationToken"> cancellationToken </param>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            this.MethodName = SevenDirectMethods.SpHSDCalmV.ToString();
            this.ActualDataClassFormat = DataClassFormat.TestFormat;
            // The comment is a fixed literal rather than empty, the same literal the NTC and
            // Pt1000 tests use.
            this.MethodComment = "Hallo";
            await base.OnActivateAsync(cancellationToken);
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for PhMvInputBaseActivityView.xaml
    /// </summary>
    public partial class PhMvInputBaseActivityView : UserControl
    {
        #region Constructor(s)

        public PhMvInputBaseActivityView()
        {
            this.InitializeComponent();
        }

        #endregion
    }

    /// <summary>
    /// Implementation of the ViewModel for pH/mV input test activity view.
    /// </summary>
    public abstract class PhMvInputBaseActivityViewModel : ExecutorBaseActivityViewModel
    {
        /// <summary>
        /// Narrows the activity parameter to a pH/mV input activity and forwards both arguments to
        /// the base.
        /// </summary>
        public PhMvInputBaseActivityViewModel(PhMvInputBaseActivity activity, ICore core)
            : base(activity, core)
        {
        }
    }
}
