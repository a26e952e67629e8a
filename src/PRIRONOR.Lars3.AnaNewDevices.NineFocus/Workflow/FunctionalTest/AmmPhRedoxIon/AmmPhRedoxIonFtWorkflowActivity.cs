/*
 * Reuses the AmmPhRedoxIon maintenance activity for a functional test. Every dependency goes
 * straight to the maintenance base, each reset reduces the checklist to one stirrer-test entry,
 * and records get a functional-test name.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmPhRedoxIon;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.Maintenance;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest.AmmPhRedoxIon
{
    public class AmmPhRedoxIonFtWorkflowActivity : AmmPhRedoxIonMaintenanceActivity

    {
        public AmmPhRedoxIonFtWorkflowActivity(IRecordService recordService, IMethodExecutor methodExecutor, ICore core, INineFocusActivityHelper nineFocusActivityHelper, MaintenanceXmlHelper maintenanceXmlHelper, XmlHelper xmlHelper, IDeviceCommunication deviceCommunication, INineFocusBaseModuleManager nineFocusBaseModuleManager)
            : base(recordService, methodExecutor, core, nineFocusActivityHelper, maintenanceXmlHelper, xmlHelper, deviceCommunication, nineFocusBaseModuleManager)
        {
        }



        protected override void OnReset()
        {
            // Overwrites the inherited item array, so only this entry, labelled "A)", remains
            // after a reset; its options come from a fresh CreateOptions call each time.
            _items = new[]
            {
                new ChecklistItem("A)", NineFocusText.StirrerTest, "NineFocus:Optional", CreateOptions(), false)
            };

        }

        protected override string GetRecordName()
        {
            // Puts one space between the functional-test title and the AmmPhRedoxIon test title,
            // so "T1" and "T2" yield "T1 T2".
            return NineFocusText.FunctionalTestTitle + " " + NineFocusText.AmmPhRedoxIonTestTitle;

        }


    }
}
