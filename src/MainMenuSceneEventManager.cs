/*
 * Shows a scene for the server's current game event. All event roots start hidden, then a
 * coroutine waits frame by frame until the server config is loaded and activates the entry whose
 * event type matches. A None event leaves every root hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using CaltaTix.Legion;


[System.Serializable]
public class MainMenuEventScene
{
    public GameObject _sceneRoot;
    public GameEvent _eventType;

    public void StateEvent(bool state)
    {
        _sceneRoot.gameObject.SetActiveFast(state);
    }
}

public class MainMenuSceneEventManager : LegionBehaviour
{
    public List<MainMenuEventScene> _scenesList;

	void Start () 
	{
        DisableEvents();
        StartCoroutine(CheckEvents());
	}

    IEnumerator CheckEvents()
    {
        // Yields one frame per check until the core model, the game config and the server section
        // all exist.
        while(CoreModel == null || CoreModel.GameConfig == null || CoreModel.GameConfig.Server == null)
        {
            yield return null;
        }

        GameEvent currentEvent = CoreModel.GameConfig.Server.Event;
        if(currentEvent == GameEvent.None)
        {
            yield break;
        }

        ShowEvent(currentEvent);
    }

    void DisableEvents()
    {
        foreach (MainMenuEventScene ev in _scenesList)
        {
            ev.StateEvent(false);
        }
    }

    /// <summary>
    /// Hides everything first, then activates only the first matching entry, so at most one event
    /// root ends up active. No match leaves all of them hidden.
    /// </summary>
    public void ShowEvent(GameEvent _eventType)
    {
        DisableEvents();
        foreach (MainMenuEventScene ev in _scenesList)
        {
            if (ev._eventType != _eventType)
            {
                continue;
            }

            ev.StateEvent(true);
            break;
        }
    }
}
