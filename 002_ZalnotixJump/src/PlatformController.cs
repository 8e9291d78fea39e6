/*
 * Holds the platform behaviour shared by every type. The factory keeps one instance per type, so
 * all per-platform state lives on the PlatformBase passed into each call. Initialize builds the
 * linked skeleton object and the physics collider. The visibility hooks register the platform for
 * updates or send it to DestroyPlatform. Trigger and update hooks do nothing here and are
 * overridden per type. Jump fires the jump particle and records mission and goal progress.
 */
#undef EXPORT_MODE

using UnityEngine;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

public class PlatformController
{
	/// <summary>
	/// Depth used both as the skeleton's local z offset and as the collider's z size.
	/// </summary>
	public const float ZOffset = 100;
	
	public const float VisibilityCheckTime = 0.1f;
	
	public PlatformController ()
	{
	}
	
	public PlatformController (int objId)
	{
		LinkedObjectId = objId;
	}
	
	public int LinkedObjectId { get; protected set; }
	
	
	public virtual void Initialize (PlatformBase platform)
	{
		platform.LinkedObject = new FJObjectImpl(LinkedObjectId);
		platform.LinkedObject.SkeletonImpl.Root.Trans.parent = platform.Trans;
		platform.LinkedObject.SkeletonImpl.Root.Trans.localPosition = new Vector3(0.0f, 0.0f, ZOffset);
		
		CreateCollider(platform);
	}
	
	public virtual void PoppedOutFromStore(PlatformBase platform)
	{
	}
	
	public virtual void PushedToStore(PlatformBase platform)
	{
	}
	
	public virtual void OnVisible (PlatformBase platform)
	{
		// Registers only a platform that moves or needs updates, and only when it is neither
		// registered yet nor recycled.
		if (!platform.RegisteredForUpdate)
		{
			if (platform.IsMoveable || platform.NeedUpdate)
			{
				if (!platform.Recicled)
				{
					UpdateManager.Register (platform);
				}
			}
		}
	}
	
	public virtual void OnInvisible (PlatformBase platform)
	{
		// Destroys at once when nothing is visible or the object is inactive. Otherwise a
		// coroutine on the platform keeps checking.
		if (!platform.IsVisible () || !platform.gameObject.activeInHierarchy)
		{
			platform.DestroyPlatform ();
		}
		else
			platform.StartCoroutine (CheckVisibility(platform));
	}

	/// <summary>
	/// The do-while waits at least one 0.1 second interval. It then checks IsVisible every 0.1
	/// seconds and destroys the platform once it is no longer seen.
	/// </summary>
	IEnumerator CheckVisibility(PlatformBase platform)
	{
		do
		{
			yield return new WaitForSeconds (VisibilityCheckTime);

		} while (platform.IsVisible ());

		platform.DestroyPlatform ();
	}

	public virtual void OnDestroy(PlatformBase platform)
	{
		platform.DestroyPlatform (true);
		
		if (platform.LinkedObject != null)
		{
			platform.LinkedObject.Destroy ();
			platform.LinkedObject = null;
		}
	}
	
	public virtual void OnFroggyEnter(PlatformBase platform, Collider col)
	{}
	
	public virtual void OnFroggyStay(PlatformBase platform, Collider col)
	{}
	
	public virtual void OnFroggyExit(PlatformBase platform, Collider col)
	{}
	
	public virtual void Update(PlatformBase platform, float currentTime, float dTime)
	{}
	
	public virtual void LateUpdate(PlatformBase platform, float currentTime, float dTime)
	{
	}
	#region Declaration of inner worker methods
	/// <summary>
	/// Base jump bookkeeping. An extra moving-platform mission tick is counted when IsMoveable is
	/// true; mode, playSound and offset are not used here.
	/// </summary>
	protected virtual void Jump(PlatformBase platform, JumpModes mode, bool playSound, float offset)
	{		
		platform.SetJumped();

        MissionSystem.IncrementProgress(MissionTypes.JumpOnPlatform, platform.ControllerType, 1);

        if (platform.IsMoveable)
            MissionSystem.IncrementProgress(MissionTypes.JumpOnMovingPlatform, 1);

        Gamelogic.Instance.CheckEvent(eGoals.JumpNTimes, 1);
	}
	
	#endregion
	
	#region Creating Collider
	GameObject CreateCollider(PlatformBase platform)
	{
		// The width runs from the left to the right jump point. The height is the y difference
		// between them, and the centre y is their average. For example, x -60 and 60 with y 15 and
		// -15 give size 120 × 30 and centre y 0.
		float left = platform.LinkedObject.SkeletonImpl.LinkedSkeleton.JumpPosLeft.x;
		float right = platform.LinkedObject.SkeletonImpl.LinkedSkeleton.JumpPosRight.x;
		float centerCorr = (platform.LinkedObject.SkeletonImpl.LinkedSkeleton.JumpPosLeft.y - 
		                    platform.LinkedObject.SkeletonImpl.LinkedSkeleton.JumpPosRight.y);
		float center = (platform.LinkedObject.SkeletonImpl.LinkedSkeleton.JumpPosLeft.y + 
		                platform.LinkedObject.SkeletonImpl.LinkedSkeleton.JumpPosRight.y) / 2;
		
		platform.gameObject.layer = LayerMask.NameToLayer("Platform");

		// A kinematic rigidbody with no gravity lets Unity report collider contacts while the
		// platform's position is set by code.
		Rigidbody rigid = platform.gameObject.AddComponent<Rigidbody>();
		rigid.useGravity = false;
		rigid.isKinematic = true;
		
		BoxCollider coll = platform.gameObject.AddComponent<BoxCollider>();
		coll.size = new Vector3(right - left, centerCorr, ZOffset);
		coll.center = new Vector3(0.0f, center, 0.0f);
		
		return platform.gameObject;
	}
	#endregion
}
