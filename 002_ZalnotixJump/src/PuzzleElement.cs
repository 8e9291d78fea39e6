/*
 * A sliding-puzzle tile. Each tile knows its four neighbours and whether it is the empty cell.
 * Pointer drags move it along one axis toward an empty neighbour, capped at one tile size. On
 * release it snaps either to the neighbour cell (if moved past half a tile) or back to where it
 * started, then reports the direction through OnDrag. The static beingMoved field lets only one
 * tile handle a drag at a time. The caller is expected to call SetSize, SetNeighboors, SetPic and
 * optionally SetEmpty, SetShader or SetImmobile.
 */
using UnityEngine;
using ZalnotixJump;

public class PuzzleElement : MonoBehaviour
{
	public delegate void dOnDrag(eDirection dir, PuzzleElement pe);

	/// <summary>
	/// Shared by all tiles. It holds the tile that received the PRESS, and other tiles ignore input
	/// until it is released.
	/// </summary>
	private static PuzzleElement beingMoved = null;

	public dOnDrag OnDrag;

	public UIButton btn_Pic;

	private float w;

	private float h;

	private float touchStartX;

	private float touchStarty;

	/// <summary>
	/// Half a tile. A drag must pass this distance for the release to count as a move.
	/// </summary>
	private float dragOffsetX;

	private float dragOffsetY;

	private bool isEmpty;

	private FJObjectImpl item;

	private int id;

	private Vector3 originalPos;

	private eDirection moveDir = eDirection.none;

	/// <summary>
	/// Accumulated drag offsets since PRESS, each clamped to at most one tile toward an empty
	/// neighbour.
	/// </summary>
	private float deltaX;

	private float deltaY;

	private PuzzleElement leftE;

	private PuzzleElement rightE;

	private PuzzleElement upE;

	private PuzzleElement downE;

	private Transform trans;

	private Shader shad;

	public bool IsEmpty
	{
		get
		{
			return isEmpty;
		}
	}

