using System;
using System.Collections.Generic;
using System.IO;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.CustomerReportGenerators
{
    /// <summary>
    /// Serializer that hands each item to the serializer registered for its class name, or to the
    /// default serializer.
    /// </summary>
    [Serializable]
    public class SerializerDelegator : IReportItemSerializer
    {
        private readonly IReportItemSerializer _defaultSerializer;
        private readonly Dictionary<string, IReportItemSerializer> _serializers = new Dictionary<string, IReportItemSerializer>();

        public SerializerDelegator(IReportItemSerializer defaultSerializer)
        {
            _defaultSerializer = defaultSerializer;
        }

        public void addSerializer(string itemClassName, IReportItemSerializer serializer)
        {
            _serializers[itemClassName] = serializer;
        }

        public bool serialize(ICustomerReportItem customerReportItem, string Prefix, string Postfix, ref StreamWriter ioStream)
        {
            return GetSerializer(customerReportItem).serialize(customerReportItem, Prefix, Postfix, ref ioStream);
        }

        public string getTabulatorString()
        {
            return _defaultSerializer.getTabulatorString();
        }

        public string getErrorString(ICustomerReportItem customerReportItem)
        {
            return GetSerializer(customerReportItem).getErrorString(customerReportItem);
        }

        private IReportItemSerializer GetSerializer(ICustomerReportItem customerReportItem)
        {
            IReportItemSerializer serializer;
            return customerReportItem != null && _serializers.TryGetValue(customerReportItem.getClassName(), out serializer) ? serializer : _defaultSerializer;
        }
    }
}
