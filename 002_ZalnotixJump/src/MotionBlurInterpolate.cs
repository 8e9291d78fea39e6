// MotionBlurInterpolate: easing helpers used by MotionBlur.
public static class MotionBlurInterpolate
{
    public enum EaseType
    {
        Linear,
        EaseInCirc,
        EaseInExpo
    }

    /// <summary>
    /// Moves from start by distance in proportion to elapsedTime / duration.
    /// </summary>
    public static float Linear(float start, float distance, float elapsedTime, float duration)
    {
        return start + distance * (elapsedTime / duration);
    }
}
