/*
 * Supplies the piston force adjustment screen's texts to the shared modify-module-data workflow
 * view model. Each override returns one localized AquariusText string for the case its member
 * names: the general instruction, a D-Drive missing from DSM, a different customer ID, no D-Drive
 * detected, or selected D-Drives not connected.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonForce.Workflow
{
    public class PistonForceAdjustmentActivityViewModel : ModifyModuleDataWorkflowBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.PistonForceAdjustmentInstruction;
        protected override string NotInDsmInstruction => AquariusText.ConnectedDDriveDoesNotExistInDsm;
        protected override string HasDifferentCustomerIdInstruction => AquariusText.ConnectedDDriveHasDifferentCustomerId;
        protected override string NoModuleInstruction => AquariusText.NoDDriveDetectedDataActivity;
        protected override string SelectedModuleNotConnectedInstruction => AquariusText.SelectedDDrivesNotConnected;

        /// <summary>
        /// A fixed literal rather than a localized resource, so it reads the same in every UI
        /// language.
        /// </summary>
        protected override string ChecklistServiceManualNumber => "ServiceManual";

        /// <summary>
        /// Only forwards its dependencies; the activity parameter type fixes which activity this
        /// view model can be built for.
        /// </summary>
        public PistonForceAdjustmentActivityViewModel(PistonForceAdjustmentActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
