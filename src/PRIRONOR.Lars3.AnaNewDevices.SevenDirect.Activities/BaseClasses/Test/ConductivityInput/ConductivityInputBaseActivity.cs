using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.ConductivityInput
{
    /// <summary>
    /// Base class for conductivity tests.
    /// </summary>
    public abstract class ConductivityInputBaseActivity : ExecutorBaseActivity
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ConductivityInputBaseActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService) : base(core,
            deviceCommunication, recordService)
        {
        }

        /// <summary>
        /// Activity name.
        /// </summary>
        public override string ActivityNameTextId => "Activities:ConductivityInputTitle";

        /// <summary>
        ///     Activity name in the records.
        /// </summary>
        public override string ActivityNameTextIdForRecords => "Activities:ConductivityInputTest";

        /// <summary>
        ///     HSD test type.
        /// </summary>
        protected override SevenDirectTest TestType => SevenDirectTest.ConductivityResistanceInput;

        /// <summary>
        ///     Text for tool 1.
        /// </summary>
        public override string ToolText1 => AnaSevenText.ConductivityCalibrationKit;

        /// <summary>
        ///     Tool 1.
        /// </summary>
        public override EServiceTool ServiceToolType1 => EServiceTool.HSD;

        /// <summary>
        ///     Start the execution.
        /// </summary>
        protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Method name for the conductivity resistance input test. Unlike the conductivity and
            // temperature step, only one kit is named here, and the tool file count is not
            // changed.
            MethodName = "SpHSDCalConR";
            // SpHSDCalConR - SevenDirect Calibration - Conductivity Resistance Input

            ActualDataClassFormat = DataClassFormat.TestFormat;

            // This comment text is handed to the base activation together with the method name.
            MethodComment = "Hallo";
            // The base call comes after the values are assigned, so it starts with this test's
            // method data.
            await base.OnActivateAsync(cancellationToken);
        }
    }
}
