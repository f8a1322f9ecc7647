// Stand-in for Photon PUN: ServerSettings, the NetworkingPeer's statistics and Region (offline: nothing is sent).
using System.Collections.Generic;

/// <summary>
/// The connection settings ConnectUsingSettings reads.
/// </summary>
public class ServerSettings
{
    public string AppID = string.Empty;
    public CloudRegionCode PreferredRegion = CloudRegionCode.none;
}

/// <summary>
/// A region of the Photon Cloud, as the name server lists them.
/// </summary>
public class Region
{
    public CloudRegionCode Code;
    public string HostAndPort;
    public int Ping;

    public override string ToString()
    {
        return string.Format("'{0}' \t{1}ms \t{2}", Code, Ping, HostAndPort);
    }
}

/// <summary>
/// The peer below PhotonNetwork. Offline no byte goes over a wire, so the counters stay 0, and no
/// region list is fetched (a fixed region is used, as with ConnectUsingSettings).
/// </summary>
public class NetworkingPeer
{
    public bool IsSimulationEnabled;
    public bool TrafficStatsEnabled;

    public List<Region> AvailableRegions { get; internal set; }

    public CloudRegionCode CloudRegion { get; internal set; }

    public long BytesIn
    {
        get { return 0; }
    }

    public long BytesOut
    {
        get { return 0; }
    }

    public NetworkingPeer()
    {
        CloudRegion = CloudRegionCode.none;
    }
}
