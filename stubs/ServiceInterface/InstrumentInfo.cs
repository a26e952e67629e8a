// Stand-in for the maker's ServiceInterface library (the identification an instrument reports), written from
// this program's calls; not the library.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace ServiceInterface
{
    /// <summary>
    /// Identification of an instrument and of the modules connected to it.
    /// </summary>
    public interface IInstrumentInfo
    {
        string Name { get; }

        string Type { get; }

        string Family { get; }

        string Interface { get; }

        IEnumerable<IModuleInfo> ModuleInfos { get; }
    }

    /// <summary>
    /// Identification of one module of an instrument.
    /// </summary>
    public interface IModuleInfo
    {
        int Id { get; }

        string Name { get; }

        string SerialNumber { get; }

        string SoftwareVersion { get; }

        string HardwareVersion { get; }
    }

    /// <summary>
    /// The identification as it travels between instrument and host.
    /// </summary>
    public class InstrumentInfo : IInstrumentInfo
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string Family { get; set; }

        public string Interface { get; set; }

        public List<ModuleInfo> Modules { get; set; } = new List<ModuleInfo>();

        IEnumerable<IModuleInfo> IInstrumentInfo.ModuleInfos => Modules;

        internal JsonObject ToJson()
        {
            return new JsonObject
            {
                ["Name"] = Name,
                ["Type"] = Type,
                ["Family"] = Family,
                ["Interface"] = Interface,
                ["Modules"] = new JsonArray(Modules.Select(m => (JsonNode)m.ToJson()).ToArray())
            };
        }

        internal static InstrumentInfo FromJson(JsonObject json)
        {
            return new InstrumentInfo
            {
                Name = (string)json["Name"],
                Type = (string)json["Type"],
                Family = (string)json["Family"],
                Interface = (string)json["Interface"],
                Modules = json["Modules"].AsArray().Select(m => ModuleInfo.FromJson(m.AsObject())).ToList()
            };
        }
    }

    /// <summary>
    /// One module as it travels between instrument and host.
    /// </summary>
    public class ModuleInfo : IModuleInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string SerialNumber { get; set; }

        public string SoftwareVersion { get; set; }

        public string HardwareVersion { get; set; }

        internal JsonObject ToJson()
        {
            return new JsonObject
            {
                ["Id"] = Id,
                ["Name"] = Name,
                ["SerialNumber"] = SerialNumber,
                ["SoftwareVersion"] = SoftwareVersion,
                ["HardwareVersion"] = HardwareVersion
            };
        }

        internal static ModuleInfo FromJson(JsonObject json)
        {
            return new ModuleInfo
            {
                Id = (int)json["Id"],
                Name = (string)json["Name"],
                SerialNumber = (string)json["SerialNumber"],
                SoftwareVersion = (string)json["SoftwareVersion"],
                HardwareVersion = (string)json["HardwareVersion"]
            };
        }
    }
}
