/*
 * Drives one platform in the level: its movement, particles, attached pickup item and recycling.
 * Awake gets a controller, shared per platform type, from PlatformControllerFactory and lets it
 * build the linked skeleton object and collider. It then attaches a VisibilityWatcher to the
 * sprite mesh. OnVisible enables the object, starts particles and rolls movement; OnInvisible
 * hands control to the controller, which may end in DestroyPlatform. DestroyPlatform returns
 * particles to ParticlePool and either pushes the platform into PlatformPool or destroys it.
 * PlatformPool.Pop brings it back with Recicled cleared and Start run again. While registered with
 * UpdateManager, the update callbacks move it between the track edges and forward each frame to
 * the controller.
 */
#define ANDROID_XML

using UnityEngine;

/// <summary>
/// Fields below are set per prefab; minSpeed, maxSpeed and startDir are used only when IsMoveable
/// is true.
/// </summary>
public class PlatformBase : MonoBehaviour, IUpdateable, ILateUpdateable, IWatcher
{
	public PlatformControllers ControllerType = PlatformControllers.Achievement;
	[SerializeField] private bool isMoveable = false;
	public bool isCheckpoint = false;
	public float minSpeed;
	public float maxSpeed;
	public int startDir;
	public float blinkTime;
    /// <summary>
    /// Turning movement on registers the platform for updates if it is not registered yet. Turning
    /// it off does not unregister here; UnattachIngameItem and DestroyPlatform handle that.
    /// </summary>
    public bool IsMoveable
    {
        get { return isMoveable; }
        set
        {
            if (isMoveable != value)
            {
                isMoveable = value;

                if (!RegisteredForUpdate && value)
                {
                    UpdateManager.Register(this);
                }
            }
        }
    }

    /// <summary>
    /// Endless mode scales speed from minSpeedFactor at or below minHeight up to maxSpeedFactor at
    /// or above maxHeight.
    /// </summary>
    const float minHeight = 40000f;
    const float maxHeight = 100000f;
    const float minSpeedFactor = 0.4f;
    const float maxSpeedFactor = 1f;
	
	public const float maxSpeedLimit = 500.0f;
	public const float minSpeedLimit = 50.0f;
	
	public PlatformController Controller { get; private set; }
	public int LinkedObjectId { get; private set; }	
	public FJObjectImpl LinkedObject { get; set; }
	public Transform Trans { get; private set; }
	
	private BoxCollider coll;
	
	/// <summary>
	/// Looked up lazily from Trans, so Awake must have set Trans before the first read.
	/// </summary>
	public BoxCollider Collider
	{
		get
		{
			if (!coll)
				coll = Trans.GetComponent<BoxCollider>();
			return coll;
		}
	}
	
	public bool NeedUpdate { get; set; }
	public U3DIngameItem AttachedIngameItem { get; private set; }
	
	public bool RegisteredForUpdate { get; set; }
	
	public BreakStates BreakState { get; set; }
	
	/// <summary>
	/// Set true by Reset when the platform goes into the pool. While true, DestroyPlatform does
	/// nothing and Start will not register for updates.
	/// </summary>
	public bool Recicled { get; set; }
	public bool Reciclable { get; set; }
	
	/// <summary>
	/// Tracks the last watcher callback: true after OnVisible, false after OnInvisible. IsVisible
	/// instead asks the skeleton and the attached item directly.
	/// </summary>
	public bool IsLooseVisible { get; private set; }
	
	public Data Data { get; set; }
	
	public ParticleSystem PermaParticle { get; set; }
	public ParticleSystem JumpParticle { get; private set; }
	public ParticleSystem DestroyParticle { get; private set; }
	public ParticleSystem ItemPickupParticle { get; private set; }
	public ParticleSystem ItemNoPickupParticle { get; private set; }
	
	public Vector3 MoveDir { get; set; }
	public float MoveSpeed { get; set; }
	/// <summary>
	/// maxX is the largest |x| the platform centre may reach: half the track width minus half the
	/// sprite width. lastPos holds the position the movement code last wrote.
	/// </summary>
	float HalfSize { get; set; }
	float maxX { get; set; }
	Vector3 lastPos { get; set; }
	
