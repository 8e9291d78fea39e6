/*
 * Shows one sprite as a textured quad and plays its frame animation. CreateSprite builds a holder
 * with a ScaleNode child. ChangeSprite looks the id up in ObjectStore, builds or resizes the quad
 * mesh under ScaleNode, and assigns the atlas material and UVs. It registers with UpdateManager
 * when the sprite has several frames and no random variation, and Update then steps the UVs frame
 * by frame. Enable, Disable and Purge keep that registration in step with the object's life.
 */
using System;
using UnityEngine;
using ZalnotixJump;
public sealed class FJSpriteImpl : IUpdateable {
	/// <summary>
	/// Last UVs written to the mesh; SetUV compares against them to skip unchanged writes.
	/// </summary>
	private Vector2[] lastuvs = new Vector2[4];

	//static struct for sharing between all FJSprites
	private static int[] Triangles = new[] { 0, 2, 1, 2, 3, 1 };

	public FJSpriteImpl() {}

	public int LinkedSpriteId {
		get;
		private set;
	}

	public FJSprite LinkedSprite {
		get;
		private set;
	}

	public GameObject U3DObject {
		get;
		private set;
	}

	public GameObject ScaleNode {
		get;
		private set;
	}

	public Transform Trans {
		get;
		private set;
	}

	public GameObject SpriteMesh {
		get;
		private set;
	}

	public Vector2 LastSpriteSize {
		get;
		private set;
	}

	public Renderer SpriteRenderer {
		get;
		private set;
	}

	public GameObject BlurNode {
		get;
		set;
	}

	public Mesh Mesh {
		get;
		private set;
	}

	public bool IsMesh {
		get;
		private set;
	}

	public short CurrentFrameIdx {
		get;
		private set;
	}

	public float LastUpdate {
		get;
		private set;
	}

	public bool RegisteredForUpdate {
		get;
		set;
	}

	#region change sprite

	public GameObject CreateSprite() {
		if (U3DObject != null) {
			return U3DObject;
		}

		U3DObject = new GameObject();
		Trans = U3DObject.transform;
		ScaleNode = new GameObject("ScaleNode");
		ScaleNode.transform.parent = U3DObject.transform;

		return U3DObject;
	}

	public void ChangeSprite(int spriteId) {
		CreateSprite();

		if (LinkedSpriteId == spriteId) {
			return;
		}
		UpdateManager.Unregister(this);
		LinkedSpriteId = spriteId;
		CurrentFrameIdx = 0;

		FJSprite sprite;
		if (ObjectStore.Sprites.TryGetValue(LinkedSpriteId, out sprite)) {
			//only move it, when there is a size diff
			bool resize = ResizeMesh(sprite);

			// LinkedSprite must be set before GetSpritePosition, which reads its pivot; ResizeMesh
			// ran first because it compares the new size with LastSpriteSize, which still holds
			// the old sprite's size.
			LinkedSprite = sprite;
			if (resize) {
				SpriteMesh.transform.localPosition = GetSpritePosition();
			}

			if (!IsMesh) {
				// On first use there is no mesh yet, so ResizeMesh returned false and the new quad
				// is positioned here instead.
				if (!SpriteMesh) {
					SpriteMesh = CreateSpriteMesh();
					SpriteMesh.transform.parent = ScaleNode.transform;
//to bone layer
					SpriteMesh.transform.localPosition = GetSpritePosition();
					SpriteMesh.transform.localRotation = Quaternion.identity;
					SpriteMesh.transform.localScale = Vector3.one;
					SpriteRenderer = SpriteMesh.renderer;
				}

				SpriteMesh.SetActive(U3DObject.activeSelf);
				IsMesh = true;
			}

			LastSpriteSize = LinkedSprite.Size;
			// Random-variation sprites show one randomly picked frame and are never registered for
			// animation.
			if (LinkedSprite.RandomVariation) {
				CurrentFrameIdx = (short)UnityEngine.Random.Range(0, LinkedSprite.UVs.Length);
			}
			SpriteMesh.renderer.material = LinkedSprite.Atlas.Material;

			SetMaterial();

			if (LinkedSprite.UVs.Length > 1 && !LinkedSprite.RandomVariation) {
				UpdateManager.Register(this);
			}
		} else {
			// Unknown id: the quad is hidden and updates stop, but the mesh is kept for a later
			// sprite.
			LinkedSprite = null;
			if (IsMesh) {
				UpdateManager.Unregister(this);
				SpriteMesh.SetActive(false);
				IsMesh = false;
			}
		}
	}
	#endregion

	/// <summary>
	/// Moves the point (Pivot.x, -Pivot.y) of the quad, whose top-left corner is at its origin,
	/// onto the node origin.
	/// </summary>
	public Vector3 GetSpritePosition() {
		return new Vector3(-LinkedSprite.Pivot.x, LinkedSprite.Pivot.y, 0);
	}

	public void SetScale(Vector2 scale) {
		if (ScaleNode != null && ScaleNode.transform != null) {
			ScaleNode.transform.localScale = scale;
		}
	}

	#region visibility and interaction

