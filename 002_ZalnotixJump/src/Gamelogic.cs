// Gamelogic: the round controller on the in-game camera (start platform, climbing, platforms from the level segments, death, results, career maps).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the in-game camera's object next to its BackgroundManager. World units are screen
/// pixels: the view is 640..768 units wide, a normal jump rises JumpHeight units.
/// Segments are read from Resources "Segments/&lt;ePatternGroup name&gt;/&lt;n&gt;" with n = 0, 1, ...
/// A segment's platforms are stacked from its lowest one; the next segment starts SegmentGap
/// above its highest one.
/// </summary>
public class Gamelogic : MonoBehaviour
{
    public static Gamelogic Instance { get; private set; }
    public static BackgroundManager backgroundManager;

    // Starts of the game on this device, kept across runs: 1 on the very first start.
    public static int StartCount
    {
        get { return PlayerPrefs.GetInt("StartCount", 0); }
        set { PlayerPrefs.SetInt("StartCount", value); }
    }
    public static bool debugItems;
    public static bool IsInWormhole;
    public static bool toWormhole;
    public static float JumpHeight = 300f;
    public static int CurrentMap;
    public static int CurrentCareerMapNo { get { return CurrentMap; } }
    public static readonly string[] MenuDanceStates = { "menu", "toltes", "oltoztetes_idle", "oltoztetes_ujruha", "challenge", "gui", "menu" };

    const float Gravity = 2500f;
    const float MaxSideSpeed = 600f;
    const float StartPlatformY = 200f;
    const float SegmentGap = 150f;
    const float LookAhead = 600f;
    const float CullMargin = 300f;
    const float SaveMeTime = 3f;
    const int SaveMeBasePrice = 1;
    const float TimeTrialSeconds = 60f;
    const int WormholeSegments = 3;

    /// <summary>
    /// Platform prefabs, one per PlatformControllers value (the scene sets them).
    /// </summary>
    public PlatformBase[] Platforms;

    public Camera IngameCamera { get; private set; }
    public PlatformBase StartPlatform { get; private set; }
    public eGameState GameState { get; private set; }
    public ChallangeModes track { get; private set; }
    public float FroggyMaxHeight { get; private set; }
    public float HeightOffset { get; private set; }
    public float HalfTrackWidth { get; private set; }
    public GoalData CurrentMapGoals { get; private set; }
    public int totalTime { get { return (int)roundTime; } }
    public string collectedCoinCount { get { return CollectedCoins.ToString(); } }
    public float orthographicSize { get { return IngameCamera.orthographicSize; } }
    public float orthographicGUISize { get { return GuiManagerExtra.ortoCam != null ? GuiManagerExtra.ortoCam.orthographicSize : GuiManagerExtra.DEFAULT_ORTO_SIZE; } }

    static readonly Dictionary<ePatternGroup, List<Pattern>> segments = new Dictionary<ePatternGroup, List<Pattern>>();
    static bool ingamePurchaseDone;

    readonly List<PlatformBase> spawned = new List<PlatformBase>();
    readonly List<Pattern> course = new List<Pattern>();
    readonly List<Consumable> helpersUsed = new List<Consumable>();
    readonly int[] goalCounts = new int[(int)eGoals.Max];
    int courseIdx;
    float courseHeight;
    float courseTopY;
    bool courseDone;
    float nextSegmentY;
    float lastMaxY;
    int wormholeSegmentsLeft;
    float wormholeTopY;
    bool wasInWormhole;

    float roundTime;
    int score;
    int coinsOnMap;
    int coinsAtStart, gemsAtStart, ticketsAtStart, gemsSpent;
    float gemRushAtStart;
    int saveMePrice;
    bool dying;
    float dieTime;
    bool autoRocket;

    int CollectedCoins { get { return Froggy.Coins - coinsAtStart; } }

    void Awake()
    {
        Instance = this;
        IngameCamera = camera;
        backgroundManager = GetComponent<BackgroundManager>();
        Physics.gravity = Vector3.down * Gravity;

        // The view is 640 units wide on a 2:3 screen, up to 768 on a 3:4 one.
        float ratio = Mathf.InverseLerp(9f / 16, 0.75f, Mathf.Min(Screen.width, Screen.height) / (float)Mathf.Max(Screen.width, Screen.height));
        HalfTrackWidth = Mathf.Lerp(640, 768, ratio) * 0.5f;
        IngameCamera.orthographicSize = HalfTrackWidth / IngameCamera.aspect;

        // A saved career mode has no map to go with it after a start.
        if (Froggy.CurrentTheme.CurrentMode == ChallangeModes.Career && CurrentMap == 0)
            Froggy.CurrentTheme.CurrentMode = ChallangeModes.Endless;
        track = Froggy.CurrentTheme.CurrentMode;

        HeightOffset = -StartPlatformY;

        Froggy.Setup();
        WordGame.PickNewWord();
        ResetRound();
    }

