// Stand-in for the game's own servers: starts Lepton and Quark on 127.0.0.1 over one data store.
using System;
using System.IO;

namespace LegionServers
{
    public sealed class StandInServers : IDisposable
    {
        public Store Store { get; private set; }
        public LeptonServer Lepton { get; private set; }
        public QuarkServer Quark { get; private set; }

        public int LeptonPort { get { return Lepton.Port; } }
        public int QuarkPort { get { return Quark.Port; } }

        /// <summary>The address the client is created with (Model's proxyAddress): the gateway address book.</summary>
        public string ProxyAddress { get { return "https://127.0.0.1:" + LeptonPort + "/gateways"; } }

        /// <summary>Starts both servers; port 0 takes a free port. dataDir null: the data/ folder beside this assembly.</summary>
        public static StandInServers Start(int leptonPort, int quarkPort, string dataDir)
        {
            var servers = new StandInServers();
            servers.Store = new Store(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
            servers.Quark = new QuarkServer(servers.Store, quarkPort);
            servers.Lepton = new LeptonServer(servers.Store, leptonPort, servers.Quark.Port);
            return servers;
        }

        public void Dispose()
        {
            Lepton.Dispose();
            Quark.Dispose();
        }
    }
}
