// Stand-in for the game's own servers: the console program that serves Lepton and Quark on 127.0.0.1.
using System;
using System.Threading;

namespace LegionServers
{
    public static class Program
    {
        // Usage: Servers [leptonPort] [quarkPort]; the ports default to LEGION_LEPTON_PORT and
        // LEGION_QUARK_PORT, else 8443 and 9443. Runs until Ctrl+C.
        public static int Main(string[] args)
        {
            int leptonPort = args.Length > 0 ? int.Parse(args[0]) : EnvPort("LEGION_LEPTON_PORT", 8443);
            int quarkPort = args.Length > 1 ? int.Parse(args[1]) : EnvPort("LEGION_QUARK_PORT", 9443);
            using (var servers = StandInServers.Start(leptonPort, quarkPort, null))
            {
                Console.WriteLine("Lepton on https://127.0.0.1:" + servers.LeptonPort + ", proxy address " + servers.ProxyAddress);
                Console.WriteLine("Quark on 127.0.0.1:" + servers.QuarkPort);
                var done = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
                done.WaitOne();
            }
            return 0;
        }

        private static int EnvPort(string name, int fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : int.Parse(value);
        }
    }
}
