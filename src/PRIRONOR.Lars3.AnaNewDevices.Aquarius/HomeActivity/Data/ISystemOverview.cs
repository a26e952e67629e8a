using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data
{
    /// <summary>
    /// The modules of the titrator as the home activity shows them: connected, in the system and in DSM.
    /// </summary>
    public interface ISystemOverview : ISystemBaseOverview
    {
    }
}
