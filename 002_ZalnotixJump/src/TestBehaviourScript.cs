/*
 * Awake requests the "Earth" bundle with this object as the callback, runs Froggy setup, sets the
 * static Loaded flag, and spawns one copy of each platform prefab. BundleLoaded logs the names of
 * every asset in a non-null bundle, and Update maps D to the debug toggle and Escape to quit.
 */
using System;
using UnityEngine;

public class TestBehaviourScript : MonoBehaviour, IBundleContract
{
	public PlatformBase[] Platforms;
    public static bool Loaded = false;
    public int precreatePlatformCount = 100;
    public static char NextChar = '_';

    void Awake() 
    {
		Application.targetFrameRate = -1;
        ObjectStore.BundleLoader.StartGetBundle("Earth",this);

        Froggy.Setup();
        Loaded = true;
        for(var i = 0; i< Platforms.Length; i++)
        {
            var newPlatform = (Instantiate(Platforms[i],Vector3.zero,Quaternion.identity)) as PlatformBase;
            // Instances stack downward 100 units apart from y 400: index 0 sits at y 400 and index
            // 3 at y 100.
            newPlatform.Trans.position = new Vector3(200, 400 - (i*100),0);
        }

        System.GC.Collect();
    }


	void Start() 
    {
        System.GC.Collect();
	}

	private void OnDisable()
    {
	}
	
    void Update() 
    {
        if (Input.GetKeyDown(KeyCode.D)) 
        {
            FeatureDebug.Toggle();
        }
        if (Input.GetKeyDown(KeyCode.Escape)) 
        {
            Application.Quit();
        }
	}

    void OnGUI() 
    {
    }
    PlatformBase GetRandomPlatform() 
    {
        // Always returns index 3, so Platforms needs at least four entries.
        return Platforms[3];
    }

    void AddRandomIngameItem(PlatformBase platform) 
    {
        // About a 20% chance of a random item type; the integer Range excludes 9, giving types 0
        // to 8.
        if (UnityEngine.Random.Range(0,1f)<=0.2f) 
            platform.AttachIngameItem(U3DIngameItem.Create((IngameItemTypes)(byte)UnityEngine.Random.Range(0,9)));
        else 
        {
            var next = WordGame.GenerateNextChar();
            // '_' means the word game has no character to place, so no item is attached.
            if (next != '_') 
            {
                var item = U3DIngameItem.Create(IngameItemTypes.WordGameCharacter);
                // The lambda captures this call's character, so each item's factory builds it with
                // its own letter.
                item.CustomIngameItemFactory = (u3dObj) => new WordGameCharIngameItem(u3dObj, next);
                platform.AttachIngameItem(item);
            }
        }
    }

    public void BundleLoaded(string bundleName, AssetBundle bundle, float loadTime)
    {
        if (bundle!=null)
        {
            var objs = bundle.LoadAll();
            var output = string.Empty;
            foreach(var obj in objs)
            {
                output += string.Format("{0}\n", obj.name);
            }
            Debug.Log (output);
        }
    }

    public void ResourceLoaded(string resourceName, UnityEngine.Object resource, float loadTime)
    {
       
    }
}
