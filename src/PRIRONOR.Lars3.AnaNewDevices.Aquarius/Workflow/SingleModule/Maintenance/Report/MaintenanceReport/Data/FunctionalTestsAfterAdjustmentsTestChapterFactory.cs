/*
 * Provides the single-module version of the chapter factory for functional tests after
 * adjustments. All chapter building is inherited from the base factory, and only the generator
 * electrode test activity type is set here.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using System;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode.SingleModule;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data
{
    public class FunctionalTestsAfterAdjustmentsTestChapterFactory : FunctionalTestsAfterAdjustmentsBaseTestChapterFactory,
        ISingleModuleFunctionalTestsAfterAdjustmentsTestChapterFactory
    {
        /// <summary>
        /// Overridden so the inherited chapter logic gets the single-module generator electrode
        /// activity type.
        /// </summary>
        protected override Type GetGeneratorElectrodeTestType
        {
            get { return typeof (GeneratorElectrodeTestSingleModuleActivity); }
        }

        /// <summary>
        /// Both dependencies go straight to the base constructor; nothing is stored here.
        /// </summary>
        public FunctionalTestsAfterAdjustmentsTestChapterFactory(IActivityFactory activityFactory, IFirmwareChecker firmwareChecker)
            : base(activityFactory, firmwareChecker)
        {
        }
    }
}
