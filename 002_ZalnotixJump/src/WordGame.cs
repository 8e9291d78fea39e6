/*
 * Runs a daily word puzzle: once per calendar day it draws a random word from the "WordGameWords"
 * text resource, skipping the words in a saved history of recent picks. Progress is kept in player
 * prefs, so a later call on the same day restores the same word instead of drawing a new one.
 * PickNewWord fills the in-memory arrays that PickChar, GenerateNextChar and GenerateGUIString
 * read, so it has to be called first. Each PickChar reveals one matching position, and once every
 * position is revealed ClaimReward grants gems equal to the word length, one time per word.
 */
using System;
using System.Linq;
using Items;
using UnityEngine;

using Object = UnityEngine.Object;

using System.Text;
using System.Collections.Generic;

public static class WordGame
{
    /// <summary>
    /// Marks unrevealed positions in CharsToComplete and is the starting value of LastChar.
    /// </summary>
    public const char BlankChar = '_';
    /// <summary>
    /// Upper bound on how many recent words are saved and checked to avoid repeats.
    /// </summary>
    public const byte WordHistorySize = 20;
    public const int GenerateNextCharTime = 30;
    public static readonly ProtectedInt SmallWordCount = 5;
    public static readonly ProtectedInt SmallWordReward = 1;
    public static readonly ProtectedInt LargeWordReward = 2;
    /// <summary>
    /// Coins deducted by BuyNewWord, which CanBuyNewWord checks first.
    /// </summary>
    public static readonly ProtectedInt NewWordPrice = 2000;

    /// <summary>
    /// Compares Year and DayOfYear instead of elapsed time, so a new day starts at local midnight:
    /// 23:59 and then 00:01 counts as a new session. If no date has been saved yet, nothing is
    /// reset.
    /// </summary>
    static WordGame()
    {
        LastChar = BlankChar;

        if (SecurePlayerPrefs.HasKey(DailyWordGameSavedatas.LastWordGameDate.ToString()))
        {
            // The date is stored as a tick count in string form.
            var lastPlayDate = new DateTime(long.Parse(SecurePlayerPrefs.GetString(DailyWordGameSavedatas.LastWordGameDate.ToString())));
            var currentDate = DateTime.Now;

            if (currentDate.Year != lastPlayDate.Year || currentDate.DayOfYear != lastPlayDate.DayOfYear)
            {
                CurrentWord = System.String.Empty;
                CurrentWordChars = new char[0];
                CurrentWordGameChars = new char[0];
                CharsToComplete = null;
                IsCompleted = false;
                IsRewarded = false;
                ShouldShowRewardScreen = false;
				WordHelperCount = 0;
				Debug.Log("WordGame - New Session");
            }
        }
    }

    /// <summary>
    /// Read from storage on every access, not cached in memory.
    /// </summary>
    public static string CurrentWord
    {
        get { return SecurePlayerPrefs.GetString(DailyWordGameSavedatas.WordGameCurrentWord.ToString()); }
        private set { SecurePlayerPrefs.SetString(DailyWordGameSavedatas.WordGameCurrentWord.ToString(), value); }
    }

    /// <summary>
    /// CurrentWordChars holds the word's letters in order, CurrentWordGameChars is the pool
    /// GenerateNextChar draws from, and CharsToComplete has one slot per letter that holds
    /// BlankChar until the letter is revealed.
    /// </summary>
    public static char[] CurrentWordChars { get; private set; }
    public static char[] CurrentWordGameChars { get; private set; }
    public static char LastChar { get; private set; }
    public static char[] CharsToComplete { get; private set; }

    /// <summary>
    /// Kept in PlayerPrefs under a fixed key, while the other flags use SecurePlayerPrefs.
    /// </summary>
    public static bool IsCompleted {
        get { return PlayerPrefs.GetInt("74cd6ed1e9437db93d77261b698bd0bcf79faf3d") == 1; }
        private set { PlayerPrefs.SetInt("74cd6ed1e9437db93d77261b698bd0bcf79faf3d", value ? 1 : 0); }
    }
    public static bool IsRewarded {
        get { return SecurePlayerPrefs.GetInt(DailyWordGameSavedatas.WordGameIsRewarded.ToString()) == 1; }
        private set { SecurePlayerPrefs.SetInt(DailyWordGameSavedatas.WordGameIsRewarded.ToString(), value ? 1 : 0); }
    }