    void Start()
    {
        MenuManager.Instance.MenuMask = Screens.MainMenu;
    }

    // Leaving the app keeps what changed since the last save (shop, tutorial and weekly rewards).
    void OnApplicationQuit()
    {
        Froggy.Save();
    }

    PlatformBase GetPlatformPrefab(PlatformControllers type)
    {
        for (int i = 0; i < Platforms.Length; i++)
        {
            if (Platforms[i].ControllerType == type)
                return Platforms[i];
        }
        return Platforms[0];
    }

    #region Static helpers

    public static DateTime GetFirstStartTime()
    {
        if (!SecurePlayerPrefs.HasKey("FirstStartTime"))
            SecurePlayerPrefs.SetString("FirstStartTime", DateTime.UtcNow.ToString("o"));

        return DateTime.Parse(SecurePlayerPrefs.GetString("FirstStartTime"), null, System.Globalization.DateTimeStyles.RoundtripKind);
    }

    /// <summary>
    /// A purchase during the save-me offer gives the player the whole offer time again.
    /// </summary>
    public static void SetIngamePurchaseDone()
    {
        ingamePurchaseDone = true;
    }

    public static void OnSuccessPlayHavenOpenRequest(Dictionary<string, object> data)
    {
        PublisherInfo.PlayHavenOpened = true;
    }

    #endregion

    #region Round start and restart

    public void StartFroggy(bool headStart)
    {
        if (GameState == eGameState.Ingame)
            return;

        // The top bar goes back to the main menu first: the screen it was lent to (the star map) may be on its way out.
        MenuManager.RunAction<MainMenu>(Screens.MainMenu, m => m.ResetTopBar());

        // A map started from the star map the end screen went back to: the character and the background of the ended round are reset first.
        if (GameState == eGameState.End)
        {
            Froggy.Reset();
            backgroundManager.Reset();
        }
        ResetRound();
        track = Froggy.CurrentTheme.CurrentMode;
        CurrentMapGoals = track == ChallangeModes.Career || track == ChallangeModes.Challange2 ? GetMapGoals(CurrentMap) : null;
        BuildCourse();

        coinsAtStart = Froggy.Coins;
        gemsAtStart = Froggy.Gems;
        ticketsAtStart = Froggy.ChallangeTickets;
        gemRushAtStart = ItemSpawnManager.GemRushBarValue;

        MenuManager.Instance.MenuMask = Screens.IngameHUD;
        GameState = eGameState.Ingame;

        IngameHud hud = MenuManager.GetMenu<IngameHud>(Screens.IngameHUD);
        hud.OnPause = OnPause;
        hud.SetToMode();
        hud.SetConsumableCount(Mathf.Min((int)FroggyItems.GetValue(Items.Features.RocketSlot), hud.aPS_RocketLocks.Length),
                               Mathf.Min((int)FroggyItems.GetValue(Items.Features.ShieldSlot), hud.aPS_ShieldLocks.Length));
        hud.SetRockets(Froggy.RocketCount, false);
        hud.SetShields(Froggy.ShieldCount);
        hud.SetCoinsAtStart(Froggy.Coins);
        hud.SetScore(0);
        recordFriend = null;
        UpdateFriendRecord(hud);
        GuiManagerExtra.OnBackPressed = OnPause;

        ItemSpawnManager.StartSession();
        UpdateManager.SetScreenSleepTimeout(-1);
        LayPlatforms();

        Froggy.SetDefaultState();
        Froggy.IsKinematic = false;
        Froggy.UseGravity = true;
        Froggy.Jump(JumpModes.Start);
        if (headStart)
            Froggy.SaveMeRocket();

        // Helpers switched on in the shop are used up by an endless round: a head start rides a
        // rocket up to the theme's low height (hyper: its mid height), the auto rocket is a rocket
        // that fires by itself once the character falls, the others count their features.
        if (track == ChallangeModes.Endless)
        {
            float headStartTo = 0;
            if (UseHelper(ConsumableMapping.HeadStart))
                headStartTo = Froggy.CurrentTheme.HeightLow;
            if (UseHelper(ConsumableMapping.HyperHeadStart))
                headStartTo = Froggy.CurrentTheme.HeightMid;
            if (headStartTo > 0)
                Froggy.SaveMeRocket(new Vector3(0, headStartTo - HeightOffset, 0));
            autoRocket = UseHelper(ConsumableMapping.AutoRocket) && Froggy.AddRocket();
            UseHelper(ConsumableMapping.DoubleCoins);
            UseHelper(ConsumableMapping.RubyHighScores);
        }
    }

