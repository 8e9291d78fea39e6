/*
 * Maps each platform type to its controller and creates each controller only once. Because the
 * cached instance is shared by every platform of that type, controllers must keep platform state
 * on the PlatformBase. WarmupTable is indexed by the type's byte value; PlatformPool uses it to
 * size each type's list.
 */
#define ANDROID_XML

using UnityEngine;
using System.Collections.Generic;

public static class PlatformControllerFactory
{	
	/// <summary>
	/// PlatformPool rounds each entry with Mathf.ClosestPowerOfTwo before using it as a list
	/// capacity; for example, 13 becomes 16.
	/// </summary>
	public static readonly int[] WarmupTable = new int[]
	{
		48, 7, 16, 13, 21, 26, 16, 7, 1, 0, 0, 1, 2, 1
	};
	
	static Dictionary<byte, PlatformController> Controllers = new Dictionary<byte, PlatformController>();
	
	public static PlatformController Factory(PlatformControllers controllerType, PlatformBase platform)
	{
		PlatformController controller = null;
		
		// A cached controller is returned whatever platform is passed in; the platform argument is
		// not used.
		if(Controllers.TryGetValue((byte)controllerType, out controller))
		{
			return controller;
		}
		else
		{
			switch (controllerType)
			{
			case PlatformControllers.Normal:
				controller = new NormalPlatform();
				break;
			case PlatformControllers.Lowering:
				controller = new LoweringPlatform();
				break;
			case PlatformControllers.OneTouch:
				controller = new OneTouchPlatform();
				break;
			case PlatformControllers.Breaking:
				controller = new BreakingPlatform();
				break;
			case PlatformControllers.Debris:
				controller = new DebrisPlatform();
				break;
			case PlatformControllers.Spike:
				controller = new SpikePlatform();
				break;
			case PlatformControllers.Jumper:
				controller = new JumperPlatform();
				break;
			case PlatformControllers.PowerJumper:
				controller = new PowerJumpPlatform();
				break;
			case PlatformControllers.Wormhole:
				controller = new WormholePlatform();
				break;
			case PlatformControllers.Achievement:
				controller = new AchievementPlatform();
				break;
			case PlatformControllers.Start:
				controller = new StartPlatform();
				break;
			case PlatformControllers.Blink:
				controller = new BlinkPlatform();
				break;
            case PlatformControllers.WormholeExit:
                controller = new WormholeExitPlatform();
                break;
			default:
				// Any type without a case here, such as Max, throws before anything is cached.
				throw new System.NotImplementedException();
			}
			
			Controllers.Add((byte)controllerType, controller);
		}
		
		return controller;
	}

	/// <summary>
	/// After Clear, the next Factory call for each type builds a fresh controller. Platforms
	/// already created keep the one they were given.
	/// </summary>
	public static void Clear ()
	{
		Controllers.Clear();
	}
}