    /// <summary>
    /// Raised by one on each successful pick while it is below the WordHelper feature's value,
    /// which caps how many guided picks GenerateNextChar gives.
    /// </summary>
    public static Int32 WordHelperCount
    {
        get { return SecurePlayerPrefs.GetInt(DailyWordGameSavedatas.WordGameWordHelperCount.ToString()); }
        private set { SecurePlayerPrefs.SetInt(DailyWordGameSavedatas.WordGameWordHelperCount.ToString(), value); }
    }

    /// <summary>
    /// Held only in memory; GiveReward sets it and each new word clears it.
    /// </summary>
    public static Boolean ShouldShowRewardScreen { get; set; }

    /// <summary>
    /// When no value is saved, the getter falls back to the current time.
    /// </summary>
    public static DateTime LastGenerated
    {
        get
        {
            return new DateTime(
                    Int64.Parse(SecurePlayerPrefs.GetString(
                                    DailyWordGameSavedatas.WordGameLastGenerated.ToString(),
                                    System.DateTime.Now.Ticks.ToString())
                    )
            );
        }
        set
        {
            SecurePlayerPrefs.SetString(
                    DailyWordGameSavedatas.WordGameLastGenerated.ToString(),
                    value.Ticks.ToString()
            );
        }
    }

    /// <summary>
    /// If the saved play date is today, restores the word and progress from storage and returns;
    /// otherwise draws a fresh word and resets all progress.
    /// </summary>
    public static void PickNewWord()
    {
        if (SecurePlayerPrefs.HasKey(DailyWordGameSavedatas.LastWordGameDate.ToString()))
        {
            var lastPlayDate = new DateTime(long.Parse(SecurePlayerPrefs.GetString(DailyWordGameSavedatas.LastWordGameDate.ToString())));
            var currentDate = DateTime.Now;

            if (currentDate.Year == lastPlayDate.Year && currentDate.DayOfYear == lastPlayDate.DayOfYear)
            {
                CharsToComplete = SecurePlayerPrefs.GetString(DailyWordGameSavedatas.CharsToComplete.ToString()).ToCharArray();

                var curword = CurrentWord;
                CurrentWordChars = new char[curword.Length];
                for (var i = 0; i < curword.Length; i++) {
                    CurrentWordChars[i] = curword[i];
                }

                var currentGameChars = SecurePlayerPrefs.GetString(DailyWordGameSavedatas.CurrentWordGameChars.ToString());
                // Falls back to the word's own letters when no pool was saved.
                CurrentWordGameChars = string.IsNullOrEmpty( currentGameChars )
                    ? CurrentWord.ToCharArray()
                    : currentGameChars.ToCharArray();

                return;
            }
        }

		// Loaded on every draw and unloaded in the finally block, even if parsing throws.
		TextAsset words = Resources.Load("WordGameWords", typeof(TextAsset)) as TextAsset;

		try
		{
			// Words may be separated by commas or newlines; empty entries (a trailing newline, a comma
			// before a newline) are dropped. Trim below strips stray spaces and carriage returns, and
			// ToLower makes history matches case-insensitive.
			string[]  allWords = words.text.Split( new[] {',', '\n'}, StringSplitOptions.RemoveEmptyEntries );

			var lastWords = new List<String>( WordHistorySize + 1 );
			// History is stored newest first, one word per line.
			lastWords.AddRange( SecurePlayerPrefs.GetString( DailyWordGameSavedatas.LastWordGameWords.ToString() ).Split(new []{'\n'}, StringSplitOptions.RemoveEmptyEntries ) );

			// fetch next word
			do
			{
                // Draws again until the word is absent from history, comparing the trimmed,
                // lower-cased form.
                CurrentWord = allWords[ UnityEngine.Random.Range( 0, allWords.Length ) ].Trim().ToLower();
			} while ( lastWords.FindIndex( word => word == CurrentWord ) != -1 );

			// generate all '_' array
			CharsToComplete = new char[CurrentWord.Length];
			for (var i = 0; i < CharsToComplete.Length;i++) {
				CharsToComplete[i] = BlankChar;
			}

			// generate array of currentword chars
			CurrentWordChars = new char[CurrentWord.Length];

            // Collects each letter once in first-seen order; for "apple" the pool is a, p, l, e
            // and CharsToComplete becomes "_____".
            var distinctChars = new List<char>();
			for( int i = 0; i < CurrentWord.Length; i++ )
			{
				CurrentWordChars[i] = CurrentWord[i];
                if (!distinctChars.Contains(CurrentWord[i]))
                {
                    distinctChars.Add(CurrentWord[i]);
                }
			}

            CurrentWordGameChars = distinctChars.ToArray();
            SecurePlayerPrefs.SetString(DailyWordGameSavedatas.CurrentWordGameChars.ToString(), new string(CurrentWordGameChars));

			// save whole thing
			SecurePlayerPrefs.SetString(DailyWordGameSavedatas.CharsToComplete.ToString(), new string( CharsToComplete ) );

			// A new word starts uncompleted, unrewarded and with no helper uses spent.
			IsCompleted = false;
			IsRewarded = false;
			ShouldShowRewardScreen = false;
			WordHelperCount = 0;
            
			// Saving today's date makes later calls on the same day take the restore path.
			SecurePlayerPrefs.SetString(DailyWordGameSavedatas.LastWordGameDate.ToString(), System.DateTime.Now.Ticks.ToString() );

			lastWords.Insert( 0, CurrentWord );
			// With 20 saved words plus the new one, only the first 20 are written, dropping the
			// oldest.
			int wordCountToSave = Math.Min( lastWords.Count, WordHistorySize );

			var stringToSave = new StringBuilder();

			for( int i = 0; i < wordCountToSave; i++ )
				stringToSave.AppendLine( lastWords[i] );

			SecurePlayerPrefs.SetString(DailyWordGameSavedatas.LastWordGameWords.ToString(), stringToSave.ToString());

			Debug.Log( string.Format ("WordGame - New word: {0} CharsToComplete: {1} CurrentWordChars: {2}", CurrentWord, new String( CharsToComplete  ), new String( CurrentWordChars )) );
		}
		finally
		{
			Resources.UnloadAsset( words );
		}
    }