    void Awake()
    {
		Reciclable = true;
		Trans = transform;
		// The factory returns one controller per type, shared by every platform of that type.
		// Initialize creates LinkedObject, which the lines below need.
		Controller = PlatformControllerFactory.Factory(ControllerType, this);
		Controller.Initialize(this);

        GameObject spriteMesh = null;

        // Any failure to reach the sprite mesh is logged with the object id and type, then
        // rethrown, so Awake stops here.
        try
        {
            spriteMesh = LinkedObject.GetFirstBoneWithSprite().Sprite.SpriteMesh;
        }
        catch
        {
            Debug.LogError("Problen with object: " + LinkedObjectId+" type: "+ControllerType);
            throw;
        }

		VisibilityWatcher watcher = spriteMesh.GetComponent<VisibilityWatcher>();
		
		if (!watcher)
			watcher = spriteMesh.AddComponent<VisibilityWatcher>();
			
		// The watcher is pointed at this platform; the OnVisible and OnInvisible callbacks below
		// receive a VisibilityWatcher sender.
		watcher.Target = this;
    }
	
	/// <summary>
	/// Runs on spawn and again from PlatformPool.Pop for reused platforms. It ends with
	/// LinkedObject disabled, and OnVisible enables it later.
	/// </summary>
	public void Start()
	{
		if (IsMoveable)
		{
			// Scaling the bounds by 0.1 and the result by 10 gives a speed between minSpeed and
			// maxSpeed. For example, 100 and 300 give Random.Range(10, 30) * 10, which falls in
			// 100 to 300.
			MoveSpeed = Random.Range(minSpeed * 0.1f, maxSpeed * 0.1f) * 10f;
			
			// startDir 0 picks left or right from an odd or even random roll. Any other value sets
			// the sign and scale along +x.
			if (startDir == 0)
				MoveDir = (Random.Range(0, 100) % 2 != 0 ? Vector3.right : Vector3.left) * MoveSpeed;
			else
				MoveDir = Vector3.right * startDir * MoveSpeed;

            if (Froggy.CurrentTheme.CurrentMode == ChallangeModes.Endless)
            {
                // Height is clamped to the range 40000 to 100000 and mapped to a factor from 0.4
                // to 1. For example, FroggyMaxHeight 70000 gives InverseLerp 0.5 and a factor of
                // 0.7. The next line reduces speed further by the SlowMoPlatforms item value.
                MoveDir *= Mathf.Lerp(minSpeedFactor, maxSpeedFactor, Mathf.InverseLerp(minHeight, maxHeight, Mathf.Clamp(Gamelogic.Instance.FroggyMaxHeight, minHeight, maxHeight)));
                MoveDir *= 1 - FroggyItems.GetValue(Items.Features.SlowMoPlatforms);
            }
			
			HalfSize = LinkedObject.GetFirstBoneWithSprite().Sprite.LinkedSprite.Size.x * 0.5f;
			// With HalfTrackWidth 320 and a 120-wide sprite, HalfSize is 60 and maxX is 260, so
			// the sprite edge stays inside the track.
			maxX = Gamelogic.Instance.HalfTrackWidth - HalfSize;
			lastPos = Trans.position;
		}
		
		if (NeedUpdate && !RegisteredForUpdate && !Recicled)
			UpdateManager.Register(this);
		
		LinkedObject.Disable();
	}
	
	/// <summary>
	/// The controller's OnDestroy calls DestroyPlatform(true), so the linked object is destroyed
	/// and never pooled.
	/// </summary>
	void OnDestroy()
	{
		Controller.OnDestroy(this);
		
		if (RegisteredForUpdate)
			UpdateManager.Unregister(this);
			
		if (RegisteredForLateUpdate)
			UpdateManager.UnregisterFromLateUpdate(this);
	}
	
