/*
 * Runs one instance of a stored skeleton: one bone object per defined bone, named animations
 * played by the bones that have them, and a reset that eases moved bones back to their default
 * pose. PlayAnimation or MoveToDefaultPosition fill Actors and set IsAnimating. The caller then
 * drives time through UpdateActors, which steps a shared frame index through sub-loops, loop
 * counts and the end frame, and calls StopAnimation when done. Events report state changes, frame
 * changes and a marker frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalnotixJump;

public sealed class FJSkeletonImpl {
	/// <summary>
	/// Start index for the reset animation; UpdateActors counts it up and ends the reset when it
	/// reaches -1, so the move takes three steps (-3, -2, -1).
	/// </summary>
	public const short ResetPositionAnimFrameIdx = -4;
	public event Action<AnimStates> AnimStateChanged;
	public event Action<short, AnimStates> AnimFrameChanged;
	public event Action OnMarkerReached;

	/// <summary>
	/// Bones is indexed by each bone's Id rather than its position in the definition, so every Id
	/// must be below the bone count; the bone with Id 1 becomes Root. Game objects are created only
	/// after the first pass has filled Bones.
	/// </summary>
	public FJSkeletonImpl(int linkedSkeletonId) {
		LinkedSkeletonId = linkedSkeletonId;
		LinkedSkeleton = ObjectStore.Skeletons[LinkedSkeletonId];
		Bones = new FJBoneImpl[LinkedSkeleton.Bones.Length];
		for (byte i = 0; i < Bones.Length; i++) {
			FJBone boneInfo = LinkedSkeleton.Bones[i];
			if (boneInfo != null) {
				Bones[boneInfo.Id] = new FJBoneImpl(this, boneInfo);
				if (boneInfo.Id == 1) {
					Root = Bones[boneInfo.Id];
				}
			}
		}

		// create u3d objects
		for (byte i = 0; i < Bones.Length; i++) {
			if (Bones[i] != null) {
				Bones[i].CreateGameObject();
			}
		}
	}

	public int LinkedSkeletonId {
		get;
		private set;
	}

	public FJSkeleton LinkedSkeleton {
		get;
		private set;
	}

	public FJBoneImpl[] Bones {
		get;
		private set;
	}

	public FJBoneImpl Root {
		get;
		private set;
	}

	public bool IsAnimating {
		get;
		private set;
	}

	public short CurrentFrameIdx {
		get;
		private set;
	}

	public short LoopCount {
		get;
		private set;
	}

	public short CurrentSubLoopCount {
		get;
		private set;
	}

	public float LastUpdate {
		get;
		private set;
	}

	public FJAnimation CurrentAnimation {
		get;
		private set;
	}

	public List<FJBoneImpl> Actors {
		get;
		private set;
	}

	public bool IsMoveingToDefaultPosition {
		get;
		private set;
	}

	public FJBoneImpl GetBoneById(byte id) {
		return Bones[id];
	}

	public FJBoneImpl GetBoneByName(string name) {
		foreach (FJBoneImpl bone in Bones) {
			if (bone != null && bone.LinkedBone.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase)) {
				return bone;
			}
		}
		return null;
	}

	public void SetState(int id) {
		if (IsAnimating) {
			StopAnimation();
		}

		for (byte i = 0; i < Bones.Length; i++) {
			if (Bones[i] != null) {
				Bones[i].SetState(id);
			}
		}
	}

	#region visibility and interaction

	public bool IsVisible() {
		bool isVisible = false;
		for (int i = 0; Bones != null && i < Bones.Length && !isVisible; i++) {
			FJBoneImpl bone = Bones[i];
			if (bone != null && bone.Sprite != null && bone.Sprite.SpriteRenderer != null && bone.Sprite.SpriteRenderer.isVisible) {
				isVisible = true;
			}
		}
		return isVisible;
	}
	
	public FJBoneImpl GetFirstBoneWithSprite() {
		return Root.GetFirstBoneWithSprite();
	}

	public void Enable() {
		if (Bones != null) {
			for (byte i = 0; i < Bones.Length; i++) {
				if (Bones[i] != null) {
					Bones[i].Enable();
				}
			}
		}
	}

	public void Disable() {
		if (Bones != null) {
			for (byte i = 0; i < Bones.Length; i++) {
				if (Bones[i] != null) {
					Bones[i].Disable();
				}
			}
		}
	}
	
	#endregion

	/// <summary>
	/// Afterwards Bones, Root and LinkedSkeleton are null; Enable, Disable and IsVisible tolerate
	/// that, but PlayAnimation and the other methods dereference them.
	/// </summary>
	public void Purge() {
		for (byte i = 0; Bones != null && i < Bones.Length; i++) {
			if (Bones[i] != null) {
				Bones[i].Purge();
				Bones[i] = null;
			}
		}
		if (Actors != null) {
			Actors.Clear();
		}

		LinkedSkeleton = null;
		Bones = null;
		Root = null;
		CurrentAnimation = null;
		Actors = null;
	}

	public void PlayAnimation(string animName) {
		StopAnimation();
		IsAnimating = true;
		// Starts at -1 and is lowered to the earliest start index any bone reports; a bone
		// starting at -3 makes the skeleton begin at -3, and the first UpdateActors tick steps to
		// -2.
		CurrentFrameIdx = -1;

		CurrentAnimation = LinkedSkeleton.Animations[animName];

		// A looping animation with MinLoop set gets a random count between MinLoop and MaxLoop; 0
		// means no limit, because UpdateActors only counts down a positive LoopCount.
		LoopCount = CurrentAnimation.Loop && CurrentAnimation.MinLoop != 0 ? (byte) UnityEngine.Random.Range(CurrentAnimation.MinLoop, CurrentAnimation.MaxLoop + 1) : (byte) 0;
		CurrentSubLoopCount = CurrentAnimation.SubLoopCount;

		if (Actors != null) {
			Actors.Clear();
		}

		for (byte i = 0; i < Bones.Length; i++) {
			if (Bones[i] != null) {
				FJBoneImpl bone = Bones[i];
				if (bone.HasAnimation(animName)) {
					short startIdx = bone.StartAnimation(animName);
					if (startIdx < CurrentFrameIdx) {
						CurrentFrameIdx = startIdx;
					}
					if (ReferenceEquals(Actors, null)) {
						Actors = new List<FJBoneImpl> (Bones.Length - 1);
					}
					Actors.Add(bone);
				}
			}
		}

		// Play Sound
		if (!String.IsNullOrEmpty(CurrentAnimation.SoundName)) {
			SoundPlayer.Play(new [] {CurrentAnimation.SoundName});
		}
		if (AnimStateChanged != null) {
			AnimStateChanged(AnimStates.Started);
		}
		if (AnimFrameChanged != null) {
			AnimFrameChanged(CurrentFrameIdx, AnimStates.Started);
		}
	}

	/// <summary>
	/// Returns early when neither an animation nor a reset is running, so repeated calls fire no
	/// extra events.
	/// </summary>
	public void StopAnimation() {
		if (!IsAnimating && !IsMoveingToDefaultPosition) {
			return;
		}

		// Both flags are cleared before AnimStateChanged fires, so a handler may start a new
		// animation or reset straight away.
		IsAnimating = false;

		if (Actors != null) {
			for (byte i = 0; i < Actors.Count; i++) {
				Actors[i].StopAnimation();
			}
		}

		bool wasMovingPos = IsMoveingToDefaultPosition;
		IsMoveingToDefaultPosition = false;
		FJAnimation animation = CurrentAnimation;
		if (AnimStateChanged != null) {
			AnimStateChanged(wasMovingPos ? AnimStates.ResetFinished : AnimStates.Ended);
		}
		// CurrentAnimation is only cleared if no handler replaced it; otherwise an animation a
		// handler just started would be lost.
		if (ReferenceEquals(animation, CurrentAnimation)) {
			CurrentAnimation = null;
		}
	}

	private bool AnimateActors(short currentFrameIdx, float currentTime, float dTime) {
		bool isAnimationRunning = true;
		for (byte i = 0; i < Actors.Count; i++) {
			if (Actors[i].IsAnimating) {
				isAnimationRunning = true;
				Actors[i].SetNextFrame(currentFrameIdx, currentTime, dTime);
			}
		}
		return isAnimationRunning;
	}

	/// <summary>
	/// Advances at most one frame per call, once OneFrame scaled by the animation's Scale has
	/// passed since LastUpdate; during a reset CurrentAnimation is null, so the step time comes
	/// from ResetAnimOneFrameTime instead.
	/// </summary>
	public void UpdateActors(float currentTime, float dTime) {
		if (Actors != null && IsAnimating) {
			float oneFrame = IsMoveingToDefaultPosition ? ResetAnimOneFrameTime : CurrentAnimation.OneFrame * CurrentAnimation.Scale;
			if (currentTime - oneFrame >= LastUpdate) {
				bool isAnimationRunning = false;
				// short.MaxValue marks the end frame: actors get the final frame, the index drops
				// to -1, and isAnimationRunning stays false, so this tick normally ends in
				// StopAnimation.
				if (CurrentFrameIdx == short.MaxValue)
				{ // Endframe
					AnimateActors(CurrentAnimation.Frames, currentTime, dTime);
					CurrentFrameIdx = -1; // verzögerung Initframe
				} else {
					CurrentFrameIdx++;
					isAnimationRunning = AnimateActors(CurrentFrameIdx, currentTime, dTime);
				}

				LastUpdate = currentTime;
				CheckEvents();

				if (IsMoveingToDefaultPosition && CurrentFrameIdx == -1) {
					isAnimationRunning = false;
				}

				// Sub-loop: on reaching SubLoopEndFrame with repeats left, jump to one before
				// SubLoopStartFrame so the next tick lands on the start; with start 5, end 10 and
				// count 2, frames 5 to 10 play three times in all.
				if (CurrentAnimation != null && CurrentAnimation.SubLoopEndFrame != 0 && CurrentAnimation.SubLoopEndFrame == CurrentFrameIdx && CurrentSubLoopCount > 0) {
					CurrentSubLoopCount--;
					CurrentFrameIdx = (short)(CurrentAnimation.SubLoopStartFrame - 1);
					for (byte i = 0; i < Actors.Count; i++) {
						Actors[i].SeekInCurrentAnim((short)(CurrentFrameIdx + 1));
					}
					CheckEvents();
				} else if (!isAnimationRunning) {
					StopAnimation();
				} else if (!IsMoveingToDefaultPosition && CurrentFrameIdx == CurrentAnimation.Frames) {
					// With LoopCount 2 the first pass drops it to 1 and restarts, and the second
					// reaches 0 and stops, so the animation plays twice.
					if (LoopCount > 0) {
						LoopCount -= 1;
						if (LoopCount < 1) {
							StopAnimation();
							return;
						}
					}
					// Non-looping animations move to the end-frame marker; looping ones restart at
					// 0 and get their sub-loop repeats back.
					if (!CurrentAnimation.Loop) {
						//auf endanimation setzen
						CurrentFrameIdx = short.MaxValue;
					} else {
						//neustart
						CurrentFrameIdx = 0;
						for (byte i = 0; i < Actors.Count; i++) {
							Actors[i].SeekInCurrentAnim((short)(CurrentFrameIdx + 1));
						}
						CurrentSubLoopCount = CurrentAnimation.SubLoopCount;
						CheckEvents();
					}
				}
			}
		}
	}

	private void CheckEvents() {
		if (AnimFrameChanged != null) {
			AnimFrameChanged(CurrentFrameIdx, IsAnimating ? AnimStates.Started : AnimStates.Ended);
		}
		if (OnMarkerReached != null && CurrentAnimation != null && CurrentAnimation.MarkerPos >= 0 && CurrentFrameIdx == CurrentAnimation.MarkerPos) {
			OnMarkerReached();
		}
	}

	private static float ResetAnimOneFrameTime = 0.0625f;
	/// <summary>
	/// Only non-root bones that IsMoved reports as moved get a reset animation; if none do, nothing
	/// starts and no event fires.
	/// </summary>
	public void MoveToDefaultPosition() {
		if (IsAnimating || IsMoveingToDefaultPosition) {
			StopAnimation();
		}

		if (Actors != null) {
			Actors.Clear();
		}

		for (byte i = 0; i < Bones.Length; i++) {
			FJBoneImpl bone = Bones[i];
			if (bone != null &&
				bone.LinkedBone.Id != 1 && // skip the root node
				bone.IsMoved()) {
				bone.SetupMoveToDefaultPositionAnimation();
				if (ReferenceEquals(Actors, null)) {
					Actors = new List<FJBoneImpl> (Bones.Length - 1);
				}
				Actors.Add(bone);
			}
		}

		if (Actors != null && Actors.Count > 0) {
			IsMoveingToDefaultPosition = true;
			IsAnimating = true;
			// CurrentAnimation is read here, before it is nulled below; 0.0625 is used when no
			// animation is set.
			ResetAnimOneFrameTime = CurrentAnimation == null ? 0.0625f : CurrentAnimation.OneFrame;
			CurrentFrameIdx = ResetPositionAnimFrameIdx;

			CurrentAnimation = null; //for scaling

			if (AnimStateChanged != null) {
				AnimStateChanged(AnimStates.ResetStarted);
			}
		}
	}

	public void MoveToDefaultPositionInstant() {
		if (IsAnimating || IsMoveingToDefaultPosition) {
			StopAnimation();
		}
		
		for (byte i = 0; i < Bones.Length; i++) {
			FJBoneImpl bone = Bones[i];
			if (bone != null &&
			    bone.LinkedBone.Id != 1 && // skip the root node
			    bone.IsMoved()) {
				bone.ResetPosition();
			}
		}
	}
	
	public override string ToString() {
		return string.Format("{0}: {1} {2} - {3}", LinkedSkeleton.ToString(), IsAnimating? "Animating": "Not Animating", CurrentFrameIdx, CurrentAnimation != null? CurrentAnimation.ToString() : String.Empty);
	}
}
