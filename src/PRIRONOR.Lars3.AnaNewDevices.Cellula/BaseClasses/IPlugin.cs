/*
 * Declares a contract for objects that expose a name and two version strings, all settable.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses
{
    public interface IPlugin
    {
        string PluginName { get; set; }
        string PluginApplVersion { get; set; }
        string PluginAlgoVersion { get; set; }
    }
}
