/// <summary>
/// Game-wide enumerations. ThemeIds and eGoals are byte-sized and end in Max, whose value equals
/// the number of members before it: 4 for ThemeIds and 10 for eGoals.
/// </summary>
public enum ThemeIds : byte
{
	None,
	Earth,
	Megapolis,
	Jurassic,
	Max
}

public enum eGameState
{
	Start,
	Ingame,
	End,
	EditMode
}

public enum eGfxPreset
{
	VeryLow,
	Low,
	Mid,
	High,
	VeryHigh
}

public enum eGoals : byte
{
	ReachTheTop,
	JumpOnOneTouchPlatform,
	JumpOnBreakingPlatform,
	JumpOnJumperPlatform,
	BreakAnyPlatform,
	Wormhole,
	LionKing,
	JumpNTimes,
	CollectAllCoins,
	TimeLimit,
	Max
}

public enum eHighScorePart
{
	distance,
	ticket,
	coin,
	gem
}

public enum eState
{
	off,
	left,
	midLeft,
	mid,
	midRight,
	right
}
