/*
 * Chooses the instruction text for the generator electrode test view. Before a test runs, it shows
 * an exclamation warning when the connected module is missing from DSM or its customer id differs
 * from the EVA. Otherwise it shows the plain instruction, and while a test runs the base class
 * decides.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.GeneratorElectrode
{
    public abstract class GeneratorElectrodeTestBaseActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        private readonly GeneratorElectrodeTestBaseActivity _activity;

        public override Instruction Instruction
        {
            get
            {
                // Unlike the burette view, these instructions carry no second text argument. The
                // DSM check still takes precedence over the customer id check.
                if (!IsTestRunning)
                {
                    if (!_activity.ModulesAreInDsm)
                    {
                        return new Instruction($"{AquariusText.ConnectedGeneratorElectrodeDoesNotExistInDsm}\n{AquariusText.GeneratorElectrodeFunctionalTestInstruction}", InstructionCharacter.Exclamation);
                    }
                    if (!_activity.ModulesHaveSameCustomerIdAsEva)
                    {
                        return new Instruction($"{AquariusText.ConnectedGeneratorElectrodeHasDifferentCustomerId}\n{AquariusText.GeneratorElectrodeFunctionalTestInstruction}", InstructionCharacter.Exclamation);
                    }
                    return new Instruction(AquariusText.GeneratorElectrodeFunctionalTestInstruction); 
                }
                return base.Instruction;
            }
        }

        public GeneratorElectrodeTestBaseActivityViewModel(GeneratorElectrodeTestBaseActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {
            _activity = activity;
        }
    }
}
