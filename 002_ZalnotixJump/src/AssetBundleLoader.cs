// AssetBundleLoader: opens a named bundle folder under the streaming assets on the next frame, caches it and calls every waiting IBundleContract back.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A bundle asked for again while it loads is opened once; each contract is called once per
/// load. A missing bundle is reported as null and not cached, so a later request tries again.
/// </summary>
public sealed class AssetBundleLoader
{
    private readonly Dictionary<string, AssetBundle> Bundles = new Dictionary<string, AssetBundle>();
    private readonly Dictionary<string, List<IBundleContract>> Waiting = new Dictionary<string, List<IBundleContract>>();

    public void StartGetBundle(string bundleName, IBundleContract contract)
    {
        List<IBundleContract> waiting;
        if (Waiting.TryGetValue(bundleName, out waiting))
        {
            if (!waiting.Contains(contract))
                waiting.Add(contract);
            return;
        }

        Waiting.Add(bundleName, new List<IBundleContract> { contract });
        UpdateManager.StartNewCoroutine(Load(bundleName, Time.realtimeSinceStartup));
    }

    public AssetBundle GetCachedBundle(string bundleName)
    {
        AssetBundle bundle;
        Bundles.TryGetValue(bundleName, out bundle);
        return bundle;
    }

    public void Unload(string bundleName)
    {
        AssetBundle bundle;
        if (Bundles.TryGetValue(bundleName, out bundle))
        {
            Bundles.Remove(bundleName);
            bundle.Unload(false);
        }
    }

    public void Clear()
    {
        foreach (AssetBundle bundle in Bundles.Values)
            bundle.Unload(false);
        Bundles.Clear();
    }

    private IEnumerator Load(string bundleName, float startTime)
    {
        yield return null;

        AssetBundle bundle = GetCachedBundle(bundleName);
        if (bundle == null)
        {
            bundle = AssetBundle.CreateFromFile(Path.Combine(Application.streamingAssetsPath, bundleName));
            if (bundle != null)
                Bundles.Add(bundleName, bundle);
        }

        List<IBundleContract> waiting = Waiting[bundleName];
        Waiting.Remove(bundleName);
        float loadTime = Time.realtimeSinceStartup - startTime;
        foreach (IBundleContract contract in waiting)
            contract.BundleLoaded(bundleName, bundle, loadTime);
    }
}
