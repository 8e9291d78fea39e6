/*
 * Decides, as level sections come up, whether an in-game item of a given type should spawn, and
 * keeps the timers that pace gems, letters, mystery boxes and challenge tickets. Rolled items use
 * a per-type, per-section chance table filled by the static constructor. Timed items instead get a
 * chance of 100 once enough accumulated play time has passed since their last spawn, and
 * TimedItemSpawnAllowed keeps any two timed spawns more than 2.5 seconds apart. Play time, spawn
 * stamps, the gem-rush charge and the ticket clock load lazily from SecurePlayerPrefs behind
 * negative or MinValue sentinels, and Save and SaveIngameTimers write them back. StartSession must
 * run before ItemSpawnNeeded can return true, and EndSession folds the session's time into the
 * stored total.
 */
using UnityEngine;

using System;


public static class ItemSpawnManager
{
    /// <summary>
    /// Rows are IngameItemTypes and columns are ePatternGroup sections. Values are percentages
    /// compared against a random roll in ItemSpawnNeeded.
    /// </summary>
    private static readonly float[,]   itemSpawnChances     = new float[(int)IngameItemTypes.Max, (int)ePatternGroup.Max];

    private static bool                     isInSession         = false;

    /// <summary>
    /// Outside a session this stays at float.MaxValue, so the 2.5 s start check in ItemSpawnNeeded
    /// fails and nothing spawns until StartSession sets it.
    /// </summary>
    public static ProtectedFloat            LevelStartTime      = float.MaxValue;
    
    /// <summary>
    /// A value of -1 means not yet loaded; IngameTime reads the saved total on its first access.
    /// </summary>
    private static ProtectedFloat           ingameTime          = -1;

    private static ProtectedFloat           timedItemSpawnInterval = 2.5f;
    /// <summary>
    /// Holds the Time.time of the last timed spawn. MinValue lets the first timed spawn through at
    /// once.
    /// </summary>
    public static ProtectedFloat            lastTimedItemSpawn     = float.MinValue;


  //Mystery Box
    private static ProtectedFloat           MysteryBoxInterval  = 6.0f * 60.0f;
    private static ProtectedFloat           lastMysteryBoxSpawnTime = -1;

 //Gem Rush
    private static ProtectedFloat           gemRushBarChargeValue = -1;
    private static ProtectedFloat           lastGemSpawnTime    = -1;
    /// <summary>
    /// 115200 seconds, that is 32 hours away, drains a full charge completely.
    /// </summary>
    private static ProtectedFloat           GemRushBarCoolDownTime {get{return 115200f;}}
    public static DateTime                  lastPlay            = DateTime.MinValue;

    public static ProtectedFloat            GemRushBarMaxValue {get{return 1000000;}}
    public static ProtectedInt              GemRushBarFillPrice {get{return 20000;}}

    public static ProtectedFloat            GemRushBarChargeValue
    {
        get
        {
            if (gemRushBarChargeValue < 0)
            {
                // Time away since LastPlay, as a fraction of the cooldown, removes that share of
                // the maximum from the saved charge. Example: saved charge 600000 and 8 hours away
                // gives 28800 / 115200 = 0.25, so 600000 − 250000 = 350000.
                double secondsAway = (DateTime.UtcNow - LastPlay).TotalSeconds;
                var recoverValue = secondsAway > GemRushBarCoolDownTime ? 1f : Mathf.Clamp01((float)(secondsAway / GemRushBarCoolDownTime));
                gemRushBarChargeValue = Mathf.Clamp(SecurePlayerPrefs.GetFloat("GemRushBarChargeValue", 0f) - recoverValue * GemRushBarMaxValue, 0, GemRushBarMaxValue);

                // Moving LastPlay to now means a later RecalculateGemRushBarChargeValue deducts
                // only the time since this read, not the same absence again.
                LastPlay = DateTime.UtcNow;
            }


            return gemRushBarChargeValue;
        }
        set
        {
            gemRushBarChargeValue = Mathf.Clamp(value, 0, GemRushBarMaxValue);
        }
    }

    public static ProtectedFloat GemRushBarValue
    {
        get
        {
            // Gives the charge as a fraction from 0 (empty) to 1 (full).
            return Mathf.Clamp01((float)GemRushBarChargeValue / (float)GemRushBarMaxValue);
        }
    }

