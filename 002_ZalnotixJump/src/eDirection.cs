/// <summary>
/// Directions numbered 0 to 4; none is last, so the default value is left.
/// </summary>
public enum eDirection
{
	left,
	right,
	up,
	down,
	none
}
