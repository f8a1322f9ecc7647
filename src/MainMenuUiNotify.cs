/*
 * A notification area. ShowPopup clones a hidden template window into the template's parent,
 * tracks the clone and shows the root. Each window reports back through OnDestroyWindow, and the
 * root is hidden again once no windows remain.
 */
using System.Collections.Generic;

using UnityEngine;

public class MainMenuUiNotify : MonoBehaviour
{
    public GameObject MessageBoxRoot;
    public MainMenuUiNotifyWindow TemplateMessage;
    public AudioClip ShowSound;

    private readonly List<MainMenuUiNotifyWindow> _windows = new List<MainMenuUiNotifyWindow>();

    private void Awake()
    {
        // The template stays hidden so that only clones appear.
        TemplateMessage.gameObject.SetActive(false);
    }

    private void Start()
    {
        StatePopupMessage(false);
    }

    public void StatePopupMessage(bool state)
    {
        MessageBoxRoot.gameObject.SetActive(state);
    }

    public void ShowPopup(string message, Sprite icon = null)
    {
        StatePopupMessage(true);

        var raw = Instantiate(TemplateMessage);

        _windows.Add(raw);

        raw.SetupMessage(message, icon);
        // The clone shares the template's parent, so it joins the same layout.
        raw.transform.parent = TemplateMessage.transform.parent;
        raw.transform.localScale = Vector3.one;
        raw.gameObject.SetActive(true);

        if(ShowSound != null)
        {
            // Uses the shared PW_AudioSys.instance directly.
            PW_AudioSys.instance.Play(ShowSound, PW_AudioSys.instance.transform);
        }
    }

    public void OnDestroyWindow(MainMenuUiNotifyWindow window)
    {
        _windows.Remove(window);

        // Hides the root only after the last tracked window has gone.
        if(_windows.Count == 0)
        {
            StatePopupMessage(false);
        }
    }
}
