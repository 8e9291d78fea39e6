/// <summary>
/// IUpdateable
/// </summary>
public interface IUpdateable
{
    bool RegisteredForUpdate
    { get; set; }

    /// <summary>
    /// Receives the current time and the elapsed time step as dTime.
    /// </summary>
    void Update(float currentTime, float dTime);
}
