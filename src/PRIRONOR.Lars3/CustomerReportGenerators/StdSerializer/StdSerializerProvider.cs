using System;
using System.IO;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer
{
    /// <summary>
    /// Hands out the serializer a report item has before a generator assigns one.
    /// </summary>
    public static class StdSerializerProvider
    {
        private static readonly IReportItemSerializer NullSerializer = new NullSerializer();

        public static IReportItemSerializer getNullSerializer()
        {
            return NullSerializer;
        }
    }

    /// <summary>
    /// Writes nothing: an item keeps it until a generator assigns a real serializer.
    /// </summary>
    [Serializable]
    public class NullSerializer : IReportItemSerializer
    {
        public bool serialize(ICustomerReportItem customerReportItem, string Prefix, string Postfix, ref StreamWriter ioStream)
        {
            return true;
        }

        public string getTabulatorString()
        {
            return "";
        }

        public string getErrorString(ICustomerReportItem customerReportItem)
        {
            return "";
        }
    }
}
