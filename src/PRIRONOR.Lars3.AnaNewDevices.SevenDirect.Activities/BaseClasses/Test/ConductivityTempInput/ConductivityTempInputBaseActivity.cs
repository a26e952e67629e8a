using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.ConductivityTempInput
{
    /// <summary>
    /// Base class for conductivity tests.
    /// </summary>
    public abstract class ConductivityTempInputBaseActivity : ExecutorBaseActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConductivityTempInputBaseActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService) : base(core,
            deviceCommunication, recordService)
        {
        }

        /// <summary>
        /// Activity name.
        /// </summary>
        public override string ActivityNameTextId => "Activities:ConductivityTempInputTitle";

        /// <summary>
        ///     Activity name in the records.
        /// </summary>
        public override string ActivityNameTextIdForRecords => "Activities:ConductivityTempInputTest";
        
        /// <summary>
        ///     HSD test type.
        /// </summary>
        protected override SevenDirectTest TestType => SevenDirectTest.ConductivityTempNtc30kOhm;

        /// <summary>
        ///     Text for tool 1.
        /// </summary>
        public override string ToolText1 => AnaSevenText.MeterCalibrationKit;

        /// <summary>
        ///     Text for tool 2.
        /// </summary>
        public override string ToolText2 => AnaSevenText.ConductivityCalibrationKit;

        /// <summary>
        ///     Tool 1.
        /// </summary>
        public override EServiceTool ServiceToolType1 => EServiceTool.AIM;

        /// <summary>
        ///     Tool 2.
        /// </summary>
        public override EServiceTool ServiceToolType2 => EServiceTool.HSD;

        /// <summary>
        ///     Start the execution.
        /// </summary>
        protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            // The method name and comment are set before the base activation runs, so the base
            // sees the values for this test when it starts.
            MethodName = "SpHSDCalConT";
            // SpHSDCalConT - SevenDirect Calibration - Conductivity & Temperature

            ActualDataClassFormat = DataClassFormat.TestFormat;

            // The comment is left empty for this test; the resistance input step sets its own text
            // instead.
            MethodComment = "";
            // The base call comes last so the values assigned above are already in place when it
            // runs.
            await base.OnActivateAsync(cancellationToken);
        }
        
        /// <summary>
        /// Is executed when activate is finished.
        /// </summary>
        protected override async Task OnActivatedAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Two tool files are expected because this step names two kits, the meter calibration
            // kit and the conductivity calibration kit. It is set after activation begins and
            // before the base completion logic runs.
            AmountOfToolFiles = 2;
            // The base activation-finished logic runs after the tool file count is set.
            await base.OnActivatedAsync(cancellationToken);
        }
    }
}
