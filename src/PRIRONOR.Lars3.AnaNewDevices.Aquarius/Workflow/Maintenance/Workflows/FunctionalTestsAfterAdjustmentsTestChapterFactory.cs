/*
 * Configures the after-adjustments functional tests chapter factory for this device. The only
 * override supplies GeneratorElectrodeTestActivity as the generator-electrode test type. Activity
 * creation and the firmware check are handed to the base factory.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class FunctionalTestsAfterAdjustmentsTestChapterFactory : FunctionalTestsAfterAdjustmentsBaseTestChapterFactory, IFunctionalTestsAfterAdjustmentsTestChapterFactory
    {
        /// <summary>
        /// The base factory reads this type when it adds the generator-electrode item.
        /// </summary>
        protected override System.Type GetGeneratorElectrodeTestType
        {
            get { return typeof(GeneratorElectrodeTestActivity); }
        }

        public FunctionalTestsAfterAdjustmentsTestChapterFactory(IActivityFactory activityFactory, IFirmwareChecker firmwareChecker)
            : base(activityFactory, firmwareChecker)
        {
        }
    }
}
