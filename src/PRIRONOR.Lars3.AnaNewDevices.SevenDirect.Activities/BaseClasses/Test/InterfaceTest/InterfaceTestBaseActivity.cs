/*
 * Sets up the interface test step of the executor. It names the activity and reports its test type
 * as Interface. On activation it fills in the method name, zero tool files, the interface test
 * data format and an empty comment before the base executor takes over. The view is a plain
 * UserControl, and the abstract view model only forwards the activity and core to the executor
 * base view model.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Certification.Report.CertificateReport.DataManager;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.InterfaceTest
{
    using System.Windows.Controls;

    /// <summary>
    /// Abstract class for interface test activities
    /// </summary>
    public abstract class InterfaceTestBaseActivity : ExecutorBaseActivity
    {
        #region Properties

        public override string ActivityNameTextId
        {
            get { return "Activities:FunctionalTestInterface"; }
        }

        /// <summary>
        /// Records reuse the title text id instead of having their own.
        /// </summary>
        public override string ActivityNameTextIdForRecords
        {
            get { return this.ActivityNameTextId; }
        }

        /// <summary>
        /// Fixed to Interface for every derived interface test activity.
        /// </summary>
        protected override SevenDirectTest TestType
        {
            get { return SevenDirectTest.Interface; }
        }

        #endregion

        #region Constructor

        public InterfaceTestBaseActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
            : base(core, deviceCommunication, recordService)
        {
        }

        #endregion

        #region Lifecycle implementation

        /// <param name="cancellationToken"> cancellationToken </param>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // All four settings are assigned before the base activation runs, so it starts with
            // them in place.
            this.MethodName = SevenDirectMethods.SpHSDIntTest.ToString();
            // No tool files are requested, unconditionally, unlike the inputs test, which asks for
            // them whenever no certificate report exists.
            this.AmountOfToolFiles = 0;
            this.ActualDataClassFormat = DataClassFormat.InterfaceTestFormat;
            this.MethodComment = "";
            await base.OnActivateAsync(cancellationToken);
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for InterfaceTestBaseActivityView.xaml
    /// </summary>
    public partial class InterfaceTestBaseActivityView : UserControl
    {
        #region Constructor(s)

        public InterfaceTestBaseActivityView()
        {
            this.InitializeComponent();
        }

        #endregion
    }

    /// <summary>
    /// Implementation of the ViewModel for interface test activity view.
    /// </summary>
    public abstract class InterfaceTestBaseActivityViewModel : ExecutorBaseActivityViewModel
    {
        /// <summary>
        /// Adds nothing to the base view model; it only narrows the activity parameter to an
        /// interface test activity.
        /// </summary>
        public InterfaceTestBaseActivityViewModel(InterfaceTestBaseActivity activity, ICore core) : base(activity, core)
        {
        }
    }
}