    public static Boolean CanBuyNewWord() {
        return Froggy.Coins >= NewWordPrice;
    }

    /// <summary>
    /// Deleting the date key forces PickNewWord to draw a fresh word whatever the day; coins are
    /// deducted only after the draw, and nothing happens when coins are short.
    /// </summary>
    public static void BuyNewWord() 
    {
        if (CanBuyNewWord()) 
        {
            SecurePlayerPrefs.DeleteKey(DailyWordGameSavedatas.LastWordGameDate.ToString());

            PickNewWord();
            
            Froggy.Coins -= NewWordPrice;
            GA_Froggy.TrackEvent(GA_Froggy.Category.WordGame, GA_Froggy.Action.WordRequest, string.Empty, 1);
        }
    }

    /// <summary>
    /// Same as BuyNewWord but free and untracked.
    /// </summary>
    public static void GiveNewWord() {
        SecurePlayerPrefs.DeleteKey(DailyWordGameSavedatas.LastWordGameDate.ToString());
        PickNewWord();
    }

    /// <summary>
    /// Reveals the first blank position holding the letter. For "apple" with "_p___", picking 'p'
    /// finds index 1, sees it filled, searches again from 2, and reveals index 2. If no blank
    /// position matches, it returns AlreadyPicked.
    /// </summary>
    public static PickState PickChar(char value)
    {
        if (IsCompleted)
            return PickState.AlreadyCompleted;

        int idx = 0;

        do
		{
			idx = CurrentWordCharsIndexOf( value, idx );
            if (idx < CharsToComplete.Length && idx != -1 && CharsToComplete[idx] != WordGame.BlankChar)
                idx = CurrentWord.IndexOf(value, idx + 1);

        }while( idx < CharsToComplete.Length && idx != -1 && CharsToComplete[idx] != WordGame.BlankChar );

        if (idx == -1 || idx >= CharsToComplete.Length)
            return PickState.AlreadyPicked;

        CharsToComplete[idx] = value;

        // Only a successful reveal spends a helper slot.
        if (FroggyItems.HasFeature(Features.WordHelper) && WordHelperCount < FroggyItems.GetValue(Features.WordHelper))
            WordHelperCount++;

        // Saves progress after each reveal so a restart the same day resumes it.
        SecurePlayerPrefs.SetString(DailyWordGameSavedatas.CharsToComplete.ToString(), new string(CharsToComplete));

        IsCompleted = Array.TrueForAll(CharsToComplete, ch => ch != WordGame.BlankChar);

        if (IsCompleted) FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.WordGameDailyMemoryCompleted);

