/*
 * Orbits a spectating camera around a player's transform, inheriting ObserverCamera's enable and
 * disable handling. The candidates are networked players other than the local controller who are
 * not spectators, limited to allies when the tournament requires teams. GetNextObserverPlayer
 * cycles through these candidates round-robin. SetPlayerKillTarget starts a kill view that jumps
 * to the local player's first-person camera and eases toward a pose facing the killer.
 * SetPlayerTarget with the ignore flag lets that view turn to face the killer and end itself once
 * it arrives. Outside a kill view, LateUpdate applies touch or mouse orbit and zoom directly.
 */
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;

// observe to player camera
public class ObserverKillCameraBehaviour : ObserverCamera
{
    /// <summary>
    /// Base blend rate for the kill view. The per-frame Lerp fraction is deltaTime times the
    /// current rate, about 0.05 at 60 fps.
    /// </summary>
    private const float KILLCAMERA_SPEED = 3f;

    public Transform target;
    public Transform killerTarget;

    public LayerMask IgnoreLayers;

    private Vector3 position;
    private Vector3 targetpos;
    private Quaternion rotation;
    private float x;
    private float y;
    private int _currentPlayerIndex = 0;

    /// <summary>
    /// _isKillTargetView makes LateUpdate ease toward its pose and skip user input.
    /// _isKillTargetViewIgnore selects the face-the-killer variant that ends on arrival.
    /// </summary>
    private bool _isKillTargetView;
    private bool _isKillTargetViewIgnore;

    public float distance = 10.0f;
    public float xSpeed = 150.0f;
    public float ySpeed = 50.0f;

    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;

    public float xMinLimit = -360f;
    public float xMaxLimit = 360f;

    public float distanceMin = 0.5f;
    public float distanceMax = 15f;

    /// <summary>
    /// Raises the orbit pivot above the target's origin.
    /// </summary>
    public Vector3 offset3 = new Vector3(0, 0.5f, 0);

    private float _isKillTargetViewSpeed = KILLCAMERA_SPEED;

    protected override void Start()
    {
        base.Start();

        var angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;
        // Pitch starts at half of yMinLimit, which is -10 with the defaults, replacing the value
        // read from the transform.
        y = yMinLimit / 2.0f;
    }

    public bool CanEnableKillCamera()
    {
        // Uses the same filter as GetNextObserverPlayer but only counts the matches.
        int players = 0;
        bool requireTeams = CoreModel.QuarkTournament.RequireTeams;

        foreach (NetworkPlayer player in NetworkPlayer.PlayerList)
        {
            if (player != CaltaTix.Legion.Utilities.GetCurrentPlayerController() && player.GetSpectatorEnabled() == false)
            {
                if (requireTeams && player.IsAllyOfLocalPlayer() == false)
                {
                    continue;
                }
                players++;
            }
        }

        if (players == 0)
        {
            return false;
        }

        return true;
    }

    public NetworkPlayer GetNextObserverPlayer(bool calculateNextCamera)
    {
        var players = new List<NetworkPlayer>();
        bool requireTeams = CoreModel.QuarkTournament.RequireTeams;

        foreach (NetworkPlayer player in NetworkPlayer.PlayerList)
        {
            if (player != CaltaTix.Legion.Utilities.GetCurrentPlayerController() && player.GetSpectatorEnabled() == false)
            {
                if (requireTeams && player.IsAllyOfLocalPlayer() == false)
                {
                    continue;
                }
                players.Add(player);
            }
        }

        int playersAmount = players.Count;
        if (playersAmount == 0)
        {
            return null;
        }

        // Increments before indexing, so with 3 candidates starting from 0 the picks are 1, 2,
        // then 0. If the candidate list has shrunk below the stored index, the cycle restarts at
        // 0.
        _currentPlayerIndex++;

        if (_currentPlayerIndex >= playersAmount)
        {
            _currentPlayerIndex = 0;
        }

        var nextTargetPlayer = players[_currentPlayerIndex];
        return nextTargetPlayer;
    }

    public NetworkPlayer NextPlayerTarget()
    {
        var player = GetNextObserverPlayer(true);
        if (player == null) return null;

        SetPlayerTarget(player);
        return player;
    }

    public void SetPlayerTarget(NetworkPlayer player, bool isKillTargetViewIgnore = false)
    {
        _isKillTargetViewSpeed = KILLCAMERA_SPEED;
        _isKillTargetViewIgnore = isKillTargetViewIgnore;
        // The zoom variant leaves an active kill view running so it can finish turning toward the
        // killer.
        if (!isKillTargetViewIgnore) 
            _isKillTargetView = false;
        
        target = player != null ? player.transform : null;
    }