    /// <summary>
    /// A switched-on helper is used up: one fewer owned, switched off, its features counted until
    /// the round ends.
    /// </summary>
    bool UseHelper(ConsumableMapping helper)
    {
        int id = (int)helper;
        if (!FroggyItems.IsActive(id))
            return false;

        FroggyItems.AddConsumable(id, -1);
        FroggyItems.Deactivate(id);
        MissionSystem.IncrementProgress(MissionTypes.ConsumeItem, id, 1);
        helpersUsed.Add(ItemStore.Consumables[id]);
        FroggyItems.SetRoundFeatures(ItemStore.Consumables[id], true);
        return true;
    }

    void EndHelpers()
    {
        foreach (Consumable helper in helpersUsed)
            FroggyItems.SetRoundFeatures(helper, false);
        helpersUsed.Clear();
        autoRocket = false;
    }

    /// <summary>
    /// Takes the challenge ticket with the top bar's animation, then starts the round.
    /// </summary>
    public IEnumerator StartFroggyDelayd(int seconds)
    {
        MenuManager.RunAction<MainMenu>(Screens.MainMenu, m => m.ResetTopBar());
        if (TopBar.Instance != null)
        {
            TopBar.Instance.OnDecTicketFinished = null;
            TopBar.Instance.gameObject.SetActive(true);
            TopBar.Instance.animIn(true);
        }

        yield return new WaitForSeconds(seconds);

        if (TopBar.Instance != null)
            TopBar.Instance.gameObject.SetActive(false);
        StartFroggy(false);
    }

    public void Restart()
    {
        Restart(0f);
    }

    public void Restart(int delay)
    {
        Restart((float)delay);
    }

    public void Restart(float delay)
    {
        if (delay > 0)
            StartCoroutine(RestartDelayed(delay));
        else
            DoRestart();
    }