		// Refreshes the HUD text first, then shows the completion notice if the word is done.
		MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.SetWordGame(WordGame.GenerateGUIString()));

        if (IsCompleted) MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.DWGCompleted());


        return IsCompleted ? PickState.PickedAndCompleted : PickState.Picked;
    }

    /// <summary>
    /// Linear search from startIdx; returns -1 if the letter does not occur from there on.
    /// </summary>
    static Int32 CurrentWordCharsIndexOf(char value, Int32 startIdx)
    {
        for (var i = startIdx; i < CurrentWordChars.Length; i++)
        {
            if (CurrentWordChars[i] == value)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// One gem per letter, e.g. 5 for "apple".
    /// </summary>
    public static Int32 GetGemRewardCount()
    {
        return CurrentWord.Length;
    }

    /// <summary>
    /// Mission progress and tracking happen only when GiveReward actually paid out.
    /// </summary>
    public static Boolean ClaimReward()
    {
        if (GiveReward())
        {
            MissionSystem.IncrementProgress(MissionTypes.Wordgame, 1);
            GA_Froggy.TrackEvent(GA_Froggy.Category.WordGame, GA_Froggy.Action.WordComplete, "gem", GetGemRewardCount());
            return true;
        }
        return false;
    }

    static Boolean GiveReward () {
        // Pays out only after completion and only once per word, since IsRewarded is persisted.
        if (!IsCompleted || IsRewarded) return false;

        Froggy.Gems += GetGemRewardCount();

        IsRewarded = ShouldShowRewardScreen = true;

        return true;
    }

    /// <summary>
    /// While helper uses remain, returns the letter at the first blank position and stamps
    /// LastGenerated; this path leaves LastChar unchanged.
    /// </summary>
    public static char GenerateNextChar()
    {
        if (FroggyItems.HasFeature(Features.WordHelper) && WordHelperCount < FroggyItems.GetValue(Features.WordHelper))
        {
            for (var i = 0; i < CharsToComplete.Length; i++)
                if (CharsToComplete[i] == WordGame.BlankChar)
                {
                    LastGenerated = DateTime.Now;

                    return CurrentWordChars[i];
                }
        }

        char random = WordGame.BlankChar;
        var charCount = WordGame.CurrentWordGameChars.Length;

        // Redraws until the letter differs from the previously returned random letter.
        do
        {
            random = WordGame.CurrentWordGameChars[UnityEngine.Random.Range(0, charCount)];
        }
        while (random == LastChar);

        return LastChar = random;
    }

    /// <summary>
    /// Shows the whole word, using case to mark progress: "apple" with "_pp__" gives "aPPle".
    /// </summary>
    public static String GenerateGUIString()
    {
        if (CurrentWordChars == null) return string.Empty;

        var sb = new StringBuilder(CurrentWordChars.Length);

        for (var i = 0; i < CurrentWordChars.Length; i++)
			sb.Append( CharsToComplete[i] == WordGame.BlankChar
				? char.ToLowerInvariant(CurrentWordChars[i])
				: char.ToUpperInvariant(CurrentWordChars[i]));

        return sb.ToString();
    }

    /// <summary>
    /// Feeds generated letters into PickChar until every position is revealed; each call reveals at
    /// most one position, and letters with no blank position left return AlreadyPicked, so the loop
    /// simply draws again.
    /// </summary>
    public static void Complete()
    {
        if (IsCompleted == false)
        {
            while (IsCompleted == false)
            {
                PickChar(GenerateNextChar());
            }
        }
    }
}