    public void SetPlayerKillTarget(NetworkPlayer myPlayer, Transform enemyTransform)
    {
        _isKillTargetView = true;
        _isKillTargetViewIgnore = false;
        _isKillTargetViewSpeed = KILLCAMERA_SPEED;

        transform.position = myPlayer._fps.FPSCamera.transform.position;
        transform.rotation = myPlayer._fps.FPSCamera.transform.rotation;

        // With an enemy the orbit pivots on the first-person rig. Without one it pivots on the
        // third-person character, and the null killerTarget keeps LateUpdate from overriding the
        // angles.
        target = enemyTransform != null ? myPlayer._fps.transform : myPlayer.ThirdPersonCharacter.transform;
        killerTarget = enemyTransform;

        // fix camera rotation before rotate by player
        var lookRotation = Quaternion.LookRotation(myPlayer._fps.transform.forward);
        // Seeds the yaw from the local player's facing, with zero pitch.
        y = 0;
        x = lookRotation.eulerAngles.y;
    }

    void LateUpdate()
    {
        if (!Enabled || target == null) return;

        if (!_isKillTargetView)
        {
            // Mobile Touch Input
            if (Application.isMobilePlatform)
            {
                if (Input.touchCount > 0)
                {
                    // Pinch zoom: fingers spreading 20 pixels farther apart than last frame give a
                    // difference of -20, which adds 2 to distance, clamped to
                    // distanceMin..distanceMax.
                    if (Input.touchCount == 2)
                    {
                        // zoom
                        Touch touchZero = Input.GetTouch(0);
                        Touch touchOne = Input.GetTouch(1);

                        Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                        Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                        float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                        float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

                        float difference = prevMagnitude - currentMagnitude;

                        distance = Mathf.Clamp(distance - (difference * 0.1f), distanceMin, distanceMax);
                    }
                    else
                    {
                        // rotate
                        x += Input.GetTouch(0).deltaPosition.x;
                        y -= Input.GetTouch(0).deltaPosition.y;
                    }
                }
            }
            // Mouse and Keyboard Input
            else
            {
                if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
                {
                    // With the default speeds, one axis unit turns 6 degrees of yaw and 2 degrees
                    // of pitch.
                    x += Input.GetAxis("Mouse X") * xSpeed * 0.04f;
                    y -= Input.GetAxis("Mouse Y") * ySpeed * 0.04f;
                }

                if (Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > 0f)
                {
                    // A positive scroll moves the camera 5 units closer per axis unit.
                    distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") * 5f, distanceMin, distanceMax);
                }
            }
        }

        y = ClampAngle(y, yMinLimit, yMaxLimit);
        x = ClampAngle(x, xMinLimit, xMaxLimit);

        if (_isKillTargetView && killerTarget != null)
        {
            if (!_isKillTargetViewIgnore) // если обычный present у камеры
            {
                // Aims the orbit from the pivot toward the killer, so the camera sits on the far
                // side of the target looking at the killer.
                var lookRotation = Quaternion.LookRotation(killerTarget.position - target.position);
                y = lookRotation.eulerAngles.x;
                x = lookRotation.eulerAngles.y;
            }
            else  // если в конце начали смотреть на игрока
            {
                // Turns toward the killer from the camera's current position, keeping its pitch
                // and zeroing its roll.
                var lookRotation = Quaternion.LookRotation(killerTarget.position - transform.position);
                transform.rotation = Quaternion.Euler(transform.eulerAngles.x, lookRotation.eulerAngles.y, 0);
                y = 0;
                x = lookRotation.eulerAngles.y;
            }
        }

        Quaternion rotation = Quaternion.Euler(y, x, 0);

        // The orbit pivot is the target's world position plus the offset.
        targetpos = target.position + offset3;

        Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
        Vector3 position = rotation * negDistance + targetpos;

        RaycastHit hitinfo;

        // The linecast runs from the pivot to the camera's current position and reports hits only
        // on layers included in IgnoreLayers.
        if (Physics.Linecast(targetpos, transform.position, out hitinfo, IgnoreLayers.value))
        {
            distance = distance < distanceMin ? hitinfo.distance : distanceMin;
        }

        if (_isKillTargetView)
        {
            if (_isKillTargetViewIgnore)
            {
                float dist = (position - transform.position).magnitude;
                // Arriving within 0.1 units hands control back to user input on the next frame.
                if (dist <= 0.1)
                {
                    _isKillTargetView = false;
                    _isKillTargetViewIgnore = false;
                }

                // The rate grows by 2 per second, so the final approach speeds up.
                _isKillTargetViewSpeed += Time.deltaTime * 2f;
            }

            transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * _isKillTargetViewSpeed);
            transform.position = Vector3.Lerp(transform.position, position, Time.deltaTime * _isKillTargetViewSpeed);
        }
        else
        {
            // Outside a kill view the pose is applied directly, so input responds without
            // smoothing.
            transform.rotation = rotation;
            transform.position = position;
        }
    }

    float sqr(float n)
    {
        return n * n;
    }

    /// <summary>
    /// Wraps once by 360, then clamps. An angle of 370 becomes 10, and a pitch of 100 clamps to the
    /// default yMaxLimit of 80.
    /// </summary>
    static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
}
