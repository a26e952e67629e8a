namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses
{
    /// <summary>
    /// Holds the plug-in name and its application and algorithm version strings.
    /// </summary>
    internal class Plugin : IPlugin
    {
        public string PluginName { get; set; }
        public string PluginApplVersion { get; set; }
        public string PluginAlgoVersion { get; set; }
    }
}
