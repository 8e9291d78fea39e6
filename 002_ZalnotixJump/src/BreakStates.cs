/// <summary>
/// BreakControllerStates
/// </summary>
public enum BreakStates
{
    /// <summary>
    /// None is zero and therefore the value of an unset BreakStates field.
    /// </summary>
    None ,Jumping ,breaking
}
