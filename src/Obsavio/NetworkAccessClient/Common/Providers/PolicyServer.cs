using System.Collections.Generic;

namespace Obsavio.NetworkAccessClient.Common.Providers
{
    /// <summary>The policy-server provider data as stored in the settings file and answered by the service.</summary>
    public class PolicyServer
    {
        public class Prov
        {
            public Storage storage { get; set; } = new Storage();
        }

        public class Storage
        {
            public List<Entry> policyServers { get; set; } = new List<Entry>();
        }

        public class Entry
        {
            public int id { get; set; }
            public string description { get; set; }
            public string address { get; set; }
            public string public_key_fingerprint { get; set; }
            /// <summary>Learned through DHCP rather than added by hand.</summary>
            public bool dhcp { get; set; }
        }
    }
}
