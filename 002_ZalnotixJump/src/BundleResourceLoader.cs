// BundleResourceLoader: loads a named asset of a given type from an AssetBundle on the next frame and calls the IBundleContract back.
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public sealed class BundleResourceLoader
{
    /// <summary>
    /// The contract gets the asset (null when the bundle lacks it) and the seconds the load took.
    /// </summary>
    public void StartGetResource(AssetBundle bundle, string resourceName, Type type, IBundleContract contract)
    {
        UpdateManager.StartNewCoroutine(Load(bundle, resourceName, type, contract, Time.realtimeSinceStartup));
    }

    private static IEnumerator Load(AssetBundle bundle, string resourceName, Type type, IBundleContract contract, float startTime)
    {
        yield return null;

        Object resource = bundle.Load(resourceName, type);
        contract.ResourceLoaded(resourceName, resource, Time.realtimeSinceStartup - startTime);
    }
}
