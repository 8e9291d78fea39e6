/// <summary>
/// AnimStates
/// </summary>
public enum AnimStates
{
    /// <summary>
    /// Start aliases Started (0) and ResetFinished aliases ResetEnded, so each pair compares equal.
    /// </summary>
    Started
    ,Playing
    ,Ended
    ,ResetStarted
    ,ResetEnded
    ,ResetFinished = ResetEnded
    ,Start = Started
}
