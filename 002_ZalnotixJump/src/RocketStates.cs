/// <summary>
/// RocketControllerStates
/// </summary>
public enum RocketStates
{
     /// <summary>
     /// Values are explicit and spaced apart, so they are not contiguous indices.
     /// </summary>
     Off = 300
    ,Carry = 500
    ,TargetSeek = 1000
}