    public static ProtectedFloat GemSpawnMinTime {get{return 60f;}}
    public static ProtectedFloat GemSpawnMaxTime {get{return 300f;}}
    public static ProtectedFloat GemInterval
    {
        get
        {
            // The gem interval shrinks as the bar fills: 300 s when empty, 60 s when full. A
            // half-full bar gives Lerp(300, 60, 0.5) = 180 s.
            return Mathf.Lerp(GemSpawnMaxTime, GemSpawnMinTime, GemRushBarValue);
        }
    }

  //Letters
    private static ProtectedFloat           LetterInterval      = 75;
    private static ProtectedFloat           lastLetterSpawnTime = -1;

  //Challenge Tickets
    private static ProtectedFloat           lastChallengeTicketSpawnTime = -1;


    /// <summary>
    /// Upper bound on challenge tickets handed out by the 30-minute clock in
    /// CheckChallengeTicketTime.
    /// </summary>
    public static ProtectedInt              ChallengeTicketGivingLimit = 5;
    private static TimeSpan                 ChallengeTicketGivingInterval = TimeSpan.FromMinutes(30);
    private static DateTime                 lastChallengeTicketGivingTime = DateTime.MinValue;
    
    public static DateTime                  LastChallengeTicketGivingTime
    {
        get
        {
            // The time is stored as DateTime text and parsed back here. With no saved key the
            // clock starts from now.
            if (lastChallengeTicketGivingTime == DateTime.MinValue)
                lastChallengeTicketGivingTime = SecurePlayerPrefs.HasKey("LastChallengeTicketGivingTime") ? DateTime.Parse(SecurePlayerPrefs.GetString("LastChallengeTicketGivingTime")) : DateTime.UtcNow;

            return lastChallengeTicketGivingTime;
        }
        set
        {
            lastChallengeTicketGivingTime = value;
        }
    }

    public static TimeSpan                  NextChallengeTicketGivingTime
    {
        get
        {
            // Returns the time left until the next free ticket, or TimeSpan.MinValue when none is
            // coming because the star map is unfinished or the stock is at the limit. Example:
            // last ticket given 10 minutes ago gives −10 + 30 = 20 minutes.
            return TutorialManager.Instance.IsStarMapCompleted && Froggy.ChallangeTickets < ChallengeTicketGivingLimit ? LastChallengeTicketGivingTime - DateTime.UtcNow + ChallengeTicketGivingInterval : TimeSpan.MinValue;
        }
    }

    static ItemSpawnManager()
    {
        // Each row has nine columns, for sections 0 to 8, and the section > 8 checks in
        // GetItemSpawnChance return 0 beyond them. Parachute is all zeros, so its roll never
        // succeeds.
        SetItemSpawnChances(IngameItemTypes.Rocket,	            new float[] {0,     1,      1.5f,   1.7f,   1.5f,   1,      0.5f,   0, 0});
        SetItemSpawnChances(IngameItemTypes.CoinMagnet,	        new float[] {0,     0.5f,   1.5f,   1,      1,      0.7f,   0.3f,   0.1f, 0});
        SetItemSpawnChances(IngameItemTypes.Shield,           	new float[] {0,     0.3f,   0.5f,   1,      1.7f,   1.2f,   0.5f,   0.1f, 0});
        SetItemSpawnChances(IngameItemTypes.Balloon,	        new float[] {0,     1,      2,      1.5f,   0.7f,   0.3f,   0.1f,   0.1f, 0});
        SetItemSpawnChances(IngameItemTypes.Parachute,    	    new float[] {0,     0,      0,      0,      0,      0,      0,      0,    0});
        SetItemSpawnChances(IngameItemTypes.Net, 		        new float[] {0,     0,      0,      0.3f,   0.8f,   1,      0.6f,   0.1f, 0});
        SetItemSpawnChances(IngameItemTypes.Resource, 		    new float[] {0,     0.5f,     0.5f,     0.5f,     0.5f,     0.5f,     0.5f,     0.5f,     0.5f});
        SetItemSpawnChances(IngameItemTypes.CollectionItem, 	new float[] {0,     0.5f,     0.5f,     0.5f,     0.5f,     0.5f,     0.5f,     0.5f,     0.5f});
    }