	/// <summary>
	/// Editor-only preview: it returns at once during play. It draws a type icon and an outline
	/// box.
	/// </summary>
	void OnDrawGizmos()
	{
		if (Application.isPlaying)
			return;
		
		string icon = "debris_main.png";
		
		switch (ControllerType)
		{
		case PlatformControllers.Achievement:
			icon = "platform_acievementbg.png";
			break;
		case PlatformControllers.Breaking:
			icon = "platform_breaking01.png";
			break;
		case PlatformControllers.Debris:
			icon = "debris_main.png";
			break;
		case PlatformControllers.Jumper:
			icon = "platform_jumpgomb04.png";
			break;
		case PlatformControllers.PowerJumper:
			icon = "platform_powerjumperbg.png";
			break;
		case PlatformControllers.Lowering:
			icon = "platform_lowering01.png";
			break;
		case PlatformControllers.Normal:
			icon = "platform_normalfu01.png";
			break;
		case PlatformControllers.OneTouch:
			icon = "platform_onetouch01.png";
			break;
		case PlatformControllers.Spike:
			icon = "platform_spikeymain.png";
			break;
		case PlatformControllers.Wormhole:
			icon = "platform_teleport5.png";
			break;
        case PlatformControllers.WormholeExit:
            icon = "platform_teleport5.png";
            break;
        case PlatformControllers.Blink:
                    icon = "platform_blink_wood3.png";
                    break;
		default:
			icon = "platform_normalfu01.png";
			break;
		}
		
		Gizmos.DrawIcon(transform.position, icon, true);
		
		Gizmos.color = (IsMoveable ? Color.red : Color.white);
		// Green for a checkpoint overrides red for a moving platform.
		Gizmos.color = (isCheckpoint ? Color.green : Gizmos.color);
		Gizmos.DrawWireCube(transform.position, new Vector3(ControllerType == PlatformControllers.Achievement ? 640.0f : 120.0f, 30.0f, 0.0f));

        if (ControllerType == PlatformControllers.Debris)
        {
            if (Trans)
                Gizmos.DrawWireSphere(Trans.position, 150.0f);
        }
	}
	
	void OnDrawGizmosSelected ()
	{
		Gizmos.color = (IsMoveable ? Color.red : Color.white);
		Gizmos.DrawWireCube (transform.position, new Vector3 (1, 0.5f, 0));
		return;
	}
	
	#region Watcher callbacks
	/// <summary>
	/// OnVisible runs only once LinkedObject exists. SetupMoveParams re-rolls movement because
	/// OnInvisible zeroed MoveDir. The controller then registers for updates if needed.
	/// </summary>
	public void OnVisible (VisibilityWatcher sender)
	{
		IsLooseVisible = true;
		
		if (LinkedObject != null)
		{
			ApplyPermaParticle();

			SetupMoveParams();
			
			LinkedObject.Enable();
			
			Controller.OnVisible(this);
		}
	}
	
	public void OnInvisible (VisibilityWatcher sender)
	{
		IsLooseVisible = false;
		
		if (LinkedObject != null)
		{
			// Controller.OnInvisible can destroy or pool the platform. It is skipped while a break
			// is in progress.
			if (BreakState == BreakStates.None)
				Controller.OnInvisible(this);

			LinkedObject.Disable();
			// A zero MoveDir makes the next SetupMoveParams call roll a new speed and direction.
			MoveDir = Vector3.zero;
		}
	}
	#endregion

	#region Trigger's callbacks
	void OnTriggerEnter (Collider col)
	{
		Controller.OnFroggyEnter(this, col);
	}
	
	void OnTriggerExit (Collider  col)
	{
		Controller.OnFroggyExit(this, col);
	}
	
	void OnTriggerStay (Collider col)
	{
		Controller.OnFroggyStay(this, col);
	}
	#endregion
	
	public bool RegisteredForLateUpdate { get; set; }

	public void ApplyPermaParticle ( )
	{
		if (!PermaParticle)
		{
            // Pooled per type; the theme's mapping entry for this type is the template that Pop is
            // given.
            PermaParticle = ParticlePool.Pop(ParticleTypes.PlatformPremanent, (byte)ControllerType, Froggy.CurrentTheme.PermaParticlesMapping[(int)ControllerType]);
		}

		if (PermaParticle)
		{
            PermaParticle.gameObject.transform.parent = LinkedObject.SkeletonImpl.Root.Trans;
            // The template's world position is used as the local offset under the skeleton root.
            PermaParticle.gameObject.transform.localPosition = Froggy.CurrentTheme.PermaParticlesMapping[(int)ControllerType].transform.position;
            PermaParticle.gameObject.transform.localScale = Vector3.one;
            PermaParticle.Play(true);
		}
	}

