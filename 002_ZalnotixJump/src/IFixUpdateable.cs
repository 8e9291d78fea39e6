/// <summary>
/// IFixUpdateable
/// </summary>
public interface IFixUpdateable
{
    bool RegisteredForFixUpdate
    { get; set; }

    /// <summary>
    /// Receives the current time and the elapsed time step as dTime.
    /// </summary>
    void FixUpdate(float currentTime, float dTime);
}
