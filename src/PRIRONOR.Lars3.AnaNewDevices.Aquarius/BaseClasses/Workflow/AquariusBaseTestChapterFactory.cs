/*
 * Picks the concrete test activity type for the Terminal, DDrive and DPump tests from one flag
 * telling whether the firmware is version 2 or later, so derived chapter factories can build
 * either generation of tests. Each helper returns the older activity when the flag is false and
 * the V2 activity otherwise. It returns a Type, not an instance, and leaves creation to the
 * caller.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDrive.Workflow;
    using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DPump.Workflow;
    using PRIRONOR.Lars3.Workflow;
    using System;

    public abstract class AquariusBaseTestChapterFactory : PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport.CertificateTestChapterFactory, IAquariusBaseTestChapterFactory
    {
        /// <summary>
        /// Passes the activity factory unchanged to the base certificate chapter factory.
        /// </summary>
        public AquariusBaseTestChapterFactory(IActivityFactory activityFactory)
            : base(activityFactory)
        {

        }

        protected Type GetTerminalTestType(bool firmwareIsV2AndAbove)
        {
            if (!firmwareIsV2AndAbove)
            {
                return typeof(PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Terminal.TerminalTestActivity);
            }

            return typeof(PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.TerminalV2.TerminalV2TestActivity);
        }

        protected Type GetDDriveTestType(bool firmwareIsV2AndAbove)
        {
            if (!firmwareIsV2AndAbove)
            {
                return typeof(DDriveWorkflowTestActivity);
            }

            return typeof(PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDriveV2.DDriveV2TestActivity);
        }

        protected Type GetDPumpTestType(bool firmwareIsV2AndAbove)
        {
            if (!firmwareIsV2AndAbove)
            {
                return typeof(DPumpWorkflowTestActivity);
            }

            return typeof(PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DPumpV2.DPumpV2TestActivity);
        }
    }
}