	public bool IsVisible()
	{
		bool vis = false;

		// True if either the skeleton or the attached item reports visible. With neither present,
		// the result is false.
		if (LinkedObject != null && LinkedObject.SkeletonImpl != null && LinkedObject.SkeletonImpl.Bones != null)
		{
			vis = LinkedObject.SkeletonImpl.IsVisible();
		}

		if (!vis && AttachedIngameItem != null)
        {
			vis = AttachedIngameItem.IsVisible();
        }

		return vis;
	}

    /// <summary>
    /// Pass really = true to tear the platform down for good; otherwise it goes back to
    /// PlatformPool when recycling is allowed. Calling it again after pooling does nothing, because
    /// Reset sets Recicled.
    /// </summary>
    public void DestroyPlatform(bool really = false)
    {
        if (Recicled)
            return;

        if (PermaParticle)
        {
            ParticlePool.Push(ParticleTypes.PlatformPremanent, (byte)ControllerType, PermaParticle);
        }

        PermaParticle = null;

        if (JumpParticle)
        {
            ParticlePool.Push(ParticleTypes.PlatformJump, (byte)ControllerType, JumpParticle);
        }

        JumpParticle = null;

        if (DestroyParticle)
        {
            ParticlePool.Push(ParticleTypes.PlatformDestroy, (byte)ControllerType, DestroyParticle);
        }

        DestroyParticle = null;

        if (ItemPickupParticle)
        {
            // Sub-ids 0 and 1 match those used by AddPickedUpParticle and AddNoPickedUpParticle,
            // so each particle returns to the list it came from.
            ParticlePool.Push(ParticleTypes.ItemPickup, 0, ItemPickupParticle);
        }

        ItemPickupParticle = null;

        if (ItemNoPickupParticle)
        {
            ParticlePool.Push(ParticleTypes.ItemPickup, 1, ItemNoPickupParticle);
        }

        ItemNoPickupParticle = null;
		
		// Runs before LinkedObject is cleared, since it reads the linked skeleton's objectjoin
		// bone.
		RemoveCheckpoint();

		if (really)
		{
			if (LinkedObject != null)
				LinkedObject.Destroy();
				
			LinkedObject = null;
		}
		
		if (RegisteredForUpdate)
			UpdateManager.Unregister(this);
		
		// Passing true destroys the attached item's GameObject.
		UnattachIngameItem(true);
		
		// Pooling needs a live LinkedObject; the really path has already set it to null. Recycling
		// is also skipped when the platform is not Reciclable or ThemeStore disables caches.
		if (!really && Reciclable && !ThemeStore.Shared.DisableCaches)
		{
			LinkedObject.SetDefaultState();
			LinkedObject.SkeletonImpl.MoveToDefaultPositionInstant();

			PlatformPool.Push(this);
		}
		else
		{
            // The 0.1 second delay lets this call return before the object goes away.
            if (gameObject != null)
                Destroy(gameObject, 0.1f);
		}
    }
	
	/// <summary>
	/// A null item throws. If an item is already attached, the new one is ignored.
	/// </summary>
	public void AttachIngameItem(U3DIngameItem item)
	{
		if (!item)
			throw new System.ArgumentNullException();
			
		if (AttachedIngameItem)
			return;
			
		AttachedIngameItem = item;
		AttachedIngameItem.Attach(this);
		
		// When a gem or letter indicator feature is owned, the platform is updated and moved even
		// while off screen, so the HUD indicator can follow it.
		if (NeedIndicatorUpdate())
		{
			if (!RegisteredForUpdate)
				UpdateManager.Register(this);
				
			SetupMoveParams();
		}
	}
	
	public void UnattachIngameItem (bool autoDestroy)
	{
		if (AttachedIngameItem)
		{
			AttachedIngameItem.Unattach();
			// The item is destroyed when the caller asks, or when its IngameItem has ForceDestroy
			// set.
			if (autoDestroy || AttachedIngameItem.IngameItem.ForceDestroy)
				Destroy(AttachedIngameItem.gameObject);
		}

		AttachedIngameItem = null;
		
		// Update registration is dropped only when nothing else needs it: no movement, no
		// NeedUpdate and no indicator.
		if (!IsMoveable && !NeedUpdate && RegisteredForUpdate && !NeedIndicatorUpdate())
			UpdateManager.Unregister(this);
	}