	public int Id
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}

	public Vector3 OriginalPos
	{
		get
		{
			return originalPos;
		}
	}

	/// <summary>
	/// Reads through base.transform but writes through trans, which is cached in Awake.
	/// </summary>
	private Vector3 LocalPos
	{
		get
		{
			return base.transform.localPosition;
		}
		set
		{
			trans.localPosition = value;
		}
	}

	private void Awake()
	{
		btn_Pic.SetInputDelegate(OnBtn_PicInput);
		btn_Pic.width = w;
		btn_Pic.height = h;
		// Start sets the button size again, so a SetSize call made after instantiation but before
		// Start still takes effect.
		trans = base.gameObject.transform;
	}

	private void Start()
	{
		btn_Pic.width = w;
		btn_Pic.height = h;
	}

	private void OnDestroy()
	{
		if (item != null && item.LinkedObjectId > 0)
		{
			FJObject linkedObject = ObjectStore.Objects[item.LinkedObjectId];
			if (linkedObject.Thumbnail != null)
			{
				ObjectStore.Atlases[linkedObject.Thumbnail.AtlasId].OnLoaded -= OnLoaded;
			}
		}
	}

	public void SetShader(Shader shad)
	{
		this.shad = shad;
	}

	/// <summary>
	/// The empty tile ignores all input; neighbours may slide into it.
	/// </summary>
	public void SetEmpty()
	{
		isEmpty = true;
	}

	public void SetNeighboors(PuzzleElement left_, PuzzleElement right_, PuzzleElement up_, PuzzleElement down_)
	{
		leftE = left_;
		rightE = right_;
		upE = up_;
		downE = down_;
	}

	/// <summary>
	/// Returns null for eDirection.none or a missing neighbour.
	/// </summary>
	public PuzzleElement GetNeighboor(eDirection dir)
	{
		PuzzleElement result = null;
		switch (dir)
		{
		case eDirection.down:
			result = downE;
			break;
		case eDirection.up:
			result = upE;
			break;
		case eDirection.left:
			result = leftE;
			break;
		case eDirection.right:
			result = rightE;
			break;
		}
		return result;
	}

	/// <summary>
	/// Example: w 100 and h 80 give snap thresholds of 50 and 40.
	/// </summary>
	public void SetSize(float w_, float h_)
	{
		w = w_;
		h = h_;
		dragOffsetX = w / 2f;
		dragOffsetY = h / 2f;
	}

	public void SetPic(FJObjectImpl item_)
	{
		item = item_;
		if (item.LinkedObjectId > 0)
		{
			FJObject linkedObject = ObjectStore.Objects[item.LinkedObjectId];
			if (linkedObject.Thumbnail != null && null != ObjectStore.Atlases[linkedObject.Thumbnail.AtlasId].Material)
			{
				if (ObjectStore.Atlases[linkedObject.Thumbnail.AtlasId].IsLoaded)
				{
					OnLoaded(ObjectStore.Atlases[linkedObject.Thumbnail.AtlasId]);
				}
				else
				{
					ObjectStore.Atlases[linkedObject.Thumbnail.AtlasId].OnLoaded += OnLoaded;
				}
			}
		}
	}

	/// <summary>
	/// Clearing the input delegate stops the tile from reacting to presses and drags.
	/// </summary>
	public void SetImmobile()
	{
		btn_Pic.SetInputDelegate(null);
	}

	private void OnLoaded(FJAtlas atlas)
	{
		atlas.OnLoaded -= OnLoaded;
		FJObject linkedObject = ObjectStore.Objects[item.LinkedObjectId];
		btn_Pic.SetMaterial(atlas.Material);
		btn_Pic.SetUVs(linkedObject.Thumbnail.UV);
		// An optional shader from SetShader replaces the renderer's shader after the atlas
		// material is applied.
		if (null != shad)
		{
			btn_Pic.gameObject.renderer.material.shader = shad;
		}
	}

	private void OnBtn_PicInput(ref POINTER_INFO ptr)
	{
		// Frame time is read first because DRAG scales the pointer movement by it.
		float deltaTime = Time.deltaTime;
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE)
		{
			return;
		}
		// Another tile holds the drag.
		if (beingMoved != null && beingMoved != this)
		{
			return;
		}
		if (isEmpty)
		{
			return;
		}
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.PRESS:
			// Records where the drag started and resets the offsets. All later positions are
			// computed from originalPos.
			originalPos = new Vector3(LocalPos.x, LocalPos.y, LocalPos.z);
			if (beingMoved == null)
			{
				beingMoved = this;
			}
			deltaX = 0f;
			deltaY = 0f;
			break;
		case POINTER_INFO.INPUT_EVENT.DRAG:
			// Pointer movement is scaled by frame time and 50. Movement left is allowed only into
			// an empty left neighbour, down to -w; otherwise the offset is reset to 0. The same
			// rule applies to the other three directions.
			deltaX += ptr.inputDelta.x * deltaTime * 50f;
			if (deltaX < 0f)
			{
				if (leftE != null && leftE.IsEmpty)
				{
					deltaX = Mathf.Max(0f - w, deltaX);
				}
				else
				{
					deltaX = 0f;
				}
			}
			else if (deltaX > 0f)
			{
				if (rightE != null && rightE.IsEmpty)
				{
					deltaX = Mathf.Min(w, deltaX);
				}
				else
				{
					deltaX = 0f;
				}
			}
			deltaY += ptr.inputDelta.y * deltaTime * 50f;
			if (deltaY > 0f)
			{
				if (upE != null && upE.IsEmpty)
				{
					deltaY = Mathf.Min(h, deltaY);
				}
				else
				{
					deltaY = 0f;
				}
			}
			else if (deltaY < 0f)
			{
				if (downE != null && downE.IsEmpty)
				{
					deltaY = Mathf.Max(0f - h, deltaY);
				}
				else
				{
					deltaY = 0f;
				}
			}
			// Only the larger axis moves the tile. Example: deltaX 30 and deltaY 10 place it 30 to
			// the right with no vertical shift.
			if (Mathf.Abs(deltaX) > Mathf.Abs(deltaY))
			{
				LocalPos = originalPos + new Vector3(deltaX, 0f, 0f);
			}
			else
			{
				LocalPos = originalPos + new Vector3(0f, deltaY, 0f);
			}
			break;
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			// Only the tile that claimed the PRESS resolves the move.
			if (beingMoved != this)
			{
				break;
			}
			// Checks run in the order right, left, up, down. Example: w 100 and the tile at +60 on
			// x is past 50, so it snaps to +100 and moveDir becomes right. At +40 it returns to
			// originalPos with none.
			if (LocalPos.x > originalPos.x + dragOffsetX)
			{
				moveDir = eDirection.right;
				LocalPos = originalPos + new Vector3(w, 0f, 0f);
			}
			else if (LocalPos.x < originalPos.x - dragOffsetX)
			{
				moveDir = eDirection.left;
				LocalPos = originalPos + new Vector3(0f - w, 0f, 0f);
			}
			else if (LocalPos.y > originalPos.y + dragOffsetY)
			{
				moveDir = eDirection.up;
				LocalPos = originalPos + new Vector3(0f, h, 0f);
			}
			else if (LocalPos.y < originalPos.y - dragOffsetY)
			{
				moveDir = eDirection.down;
				LocalPos = originalPos + new Vector3(0f, 0f - h, 0f);
			}
			else
			{
				moveDir = eDirection.none;
				LocalPos = originalPos;
			}
			if (OnDrag != null)
			{
				// OnDrag is raised for eDirection.none as well, so the handler must accept a move
				// that did not happen.
				OnDrag(moveDir, beingMoved);
			}
			// Releasing the claim lets any tile start the next drag.
			beingMoved = null;
			break;
		}
	}
}
