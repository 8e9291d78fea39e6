/*
 * Drives one skeleton bone at runtime: it builds the bone's sprite and Unity transform under the
 * parent bone's transform, swaps the sprite per object state, and animates local position,
 * rotation and sprite scale between two keyframes. StartAnimation or
 * SetupMoveToDefaultPositionAnimation fills StartKF and EndKF. SetNextFrame then gets frame
 * indices, interpolates between the two keys, and calls AquireNextKeyFrames to advance, loop or
 * stop once EndKF is reached. Keyframe data comes from the owning FJSkeletonImpl through its
 * current animation, its bone lookup and its IsMoveingToDefaultPosition flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZalnotixJump;

public sealed class FJBoneImpl
{
	/// <summary>
	/// A resolved keyframe in the bone's local space; StartKF and EndKF hold values of this type
	/// while interpolating.
	/// </summary>
	private struct KeyFrameDataImpl
	{
		public short Frame;
		public Vector3 Position;
		public Quaternion Rotation;
		public Double Ease;
		public Vector2 Scale;

		public void FromRaw(KeyFrameData kfData, FJBone refData)
		{
			Frame = kfData.Frame;
			// Keyframe positions are offsets from the bone's rest position, so a key of (1,0,5) on
			// a bone resting at (2,3,-1) gives (3,3,-1).
			Position = kfData.Position + refData.Position;
			Position.z = refData.Position.z; // set back z from the bone data
			// Keyframe rotation is negated, as its x is mirrored, and added to the rest angle, which
			// is applied about +z as everywhere else.
			Rotation = Quaternion.AngleAxis(-kfData.Rotation + refData.Rotation, Vector3.forward);
			Ease = kfData.Ease;
			Scale = kfData.Scale;
		}
	}

	//---- Variables
	private const Int16 PreAnimFrameIdx = -3;
	/// <summary>
	/// The current interpolation segment; SetNextFrame blends from StartKF to EndKF, and EndKF.Ease
	/// shapes the curve. Frames below zero belong to blend-ins: -3 to 0 from a moved pose, and -4
	/// to -1 for the move back to rest.
	/// </summary>
	private KeyFrameDataImpl StartKF;
	private KeyFrameDataImpl EndKF;

	//---- Properties
	public FJSkeletonImpl ParentSkeleton { get; private set; }
	public FJSpriteImpl Sprite { get; private set; }
	public FJBone LinkedBone { get; private set; }

	public Boolean IsCreated { get; private set; }
	public int CurrentStateId { get; private set; }
	public GameObject U3DObject { get; private set; }
	public Transform Trans { get; private set; }
	public bool IsAnimating { get; private set; }

	//---- Constructors
	public FJBoneImpl(FJSkeletonImpl parent, FJBone bone)
	{
		ParentSkeleton = parent;
		LinkedBone = bone;
	}

	//---- Methods
	public void SetState(int id)
	{
		// Only a changed id swaps the sprite, using the link the bone data gives for that state.
		if (CurrentStateId != id)
		{
			CurrentStateId = id;
			if (Sprite != null)
				Sprite.ChangeSprite(LinkedBone.GetLink(CurrentStateId));
		}
	}

	public void CreateGameObject()
	{
		// IsCreated makes repeat calls return early, and SetSprite relies on this when it creates
		// parent bones on demand.
		if (IsCreated) return;
		SetSprite(new FJSpriteImpl());
		IsCreated = true;
	}

	public void SetSprite(FJSpriteImpl sprite)
	{
		FJBoneImpl parentBone = null;
		if (LinkedBone.Parent != null)
			parentBone = ParentSkeleton.GetBoneById(LinkedBone.Parent.Id);

		Sprite = sprite;
		U3DObject = Sprite.CreateSprite();

		U3DObject.name = "Bone";
		Trans = Sprite.Trans;

		// The parent's object is created first so its Trans exists. Parenting happens before the
		// local pose is set, so LinkedBone.Position and Rotation are relative to the parent bone.
		if (parentBone != null)
		{
			parentBone.CreateGameObject();//make sure it's created
			Trans.parent = parentBone.Trans;
		}

		Trans.localPosition = LinkedBone.Position;
		Trans.localRotation = Quaternion.AngleAxis(LinkedBone.Rotation, Vector3.forward);
	}

	/// <summary>
	/// Depth-first search in child order: it returns this bone if its sprite is a mesh, otherwise
	/// the first match in the subtree, or null.
	/// </summary>
	public FJBoneImpl GetFirstBoneWithSprite()
	{
		if (Sprite != null && Sprite.IsMesh)
			return this;

		if(LinkedBone.Bones != null)
			for (byte i = 0; i < LinkedBone.Bones.Length; i++)
			{

				FJBoneImpl result = ParentSkeleton.GetBoneById(LinkedBone.Bones[i].Id).GetFirstBoneWithSprite();
				if (result != null)
					return result;
			}

		return null;
	}

	public void Enable()
	{
		if (Sprite == null) return;
		Sprite.Enable();
	}

	public void Disable()
	{
		if (Sprite == null) return;
		Sprite.Disable();
	}

	public void Purge()
	{
		if (Sprite != null)
			Sprite.Purge();
		GameObject.Destroy(U3DObject);
		ParentSkeleton = null;
		LinkedBone = null;
		Sprite = null;
		U3DObject = null;
		Trans = null;
	}

	public bool HasAnimation(string animName)
	{
		if (LinkedBone.AnimationDatas == null)
			return false;

		return LinkedBone.AnimationDatas.ContainsKey(animName);
	}

	public bool IsMoved()
	{
		bool moved = false;
		try
		{
			// Compares the live transform with the rest pose using Unity's approximate == for
			// Quaternion and Vector3. A null Trans throws here; the error is logged with the bone
			// id and name and then rethrown.
			moved = (Trans.localRotation != Quaternion.AngleAxis(LinkedBone.Rotation, Vector3.forward) || Trans.localPosition != LinkedBone.Position);
		}
		catch (Exception ex)
		{
			Debug.LogError("Error with bone: " + LinkedBone.Id + " " + LinkedBone.Name);
			throw ex;
		}

		return moved;
	}

	public Int16 StartAnimation(string animName)
	{
		IsAnimating = true;
		SetupStartKeyFrames();
		// Returns the frame where the first segment starts: -3 when blending in from a moved pose,
		// otherwise 0 or the first keyframe's frame.
		return StartKF.Frame;
	}

	public void StopAnimation()
	{
		IsAnimating = false;

		// reset to original scale
		if (Sprite != null) Sprite.SetScale(Vector3.one);
	}

	public void SetNextFrame(Int16 currentFrameIdx, float currentTime, float dTime)
	{
		// Frames before the segment start are ignored, so a bone starting at 0 stays still while
		// other bones blend in from -3.
		if (currentFrameIdx < StartKF.Frame) return;

		// Unity's bool check catches a destroyed transform, and the animation stops instead of
		// touching it.
		if (!Trans)
		{
			StopAnimation();
			return;
		}

		if (currentFrameIdx >= EndKF.Frame)
		{
			// This may rewind currentFrameIdx to 0 on a loop, or clear IsAnimating at the end.
			currentFrameIdx = AquireNextKeyFrames(currentFrameIdx);
			if (!IsAnimating)
				return;
		}

		// Equal frames would make the division below divide by zero.
		if (EndKF.Frame == StartKF.Frame)
			return;

		// Example: StartKF at 10, EndKF at 20 and frame 15 give 0.5; with Ease 2 this becomes
		// 0.25, so the motion starts slowly. A value of 0 skips the ease so the start pose holds,
		// and Lerp clamps anything above 1.
		float percentage = ((currentFrameIdx - StartKF.Frame) / (float)(EndKF.Frame - StartKF.Frame));
		if (percentage != 0 && EndKF.Ease != 1)
			percentage = (float)Math.Pow(percentage, EndKF.Ease); // apply tweening

		//position
		Trans.localPosition = Vector3.Lerp(StartKF.Position, EndKF.Position, percentage);

		//Rotation
		Trans.localRotation = Quaternion.Lerp(StartKF.Rotation, EndKF.Rotation, percentage);

		// scale
		Sprite.SetScale(Vector2.Lerp(StartKF.Scale, EndKF.Scale, percentage));
	}

	private void SetupStartKeyFrames()
	{
		// The bone needs a non-empty key list for the current animation name, or the dictionary
		// lookup or frames[0] throws.
		KeyFrameData[] frames = LinkedBone.AnimationDatas[ParentSkeleton.CurrentAnimation.Name];
		KeyFrameData first = frames[0]; // get first keyframe

		// There are three cases. A moved bone blends from its live pose at -3 to the rest pose at
		// 0, or straight to a key at frame 0 or earlier. An unmoved bone with a late first key
		// rests from 0 until that key. In all other cases the segments start at the first key.
		if (IsMoved()) // this also checks if there is assigned transform
		{
			StartKF.Frame = PreAnimFrameIdx;
			StartKF.Position = Trans.localPosition;
			StartKF.Rotation = Trans.localRotation;
			StartKF.Ease = 1;
			// Rest-pose scale comes from the sprite mesh's current local scale, or one when there
			// is no mesh.
			StartKF.Scale = Sprite != null && Sprite.SpriteMesh != null ? (Vector2)Sprite.SpriteMesh.transform.localScale : Vector2.one;

			if (first.Frame > 0)
			{
				EndKF.Frame = 0;
				EndKF.Position = LinkedBone.Position;
				EndKF.Rotation = Quaternion.AngleAxis(LinkedBone.Rotation, Vector3.forward);
				EndKF.Ease = 1;
				EndKF.Scale = Sprite != null && Sprite.SpriteMesh != null ? (Vector2)Sprite.SpriteMesh.transform.localScale : Vector2.one;
			}
			else
				EndKF.FromRaw(first, LinkedBone);
		}
		else if (first.Frame > 0)
		{
			StartKF.Frame = 0;
			StartKF.Position = LinkedBone.Position;
			StartKF.Rotation = Quaternion.AngleAxis(LinkedBone.Rotation, Vector3.forward);
			StartKF.Ease = 1;
			StartKF.Scale = Sprite != null && Sprite.SpriteMesh != null ? (Vector2)Sprite.SpriteMesh.transform.localScale : Vector2.one;
			EndKF.FromRaw(first, LinkedBone);
		}
		else
		{
			StartKF.FromRaw(first, LinkedBone);
			if (frames.Length == 1)
			{
				// A single key is held unchanged until the last frame, Frames - 1.
				EndKF = StartKF;
				EndKF.Frame = (Int16)(ParentSkeleton.CurrentAnimation.Frames - 1);
			}
			else
				EndKF.FromRaw(frames[1], LinkedBone);
		}
	}

	private Int16 AquireNextKeyFrames(Int16 currentFrameIdx)
	{
		// During the move back to rest there is only one segment. IsAnimating clears only once the
		// frame passes EndKF, so frame -1 is still applied at full weight.
		if (ParentSkeleton.IsMoveingToDefaultPosition)
		{
			if (currentFrameIdx > EndKF.Frame)
			{
				IsAnimating = false;
			}
			return currentFrameIdx;
		}

		string animName = ParentSkeleton.CurrentAnimation.Name;
		KeyFrameData[] frames = LinkedBone.AnimationDatas[animName];
		// Past the end, a looping animation rebuilds its first segment without the moved case and
		// returns 0 to restart; here a single key holds until Frames. Otherwise IsAnimating is
		// cleared.
		if (currentFrameIdx >= ParentSkeleton.CurrentAnimation.Frames)
		{
			if (ParentSkeleton.CurrentAnimation.Loop)
			{
				KeyFrameData first = frames[0]; // get first keyframe

				if (first.Frame > 0)
				{
					StartKF.Frame = 0;
					StartKF.Position = LinkedBone.Position;
					StartKF.Rotation = Quaternion.AngleAxis(LinkedBone.Rotation, Vector3.forward);
					StartKF.Ease = 1;
					StartKF.Scale = Sprite != null && Sprite.SpriteMesh != null ? (Vector2)Sprite.SpriteMesh.transform.localScale : Vector2.one;
					EndKF.FromRaw(first, LinkedBone);
				}
				else
				{
					StartKF.FromRaw(first, LinkedBone);
					if (frames.Length == 1)
					{
						EndKF = StartKF;
						EndKF.Frame = ParentSkeleton.CurrentAnimation.Frames;
					}
					else
						EndKF.FromRaw(frames[1], LinkedBone);
				}
				return 0;
			}
			else
				IsAnimating = false;
		}

		// On the last frame the current segment is kept, so SetNextFrame still applies its end
		// pose; advancing here would make StartKF equal EndKF and skip that pose.
		if (currentFrameIdx != ParentSkeleton.CurrentAnimation.Frames - 1)
		{
			// The previous end becomes the new start; if no later key exists, EndKF still equals
			// StartKF and the pose is held until Frames - 1. Example: with keys at 0, 10 and 20 in
			// a 30-frame animation, frame 20 gives the segment 20 to 29 with the same pose.
			StartKF = EndKF;

			for (byte i = 0; i < frames.Length; i++) {
				if (frames[i].Frame > StartKF.Frame) {
					EndKF.FromRaw(frames[i], LinkedBone);
					break;
				}
			}

			if (EndKF.Frame <= StartKF.Frame)
			{
				EndKF = StartKF;
				EndKF.Frame = (Int16)(ParentSkeleton.CurrentAnimation.Frames - 1);
			}
		}
		return currentFrameIdx;
	}

	public void SeekInCurrentAnim(Int16 frameIdx)
	{
		string animName = ParentSkeleton.CurrentAnimation.Name;
		KeyFrameData[] frames = LinkedBone.AnimationDatas[animName];

		// Start becomes the last key at or before frameIdx, and end the first key after it. If a
		// side has no such key, it keeps its previous keyframe.
		for (var i = frames.Length - 1; i >= 0; i--)
			if (frames[i].Frame <= frameIdx)
			{
				StartKF.FromRaw(frames[i], LinkedBone);
				break;
			}

		for (var i = 0; i < frames.Length; i++)
			if (frames[i].Frame > frameIdx)
			{
				EndKF.FromRaw(frames[i], LinkedBone);
				break;
			}
	}

	public void SetupMoveToDefaultPositionAnimation()
	{
		IsAnimating = true;
		// The move runs over frames -4 to -1, and the end scale is one, as in StopAnimation.
		StartKF.Frame = PreAnimFrameIdx - 1;
		StartKF.Position = Trans.localPosition;
		StartKF.Rotation = Trans.localRotation;
		StartKF.Ease = 1;
		StartKF.Scale = Sprite != null && Sprite.SpriteMesh != null ? (Vector2)Sprite.SpriteMesh.transform.localScale : Vector2.one;

		EndKF.Frame = -1;
		EndKF.Position = LinkedBone.Id == 1 ? Trans.localPosition : LinkedBone.Position; // we can't move the reference bone (id:1);
		EndKF.Rotation = Quaternion.AngleAxis(LinkedBone.Rotation, Vector3.forward);
		EndKF.Ease = 1;
		EndKF.Scale = Vector2.one;
	}

	public void ResetPosition()
	{
		Trans.localPosition = LinkedBone.Position;
		Trans.localRotation = Quaternion.AngleAxis(LinkedBone.Rotation, Vector3.forward);
		Sprite.SetScale(Vector2.one);
	}

	public FJBoneImpl[] GetBones()
	{
		List<FJBone> bones = LinkedBone.ToBonesList();
		// Holds the bones from ToBonesList, looked up by Id in ParentSkeleton.Bones, plus one
		// extra slot for this bone.
		FJBoneImpl[] result = new FJBoneImpl[bones.Count + 1];
		for (int i = 0; i < bones.Count; i++)
		{
			result[i] = ParentSkeleton.Bones[bones[i].Id];
		}
		result[result.Length - 1] = this; // last is the current bone;
		return result;
	}

	public override string ToString()
	{
		return string.Format("{0} - {1} : {2}", LinkedBone.ToString(), Sprite != null ? Sprite.LinkedSprite.ToString() : string.Empty,
			(IsAnimating ? "Animating" : "Not Animating"));
	}
}
