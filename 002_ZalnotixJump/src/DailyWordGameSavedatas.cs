// DailyWordGameSavedatas: the daily word game's SecurePlayerPrefs keys, each used by its name.

public enum DailyWordGameSavedatas
{
    LastWordGameDate,
    WordGameCurrentWord,
    CharsToComplete,
    CurrentWordGameChars,
    LastWordGameWords,
    WordGameIsRewarded,
    WordGameWordHelperCount,
    WordGameLastGenerated
}
