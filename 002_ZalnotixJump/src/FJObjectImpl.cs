/*
 * Runs one object instance: it loads the definition from ObjectStore by id, borrows a skeleton
 * from FJGraveyard, and moves through the definition's named states, each of which picks sprites
 * and animations. Animations start at once or after a random delay timed in Update. Skeleton
 * events drive the rest: they register with UpdateManager when an animation starts and swap
 * sprites on set frames. On animation end they schedule the next random animation, switch state,
 * or unregister. Destroy unhooks those events and returns or purges the skeleton.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ZalnotixJump;

public sealed class FJObjectImpl : IUpdateable
{
	public event Action<FJObjectImpl, FJObjectState, FJObjectState> OnStateChanged;

	public event Action<FJObjectImpl, FJSpriteChangeAnim> OnStartSpriteAnim;
	public event Action<FJObjectImpl, FJSpriteChangeAnim> OnEndSpriteAnim;

	public int LinkedObjectId			{ get; private set; }
	public FJObjectState CurrentState	{ get; private set; }
	public FJObject LinkedObject		{ get; private set; }
	public FJSkeletonImpl SkeletonImpl	{ get; private set; }
	/// <summary>
	/// The pending delay in whole seconds, measured from LastAnimation; 0 means no animation is
	/// pending.
	/// </summary>
	public int NextAnimation			{ get; private set; }
	public float LastAnimation			{ get; private set; }
	public bool RegisteredForUpdate		{ get; set; }

	public bool IsDisabled				{ get; private set; }

	public bool DisableEndSprites		{ get; set; }

	/// <summary>
	/// Set for the whole of SetState, including its events; while it is set, the anim-end handler
	/// does not start another state switch.
	/// </summary>
	public bool IsInStateChange { get; private set; }

	public FJObjectImpl(int objectId)
	{
		LinkedObjectId = objectId;
		// ApplyLinks must run first, because SetState reads LinkedObject and SkeletonImpl.
		ApplyLinks();
		SetDefaultState();
	}

	public void Update(float currentTime, float dTime)
	{
		if (IsDisabled)
			return;

		// Example: LastAnimation 12.0 and NextAnimation 4 fire at currentTime 16.0 or later. The
		// timer is then cleared until a state change or an animation end schedules another.
		if (NextAnimation != 0 && currentTime >= (LastAnimation + NextAnimation))
		{
			PlayRandomAnim();
			NextAnimation = 0;
		}

		SkeletonImpl.UpdateActors(currentTime, dTime);
	}

	public void Enable()
	{
		if (!IsDisabled) return;

		IsDisabled = false;

		SkeletonImpl.Enable();
		// Only an idle skeleton restarts the state's idle behaviour, using the same rules as
		// SetState.
		if (!SkeletonImpl.IsAnimating)
		{				
			if (CurrentState.RandomAnimIsEnabled &&
				null != CurrentState.Animations)
				SelectNextAnimation();
			else
			{
				NextAnimation = 0;

				if (null != CurrentState.Animations)
					PlayRandomAnim();
			}
		}
	}

	public void Disable()
	{
		if (IsDisabled) return;

		IsDisabled = true;

		SkeletonImpl.Disable();
	}

	public void SetDefaultState()
	{
		SetState(LinkedObject.DefaultState.Name);
	}

	public bool HasState(string state)
	{
		return LinkedObject.States.FindIndex( st => st.Name == state ) != -1;
	}

	public void SetState(string state)
	{
		IsInStateChange = true;
		try
		{
			var oldState = CurrentState;
			var idx = LinkedObject.States.FindIndex( st => st.Name == state ); 
			// An unknown name is logged and the current state is kept; finally still clears
			// IsInStateChange.
			if (-1 == idx)
			{
				UnityEngine.Debug.LogError("State not found: " + state);
				return;
			}
			CurrentState = LinkedObject.states[idx];
			SkeletonImpl.SetState(CurrentState.Id);

			// States with random animation wait for a timed delay. Other states play one of their
			// animations at once, or none if the list is null.
			if (CurrentState.RandomAnimIsEnabled &&
				null != CurrentState.Animations)
				SelectNextAnimation();
			else
			{
				NextAnimation = 0;

				if (null != CurrentState.Animations)
					PlayRandomAnim();
			}

			// Raised after the skeleton and animation are updated; on the constructor's call,
			// oldState is the property's default.
			if (null != OnStateChanged)
				OnStateChanged(this, oldState, CurrentState);
		}
		finally
		{
			IsInStateChange = false;
		}
	}

	public void SetState(params string[] states )
	{
		if (null == states || 0 == states.Length)
			throw new ArgumentException();
		
		// Unity's int Range excludes the max, so each name has an equal chance.
		var nextStateIdx = UnityEngine.Random.Range(0, states.Length);
		var nextState = states[nextStateIdx];
		SetState(nextState);
	}

	public void Destroy()
	{
		Destroy(false);
	}

	public void Destroy(bool purgeSkeleton)
	{
		if (null == SkeletonImpl)
			return;
		// A null SkeletonImpl means the object was already destroyed, so repeat calls return
		// early. Handlers are removed before the skeleton is buried for reuse or purged, so a
		// reused skeleton no longer calls into this object.
		UpdateManager.Unregister(this);
		SkeletonImpl.AnimStateChanged -= SkeletonImplAnimStateChanged;
		SkeletonImpl.AnimFrameChanged -= SkeletonImpl_AnimFrameChanged;
		if (!purgeSkeleton)
		{
			FJGraveyard.Bury(SkeletonImpl);
		}
		else
		{
			SkeletonImpl.Purge();
		}
		SkeletonImpl = null;
		LinkedObject = null;
	}

	public FJBoneImpl GetFirstBoneWithSprite()
	{
		return SkeletonImpl.GetFirstBoneWithSprite();
	}

	private void ApplyLinks()
	{
		try
		{
			// A failed lookup is logged with the id and rethrown.
			LinkedObject = ObjectStore.Objects[LinkedObjectId];
		}
		catch
		{
			UnityEngine.Debug.LogError("Can't find FJObject: " + LinkedObjectId);
			throw;
		}

		if (LinkedObject == null)
			UnityEngine.Debug.LogError(string.Format("Object with id {0} not found!", LinkedObjectId));

		// The skeleton comes from FJGraveyard.Summon and goes back through Bury in Destroy.
		SkeletonImpl = FJGraveyard.Summon(LinkedObject.SkeletonId);
		SkeletonImpl.AnimStateChanged += SkeletonImplAnimStateChanged;
		SkeletonImpl.AnimFrameChanged += SkeletonImpl_AnimFrameChanged;
	}

	private void SkeletonImpl_AnimFrameChanged(Int16 frameIdx, AnimStates state)
	{
		if (null == LinkedObject.StartSpriteAnims) return;//shortcut
		if (null == SkeletonImpl.CurrentAnimation) return;//shortcut
		// Negative frames are the blend-in and move-to-rest frames, which carry no sprite changes.
		if (frameIdx < 0) return; //shortcut

		Dictionary<byte, List<FJSpriteChangeAnim>> spriteAnims;
		List<FJSpriteChangeAnim> changers;

		// End changers for a frame run before start changers, so if both touch a bone on the same
		// frame, the new sprite wins. Each start changer stores the state's sprite in
		// OriginalSpriteId so the matching end changer can restore it. Events fire only for
		// changers that have a ClothState.
		if (!DisableEndSprites &&
			LinkedObject.EndSpriteAnims.TryGetValue(SkeletonImpl.CurrentAnimation.Name,out spriteAnims) &&
			spriteAnims.TryGetValue((byte)frameIdx,out changers))
		{
			foreach (var sp in changers)
			{
				var bone = SkeletonImpl.GetBoneById(sp.BoneId);
				if (null != bone && null != bone.Sprite)
				{
					bone.Sprite.ChangeSprite(sp.OriginalSpriteId);
				}

				if (null != OnEndSpriteAnim && !string.IsNullOrEmpty(sp.ClothState))
					OnEndSpriteAnim(this, sp);
			}
		}

		if (LinkedObject.StartSpriteAnims.TryGetValue(SkeletonImpl.CurrentAnimation.Name,out spriteAnims) &&
			spriteAnims.TryGetValue((byte)frameIdx,out changers))
		{
			foreach (var sp in changers)
			{
				var bone = SkeletonImpl.GetBoneById(sp.BoneId);
				if (null != bone && null != bone.Sprite)
				{
					sp.OriginalSpriteId = bone.LinkedBone.GetLink(CurrentState.Id);
					bone.Sprite.ChangeSprite(sp.SpriteId);
				}

				if (null != OnStartSpriteAnim && !string.IsNullOrEmpty(sp.ClothState))
					OnStartSpriteAnim(this, sp);
			}
		}
	}

	private void ResetSprites()
	{
		if (null == LinkedObject.EndSpriteAnims) return;//shortcut
		if (null == SkeletonImpl.CurrentAnimation) return;//shortcut
		if (DisableEndSprites) return; //shortcut

		Dictionary<byte, List<FJSpriteChangeAnim>> spriteAnims;
		List<FJSpriteChangeAnim> changers;
		if (LinkedObject.EndSpriteAnims.TryGetValue(SkeletonImpl.CurrentAnimation.Name, out spriteAnims))
		{
			// End changers keyed at the animation's Frames count are applied here, at animation
			// end.
			if (spriteAnims.TryGetValue(SkeletonImpl.CurrentAnimation.Frames, out changers))
			{
				foreach (var sp in changers)
				{
					var bone = SkeletonImpl.GetBoneById(sp.BoneId);
					if (null != bone && null != bone.Sprite)
					{
						bone.Sprite.ChangeSprite(sp.OriginalSpriteId);
					}

					if (null != OnEndSpriteAnim && !string.IsNullOrEmpty(sp.ClothState))
						OnEndSpriteAnim(this, sp);
				}
			}
		}
	}

	private void SkeletonImplAnimStateChanged(AnimStates state)
	{
		switch (state)
		{
			case AnimStates.Started: // Started animation or reset started
			case AnimStates.ResetStarted:
				if (!RegisteredForUpdate)
					UpdateManager.Register(this);
				break;
				
			// Ended may start a move back to rest, then falls through to the ResetEnded handling.
			case AnimStates.Ended: // Anim ended
				ResetSprites();
				if (CurrentState.MoveBonesBackToDefault)
					SkeletonImpl.MoveToDefaultPosition();
				goto case AnimStates.ResetEnded;
			case AnimStates.ResetEnded: // Reset ended
				ResetSprites();
				if (CurrentState.RandomAnimIsEnabled && CurrentState.Animations != null)
					SelectNextAnimation();
				else
				{
					// If a move back to rest has just begun, this waits for its ResetEnded. After
					// that the state switches to TargetState, or to the default state when it is
					// empty, unless a SetState is already running; otherwise the object
					// unregisters.
					if (!SkeletonImpl.IsAnimating && !SkeletonImpl.IsMoveingToDefaultPosition)
					{
						if (CurrentState.SwitchStateOnAnimEnd && !IsInStateChange)
						{
							if (string.IsNullOrEmpty(CurrentState.TargetState))
							{
								SetDefaultState();
							}
							else
							{
								SetState(CurrentState.TargetState);
							}
						}
						else
						{
							// Animation ended so no need for update
							UpdateManager.Unregister(this);
						}
					}
				}
				break;
		}
	}

	private void SelectNextAnimation()
	{
		// Unity's int Range excludes the max, so min 3 and max 6 give a delay of 3, 4 or 5
		// seconds.
		NextAnimation = UnityEngine.Random.Range(CurrentState.RandomAnimMinInterval, CurrentState.RandomAnimMaxInterval);
		LastAnimation = UnityEngine.Time.time;

		// Update drives the timer, so the object must be registered.
		if (!RegisteredForUpdate)
			UpdateManager.Register(this);
	}

	private void PlayRandomAnim()
	{
		var nextAnimNameIdx = UnityEngine.Random.Range(0, CurrentState.Animations.Length);
		var nextAnim = CurrentState.Animations[nextAnimNameIdx];
		SkeletonImpl.PlayAnimation(nextAnim); // start animation
	}

	public override string ToString()
	{
		return string.Format("{0} - {1} : {2} {3}", LinkedObject != null ? LinkedObject.ToString() : string.Empty,
			SkeletonImpl != null ? SkeletonImpl.ToString() : string.Empty,
			CurrentState.ToString(), IsDisabled ? "Disabled" : "Enabled");
	}
}
