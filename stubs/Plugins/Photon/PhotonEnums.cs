// Stand-in for Photon PUN: the enums and error codes of PUN classic (PhotonTargets, ConnectionState, PeerState, DisconnectCause, CloudRegionCode, ErrorCode).

/// <summary>
/// Who receives an RPC. Only the targets that include the local client run it here, at once.
/// </summary>
public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

/// <summary>
/// The low level state of the connection.
/// </summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

/// <summary>
/// The detailed state of the client, in PUN's order (the code compares against JoinedLobby = 4).
/// </summary>
public enum PeerState
{
    Uninitialized,
    PeerCreated,
    Queued,
    Authenticated,
    JoinedLobby,
    DisconnectingFromMasterserver,
    ConnectingToGameserver,
    ConnectedToGameserver,
    Joining,
    Joined,
    Leaving,
    DisconnectingFromGameserver,
    ConnectingToMasterserver,
    QueuedComingFromGameserver,
    Disconnecting,
    Disconnected,
    ConnectedToMaster,
    ConnectingToNameServer,
    ConnectedToNameServer,
    DisconnectingFromNameServer,
    Authenticating
}

/// <summary>
/// Why a connection failed or was lost.
/// </summary>
public enum DisconnectCause
{
    DisconnectByServerUserLimit = 1042,
    ExceptionOnConnect = 1023,
    DisconnectByServerTimeout = 1041,
    DisconnectByServerLogic = 1043,
    Exception = 1026,
    InvalidAuthentication = 32767,
    MaxCcuReached = 32757,
    InvalidRegion = 32756,
    SecurityExceptionOnConnect = 1022,
    DisconnectByClientTimeout = 1040,
    InternalReceiveException = 1039,
    AuthenticationTicketExpired = 32753
}

/// <summary>
/// The Photon Cloud regions, by the names the server config uses.
/// </summary>
public enum CloudRegionCode
{
    eu = 0,
    us = 1,
    asia = 2,
    jp = 3,
    au = 5,
    usw = 6,
    sa = 7,
    cae = 8,
    kr = 9,
    @in = 10,
    ru = 11,
    rue = 12,
    none = 4
}

/// <summary>
/// The codes a failed room operation passes on as the first element of codeAndMsg (boxed as short).
/// </summary>
public class ErrorCode
{
    public const int GameIdAlreadyExists = 32766;
    public const int GameFull = 32765;
    public const int GameClosed = 32764;
    public const int NoRandomMatchFound = 32760;
    public const int GameDoesNotExist = 32758;
}