	/// <summary>
	/// Only animated sprites re-register; a second registration is refused and reported in debug
	/// builds.
	/// </summary>
	public void Enable() {
		if (IsMesh && LinkedSprite.UVs.Length > 1 && !LinkedSprite.RandomVariation) {
			if (RegisteredForUpdate) {
				if (Debug.isDebugBuild) {
					Debug.LogError("Sprite already registered: " + LinkedSpriteId.ToString() + " " + LinkedSprite.Name);
				}
			} else {
				UpdateManager.Register(this);
			}
		}
	}

	public void Disable() {
		if (RegisteredForUpdate) {
			UpdateManager.Unregister(this);
		}
	}

	#endregion

	#region purge

	public void Purge() {
		UnityEngine.Object.Destroy(SpriteMesh);
		UnityEngine.Object.Destroy(U3DObject);
		// The mesh is made in code, so it does not go with its object.
		UnityEngine.Object.Destroy(Mesh);

		if (RegisteredForUpdate) {
			UpdateManager.Unregister(this);
		}

		LinkedSprite = null;
		SpriteMesh = null;
		SpriteRenderer = null;
		U3DObject = null;
		Mesh = null;
	}

	#endregion

	private GameObject CreateSpriteMesh() {
		GameObject obj = new GameObject();
		MeshFilter meshFilter = obj.AddComponent<MeshFilter>();
		obj.AddComponent<MeshRenderer>();
		meshFilter.mesh = Mesh = new Mesh();
		Vector2 sz = LinkedSprite.Size;
		// The quad spans x from 0 to width and y from -height to 0, so its top-left corner sits at
		// the origin.
		Vector3[] vertices = new[] { new Vector3(0, -sz.y, 0), new Vector3(sz.x, -sz.y, 0), new Vector3(0, 0, 0), new Vector3(sz.x, 0, 0) };

		Mesh.vertices = vertices;
		Mesh.triangles = Triangles;
		return obj;
	}

	/// <summary>
	/// Returns true only when an existing mesh gets new corners, for example a 32x32 sprite swapped
	/// for a 64x32 one; the caller then repositions it.
	/// </summary>
	private bool ResizeMesh(FJSprite newSprite) {
		if (!Mesh || newSprite == null) {
			return false;
		}
		if (LastSpriteSize == newSprite.Size) {
			return false;
		}

		Vector2 sz = newSprite.Size;
		Vector3[] vertices = new[] { new Vector3(0, -sz.y, 0), new Vector3(sz.x, -sz.y, 0), new Vector3(0, 0, 0), new Vector3(sz.x, 0, 0) };

		Mesh.vertices = vertices;
		Mesh.triangles = Triangles;
		return true;
	}

	private void SetMaterial() {
		if (LinkedSprite == null) {
			return;
		}

		Rect uv = LinkedSprite.GetUV(CurrentFrameIdx);
		// Random variation mirrors the frame horizontally half the time by swapping the left and
		// right UV edges.
		if (LinkedSprite.RandomVariation) {
			float rand = UnityEngine.Random.Range(0f, 1f);
			if (rand < 0.5f) {
				SetUV(new Vector2(uv.x, uv.yMax), new Vector2(uv.xMax, uv.yMax), new Vector2(uv.x, uv.y), new Vector2(uv.xMax, uv.y));
			} else {
				SetUV(new Vector2(uv.xMax, uv.yMax), new Vector2(uv.x, uv.yMax), new Vector2(uv.xMax, uv.y), new Vector2(uv.x, uv.y));
			}
		} else {
			SetUV(new Vector2(uv.x, uv.yMax), new Vector2(uv.xMax, uv.yMax), new Vector2(uv.x, uv.y), new Vector2(uv.xMax, uv.y));
		}

		LastUpdate = Time.time;
	}

	private void SetUV(Vector2 uv1, Vector2 uv2, Vector2 uv3, Vector2 uv4) {
		if (lastuvs[0] == uv1 && lastuvs[1] == uv2 && lastuvs[2] == uv3 && lastuvs[3] == uv4) {
			return;
		}
		lastuvs[0] = uv1;
		lastuvs[1] = uv2;
		lastuvs[2] = uv3;
		lastuvs[3] = uv4;
		Mesh.uv = lastuvs;
	}

	public void Update(float currentTime, float dTime) {
		// With 4 UVs and Delay 0, frames 0 to 3 show one step each; at index 4 nothing is drawn
		// and a looping sprite wraps to -1. Since only SetMaterial refreshes LastUpdate, the next
		// call draws frame 0 at once. A larger Delay ends the cycle earlier.
		if (currentTime - LinkedSprite.OneFrame >= LastUpdate) {
			CurrentFrameIdx++;
			if (CurrentFrameIdx < LinkedSprite.UVs.Length) {
				SetMaterial();
			}

			if (CurrentFrameIdx + LinkedSprite.Delay >= LinkedSprite.UVs.Length) {
				if (LinkedSprite.Loop) {
					// restart
					CurrentFrameIdx = -1;
				} else {
					UpdateManager.Unregister(this);
				}
			}
		}
	}

	public override string ToString() {
		return string.Format("{0}: {1} CurrentFrameIdx: {2} Registered: {3}", LinkedSprite.ToString(), IsMesh ? "Mesh": "Not Mesh", CurrentFrameIdx.ToString(), RegisteredForUpdate.ToString());
	}
}
