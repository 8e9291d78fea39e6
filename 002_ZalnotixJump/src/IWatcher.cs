/// <summary>
/// IWatcher
/// </summary>
public interface IWatcher
{
    /// <summary>
    /// The sending VisibilityWatcher is passed, so one watcher can serve several sources.
    /// </summary>
    void OnVisible(VisibilityWatcher sender);
    void OnInvisible(VisibilityWatcher sender);
}
