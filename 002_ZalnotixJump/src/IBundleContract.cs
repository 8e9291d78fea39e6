using UnityEngine;

/// <summary>
/// IBundleContract
/// </summary>
public interface IBundleContract
{
    /// <summary>
    /// Is called when this object's resources are all loaded
    /// </summary>
    void BundleLoaded(string bundleName, AssetBundle bundle, float loadTime);

    /// <summary>
    /// Is called when a resource is loaded
    /// </summary>
    void ResourceLoaded(string resourceName, Object resource, float loadTime);
}
