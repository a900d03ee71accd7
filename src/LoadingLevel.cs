/*
 * Moves between scenes, either directly or through a loading scene that shows progress. The static
 * LoadLevel stores the target scene, the async flag and a callback in static fields, then either
 * loads the target at once or opens the loading scene. A LoadingLevel instance in that scene reads
 * those fields in Update, starts the real load and drives a progress bar. When that instance is
 * destroyed, the stored callback runs once.
 */
using System;
using UnityEngine;
[Serializable]
public class LoadingLevel : MonoBehaviour
{
    [NonSerialized]
    public static string levelStart = "start";

    [NonSerialized]
    public static string levelGame = "sea";

    [NonSerialized]
    public static string levelMainMenu = "mainmenu";

    [NonSerialized]
    public static string levelLoading = "loading";

    [NonSerialized]
    public static string levelMultiplayer = "MultiStart";

    [NonSerialized]
    public static string levelShipsBook = "ShipsBook";

    [NonSerialized]
    private static bool loadAsync;

    /// <summary>
    /// Static so the values survive the switch into the loading scene, where another instance reads
    /// them.
    /// </summary>
    [NonSerialized]
    private static string levelToLoad = string.Empty;

    [NonSerialized]
    private static Boo.Lang.ICallable callbackLoaded;

    public GameObject progressGroup;

    public GameObject progressBar;

    private bool loading;

    private AsyncOperation asyncOp;

    public LoadingLevel()
    {
    }

    public static void LoadLevel(string level, bool async)
    {
        LoadLevel(level, async, default(Boo.Lang.ICallable), false);
    }

    public static void LoadLevel(string level, bool async, Boo.Lang.ICallable callback)
    {
        LoadLevel(level, async, callback, false);
    }

    public static void LoadLevel(string level, bool async, Boo.Lang.ICallable callback, bool backFromMultiplayer)
    {
        levelToLoad = level;
        loadAsync = async;
        callbackLoaded = callback;
        // The check ignores case, so "MainMenu" also shows the full-screen ad.
        if (string.Equals(levelToLoad, levelMainMenu, StringComparison.OrdinalIgnoreCase) || backFromMultiplayer)
        {
            GameAdsController.ShowFullScreen(backFromMultiplayer);
        }
        if (loadAsync)
        {
            // The real load starts in Update of the loading scene, and OnDestroy runs the
            // callback.
            Application.LoadLevel(levelLoading);
        }
        else
        {
            {
                Application.LoadLevel(levelToLoad);
                if (!(callbackLoaded == null))
                {
                    callbackLoaded.Call(new object[0]);
                    // Cleared after the call so that OnDestroy does not run it a second time.
                    callbackLoaded = null;
                }
            }
        }
    }

    public virtual void Start()
    {
        if (!loadAsync)
        {
            if ((UnityEngine.Object)progressGroup)
            {
                progressGroup.SetActive(false);
            }
        }
    }

    public virtual void Update()
    {
        if (!loading)
        {
            // Set first, so the load is started only on the first Update.
            loading = true;
            if (loadAsync)
            {
                asyncOp = Application.LoadLevelAsync(levelToLoad);
            }
            else
            {
                Application.LoadLevel(levelToLoad);
            }
        }
        if (asyncOp != null && (UnityEngine.Object)progressBar)
        {
            // Passes the load progress, from 0 to 1, to the shader property.
            progressBar.GetComponent<Renderer>().material.SetFloat("_ProgressPos", asyncOp.progress);
        }
    }

    public virtual void OnDestroy()
    {
        // Runs when the loading scene's object is destroyed as the target scene replaces it.
        if (!(callbackLoaded == null))
        {
            callbackLoaded.Call(new object[0]);
            callbackLoaded = null;
        }
    }

    public virtual void Main()
    {
    }
}