	public void RemoveCheckpoint()
	{
		if (LinkedObject != null)
		{
			FJBoneImpl bone = LinkedObject.SkeletonImpl.GetBoneByName("objectjoin");

			if (bone != null)
			{
				if (bone.Trans != null)
				{
					// Each child is detached before DestroyImmediate, so GetChild(0) always takes
					// the next one and childCount reaches zero.
					while (bone.Trans.childCount > 0)
					{
						Transform child = bone.Trans.GetChild(0);
						child.parent = null;
						DestroyImmediate(child.gameObject);
					}
				}
			}
		}
	}

	public void AddPickedUpParticle()
	{
        ItemPickupParticle = ParticlePool.Pop(ParticleTypes.ItemPickup, 0, ThemeStore.Shared.ItemPickUpParticle);
		
		if (ItemPickupParticle)
		{
			// Attached to the objectjoin bone. Unlike the platform particles, it is popped fresh
			// on every call.
			ItemPickupParticle.gameObject.transform.parent = LinkedObject.SkeletonImpl.GetBoneByName("objectjoin").Trans;
            ItemPickupParticle.gameObject.transform.localPosition = ThemeStore.Shared.ItemPickUpParticle.transform.position;
			ItemPickupParticle.Play(true);
		}
	}

    public void AddNoPickedUpParticle()
    {
        ItemNoPickupParticle = ParticlePool.Pop(ParticleTypes.ItemPickup, 1, ThemeStore.Shared.ItemNoPickUpParticle);

        if (ItemNoPickupParticle)
        {
            ItemNoPickupParticle.gameObject.transform.parent = LinkedObject.SkeletonImpl.GetBoneByName("objectjoin").Trans;
            ItemNoPickupParticle.gameObject.transform.localPosition = ThemeStore.Shared.ItemNoPickUpParticle.transform.position;
            ItemNoPickupParticle.Play(true);
        }
    }
	
	/// <summary>
	/// A pooled jump particle is reparented and positioned only once. Later jumps just replay it in
	/// place.
	/// </summary>
	public void SetJumped ( )
	{
		if (!JumpParticle)
		{
            JumpParticle = ParticlePool.Pop(ParticleTypes.PlatformJump, (byte)ControllerType, Froggy.CurrentTheme.JumpParticlesMapping[(int)ControllerType]);
		}

		if (JumpParticle)
		{
            if (JumpParticle.gameObject.transform.parent != LinkedObject.SkeletonImpl.Root.Trans)
            {
                JumpParticle.gameObject.transform.parent = LinkedObject.SkeletonImpl.Root.Trans;
                JumpParticle.gameObject.transform.localPosition = Froggy.CurrentTheme.JumpParticlesMapping[(int)ControllerType].transform.position;
            }
			JumpParticle.Play(true);
		}
	}
	
	public void SetDestroy ( )
	{
		if (!DestroyParticle)
		{
            DestroyParticle = ParticlePool.Pop(ParticleTypes.PlatformDestroy, (byte)ControllerType, Froggy.CurrentTheme.DestroyParticlesMapping[(int)ControllerType]);
		}

		if (DestroyParticle)
		{
			DestroyParticle.gameObject.transform.parent = LinkedObject.SkeletonImpl.Root.Trans;
            DestroyParticle.gameObject.transform.localPosition = Froggy.CurrentTheme.DestroyParticlesMapping[(int)ControllerType].transform.position;
			DestroyParticle.Play(true);
		}
	}

	/// <summary>
	/// Called by PlatformPool.Push. It marks the platform recycled, clears the break state and
	/// stops movement before the object is parked.
	/// </summary>
	public void Reset()
	{
		Recicled = true;
		BreakState = BreakStates.None;
		IsMoveable = false;

		if (LinkedObject != null)
		{
			LinkedObject.Disable ();
		}
	}

	public void SetupMoveParams()
	{
		// Rolls only when moving and MoveDir is zero, that is, on first visibility or after
		// OnInvisible. A platform already moving keeps its speed and direction.
		if (IsMoveable && MoveDir == Vector3.zero)
        {
			MoveSpeed = Random.Range(minSpeed * 0.1f, maxSpeed * 0.1f) * 10f;
			
			if (startDir == 0)
				MoveDir = (Random.Range(0, 100) % 2 != 0 ? Vector3.right : Vector3.left) * MoveSpeed;
			else
				MoveDir = Vector3.right * startDir * MoveSpeed;

            if (Froggy.CurrentTheme.CurrentMode == ChallangeModes.Endless)
            {
                MoveDir *= Mathf.Lerp(minSpeedFactor, maxSpeedFactor, Mathf.InverseLerp(minHeight, maxHeight, Mathf.Clamp(Gamelogic.Instance.FroggyMaxHeight, minHeight, maxHeight)));
                MoveDir *= 1 - FroggyItems.GetValue(Items.Features.SlowMoPlatforms);
            }
			
			HalfSize = LinkedObject.GetFirstBoneWithSprite().Sprite.LinkedSprite.Size.x * 0.5f;
			maxX = Gamelogic.Instance.HalfTrackWidth - HalfSize;
			lastPos = Trans.position;
		}
	}

