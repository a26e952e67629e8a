// Stand-in for the maker's ServiceInterface library (ServiceInterface.Proto: the protocol's timing settings),
// written from this program's calls; not the library.
namespace ServiceInterface.Proto
{
    /// <summary>
    /// How long a call waits for the instrument's answer, in milliseconds.
    /// </summary>
    public class ProtocolConfiguration
    {
        /// <summary>Wait for calls that move data or run on the instrument (methods, files, updates).</summary>
        public int ReadTimeOut_LongCall { get; set; } = 20000;

        /// <summary>Wait for all other calls.</summary>
        public int ReadTimeOut_ShortCall { get; set; } = 4000;
    }
}
