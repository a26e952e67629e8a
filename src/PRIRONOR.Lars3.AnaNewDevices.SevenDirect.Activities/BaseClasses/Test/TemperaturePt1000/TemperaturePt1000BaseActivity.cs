/*
 * Sets up the Pt1000 temperature test step. It gives separate text ids for the title and for
 * records, the TemperaturePt1000 test type, and a first tool shown as the meter calibration kit
 * with the pH service tool type. On activation it assigns the SpHSDCalPt method name, the general
 * test format and a fixed comment before the base activation runs. AmountOfToolFiles is left to
 * the base. The view and view model only pass through to their base classes.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.TemperaturePt1000
{
    using System.Windows.Controls;

    /// <summary>
    /// Abstract class for Pt1000 temperature test activities
    /// </summary>
    public abstract class TemperaturePt1000BaseActivity : ExecutorBaseActivity
    {
        #region Properties

        public override string ActivityNameTextId
        {
            get { return "Activities:TemperaturePt1000Title"; }
        }

        public override string ActivityNameTextIdForRecords
        {
            // Records use a separate text id from the title.
            get { return "Activities:TemperaturePt1000Test"; }
        }

        protected override SevenDirectTest TestType
        {
            // Fixed to TemperaturePt1000 for every derived Pt1000 activity.
            get { return SevenDirectTest.TemperaturePt1000; }
        }

        public override string ToolText1
        {
            // Uses the same meter calibration kit text as the NTC test, not the conductivity kit
            // used by USP645.
            get { return AnaSevenText.MeterCalibrationKit; }
        }

        /// <summary>
        /// Type of the service tool
        /// </summary>
        public override EServiceTool ServiceToolType1
        {
            // The pH service tool type, even though this is a temperature test; the NTC test makes
            // the same choice.
            get { return EServiceTool.Ph; }
        }

        #endregion

        #region Constructor

        public TemperaturePt1000BaseActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
            : base(core, deviceCommunication, recordService)
        {
        }

        #endregion

        #region Lifecycle implementation

        /// <param name="cancellationToken"> cancellationToken </param>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // All three settings are assigned before the base activation runs.
            this.MethodName = SevenDirectMethods.SpHSDCalPt.ToString();
            this.ActualDataClassFormat = DataClassFormat.TestFormat;
            this.MethodComment = "Hallo";
            await base.OnActivateAsync(cancellationToken);
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for TemperaturePt1000BaseActivityView.xaml
    /// </summary>
    public partial class TemperaturePt1000BaseActivityView : UserControl
    {
        #region Constructor(s)

        public TemperaturePt1000BaseActivityView()
        {
            this.InitializeComponent();
        }

        #endregion
    }

    /// <summary>
    /// Implementation of the ViewModel for Pt1000 temperature test activity view.
    /// </summary>
    public abstract class TemperaturePt1000BaseActivityViewModel : ExecutorBaseActivityViewModel
    {
        /// <summary>
        /// Narrows the activity parameter to a Pt1000 activity and forwards both arguments to the
        /// base view model.
        /// </summary>
        public TemperaturePt1000BaseActivityViewModel(TemperaturePt1000BaseActivity activity, ICore core)
            : base(activity, core)
        {
        }
    }
}
