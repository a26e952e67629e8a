/*
 * Extends the Aquarius base module manager with an IInstrumentInfo from the ServiceInterface
 * namespace.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected
{
    public interface IConnectedModuleManager : IAquariusBaseModuleManager
    {
        IInstrumentInfo InstrumentInfo { get; }
    }
}