    public static ProtectedFloat IngameTime
    {
        get
        {
            if (ingameTime < 0)
                ingameTime = SecurePlayerPrefs.GetFloat("IngameTime", 0f);

            // During a session the live Time.time − LevelStartTime is added to the stored total
            // without being written; EndSession commits it.
            return ingameTime + (isInSession ? (Time.time - LevelStartTime) : 0);
        }
        set
        {
            ingameTime = value;
        }
    }

    private static bool TimedItemSpawnAllowed 
    {get 
        {
            // Reading this has a side effect: a true result starts a new 2.5 s lockout. That is
            // why callers test it last in their && chains, after their own interval check.
            if (Time.time > lastTimedItemSpawn + timedItemSpawnInterval)
            {
                lastTimedItemSpawn = Time.time;
                return true;
            }
            
            return false;
        }
    }

    private static ProtectedFloat LastMysteryBoxSpawnTime
    {
        get
        {
            // Same lazy load as IngameTime: negative means not loaded. A missing key gives 0, so a
            // new player's timer counts from the start of play time.
            if (lastMysteryBoxSpawnTime < 0)
                lastMysteryBoxSpawnTime = SecurePlayerPrefs.GetFloat("LastMysteryBoxSpawnTime", 0f);

            return lastMysteryBoxSpawnTime;
        }
        set
        {
            lastMysteryBoxSpawnTime = value;
        }
    }

    private static ProtectedFloat LastGemSpawnTime
    {
        get
        {
            if (lastGemSpawnTime < 0)
                lastGemSpawnTime = SecurePlayerPrefs.GetFloat("LastGemSpawnTime", 0f);

            return lastGemSpawnTime;
        }
        set
        {
            lastGemSpawnTime = value;
        }
    }

    public static DateTime  LastPlay
    {
        get
        {
            if (lastPlay == DateTime.MinValue)
            {
                // With no saved LastPlay, now is used, so no time away is deducted on a first run.
                lastPlay = SecurePlayerPrefs.HasKey("LastPlay") ? DateTime.Parse(SecurePlayerPrefs.GetString("LastPlay")) : DateTime.UtcNow;
            }
            return lastPlay;
        }
        set
        {
            lastPlay = value;
        }
    }

    private static ProtectedFloat LastLetterSpawnTime
    {
        get
        {
            if (lastLetterSpawnTime < 0)
                lastLetterSpawnTime = SecurePlayerPrefs.GetFloat("LastLetterSpawnTime", 0f);

            return lastLetterSpawnTime;
        }
        set
        {
            lastLetterSpawnTime = value;
        }
    }

    private static ProtectedFloat LastChallengeTicketSpawnTime
    {
        get
        {
            if (lastChallengeTicketSpawnTime < 0)
                lastChallengeTicketSpawnTime = SecurePlayerPrefs.GetFloat("LastChallengeTicketSpawnTime", 0f);

            return lastChallengeTicketSpawnTime;
        }
        set
        {
            lastChallengeTicketSpawnTime = value;
        }
    }

    
    private static Vector3   lastItemPos = Vector3.zero;

    public static void  SetItemSpawnChances(IngameItemTypes itemType, float[] chances)
    {
        // Writes columns 0 to chances.Length − 1 of the item's row. An array longer than the
        // table's section count throws IndexOutOfRangeException.
        for (int i = 0; i < chances.Length; i++)
            itemSpawnChances[(byte)itemType, i] = chances[i];
    }

    public static bool ItemSpawnNeeded(IngameItemTypes itemType, ePatternGroup section, Vector3 position)
    {
        // Spawned items stay at least 600 units apart. This check runs before GetItemSpawnChance,
        // so an item rejected for being too close does not use up a timed slot.
        if (Vector3.Distance(lastItemPos, position) < 600)
            return false;

        // Nothing spawns in the first 2.5 s of a session.
        if (isInSession && LevelStartTime + 2.5f < Time.time)
        {
            // With Gamelogic.debugItems the roll is in 0 to 10 instead of 0 to 100, which makes
            // every chance ten times as likely. For a due timed type, GetItemSpawnChance has
            // already recorded the spawn by the time it returns.
            if (UnityEngine.Random.Range(0f, Gamelogic.debugItems ? 10f : 100f) < GetItemSpawnChance(itemType, section))
            {
                lastItemPos = position;
                return true;
            }
        }

        return false;
    }

