/*
 * Samples the cumulative Photon and Quark traffic counters once per second and keeps the
 * difference from the previous sample as a bytes-per-second rate for each direction. Start turns
 * on Photon traffic statistics and schedules RecalculateBandwidth, which overwrites the four rates
 * and stores the new totals. StatsWindow is an IMGUI window function that prints those rates
 * beside the live totals and lets the window be dragged.
 */
using CaltaTix.Legion.Quark;
using UnityEngine;

public class BandwidthStats : MonoBehaviour 
{
    #region Photon Statictics

    private long _lastPhotonBytesIn;
    private long _lastPhotonBytesOut;

    private int _currentPhotonBytesIn;
    private int _currentPhotonBytesOut;

    #endregion

    #region Quark Statictics

    private long _lastQuarkBytesIn;
    private long _lastQuarkBytesOut;

    private int _currentQuarkBytesOut;
    private int _currentQuarkBytesIn;

    #endregion

    [SerializeField]
    private bool _isEnabled = true;

    private Rect _statsRect = new Rect(0, 0, 250, 300);
    private int _windowId = 100;

	/// <summary>
	/// Photon counts no traffic until TrafficStatsEnabled is set. The first sample comes one second
	/// after Start and then repeats every second, so each difference covers one second.
	/// </summary>
	private void Start () 
    {
        PhotonNetwork.networkingPeer.TrafficStatsEnabled = true;
        InvokeRepeating("RecalculateBandwidth", 1, 1);
	}

    private void RecalculateBandwidth()
    {
        // Rate is the counter difference since the last tick, e.g. totals of 12000 then 15000 give
        // 3000 b/s. The last value starts at 0, so the first tick reports the whole total so far.
        _currentPhotonBytesIn = Mathf.Abs((int) (PhotonNetwork.networkingPeer.BytesIn - _lastPhotonBytesIn));
        _lastPhotonBytesIn = PhotonNetwork.networkingPeer.BytesIn;

        _currentPhotonBytesOut = Mathf.Abs((int)(PhotonNetwork.networkingPeer.BytesOut - _lastPhotonBytesOut));
        _lastPhotonBytesOut = PhotonNetwork.networkingPeer.BytesOut;



        _currentQuarkBytesIn = Mathf.Abs((int) (QuarkClient.BytesIn - _lastQuarkBytesIn));
        _lastQuarkBytesIn = QuarkClient.BytesIn;

        _currentQuarkBytesOut = Mathf.Abs((int)(QuarkClient.BytesOut - _lastQuarkBytesOut));
        _lastQuarkBytesOut = QuarkClient.BytesOut;

    }

    private void StatsWindow(int windowID)
    {
        GUILayout.Label("Quark statistics:");
        GUILayout.Label("Current bytes in: " + _currentQuarkBytesIn + " b/s");
        GUILayout.Label("Current bytes out: " + _currentQuarkBytesOut + " b/s");
        GUILayout.Label("Total bytes in: " + QuarkClient.BytesIn );
        GUILayout.Label("Total bytes out: " + QuarkClient.BytesOut );

        GUILayout.Space(20);

        GUILayout.Label("Photon statistics:");
        GUILayout.Label("Current bytes in: " + _currentPhotonBytesIn + " b/s");
        GUILayout.Label("Current bytes out: " +  _currentPhotonBytesOut + " b/s" );
        GUILayout.Label("Total bytes in: " + PhotonNetwork.networkingPeer.BytesIn  );
        GUILayout.Label("Total bytes out: " + PhotonNetwork.networkingPeer.BytesOut  );

        GUI.DragWindow();
    }

}
