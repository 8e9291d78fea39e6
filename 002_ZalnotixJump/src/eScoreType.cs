/// <summary>
/// A byte enum whose default value, 0, is None.
/// </summary>
public enum eScoreType : byte
{
	None,
	Top,
	Friend,
	Jackpot
}
