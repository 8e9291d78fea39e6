/*
 * Runs the startup splash screen: it sizes the camera, starts the analytics, ad and purchase SDKs,
 * preloads assets and then loads the game scene. Awake and Start begin two parallel jobs, the
 * WarmUpPlatformPool coroutine and a BackgroundObjectLoader. The IUpdateable Update loads
 * SceneToLoad only after the warmup flag is set and the loader has cleared itself in
 * loader_Completed. Until SplashTexTime runs out, OnGUI draws the splash texture; after that, a
 * new localized text appears every five seconds. UpdateManager is muted in Awake and unmuted in
 * OnLevelWasLoaded, which also tears down the preloaded frog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Chartboost;

public class SplashScript : MonoBehaviour, IUpdateable {
    #region IUpdateable implementation
    bool IUpdateable.RegisteredForUpdate { get; set; }
    void IUpdateable.Update (float currentTime, float dTime)
    {
        // SplashTexTime doubles as the splash countdown that OnGUI reads; the texts and the scene
        // load only start after it drops below zero.
        SplashTexTime -= dTime;
        
        if (SplashTexTime < 0)
        {
            FunnyTextTime -= dTime;
            if (FunnyTextTime <= 0) SetNextFunnyText();
            
            if (warmupFinished)
            {
                // loader becomes null in loader_Completed, and loading prevents a second LoadLevel
                // call on later frames.
                if (loader == null && !loading)
                {
                    Froggy.ResetCaches();
                    ThemeStore.Shared.DisableCaches = false;
                    Application.LoadLevel(SceneToLoad);
                    if (froggy.SkeletonImpl != null) froggy.SkeletonImpl.StopAnimation();
                    loading = true;
                }
            }   
        }
    }
    #endregion
    
    public PlatformBase[] Platforms;
    public Object[] Prefabs;
    public SpriteText FunnyText;
    public string SceneToLoad = "ingame";
    public StreamedMusicPlayer MusicPlayerPrefab;
    public Texture2D SplashTex;
    public float SplashTexTime;
    
    private const float FunnyTextReadTime = 5f;
    private int prefabIdx;
    private BackgroundObjectLoader loader;
    private FJObjectImpl froggy;
    private List<string> FunnyTexts;
    private float FunnyTextTime = 0;
    private bool loading;
    private const int WarmupCount = 1;
    private bool warmupFinished;
    /// <summary>
    /// Static, so it survives scene reloads: the SDK inits and the StartCount bump run only on the
    /// first splash of a process.
    /// </summary>
    private static bool firstStart = true;

    void Awake() 
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        UpdateManager.Mute(true);

        // The ortho size is half the screen height, scaled to a reference width of 640 to 768
        // units chosen by aspect. Example: 1080x1920 gives ratio 0.5625, blend 0, width 640 and
        // size 960 / (1080 / 640) ≈ 569; 1536x2048 gives ratio 0.75, blend 1, width 768 and size
        // 512.
        float orthoSize = Screen.height / 2f;
        float aspectBlend = Mathf.InverseLerp(9f / 16, 0.75f, Mathf.Min(Screen.width, Screen.height)
                                     / Mathf.Max(Screen.width, (float)Screen.height));
        float startingSize = Mathf.Lerp(640, 768, aspectBlend);
        orthoSize /= Screen.width / startingSize;
        camera.orthographicSize = orthoSize;

        if (firstStart)
        {
            Gamelogic.StartCount ++;
            firstStart = false;
            StartCoroutine(Init3rdParty(() => 
                                        {
                InAppPurchase.Init();
            }));
            
            StartCoroutine(Init3rdParty(() =>
                                        {
                FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", false, false);
            }));
        }
        else
            Froggy.ResetCaches();

        // With caches disabled, both FUN_ and TIP_ keys are shown; otherwise only FUN_ keys are.
        FunnyTexts = new List<string>(ThemeStore.Shared.FunnyTexts.FindAll(tex => ThemeStore.Shared.DisableCaches ? 
                                                                           (tex.StartsWith("FUN_") || tex.StartsWith("TIP_")) : (tex.StartsWith("FUN_")) ) );
        if (!Froggy.LoadCalled)
            Froggy.Load();
        StartCoroutine(WarmUpPlatformPool());
        
        StartCoroutine(Init3rdParty(() => 
                                    {
            Chartboost.CBBinding.init("YOUR_CHARTBOOST_APP_ID","YOUR_CHARTBOOST_APP_SIGNATURE");
        }));
        
        UpdateManager.StartNewCoroutine(() => 
                                        {
            Chartboost.CBBinding.cacheMoreApps();
            Chartboost.CBBinding.cacheInterstitial(PublisherInfo.chartboostMainMenu);
            Chartboost.CBBinding.cacheInterstitial(PublisherInfo.chartboostEndlessResults);
            Chartboost.CBBinding.cacheInterstitial(PublisherInfo.chartboostStarmap);
            Chartboost.CBBinding.cacheInterstitial(PublisherInfo.chartboostSagaResults);
        }, 2.0f);
        
        UpdateManager.StartNewCoroutine(()=>
                                        {
            // The handler is attached before init and the app-open request so that its success
            // callback is caught.
            UpsightManager.openRequestSucceededEvent += Gamelogic.OnSuccessPlayHavenOpenRequest;
            Upsight.init("YOUR_UPSIGHT_TOKEN", "YOUR_UPSIGHT_SECRET", null);
            Upsight.requestAppOpen();
        }, 0);
    }
    
    #region Init functions
    /// <summary>
    /// StartCoroutine runs the action right away, up to the yield, so each SDK init happens during
    /// Awake itself; the coroutine then finishes after one frame.
    /// </summary>
    private IEnumerator Init3rdParty(System.Action action)
    {
        if (action != null) action();
        yield return null;
    }
    #endregion
    
    void Start()
    {
        // The loader is built with the theme's frog object and two entries of its platform
        // mapping, then extended with the preload ids.
        loader = new BackgroundObjectLoader(Froggy.CurrentTheme.FroggyObjectId, 
                                            Froggy.CurrentTheme.PlatformObjectMapping[11], Froggy.CurrentTheme.PlatformObjectMapping[0]);
        if (Froggy.CurrentTheme.PreloadObjectIds != null)
        {
            loader.Add(Froggy.CurrentTheme.PreloadObjectIds);
        }
        
        // Fixed ids are added here, and 1758 is the one loader_ObjectLoaded treats as clothing.
        // The first object of the first animation is added only when every level of AnimDefs
        // exists and is non-empty.
        loader.Add(new int[]{1231, 1758, 829});
        // load first anim
        if (Froggy.CurrentTheme.AnimDefs != null && Froggy.CurrentTheme.AnimDefs.Length > 0 &&
           Froggy.CurrentTheme.AnimDefs[0] != null && Froggy.CurrentTheme.AnimDefs[0].Length > 0 &&
           Froggy.CurrentTheme.AnimDefs[0][0] != null && Froggy.CurrentTheme.AnimDefs[0][0].ObjectIds != null &&
           Froggy.CurrentTheme.AnimDefs[0][0].ObjectIds.Length > 0)
           loader.Add(new int[]{Froggy.CurrentTheme.AnimDefs[0][0].ObjectIds[0]});

        loader.ObjectLoaded += loader_ObjectLoaded;
        loader.Completed += loader_Completed;
        
        VMCustomSoundProvider.Init();
        SetNextFunnyText();
        UpdateManager.Register(this);

        if (Gamelogic.StartCount == 1)
        {
            FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.FirstStart);
            System.DateTime firstStart = Gamelogic.GetFirstStartTime();
        }
            
        // NextDay fires when no start was stored yet, or when the stored time parses and lies in
        // an earlier year or an earlier day of the year. A start late in one year followed by one
        // early in the next fires through the year check. An unparsable stored value fires nothing
        // and is overwritten below.
        System.DateTime lastDateTime = System.DateTime.Now;
        string lastStartTime = SecurePlayerPrefs.GetString("LastStartTime", string.Empty);
        if (lastStartTime != string.Empty)
        {
            if (System.DateTime.TryParse(lastStartTime, out lastDateTime))
            {
                if (lastDateTime.Year < System.DateTime.Now.Year || lastDateTime.DayOfYear < System.DateTime.Now.DayOfYear)
                {
                    FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.NextDay);
                }
            }
        }
        else 
            FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.NextDay);

        // Saved on every start, so the next launch compares against this one.
        SecurePlayerPrefs.SetString("LastStartTime", System.DateTime.Now.ToString());
    }
    
    void OnLevelWasLoaded(int level)
    {
        // Undoes Awake's mute and Start's registration once the target scene is in, and destroys
        // the hidden preloaded frog.
        UpdateManager.Unregister(this);
        if (froggy != null)
        {
            froggy.Destroy(true);
            froggy = null;
        }

        UpdateManager.Mute(false);
    }
    
    void OnGUI()
    {
        if (SplashTexTime >= 0)
        { 
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), SplashTex, ScaleMode.ScaleAndCrop, false);
        }
    }
    
    /// <summary>
    /// Clearing loader is the signal Update waits for before loading the next scene.
    /// </summary>
    void loader_Completed ()
    {
        loader.Completed -= loader_Completed;
        loader.ObjectLoaded -= loader_ObjectLoaded;
        loader = null;
    }
    
    bool loader_ObjectLoaded (FJObjectImpl obj)
    {
        // The frog is parked far off-screen in state toltes and kept for the cloth step; this
        // handler returns false for the frog and true for every other object.
        if (obj.LinkedObject.Id == Froggy.CurrentTheme.FroggyObjectId)
        {
            froggy = obj;
            froggy.SkeletonImpl.Root.Trans.localPosition = new Vector3(5000, 10000, 100);
            obj.SetState("toltes");
            return false;
        }
        else if (obj.LinkedObjectId == 1758) // Cloths
        {
            // FroggyObj points at the preloaded frog only for the WearCloths call, then it is
            // cleared and the cloths are reset to default.
            Froggy.FroggyObj = froggy;
            FroggyItems.WearCloths();
            Froggy.FroggyObj = null;
            FroggyItems.SetClothsToDefault();
        }
        
        return true;
    }

    void SetNextFunnyText()
    {
        // A missing text object unregisters this updater, which also ends the Update check that
        // loads the next scene.
        if (!FunnyText)
        {
            UpdateManager.Unregister(this);
            return;
        }
        
        FunnyText.Text = GetFunnyText();
        FunnyTextTime = FunnyTextReadTime;
    }
    
    string GetFunnyText()
    {   
        // Texts are drawn at random without repeats. The pool refills with the same filter once it
        // empties, and an empty string comes back when no key matches.
        if (FunnyTexts.Count == 0)
            FunnyTexts = new List<string>(ThemeStore.Shared.FunnyTexts.FindAll(tex => ThemeStore.Shared.DisableCaches ?
                                                                           (tex.StartsWith("FUN_") || tex.StartsWith("TIP_")) : (tex.StartsWith("FUN_")) ) );
        
        if (FunnyTexts.Count == 0) return string.Empty;
        
        int idx = UnityEngine.Random.Range(0, FunnyTexts.Count);
        string ret = FunnyTexts[idx];
        FunnyTexts.RemoveAt(idx);
        return ret.Localize();
    }
    
    // instantiate a lot of platforms at hide and destroy them. 
    // anyway many assets and objects will be instantiated, so we preload
    // a lot of stuff at startup
    IEnumerator WarmUpPlatformPool()
    {
        // Controller types 7 down to 0 each get WarmupCount pooled platforms, placed at x =
        // -10000, kept for one frame and then destroyed; warmupFinished is set only after all
        // eight.
        for (int i = 7; i >= 0; i --)
        {
            PlatformBase prefab = GetPlatformPrefab((PlatformControllers)(byte)i);
            List<PlatformBase> tmp = new List<PlatformBase>(WarmupCount);
            Vector3 pos = Vector3.left * 10000;
            for (int cv = 0; cv < WarmupCount; cv ++)
            {
                PlatformBase pf = PlatformPool.Pop(prefab);
                pf.Trans.position = pos;
                tmp.Add(pf);
            }
            
            yield return 0;
            
            for (int cv = 0; cv < WarmupCount; cv ++)
                tmp[cv].DestroyPlatform(true);
        }
        
        warmupFinished = true;
    }
    
    PlatformBase GetPlatformPrefab(PlatformControllers platformType)
    {
        // Falls back to the first prefab when no controller type matches, so Platforms must not be
        // empty.
        PlatformBase ret = Platforms[0];
        
        for (int i = 0; i < Platforms.Length; i ++)
        {
            if (Platforms[i].ControllerType == platformType)
            {
                ret = Platforms[i];
                break;
            }
        }
        
        return ret;
    }
}