    public static void ChallengeTicketsChanged(int oldValue, int newValue)
    {
        // The giving clock restarts only when the count drops from exactly the limit. The
        // 30-minute wait therefore starts when a ticket is spent from a full stock.
        if (oldValue == ChallengeTicketGivingLimit && newValue < ChallengeTicketGivingLimit)
            LastChallengeTicketGivingTime = DateTime.UtcNow;
    }

    public static float GetItemSpawnChance(IngameItemTypes itemType, ePatternGroup section)
    {
        float chance = 0;

        switch(itemType)
        {
            case IngameItemTypes.Gem:
                {
                    // A gem is due once play time since the last gem reaches GemInterval.
                    if (IngameTime >= LastGemSpawnTime + GemInterval && TimedItemSpawnAllowed)
                    {
                        chance = 100;
                        LastGemSpawnTime = IngameTime;
                    }
                    break;
                }
            case IngameItemTypes.WordGameCharacter:
                {
                    // Letters also need an unfinished word game whose current word is not empty.
                    if (IngameTime >= LastLetterSpawnTime + LetterInterval && !WordGame.IsCompleted && WordGame.CurrentWord.Length > 0 && TimedItemSpawnAllowed)
                    {
                        chance = 100;
                        LastLetterSpawnTime = IngameTime;
                    }
                    break;
                }
            case IngameItemTypes.CollectionItem:
                {
                    // A theme with no collectables never spawns a collection item.
                    if (Froggy.CurrentTheme.GetCollectableIds().Count == 0)
                        chance = 0;
                    else
                        chance = (byte)section > 8 ? 0 : itemSpawnChances[(byte)itemType, (byte)section];

                    break;
                }
            case IngameItemTypes.MsyteryBox:
                {
                    //Check for interval and spawn if can
                    if (IngameTime >= LastMysteryBoxSpawnTime + MysteryBoxInterval && TimedItemSpawnAllowed)
                    {
                        chance = 100;
                        LastMysteryBoxSpawnTime = IngameTime;
                    }
                }
                break;
            case IngameItemTypes.ChallengeTicket:
                {
                    chance = 0;

                    if (TutorialManager.Instance.IsStarMapCompleted)
                    {
                        // The delay grows with the tickets held: 0 tickets wait 120 s, 1 waits 240
                        // s, 2 wait 300 s. Three or more keep float.MaxValue, so the interval
                        // condition below does not hold.
                        float ticketDelay = float.MaxValue;

                        switch((int)Froggy.ChallangeTickets)
                        {
                            case 0: ticketDelay = 120f; break;
                            case 1: ticketDelay = 240f; break;
                            case 2: ticketDelay = 300f; break;
                        }

                        if (IngameTime >= LastChallengeTicketSpawnTime + ticketDelay && TimedItemSpawnAllowed)
                        {
                            chance = 100;
                            LastChallengeTicketSpawnTime = IngameTime;
                        }
                    }

                    break;
                }
            case IngameItemTypes.Rocket:
                {
                    // The RocketChance feature value raises the table chance by that percentage.
                    // Example: a table value of 1.5 with a feature value of 20 gives 1.5 × 1.2 =
                    // 1.8.
                    chance = (byte)section > 8 ? 0 : itemSpawnChances[(byte)itemType, (byte)section] * (1f + FroggyItems.GetValue(Items.Features.RocketChance) * 0.01f);
                    break;
                }

            case IngameItemTypes.Shield:
                {
                    // Same scaling as Rocket, using the ShieldChance feature value.
                    chance = (byte)section > 8 ? 0 : itemSpawnChances[(byte)itemType, (byte)section] * (1f + FroggyItems.GetValue(Items.Features.ShieldChance) * 0.01f);
                    break;
                }
            case IngameItemTypes.Resource:
                {
                    // A theme with ResourceObjectId 0 has no resource object, so resources never
                    // spawn there.
                    if (Froggy.CurrentTheme.ResourceObjectId == 0)
                        chance = 0;
                    else
                        chance = (byte)section > 8 ? 0 : itemSpawnChances[(byte)itemType, (byte)section];

                    break;
                }

            default:
                {
                    chance = (byte)section > 8 ? 0 : itemSpawnChances[(byte)itemType, (byte)section];
                    break;
                }
        }
        
        return chance;
    }

