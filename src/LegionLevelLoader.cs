/*
 * Loads a scene by name in the background and holds back its activation until an optional fade has
 * played. LoadLevel stores the name and starts the coroutine, which begins the async load with
 * activation off. With Fade on, it waits three seconds, starts a half-second fade and waits three
 * more seconds; finally it lets the scene activate.
 */
using System.Collections;
using UnityEngine;
using CaltaTix.Legion;

/// <summary>
/// Legion level loader 
/// </summary>
public class LegionLevelLoader : MonoBehaviour
{
    private const float FADETIME = 0.5f;
    private const float FADEWAITDELAY = 3f;

    [Header("Using fadein mechanics")]
    public bool Fade = true;
    
    private AsyncOperation LevelAsync;
    private string LevelName = string.Empty;

    /// <summary>
    /// Call to Level loading
    /// </summary>
    /// <param name="level">Name of level to loading</param>
    public void LoadLevel(string level)
    {
        LevelName = level;        
        StartCoroutine(LevelLoading());
    }

    /// <summary>
    /// Level loading coroutine
    /// </summary>    
    private IEnumerator LevelLoading()
    {        
        // An empty name stops here with a logged error, before any load starts.
        if (string.IsNullOrEmpty(LevelName))
        {
            Debug.LogError("No level name for loading, aborted...");
            yield break;
        }

        LevelAsync = Application.LoadLevelAsync(LevelName);
        LevelAsync.allowSceneActivation = false;
        yield return !LevelAsync.isDone;
       
       if (Fade)
       {
           yield return new WaitForSeconds(FADEWAITDELAY);                     
           ScreenFade.FadeIn(FADETIME);
           yield return new WaitForSeconds(FADEWAITDELAY);
       }

        ActivateScene();
    }

    /// <summary>
    /// Allowing activate scene
    /// </summary>
    public void ActivateScene()
    {
        // LevelAsync is set only by LevelLoading, so this must not run before a load has started.
        LevelAsync.allowSceneActivation = true;
    }
}
