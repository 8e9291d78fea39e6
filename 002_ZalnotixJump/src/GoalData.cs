// GoalData: the three goals of a career map with their parameters and completion flags.

/// <summary>
/// Defaults match a pattern file without goal attributes. "Earlier" flags come from saved
/// progress, "Now" flags from the run just finished.
/// </summary>
public class GoalData
{
    public eGoals firstGoal = eGoals.ReachTheTop;
    public int firstGoalParam = 0;
    public eGoals secondGoal = eGoals.CollectAllCoins;
    public int secondGoalParam = 0;
    public eGoals thirdGoal = eGoals.TimeLimit;
    public int thirdGoalParam = 0;

    public bool isFirstGoalCompletedEarlier;
    public bool isSecondGoalCompletedEarlier;
    public bool isThirdGoalCompletedEarlier;
    public bool isFirstGoalCompletedNow;
    public bool isSecondGoalCompletedNow;
    public bool isThirdGoalCompletedNow;
}
