/*
 * Switches the main menu between scene sides, each a root GameObject in SceneList identified by
 * its name. SetSceneSideById looks a side up by that name and assigns CurrentSceneSide. The setter
 * deactivates the other sides and activates the new one, unless that side is already current.
 */
using System;
using CaltaTix.Legion;
using UnityEngine;

[Serializable] 
public class MainMenuSceneSide
{
    public GameObject SceneRoot;

    /// <summary>
    /// Get scene id equal scene game object name
    /// </summary>
    /// <returns>scene side</returns>
    public string GetSideId()
    {
        return SceneRoot.name;
    }
}

public class MainMenuSceneSideBehaviour : MonoBehaviour {
    public System.Collections.Generic.List<MainMenuSceneSide> SceneList;

    [SerializeField]
    private MainMenuSceneSide currentSceneSide;

    public MainMenuSceneSide CurrentSceneSide
    {
        get { return this.currentSceneSide; }
        set
        {
            // Assigning the current side returns early, so repeated calls toggle nothing. This
            // also means a side set in the inspector is not reapplied when the same side is
            // assigned.
            if (this.currentSceneSide != null && value == this.currentSceneSide)
            {
                return;
            }
            this.currentSceneSide = value;
            this.OnSceneChanged(this.currentSceneSide);
        }
    }

    /// <summary>
    /// Returns the first side whose root name equals the id and throws for an unknown id.
    /// </summary>
    private MainMenuSceneSide GetSideById(string id)
    {
        foreach (MainMenuSceneSide sceneSide in this.SceneList)
        {
            if (sceneSide.GetSideId() == id)
            {
                return sceneSide;
            }
        }
        throw new System.NullReferenceException("Cand find scene side by id: " + id);
    }

    private void CloseAllScenes(string skipId)
    {
        foreach (MainMenuSceneSide sceneSide in this.SceneList)
        {
            // Any side sharing the new side's name is skipped as well, so duplicate names keep
            // their current state.
            if (sceneSide.GetSideId() == skipId)
            {
                continue;
            }

            if (sceneSide.SceneRoot.gameObject.GetActive())
            {
                sceneSide.SceneRoot.gameObject.SetActive(false);
            }
        }
    }

    private void OnSceneChanged(MainMenuSceneSide newSide)
    {
        this.CloseAllScenes(newSide.GetSideId());
        var newSideRootObject = newSide.SceneRoot.gameObject;
        newSideRootObject.SetActive(true);
    }

    public void SetSceneSideById(string id)
    {
        MainMenuSceneSide side = this.GetSideById(id);
        if (side == null)
        {
            throw new System.NullReferenceException("Scene side by id: " + id + " not found");
        }
        this.CurrentSceneSide = side;
    }
}