	public T GetOrCreateData<T>() where T : Data, new()
	{
		// The stored Data is replaced when it is null or of another type, and any old object of a
		// different type is dropped. For example, a platform holding type A data that asks for
		// type B gets a new B.
		if (!(Data != null && Data is T))
			Data = new T();

		return Data as T;
	}

	/// <summary>
	/// True only for an attached gem with GemIndicator owned, or a word-game letter with
	/// LetterIndicator owned.
	/// </summary>
	bool NeedIndicatorUpdate ()
	{
		if (AttachedIngameItem != null)
		{
			switch (AttachedIngameItem.ItemType)
			{
			case IngameItemTypes.Gem:
				if (FroggyItems.HasFeature(Items.Features.GemIndicator))
					return true;
				break;

			case IngameItemTypes.WordGameCharacter:
				if (FroggyItems.HasFeature(Items.Features.LetterIndicator))
					return true;
				break;
			}
		}

		return false;
	}


	#region IUpdateable implementation
	void IUpdateable.Update (float currentTime, float dTime)
	{
		if (Controller == null)
			return;
		
		if (IsMoveable)
		{
			{
				if (IsLooseVisible || NeedIndicatorUpdate())
				{
					// A step that would reach or pass ±maxX reverses direction without moving this
					// frame. With maxX 260, x 255, speed 200 and dTime 0.05, the next x would be
					// 265, so the platform flips and stays at 255. The next frame takes it to 245.
					Vector3 newPos = lastPos + MoveDir * dTime;
					
					if (newPos.x <= -maxX || newPos.x >= maxX)
					{
						MoveDir *= -1;
					}
					else
					{
                        // The position is written from lastPos, so any other change to
                        // Trans.position is overwritten on the next step.
                        Trans.position = lastPos = newPos;
					}
				}
			}
		}
		
		Controller.Update(this, currentTime, dTime);
		
		
		if (AttachedIngameItem != null)
		{
			switch (AttachedIngameItem.ItemType)
			{
			case IngameItemTypes.Gem:
				if (FroggyItems.HasFeature(Items.Features.GemIndicator))
				{

					// x is converted to GUI scale by orthographicGUISize / orthographicSize. For
					// example, 480 / 960 halves x, while y and z pass through unchanged.
					IngameHud.SetGemPos(new Vector3(Trans.position.x *
						Gamelogic.Instance.orthographicGUISize / Gamelogic.Instance.orthographicSize,
						     Trans.position.y, Trans.position.z));
                }
				break;
				
			case IngameItemTypes.WordGameCharacter:
				if (FroggyItems.HasFeature(Items.Features.LetterIndicator))
				{
					
					IngameHud.SetLetterPos(new Vector3(Trans.position.x *
                Gamelogic.Instance.orthographicGUISize / Gamelogic.Instance.orthographicSize,
                         Trans.position.y, Trans.position.z));
				}
				break;
			}
		}
	}
	#endregion
	
	#region ILateUpdateable implementation
	/// <summary>
	/// Uses the same movement step as Update, then calls the controller's LateUpdate.
	/// </summary>
	void ILateUpdateable.OnLateUpdate (float currentTime, float dTime)
	{
		if (Controller == null)
			return;
		
		if (IsMoveable)
		{
			if (IsLooseVisible || NeedIndicatorUpdate())
			{
				Vector3 newPos = lastPos + MoveDir * dTime;
				
				if (newPos.x <= -maxX || newPos.x >= maxX)
				{
					MoveDir *= -1;
				}
				else
				{
					Trans.position = lastPos = newPos;
				}
			}
		}
		
		Controller.LateUpdate(this, currentTime, dTime);
	}
	#endregion
}
