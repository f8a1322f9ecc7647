/*
 * Sorts the scene's active ObserverCamera components by type into standard, animation and
 * kill-camera lists, and switches all of them off in Awake. StartObserver picks what to watch. The
 * first call after Start obeys StartObserverMode. Later calls follow a player through the first
 * kill camera when an eligible player exists, and otherwise show a random standard camera. Every
 * switch goes through SetObserverCamera, which turns every camera off, enables one, configures the
 * kill-camera behaviour for the kill modes, fires the camera's animator trigger and can play a
 * switch sound. While observing, Update watches the followed player and moves on once that player
 * becomes a spectator.
 */
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using Object = UnityEngine.Object;

public class ObserverBehaviour : MonoBehaviour
{
    public const string OBSERVEROBJECTTAG = "ObserverCamera";

    public enum StartObserverModeEnum
    {
        Random,
        ByIndex
    }

    /// <summary>
    /// Read only by the first StartObserver call after Start. ByIndex uses StartObserverIndex as an
    /// index into ObserverCams.
    /// </summary>
    public StartObserverModeEnum StartObserverMode;
    public int StartObserverIndex;

    /// <summary>
    /// Filled in Awake with STANDART cameras, while the next two lists receive ANIMATION and
    /// KILLCAMERA cameras. Only this list is cleared before filling, so the other two keep any
    /// entries assigned in the inspector.
    /// </summary>
    public List<ObserverCamera> ObserverCams;
    public List<ObserverCamera> ObserverAnimationCameraList;
    public List<ObserverCamera> ObserverKillCamList;

    private ObserverCamera _currentCamera;
    /// <summary>
    /// Player followed by a kill camera, which Update polls. It is cleared whenever a standard or
    /// animation camera is chosen.
    /// </summary>
    private NetworkPlayer _currentTarget;
    /// <summary>
    /// Written back by every successful SetObserverCamera call. NextObserve and PrevObserve step it
    /// around ObserverCams.
    /// </summary>
    private int CurrentObserveIndex;
    private bool _isObserved;
    /// <summary>
    /// Set only in Start, so a StartObserver call made before Start skips StartObserverMode and
    /// goes straight to the player-or-random choice.
    /// </summary>
    private bool _firstInitialized;

    public AudioClip SwitchSound;

    PW_AudioSys _audioSystem;

    void Awake()
    {
        LoadSceneObjects();
    }

    void Start()
    {
        _audioSystem = Object.FindObjectOfType<PW_AudioSys>();
        _firstInitialized = true;
    }

    void LoadSceneObjects()
    {
        ObserverCams.Clear();

        // FindObjectsOfType returns only active objects, and cameras of any other ObserverType are
        // skipped by the switch below.
        var camsList = FindObjectsOfType<ObserverCamera>().ToList();
        foreach (var cam in camsList)
        {
            switch (cam.ObserverType)
            {
                case ObserverCameraType.STANDART:
                    ObserverCams.Add(cam);
                    break;

                case ObserverCameraType.ANIMATION:
                    ObserverAnimationCameraList.Add(cam);
                    break;

                case ObserverCameraType.KILLCAMERA:
                    ObserverKillCamList.Add(cam);
                    break;
            }
        }

        // первое ожидаемое состояние выключенное
        StopObserve();
    }

    public void StartObserver()
    {
        if (_firstInitialized)
        {
            switch (StartObserverMode)
            {
                case StartObserverModeEnum.Random:
                    ObserveCameraOrPlayer();
                    break;
                case StartObserverModeEnum.ByIndex:
                    SetObserverByIndex(StartObserverIndex);
                    break;
            }
            // Later calls ignore StartObserverMode and always prefer following a player.
            _firstInitialized = false;
        }
        else
        {
            ObserveCameraOrPlayer();
        }

        // восстановление громкости
        if (_audioSystem != null)
        {
            _audioSystem.ResetAudioListenerVolume();
        }
    }

    private void ObserveCameraOrPlayer()
    {
        // A player is followed only when CanStartPlayerObserve agrees; otherwise a random standard
        // camera is shown.
        bool canStartPlayerObserve = false;

        canStartPlayerObserve = CanStartPlayerObserve();
        if (canStartPlayerObserve)
        {
            NextPlayerObserver();
        }

        if (!canStartPlayerObserve)
        {
            StartRandomObserve();
        }
    }

    public void StartRandomObserve()
    {
        // Integer Random.Range excludes its upper bound, so with 4 cameras the index is 0 to 3.
        // With none it yields 0, and SetObserverCamera returns without changing anything.
        int index = UnityEngine.Random.Range(0, ObserverCams.Count);
        SetObserverCamera(index);
    }

    public void SetObserverByIndex(int index)
    {
        CurrentObserveIndex = index;
        SetObserverCamera(CurrentObserveIndex, true);
    }

    public void StartAnimObserve()
    {
        // Always the first animation camera, with the switch sound.
        SetObserverCamera(0, true, ObserverCameraType.ANIMATION);
    }

    public bool CanStartPlayerObserve()
    {
        // True only when the first kill camera exists and its CanEnableKillCamera counts at least
        // one eligible player. That camera must carry an ObserverKillCameraBehaviour.
        if (ObserverKillCamList == null || ObserverKillCamList.Count == 0) return false;

        var killCam = ObserverKillCamList.First();
        if (killCam == null) return false;

        bool isKillCameraEnabled = killCam.GetComponent<ObserverKillCameraBehaviour>().CanEnableKillCamera();
        if (!isKillCameraEnabled) return false;

        return true;
    }

