/// <summary>
/// ILateUpdateable
/// </summary>
public interface ILateUpdateable
{
    bool RegisteredForLateUpdate
    { get; set; }

    /// <summary>
    /// Receives the current time and the elapsed time step as dTime.
    /// </summary>
    void OnLateUpdate(float currentTime, float dTime);
}