    IEnumerator RestartDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        DoRestart();
    }

    /// <summary>
    /// Back to the menu at the start platform: platforms and powerups cleared, the main menu
    /// shown unless the caller already shows it.
    /// </summary>
    void DoRestart()
    {
        Time.timeScale = 1;
        ItemSpawnManager.EndSession();
        ClearPlatforms();
        Froggy.Reset();
        track = Froggy.CurrentTheme.CurrentMode;
        if (track == ChallangeModes.Endless || track == ChallangeModes.Challange1)
            CurrentMap = 0;
        ResetRound();
        backgroundManager.Reset();

        if ((MenuManager.Instance.MenuMask & Screens.MainMenu) == Screens.Empty)
            MenuManager.Instance.MenuMask = Screens.MainMenu;
        MenuManager.RunAction<MainMenu>(Screens.MainMenu, m => m.DoStartStuff());

        MissionSystem.ReportProgresses();
    }

    void ResetRound()
    {
        GameState = eGameState.Start;
        IsInWormhole = toWormhole = wasInWormhole = false;
        dying = false;
        dieTime = 0;
        FroggyMaxHeight = 0;
        roundTime = 0;
        score = 0;
        coinsOnMap = 0;
        gemsSpent = 0;
        saveMePrice = SaveMeBasePrice;
        wormholeSegmentsLeft = 0;
        Array.Clear(goalCounts, 0, goalCounts.Length);
        EndHelpers();

        // The start platform goes back to the pool once it leaves the view.
        if (!StartPlatform || StartPlatform.Recicled)
        {
            StartPlatform = PlatformPool.Pop(GetPlatformPrefab(PlatformControllers.Start));
            StartPlatform.Trans.parent = null;
            StartPlatform.Trans.position = new Vector3(0, StartPlatformY, 0);
        }

        Froggy.IsKinematic = true;
        Froggy.UseGravity = false;
        Froggy.Velocity = Vector3.zero;
        Froggy.Position = StartPlatform.Trans.position;
        Froggy.SetState(MenuDanceStates[0]);
        lastMaxY = StartPlatform.Trans.position.y;
        nextSegmentY = lastMaxY + SegmentGap;

        IngameCamera.transform.position = new Vector3(0, IngameCamera.orthographicSize, -1000);
    }

    #endregion

    #region Friend records

    IFriend recordFriend;
    int recordScore;

    /// <summary>
    /// In endless rounds the friend whose best score on this theme is the next one above the
    /// player's shows a marker at that height; once it is passed, the next friend takes its place.
    /// </summary>
    void UpdateFriendRecord(IngameHud hud)
    {
        if (recordFriend == null || score > recordScore)
        {
            recordFriend = null;
            if (track == ChallangeModes.Endless && Froggy.Friends.Friends != null)
                foreach (IFriend friend in Froggy.Friends.Friends)
                {
                    int best = friend.GetScore(Froggy.CurrentTheme.Id, track);
                    if (best > score && (recordFriend == null || best < recordScore))
                    {
                        recordFriend = friend;
                        recordScore = best;
                    }
                }
            hud.friendRecord.gameObject.SetActive(recordFriend != null);
            if (recordFriend != null)
                hud.SetFriendRecordData(recordFriend, recordFriend.DisplayName, recordScore);
        }
        if (recordFriend != null)
        {
            Vector3 pos = GuiManagerExtra.ortoCam.ScreenToWorldPoint(IngameCamera.WorldToScreenPoint(new Vector3(0, recordScore - HeightOffset, 0)));
            Vector3 at = hud.friendRecord.transform.position;
            hud.SetFriendRecordPos(new Vector3(at.x, pos.y, at.z));
        }
    }

    #endregion

    #region Each frame

    void Update()
    {
        if (GameState != eGameState.Ingame || Time.deltaTime <= 0)
            return;

        float dt = Time.deltaTime;

        if (dying)
        {
            dieTime += dt;
            if (ingamePurchaseDone)
            {
                ingamePurchaseDone = false;
                dieTime = 0;
            }
            if (dieTime >= SaveMeTime)
                EndRound();
            return;
        }

        roundTime += dt;
        UpdateWormhole();
        // Touching the screen fires a picked-up rocket.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
            Froggy.UseRocket(false);
        MoveFroggy(dt);

        Vector3 pos = Froggy.Position;
        Transform cam = IngameCamera.transform;
        float half = IngameCamera.orthographicSize;
        if (pos.y - half * 0.25f > cam.position.y)
            cam.position = new Vector3(cam.position.x, pos.y - half * 0.25f, cam.position.z);

        if (pos.y > lastMaxY)
        {
            lastMaxY = pos.y;
            FroggyMaxHeight = lastMaxY + HeightOffset;
            if ((int)FroggyMaxHeight != score)
            {
                score = (int)FroggyMaxHeight;
                MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.SetScore(score));
            }
        }
        MenuManager.RunAction<IngameHud>(Screens.IngameHUD, UpdateFriendRecord);

        LayPlatforms();
        CullPlatforms(cam.position.y - half - CullMargin);
        UpdateModeRules();

        // A character killed in view (spikes) counts as fallen after two seconds.
        if (Froggy.Died)
            dieTime += dt;
        if (GameState == eGameState.Ingame && (pos.y < cam.position.y - half - 100 || dieTime > 2f) && !AutoRocket(cam.position.y - half))
            FroggyFell();
    }

    /// <summary>
    /// The auto rocket helper fires once instead of the fall, from the bottom of the view.
    /// </summary>
    bool AutoRocket(float bottom)
    {
        if (!autoRocket || !Froggy.UseRocket(true))
            return false;

        autoRocket = false;
        Froggy.Position = new Vector3(Froggy.Position.x, bottom, 0);
        Froggy.Velocity = Vector3.zero;
        return true;
    }

    void LateUpdate()
    {
        if (backgroundManager)
            backgroundManager.UpdateBackground(Froggy.FroggyObj != null ? Mathf.Clamp(Froggy.Position.x / HalfTrackWidth, -1, 1) : 0);
    }

    /// <summary>
    /// Steering from the horizontal axis, else from the tilt; gravity and the velocity unless a
    /// powerup holds the character (IsKinematic). Leaving one side of the track enters the other.
    /// </summary>
    void MoveFroggy(float dt)
    {
        if (Froggy.IsKinematic)
            return;

        float steer = Input.GetAxis("Horizontal");
        if (steer == 0)
            steer = Mathf.Clamp(Input.acceleration.x * 2f, -1f, 1f);

        Vector3 v = Froggy.Velocity;
        v.x = steer * MaxSideSpeed;
        if (Froggy.UseGravity)
            v += Physics.gravity * dt;
        Froggy.Velocity = v;

        Vector3 pos = Froggy.Position + v * dt;
        if (pos.x > HalfTrackWidth)
            pos.x -= HalfTrackWidth * 2;
        else if (pos.x < -HalfTrackWidth)
            pos.x += HalfTrackWidth * 2;
        Froggy.Position = pos;
    }

    void UpdateModeRules()
    {
        switch (track)
        {
            case ChallangeModes.Challange1:
                float left = TimeTrialSeconds - roundTime;
                MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.SetTime(Mathf.Max(left, 0), false));
                if (left <= 0)
                    EndRound();
                break;

            case ChallangeModes.Career:
            case ChallangeModes.Challange2:
                if (track == ChallangeModes.Career)
                    MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.SetTime(roundTime));
                if (courseHeight > 0)
                    MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.SetProgress(Mathf.Clamp01(FroggyMaxHeight / courseHeight)));
                if (courseDone && lastMaxY > courseTopY + 50)
                {
                    CheckEvent(eGoals.ReachTheTop, 1);
                    StartCoroutine(EndMap(true));
                }
                break;
        }
    }

    /// <summary>
    /// A wormhole platform sets toWormhole: wormhole segments are laid next. The wormhole ends
    /// when IsInWormhole is cleared (by the exit platform) or the character passes their top.
    /// </summary>
    void UpdateWormhole()
    {
        if (toWormhole && !IsInWormhole)
        {
            toWormhole = false;
            IsInWormhole = true;
            courseDone = false;
            wormholeSegmentsLeft = WormholeSegments;
            wormholeTopY = float.MaxValue;
            backgroundManager.CreateWormhole();
            MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.SetIsInWormHole(true));
            MissionSystem.IncrementProgress(MissionTypes.WormholeUsed, 1);
            CheckEvent(eGoals.Wormhole, 1);
        }
        else if (IsInWormhole && Froggy.Position.y > wormholeTopY)
        {
            IsInWormhole = false;
        }

        if (wasInWormhole && !IsInWormhole)
        {
            wormholeSegmentsLeft = 0;
            backgroundManager.DestroyWormhole();
            MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.SetIsInWormHole(false));
        }
        wasInWormhole = IsInWormhole;
    }

    #endregion

    #region Platforms

    static List<Pattern> GetSegments(ePatternGroup group)
    {
        List<Pattern> list;
        if (!segments.TryGetValue(group, out list))
        {
            list = new List<Pattern>();
            for (Pattern p; Resources.Load("Segments/" + group + "/" + list.Count, typeof(TextAsset)) != null
                && (p = Pattern.Load(group.ToString(), list.Count.ToString())) != null; )
                list.Add(p);
            segments.Add(group, list);
        }
        return list;
    }

    static ePatternGroup MapGroup(int map)
    {
        if (map <= 0)
            return ePatternGroup.Challenge2_1;
        if (map <= 30)
            return (ePatternGroup)((int)ePatternGroup.Map_01 + map - 1);
        return (ePatternGroup)Mathf.Min((int)ePatternGroup.Challenge1_1 + map - 31, (int)ePatternGroup.Challenge3_2);
    }

    /// <summary>
    /// Career maps and skill challenges climb a fixed course; endless and time trial draw segments
    /// as they go.
    /// </summary>
    void BuildCourse()
    {
        course.Clear();
        courseIdx = 0;
        courseDone = false;
        courseHeight = 0;

        if (track == ChallangeModes.Career || track == ChallangeModes.Challange2)
        {
            course.AddRange(GetSegments(MapGroup(CurrentMap)));
            if (track == ChallangeModes.Challange2 && CurrentMap <= 0)
                course.AddRange(GetSegments(ePatternGroup.Challenge2_2));

            foreach (Pattern p in course)
            {
                int min, max;
                Extent(p, out min, out max);
                courseHeight += max - min + SegmentGap;
            }
        }
    }

    static void Extent(Pattern p, out int min, out int max)
    {
        min = int.MaxValue;
        max = int.MinValue;
        foreach (PlatformData pd in p.platforms)
        {
            min = Mathf.Min(min, pd.posy);
            max = Mathf.Max(max, pd.posy);
        }
        if (p.platforms.Count == 0)
            min = max = 0;
    }

    /// <summary>
    /// Endless sections follow the height: halfway to the theme's low height is Section1, then
    /// one section for each half band up to Section7 above its high height. A missing group falls
    /// back to the sections below.
    /// </summary>
    ePatternGroup SectionFor(float height)
    {
        Theme t = Froggy.CurrentTheme;
        float[] bands = { t.HeightLow * 0.5f, t.HeightLow, (t.HeightLow + t.HeightMid) * 0.5f, t.HeightMid, (t.HeightMid + t.HeightHigh) * 0.5f, t.HeightHigh };
        int section = 0;
        while (section < bands.Length && height >= bands[section])
            section++;

        if (track == ChallangeModes.Challange1)
        {
            ePatternGroup group = height < t.HeightLow ? ePatternGroup.Challenge1_1 : ePatternGroup.Challenge1_2;
            if (GetSegments(group).Count > 0)
                return group;
        }
        return (ePatternGroup)((int)ePatternGroup.Section1 + section);
    }

    Pattern NextSegment(out ePatternGroup group)
    {
        if (wormholeSegmentsLeft > 0 && GetSegments(ePatternGroup.SectionWormhole).Count > 0)
        {
            group = ePatternGroup.SectionWormhole;
            List<Pattern> list = GetSegments(group);
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        if (track == ChallangeModes.Career || track == ChallangeModes.Challange2)
        {
            group = MapGroup(CurrentMap);
            return courseIdx < course.Count ? course[courseIdx++] : null;
        }

        for (group = SectionFor(nextSegmentY + HeightOffset); group >= ePatternGroup.Section1; group--)
        {
            List<Pattern> list = GetSegments(group);
            if (list.Count > 0)
                return list[UnityEngine.Random.Range(0, list.Count)];
        }
        return null;
    }

    void LayPlatforms()
    {
        float top = IngameCamera.transform.position.y + IngameCamera.orthographicSize + LookAhead;
        while (!courseDone && nextSegmentY < top)
        {
            ePatternGroup group;
            Pattern p = NextSegment(out group);
            if (p == null)
            {
                courseDone = true;
                courseTopY = nextSegmentY - SegmentGap;
                if (track == ChallangeModes.Endless || track == ChallangeModes.Challange1)
                    Debug.LogError("No level segments under Segments/" + group);
                return;
            }

            int min, max;
            Extent(p, out min, out max);
            foreach (PlatformData pd in p.platforms)
                SpawnPlatform(pd, new Vector3(pd.posx, nextSegmentY + pd.posy - min, 0), group);
            nextSegmentY += max - min + SegmentGap;

            if (group == ePatternGroup.SectionWormhole && --wormholeSegmentsLeft == 0)
                wormholeTopY = nextSegmentY - SegmentGap;
        }
    }

    void SpawnPlatform(PlatformData pd, Vector3 pos, ePatternGroup group)
    {
        PlatformBase platform = PlatformPool.Pop(GetPlatformPrefab(pd.type));
        platform.Trans.parent = null;
        platform.Trans.position = pos;
        platform.isCheckpoint = pd.checkpoint;
        platform.minSpeed = pd.minSpeed;
        platform.maxSpeed = pd.maxSpeed;
        platform.startDir = pd.startDir;
        platform.blinkTime = pd.blinkTime;
        platform.IsMoveable = pd.moveable;
        if (!spawned.Contains(platform))
            spawned.Add(platform);

        if (pd.hasCoin)
        {
            platform.AttachIngameItem(U3DIngameItem.Create(IngameItemTypes.Coin));
            coinsOnMap++;
        }
        else if (pd.hasItemSlot)
        {
            IngameItemTypes type = pd.itemType != IngameItemTypes.Max ? pd.itemType : PickItem(group, pos);
            if (type != IngameItemTypes.Max)
                platform.AttachIngameItem(U3DIngameItem.Create(type));
        }
    }

    static readonly IngameItemTypes[] slotItems = {
        IngameItemTypes.WordGameCharacter, IngameItemTypes.Gem, IngameItemTypes.ChallengeTicket, IngameItemTypes.MsyteryBox,
        IngameItemTypes.Rocket, IngameItemTypes.Shield, IngameItemTypes.CoinMagnet, IngameItemTypes.Balloon,
        IngameItemTypes.Parachute, IngameItemTypes.Net, IngameItemTypes.Resource, IngameItemTypes.CollectionItem
    };

    static IngameItemTypes PickItem(ePatternGroup group, Vector3 pos)
    {
        foreach (IngameItemTypes type in slotItems)
        {
            if (ItemSpawnManager.ItemSpawnNeeded(type, group, pos))
                return type;
        }
        return IngameItemTypes.Max;
    }

    void CullPlatforms(float bottom)
    {
        for (int i = spawned.Count - 1; i >= 0; i--)
        {
            if (!spawned[i] || spawned[i].Recicled)
                spawned.RemoveAt(i);
            else if (spawned[i].Trans.position.y < bottom)
                DestroySpawned(i);
        }
    }

    void DestroySpawned(int i)
    {
        PlatformBase platform = spawned[i];
        spawned.RemoveAt(i);
        if (platform && !platform.Recicled)
            platform.DestroyPlatform();
    }

    void ClearPlatforms()
    {
        for (int i = spawned.Count - 1; i >= 0; i--)
            DestroySpawned(i);
    }

    public int GetRocketCountOnMap()
    {
        return CountItemsOnCourse(IngameItemTypes.Rocket);
    }

    public int GetShieldCountOnMap()
    {
        return CountItemsOnCourse(IngameItemTypes.Shield);
    }

    int CountItemsOnCourse(IngameItemTypes type)
    {
        int count = 0;
        foreach (Pattern p in course)
        {
            foreach (PlatformData pd in p.platforms)
            {
                if (pd.hasItemSlot && pd.itemType == type)
                    count++;
            }
        }
        return count;
    }

    #endregion

    #region Pause

    public void OnPause()
    {
        if (GameState != eGameState.Ingame)
            return;

        Time.timeScale = 0;
        PauseScreen pause = MenuManager.GetMenu<PauseScreen>(Screens.PauseScreen);
        if (pause)
        {
            pause.StopCD();
            return;
        }
        ItemSpawnManager.EndSession();
        MenuManager.Instance.MenuMask = Screens.IngameHUD | Screens.PauseScreen;
    }

    public void OnPauseEnd()
    {
        Time.timeScale = 1;
        MenuManager.Instance.MenuMask = Screens.IngameHUD;
        GuiManagerExtra.OnBackPressed = OnPause;
    }

    #endregion

    #region Death and results

    /// <summary>
    /// The character left the view downward: it dies and the save-me offer runs for SaveMeTime
    /// seconds (none when a time trial ran out).
    /// </summary>
    void FroggyFell()
    {
        dying = true;
        dieTime = 0;
        ingamePurchaseDone = false;
        Froggy.IsKinematic = true;
        Froggy.Velocity = Vector3.zero;
        Froggy.Die();
        backgroundManager.ClearBackground();
        backgroundManager.AddDieBG(IsInWormhole);

        MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.ShowSaveMe(saveMePrice));
    }

    /// <summary>
    /// Revives the fallen character for gems: a rocket carries it back up to its best height.
    /// </summary>
    public void SaveFroggy(int gemPrice)
    {
        if (!dying || Froggy.Gems < gemPrice)
            return;

        Froggy.Gems -= gemPrice;
        gemsSpent += gemPrice;
        saveMePrice *= 2;
        dying = false;
        dieTime = 0;
        MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.HideSaveMe(true));

        Froggy.Reset(false);
        Transform cam = IngameCamera.transform;
        Froggy.Position = new Vector3(0, cam.position.y - IngameCamera.orthographicSize, 0);
        Froggy.Velocity = Vector3.zero;
        Froggy.IsKinematic = false;
        Froggy.UseGravity = true;
        Froggy.SaveMeRocket(new Vector3(0, lastMaxY + JumpHeight, 0));
        backgroundManager.SaveFroggyBackground(FroggyMaxHeight);
        ItemSpawnManager.StartSession();
    }

    void EndRound()
    {
        dying = false;
        MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.HideSaveMe(false));

        if (track == ChallangeModes.Career || track == ChallangeModes.Challange2)
            StartCoroutine(EndMap(false));
        else if (Froggy.SlotMachineCoins > 0)
        {
            // Mystery boxes picked up this round are spun on the slot machine before the results.
            int rolls = Froggy.SlotMachineCoins;
            Froggy.SlotMachineCoins = 0;
            GameState = eGameState.End;
            MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.ShowSlotMachine(rolls, ShowResults));
        }
        else
            ShowResults();
    }

    public IEnumerator EndMap(bool won)
    {
        if (GameState != eGameState.Ingame)
            yield break;

        GameState = eGameState.End;
        Froggy.IsKinematic = true;
        Froggy.Velocity = Vector3.zero;

        GoalData g = CurrentMapGoals;
        if (won && g != null)
        {
            int limit = g.firstGoal == eGoals.TimeLimit ? g.firstGoalParam : g.secondGoal == eGoals.TimeLimit ? g.secondGoalParam : g.thirdGoalParam;
            if (limit <= 0 || roundTime <= limit)
                CountGoal(eGoals.TimeLimit, 1);
            CountGoal(eGoals.CollectAllCoins, CollectedCoins);
        }

        yield return new WaitForSeconds(won ? 1f : 0f);
        ShowResults();
    }

    /// <summary>
    /// Results into the end screen (distance, coins, gems, tickets in that order), best score per
    /// theme, tournament points, missions and the save.
    /// </summary>
    void ShowResults()
    {
        GameState = eGameState.End;
        ItemSpawnManager.EndSession();
        Froggy.IsKinematic = true;
        EndHelpers();

        bool isHighScore = false;
        if (track == ChallangeModes.Endless)
        {
            string key = Froggy.CurrentTheme.Id.ToString();
            isHighScore = score > (float)SecurePlayerPrefs.GetFloat(key, 0);
            if (isHighScore)
                SecurePlayerPrefs.SetFloat(key, score);

            MissionSystem.SetProgress(MissionTypes.ReachScore, score);
            MissionSystem.SetProgress(MissionTypes.ReachScoreOnTheme, Froggy.CurrentTheme.Id, score);
            WeeklyTournament.Instance.SetScore(score);
            Froggy.Friends.SetScore(Froggy.CurrentTheme.Id, track, score);
            ItemSpawnManager.GemRushBarChargeValue += score;
        }
        Froggy.Save();
        if (dieTime == 0)
            backgroundManager.ClearBackground();
        backgroundManager.AddEndBG("end");

        MenuManager.Instance.MenuMask = Screens.EndgameScreen;
        EndgameScreen screen = MenuManager.GetMenu<EndgameScreen>(Screens.EndgameScreen);
        screen.isFallen = dieTime > 0;
        screen.SetPart(eHighScorePart.distance, isHighScore, score, 1);
        screen.SetPart(eHighScorePart.coin, false, CollectedCoins, 0);
        screen.SetPart(eHighScorePart.gem, false, Mathf.Max(0, Froggy.Gems - gemsAtStart + gemsSpent), 0);
        screen.SetPart(eHighScorePart.ticket, false, Mathf.Max(0, Froggy.ChallangeTickets - ticketsAtStart), 0);
        screen.SetGemRushBar(gemRushAtStart, ItemSpawnManager.GemRushBarValue);
        screen.SetExtraScoreInfo(null, 0);
        screen.StartAnimIn(false);
    }

    /// <summary>
    /// The end background tile reached its marker: the fall is over.
    /// </summary>
    public void EndScreenSkeletonImpl_OnMarkerReached()
    {
        backgroundManager.ShowEndBG();
    }

    #endregion

    #region Career

    static string StarsKey(int map)
    {
        return "MapStars" + map;
    }

    /// <summary>
    /// Chooses the career map (1..30) or challenge (above 30) the next round climbs; starting it
    /// costs a challenge ticket.
    /// </summary>
    public void SetMap(int map)
    {
        CurrentMap = map;
        Froggy.CurrentTheme.CurrentMode = map > 30 ? ChallangeModes.Challange2 : ChallangeModes.Career;
        track = Froggy.CurrentTheme.CurrentMode;
        CurrentMapGoals = GetMapGoals(map);
        Froggy.ChallangeTickets -= 1;
    }

    /// <summary>
    /// The goals of a map's first segment, with the stars saved for it.
    /// </summary>
    public GoalData GetMapGoals(int map)
    {
        GoalData goals = new GoalData();
        List<Pattern> list = GetSegments(MapGroup(map));
        if (list.Count > 0)
        {
            goals.firstGoal = list[0].firstGoal;
            goals.firstGoalParam = list[0].firstGoalParam;
            goals.secondGoal = list[0].secondGoal;
            goals.secondGoalParam = list[0].secondGoalParam;
            goals.thirdGoal = list[0].thirdGoal;
            goals.thirdGoalParam = list[0].thirdGoalParam;
        }

        int stars = SecurePlayerPrefs.GetInt(StarsKey(map), 0);
        goals.isFirstGoalCompletedEarlier = (stars & 1) != 0;
        goals.isSecondGoalCompletedEarlier = (stars & 2) != 0;
        goals.isThirdGoalCompletedEarlier = (stars & 4) != 0;
        return goals;
    }

    public void ReachStar(int map, int star)
    {
        int stars = SecurePlayerPrefs.GetInt(StarsKey(map), 0);
        SecurePlayerPrefs.SetInt(StarsKey(map), stars | (1 << (star - 1)));
        SoundPlayer.Play("Stars_01");
    }

    /// <summary>
    /// Counts an event toward the map's goals during the round.
    /// </summary>
    public void CheckEvent(eGoals goal, int amount)
    {
        if (GameState == eGameState.Ingame)
            CountGoal(goal, amount);
    }

    void CountGoal(eGoals goal, int amount)
    {
        if (CurrentMapGoals == null)
            return;

        int count = goalCounts[(int)goal] += amount;
        GoalData g = CurrentMapGoals;
        if (g.firstGoal == goal && !g.isFirstGoalCompletedNow && count >= Needed(goal, g.firstGoalParam))
        {
            g.isFirstGoalCompletedNow = true;
            if (!g.isFirstGoalCompletedEarlier)
                ReachStar(CurrentMap, 1);
        }
        if (g.secondGoal == goal && !g.isSecondGoalCompletedNow && count >= Needed(goal, g.secondGoalParam))
        {
            g.isSecondGoalCompletedNow = true;
            if (!g.isSecondGoalCompletedEarlier)
                ReachStar(CurrentMap, 2);
        }
        if (g.thirdGoal == goal && !g.isThirdGoalCompletedNow && count >= Needed(goal, g.thirdGoalParam))
        {
            g.isThirdGoalCompletedNow = true;
            if (!g.isThirdGoalCompletedEarlier)
                ReachStar(CurrentMap, 3);
        }
    }

    /// <summary>
    /// A goal's parameter is the count it needs; a time limit's is seconds (checked at the end),
    /// and collecting coins without a count means every coin of the map.
    /// </summary>
    int Needed(eGoals goal, int param)
    {
        if (goal == eGoals.TimeLimit)
            return 1;
        if (goal == eGoals.CollectAllCoins && param <= 0)
            return Mathf.Max(1, coinsOnMap);
        return Mathf.Max(1, param);
    }

    #endregion
}
