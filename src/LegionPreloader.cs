/*
 * Gates app start on the external-storage write permission, then loads the expansion file and the
 * main menu. Start calls CheckPermission. If the permission is missing, a native dialog is shown,
 * and its answer either requests the permission, opens the app's settings page or quits. Both the
 * request callback and the return from settings call Start again, so the check repeats until the
 * permission is granted. Once granted, Loading waits, then FetchExtensionAndProceed locates or
 * fetches the main OBB, loads it through WWW and switches to the MainMenu level, offering a retry
 * dialog on error. A click counter decides whether the console object survives this loader.
 */
using I2.Loc;
using CaltaTix.Legion;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LegionPreloader : MonoBehaviour
{
    #region fields
    [SerializeField]
    private GameObject _consoleObject;

    private AndroidMessage _msgStorage;
    /// <summary>
    /// Counts down once per DevelopmentClick from 10; OnDestroy keeps the console only once this
    /// reaches zero or below.
    /// </summary>
    private int _clicksToConsole = 10;
    /// <summary>
    /// Non-null once loading has begun; OnApplicationPause checks it so the permission flow is not
    /// restarted after that.
    /// </summary>
    private Coroutine _coroutine;
    /// <summary>
    /// Set when the user is sent to the system settings page, so that resuming the app re-runs the
    /// permission check once.
    /// </summary>
    private bool _isPageSettingsOpen;
    /// <summary>
    /// Set after a request ends without the write permission; it switches CheckPermission from the
    /// first explanation dialog to the error dialogs.
    /// </summary>
    private bool _isPermissionDeny;
    #endregion

    private void Awake()
    {
        AN_ImmersiveModeProxy.enableImmersiveMode();
    }

    private void Start()
    {
        if (!CheckPermission())
        {
            return;
        }
        StartLoadingApp();
    }

    private bool CheckPermission()
    {
        if (!PermissionsManager.IsPermissionGranted(AN_ManifestPermission.WRITE_EXTERNAL_STORAGE))
        {
            if (!_isPermissionDeny)
            {
                // First-time path: a one-button explanation whose answer triggers the system
                // permission request.
                _msgStorage = AndroidMessage.Create(ScriptLocalization.Get("PermissionRequired"),
                           ScriptLocalization.Get("PermissionReadWriteStorage"),
                           ScriptLocalization.Get("Resume"));
                _msgStorage.ActionComplete += OnPermissionStorageAnswerFirst;
            }
            else
            {
                // When the rationale flag is reported, the dialog offers Retry, which re-requests;
                // otherwise it offers the settings page.
                if (IsRationale())
                {
                    _msgStorage = AndroidMessage.Create(ScriptLocalization.Get("PermissionError"),
                                        ScriptLocalization.Get("PermissionReadWriteRetry"),
                                        ScriptLocalization.Get("Retry"), ScriptLocalization.Get("Close"));
                }
                else
                {
                    _msgStorage = AndroidMessage.Create(ScriptLocalization.Get("PermissionError"),
                                       ScriptLocalization.Get("PermissionReadWriteStorageSettings"),
                                       ScriptLocalization.Get("Settings"), ScriptLocalization.Get("Close"));
                }
                _msgStorage.ActionComplete += OnPermissionStorageAnswer;
            }
            // Returning false leaves Start idle; the dialog handlers call Start again later.
            return false;
        }
        else
        {
            return true;
        }
    }

    private bool IsRationale()
    {
        return PermissionsManager.IsRequestPermissionRationale(AN_ManifestPermission.WRITE_EXTERNAL_STORAGE);
    }

    private void OnPermissionStorageAnswerFirst(AndroidDialogResult androidDialogResult)
    {
        // Each handler detaches itself first so that it runs once per dialog.
        _msgStorage.ActionComplete -= OnPermissionStorageAnswerFirst;
        // Subscribed before the request so the completion callback, which re-enters Start, is not
        // missed.
        PermissionsManager.ActionPermissionsRequestCompleted += OnActionPermissionsRequestCompleted;
        PermissionsManager.Instance.RequestPermissions(new AN_ManifestPermission[] { AN_ManifestPermission.READ_EXTERNAL_STORAGE, AN_ManifestPermission.WRITE_EXTERNAL_STORAGE });
    }

    private void OnPermissionStorageAnswer(AndroidDialogResult androidDialogResult)
    {
        _msgStorage.ActionComplete -= OnPermissionStorageAnswer;
        if (IsRationale())
        {
            if (androidDialogResult == AndroidDialogResult.YES)
            {
                PermissionsManager.ActionPermissionsRequestCompleted += OnActionPermissionsRequestCompleted;
                PermissionsManager.Instance.RequestPermissions(new AN_ManifestPermission[] { AN_ManifestPermission.READ_EXTERNAL_STORAGE, AN_ManifestPermission.WRITE_EXTERNAL_STORAGE });
            }
            else
            {
                Application.Quit();
            }
        }
        else
        {
            if (androidDialogResult == AndroidDialogResult.YES)
            {
                _isPageSettingsOpen = true;
                AndroidNativeUtility.OpenSettingsPage("android.settings.APPLICATION_DETAILS_SETTINGS");
            }
            else
            {
                Application.Quit();
            }
        }
    }

    private void OnActionPermissionsRequestCompleted(AN_GrantPermissionsResult anGrantPermissionsResult)
    {
        // A failed request or a denied write permission marks the denial. Start runs again in
        // either case and then either proceeds or shows an error dialog.
        if (anGrantPermissionsResult.IsFailed || anGrantPermissionsResult.RequestedPermissionsState[AN_ManifestPermission.WRITE_EXTERNAL_STORAGE] == AN_PermissionState.PERMISSION_DENIED)
        {
            _isPermissionDeny = true;
        }
        PermissionsManager.ActionPermissionsRequestCompleted -= OnActionPermissionsRequestCompleted;
        Start();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Resuming (pauseStatus false) after the settings page, while loading has not started,
        // re-checks the permission; the flag is then cleared so later resumes do nothing.
        if (!pauseStatus && _coroutine == null && _isPageSettingsOpen)
        {
            Start();
            _isPageSettingsOpen = false;
        }
    }

    private void StartLoadingApp()
    {
        _coroutine = StartCoroutine(Loading());
    }

    private IEnumerator Loading()
    {
        // Fixed five-second delay before leaving the boot screen.
        yield return new WaitForSeconds(5.0f);
        LegionBehaviour.DropReference();
        // The screen stays awake for the rest of the session.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        StartCoroutine(FetchExtensionAndProceed("MainMenu"));
    }

    protected IEnumerator FetchExtensionAndProceed(string levelName)
    {
        string storagePath = GooglePlayDownloader.GetExpansionFilePath();

        // A null storage path ends the coroutine without loading, so the app stays on this screen.
        if (storagePath == null)
        {
            yield break;
        }

        string mainPath = GooglePlayDownloader.GetMainOBBPath(storagePath);

        // If the main OBB is absent, a fetch is started and the path is polled every half second
        // until it exists, with no time limit.
        if (mainPath == null)
        {
            GooglePlayDownloader.FetchOBB();
            do
            {
                yield return new WaitForSeconds(0.5f);
                mainPath = GooglePlayDownloader.GetMainOBBPath(storagePath);
            }
            while (mainPath == null);
        }
        string uri = "file://" + mainPath;

        // Opens the local OBB through Unity's WWW cache as version 0.
        WWW www = WWW.LoadFromCacheOrDownload(uri, 0);

        ShowProgress(www, uri);

        yield return www;

        if (www.error != null)
        {
            Debug.LogError(www.error);
            // Retry restarts this whole coroutine, including the path lookup; Close quits the
            // application.
            AndroidMessage errorMsg = AndroidMessage.Create(string.Empty, www.error,
                                ScriptLocalization.Get("Retry"), ScriptLocalization.Get("Close"));
            errorMsg.ActionComplete += result =>
            {
                if (result == AndroidDialogResult.YES)
                {
                    StartCoroutine(FetchExtensionAndProceed(levelName));
                }
                else
                {
                    Application.Quit();
                }
            };
        }
        else
        {
            Application.LoadLevel(levelName);
        }
    }

    private IEnumerator ShowProgress(WWW www, string uri)
    {
        while (!www.isDone && www.error != null)
        {
            yield return null;
        }
    }

    private void OnDestroy()
    {
        // The console object goes with the loader unless DevelopmentClick ran at least 10 times;
        // for example, after 9 clicks the counter is 1 and the console is destroyed.
        if (_clicksToConsole > 0 && _consoleObject != null)
        {
            Destroy(_consoleObject);
        }
    }

    public void DevelopmentClick()
    {
        // Pre-decrement: clicks 3 to 9 bring the counter from 7 down to 1 and show a toast with
        // the remaining count; the 10th click reaches 0 and shows nothing.
        if (--_clicksToConsole <= (10 - 3) && _clicksToConsole > 0)
        {
            SA_Singleton<AndroidNotificationManager>.Instance.ShowToastNotification("Нажать ещё " + _clicksToConsole + " раз, чтобы включить режим отладки.");
        }
    }
}
