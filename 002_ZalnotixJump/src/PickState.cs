/// <summary>
/// PickState
/// </summary>
public enum PickState 
{
    /// <summary>
    /// Picked is zero, so an unset PickState field reads as Picked.
    /// </summary>
    Picked = 0x00
    ,PickedAndCompleted
    ,AlreadyPicked
    ,AlreadyCompleted
}