    public void PlayerKillTarget(NetworkPlayer localPlayer, NetworkPlayer targetPlayer)
    {
        // Starts the kill view, which jumps to the local player's first-person view and eases
        // toward a pose facing targetPlayer.
        SetObserverCamera(0, true, ObserverCameraType.KILLCAMERATARGET, targetPlayer, localPlayer);
    }

    public void PlayerObserveZoom(NetworkPlayer player)
    {
        SetObserverCamera(0, true, ObserverCameraType.KILLCAMERATARGETZOOM, player);
    }

    public void PlayerObserve(NetworkPlayer player)
    {
        SetObserverCamera(0, true, ObserverCameraType.KILLCAMERA, player);
    }

    public void NextPlayerObserver()
    {
        if (!CanStartPlayerObserve()) return;
        // Passing no target makes SetObserverCamera advance the kill camera's round-robin to the
        // next eligible player.
        SetObserverCamera(0, true, ObserverCameraType.KILLCAMERA);
    }

    public void NextObserve()
    {
        // Wraps forward: with 3 cameras, index 2 becomes 0. With an empty list the index becomes 0
        // and nothing switches.
        CurrentObserveIndex++;
        if (CurrentObserveIndex > ObserverCams.Count - 1)
        {
            CurrentObserveIndex = 0;
        }
        SetObserverCamera(CurrentObserveIndex, true);
    }

    public void PrevObserve()
    {
        // Wraps backward, so index 0 becomes Count - 1.
        CurrentObserveIndex--;
        if (CurrentObserveIndex < 0)
        {
            CurrentObserveIndex = ObserverCams.Count - 1;
        }
        SetObserverCamera(CurrentObserveIndex, true);
    }

    public void StopObserve()
    {
        DisableAllCameras();
        _currentCamera = null;
        _isObserved = false;
    }

    private void DisableAllCameras()
    {
        foreach (var observer in ObserverCams)
        {
            observer.StopObserve();
        }

        foreach (var observer in ObserverAnimationCameraList)
        {
            observer.StopObserve();
        }

        foreach (var observer in ObserverKillCamList)
        {
            observer.StopObserve();
        }
    }

    private void SetObserverCamera(int index, bool usesound = false,
        ObserverCameraType type = ObserverCameraType.STANDART,
        NetworkPlayer targetPlayer = null, NetworkPlayer localPLayer = null)
    {
        // Chooses the list by type, then swaps the active camera. A missing list, an empty list or
        // a null entry leaves the current camera running untouched.
        var list = (List<ObserverCamera>)null;

        switch (type)
        {
            case ObserverCameraType.STANDART:
                _currentTarget = null;
                list = ObserverCams;
                break;
            case ObserverCameraType.ANIMATION:
                _currentTarget = null;
                list = ObserverAnimationCameraList;
                break;
            case ObserverCameraType.KILLCAMERA:
            case ObserverCameraType.KILLCAMERATARGET:
            case ObserverCameraType.KILLCAMERATARGETZOOM:
                // The kill modes leave _currentTarget alone here. Only KILLCAMERA sets it below,
                // and the other two kill modes keep the previous value.
                list = ObserverKillCamList;
                break;
        }

        if (list == null || list.Count == 0)
        {
            return;
        }

        ObserverCamera camera = list[index];
        if (camera == null) return;

        // All three lists are switched off first, so only one Camera and AudioListener end up
        // enabled.
        DisableAllCameras();
        camera.StartObserve();

        // behaviour type
        if (type == ObserverCameraType.KILLCAMERATARGET)
        {
            var observerBehaviour = camera.GetComponent<ObserverKillCameraBehaviour>();
            if (observerBehaviour != null)
            {
                observerBehaviour.SetPlayerKillTarget(localPLayer, targetPlayer != null ? targetPlayer.transform : null);
            }
        }

        // behaviour type
        if (type == ObserverCameraType.KILLCAMERATARGETZOOM)
        {
            var observerBehaviour = camera.GetComponent<ObserverKillCameraBehaviour>();
            if (observerBehaviour != null)
            {
                observerBehaviour.SetPlayerTarget(targetPlayer, true);
            }
        }

        // behaviour type
        if (type == ObserverCameraType.KILLCAMERA)
        {
            var observerBehaviour = camera.GetComponent<ObserverKillCameraBehaviour>();
            if (observerBehaviour != null)
            {
                if (targetPlayer != null)
                {
                    _currentTarget = targetPlayer;
                    observerBehaviour.SetPlayerTarget(targetPlayer);
                }
                else
                {
                    // With no explicit target, the kill camera picks the next eligible player. A
                    // null result means Update has no target to watch.
                    _currentTarget = observerBehaviour.NextPlayerTarget();
                }
            }
        }

        _currentCamera = camera;

        // play animation
        var animator = camera.GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger(camera.GetAnimationTriggerName());
        }

        // play sound
        if (camera.GetComponent<Camera>() != null && usesound)
        {
            // Sound plays only when the object has a Camera and the caller asked for it.
            // StartRandomObserve passes no flag, so it switches silently.
            PW_AudioSys.instance.Play(SwitchSound, camera.GetComponent<Camera>().transform, 1, 1, true);
        }

        // The kill modes always pass 0, so following a player also resets the standard-camera
        // cycle to its first entry.
        CurrentObserveIndex = index;
        _isObserved = true;
    }

    void Update()
    {
        // When the followed player turns spectator, the view moves to the next eligible player or,
        // if none remains, to a random standard camera.
        if (!_isObserved) return;

        // check if player is in spectator
        if (_currentTarget != null && _currentTarget.IsSpectator)
        {
            if (CanStartPlayerObserve())
            {
                NextPlayerObserver();
            }
            else
            {
                StartRandomObserve();
            }
        }
    }

    public ObserverCamera GetCurrentObserveCamera()
    {
        return _currentCamera;
    }
}
