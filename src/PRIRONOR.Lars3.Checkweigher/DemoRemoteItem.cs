using PRIRONOR.Lars3.Connector;
using System;

namespace PRIRONOR.Lars3.Checkweigher
{
    /// <summary>
    /// Listing entry filled by the demo client; only this assembly can set its values.
    /// </summary>
    public class DemoRemoteItem : IRemoteItem
    {
        public string FullName { get; internal set; }

        public DateTime Modified { get; internal set; }
    }
}