    public static void  StartSession()
    {
        // Marks the session start so the 2.5 s grace period and the live play-time sum count from
        // now. Resetting lastItemPos lets the first item spawn without regard to the previous
        // session's positions.
        LevelStartTime = Time.time;
        lastItemPos = Vector3.zero;
        isInSession = true;
    }

    public static void  EndSession()
    {
        Save();

        // Reading IngameTime while still in session gives saved total plus this session; storing
        // it into the field keeps that time once isInSession turns false.
        if (isInSession)
            IngameTime = IngameTime;

        isInSession = false;
        LevelStartTime = float.MaxValue;
    }

    private static void Save()
    {
        // The charge is read first: a first read takes off the time away and moves LastPlay on.
        SecurePlayerPrefs.SetFloat("GemRushBarChargeValue", GemRushBarChargeValue);
        SecurePlayerPrefs.SetString("LastPlay", LastPlay.ToString());

        // Spawn timers are only written during a session.
        if (isInSession)
            SaveIngameTimers();
    }

    public static void BackToEndless()
    {
        // Restarts the ticket spawn delay from the current play time, so the next ticket waits its
        // full delay.
        LastChallengeTicketSpawnTime = IngameTime;
    }

    public static void CheckChallengeTicketTime()
    {
        // Without the star map, or at the limit, the clock is just pinned to now. Otherwise one
        // ticket is granted per full 30 minutes, and the clock advances by exactly one interval
        // each time so leftover minutes carry over. Example: 75 minutes grants two tickets and
        // keeps 15 minutes counted. The while loop is the else branch; the save below runs in both
        // cases.
        if (!TutorialManager.Instance.IsStarMapCompleted || Froggy.ChallangeTickets >= ChallengeTicketGivingLimit)
            LastChallengeTicketGivingTime = DateTime.UtcNow;
        else
        
        while (DateTime.UtcNow - LastChallengeTicketGivingTime > ChallengeTicketGivingInterval)
        {
            Froggy.ChallangeTickets += 1;
            LastChallengeTicketGivingTime = LastChallengeTicketGivingTime + ChallengeTicketGivingInterval;

            // Reaching the limit pins the clock to now, which also ends the loop.
            if (Froggy.ChallangeTickets >= ChallengeTicketGivingLimit)
            {
                LastChallengeTicketGivingTime = DateTime.UtcNow;
            }
        }

        SecurePlayerPrefs.SetString("LastChallengeTicketGivingTime", LastChallengeTicketGivingTime.ToString());
    }

    private static void SaveIngameTimers()
    {
        SecurePlayerPrefs.SetFloat("IngameTime", IngameTime);
        SecurePlayerPrefs.SetFloat("LastMysteryBoxSpawnTime", LastMysteryBoxSpawnTime);
        SecurePlayerPrefs.SetFloat("LastGemSpawnTime", LastGemSpawnTime);
        SecurePlayerPrefs.SetFloat("LastLetterSpawnTime", LastLetterSpawnTime);
        SecurePlayerPrefs.SetFloat("LastChallengeTicketSpawnTime", LastChallengeTicketSpawnTime);
        SecurePlayerPrefs.SetString("LastChallengeTicketGivingTime", LastChallengeTicketGivingTime.ToString());
    }

    public static float RecalculateGemRushBarChargeValue()
    {
        // Resets the cache so the next read reloads the saved charge and applies the time away.
        gemRushBarChargeValue = -1;
        return GemRushBarChargeValue;
    }

    public static void ResetTimers()
    {
        // Has effect only in debug builds.
        if (!Debug.isDebugBuild)
            return;

        IngameTime = 0;
        LastGemSpawnTime = 0;
        LastLetterSpawnTime = 0;
        LastMysteryBoxSpawnTime = 0;
        LastChallengeTicketSpawnTime = 0;
    }
}
