/*
 * Unity component behind each in-game item on screen. On Start it builds the item logic through a
 * factory, adds a trigger collider, and then reacts to the frog, its rocket or an upgraded net
 * touching it. Items are pooled per type: Destroy normally parks the object under a hidden
 * ItemPool root, and Create pops it back with Recicle instead of making a new GameObject. Magnet
 * pulls and pickup flights both run in OnLateUpdate, which lerps the item from StartPosition
 * toward the frog or a TargetPosition callback. The flight ends in EndPickupAnimation, which
 * returns the item to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Items;

    public sealed class U3DIngameItem : MonoBehaviour, ILateUpdateable, IWatcher
    {
        /// <summary>
        /// The pool is keyed by item type cast to byte. Items are taken from the front of each list
        /// and added at the back.
        /// </summary>
        public static Dictionary<byte, List<U3DIngameItem>> ItemPool = new Dictionary<byte, List<U3DIngameItem>>();

        private const    float                              MagnetSpeed = 2f;
        /// <summary>
        /// Far off to the side, so parked pool items sit out of view.
        /// </summary>
        private static   Vector3                            hidePos     = Vector3.right * 8000;

        public IngameItemTypes                      ItemType;
        private SphereCollider                      coll;

        void ILateUpdateable.OnLateUpdate(float currentTime, float dTime)
        {
            Vector3 currentTargetPos = Vector3.zero;
            float   speedScale       = 1.5f;

            // With a pickup target the item moves faster, 2 instead of 1.5 units of LerpTime per
            // second, and finishes within 10 units of the target or when the lerp completes.
            // Example: at 2, LerpTime reaches 1 after 0.5 s.
            if (TargetPosition != null)
            {
                currentTargetPos = TargetPosition();
                speedScale = 2f;

                if (Vector3.Distance(Trans.position, currentTargetPos) < 10f || LerpTime >= 1)
                {
                    EndPickupAnimation();
                    return;
                }
            }
            else
                currentTargetPos = Froggy.FroggyObj.SkeletonImpl.Root.Trans.position;

            // StartPosition stays fixed while the target is re-read every frame, so the item
            // converges on a moving target.
            Trans.position = Vector3.Lerp(StartPosition, currentTargetPos, LerpTime += speedScale * dTime);
        }

        public static GameObject Root {get;set;}

        private static U3DIngameItem PopItem(IngameItemTypes type)
        {
            List<U3DIngameItem> listPool = null;

            // Returns null when no pooled item of this type exists, which makes Create build a new
            // one.
            if (ItemPool.TryGetValue((byte)type, out listPool) && listPool != null && listPool.Count > 0)
            {
                U3DIngameItem item = listPool[0];
                listPool.RemoveAt(0);
                
                // A pooled entry whose GameObject was destroyed compares equal to null. Recicle is
                // then skipped, and Create's null check builds a fresh item.
                if (item)
                    item.Recicle();

                return item;
            }

            return null;
        }

        private static void PushItem(U3DIngameItem item)
        {
            List<U3DIngameItem> listPool = null;

            if (!ItemPool.TryGetValue((byte)item.ItemType, out listPool))
                ItemPool.Add((byte)item.ItemType, listPool = new List<U3DIngameItem>());

            // The root is created on first use at hidePos. The zero local position below puts each
            // parked item there.
            if (!Root)
            {
                Root = new GameObject("ItemPool");
                Root.transform.position = hidePos;
            }

            // The collider is turned off and the linked object disabled so parked items cannot be
            // picked up or drawn.
            item.Collider.enabled = false;
            item.Recicled = true;
            item.Trans.parent = Root.transform;
            item.Trans.localPosition = Vector3.zero;
            item.IngameItem.LinkedObject.Disable();

            listPool.Add(item);
        }

        public static void Clear()
        {
            // Empties the lists but keeps their keys. Destroying Root also destroys the pooled
            // items parented under it.
            foreach (var kvp in ItemPool)
            {
                if (kvp.Value != null)
                    kvp.Value.Clear();
            }

            if (Root)
                UnityEngine.Object.Destroy(Root);
        }

        public Transform                                                    Trans {get;private set;}
        public IngameItemBase                                               IngameItem {get;private set;}
        public PlatformBase                                                 ParentPlatform {get;private set;}
        /// <summary>
        /// The SphereCollider lookup is cached on first access.
        /// </summary>
        public SphereCollider                                               Collider {get{if(coll == null)coll = Trans.GetComponent<SphereCollider> ();return coll; } }
        public bool                                                         RegisteredForLateUpdate {get;set;}
        public bool                                                         IsMagneted {get;private set;}
        public Func<U3DIngameItem, IngameItemBase>                          CustomIngameItemFactory {get;set;}
        public VisibilityWatcher                                            Watcher {get;private set;}
        public bool                                                         Recicled {get;private set;}
        public Func<Vector3>                                                TargetPosition {get;private set;}
        public Vector3                                                      StartPosition {get;private set;}
        public float                                                        LerpTime {get;private set;}
        private bool                                                        Destroying {get;set;}

        public static U3DIngameItem Create(IngameItemTypes type)
        {
            U3DIngameItem item = null;
            
            // Pooling is only used in play mode.
            if (Application.isPlaying)
                item = PopItem(type);
            
            if (item == null)
            {
                // The object is named after its type only in debug builds.
                item = new GameObject(Debug.isDebugBuild ? type.ToString() : string.Empty).AddComponent<U3DIngameItem>();
                item.ItemType = type;
            }
            else
                item.Recicled = false;

            return item;
        }

        private void Awake()
        {
            Trans = transform;
        }

        private void Start()
        {
            // CustomIngameItemFactory has to be assigned before Start runs; otherwise the default
            // factory builds the item.
            if (CustomIngameItemFactory == null)
                IngameItem = IngameItemFactory.Factory(ItemType, this);
            else
                IngameItem = CustomIngameItemFactory(this);
            
            IngameItem.LinkedObject.SkeletonImpl.Root.Trans.localPosition = Vector3.zero;

            GameObject spriteMesh = IngameItem.LinkedObject.GetFirstBoneWithSprite().Sprite.SpriteMesh;

            // Reuses an existing VisibilityWatcher on the sprite mesh and adds one only if none
            // exists. AutoDestroy makes leaving the screen call OnInvisible.
            if (!Watcher)
                Watcher = spriteMesh.GetComponent<VisibilityWatcher>();

            if (!Watcher)
                Watcher = spriteMesh.AddComponent<VisibilityWatcher>();

            Watcher.Target = this;
            Watcher.AutoDestroy = true;

            CreateCollider();
        }

        private void OnDestroy()
        {
            if (RegisteredForLateUpdate)
                UpdateManager.UnregisterFromLateUpdate(this);

            if (IngameItem != null && IngameItem.LinkedObject != null)
                IngameItem.LinkedObject.Destroy(IngameItem.ForceDestroy);

            IngameItem = null;
        }

        public void OnTriggerEnter(Collider col)
        {
            // The Picked flag stops a second collider touching in the same frame from picking the
            // item up twice.
            if (IngameItem.Picked)
                return;

            // The frog's item collider or its rocket's collider always picks up.
            if (Froggy.ItemCollider == col || (Froggy.Rocket && Froggy.Rocket.Collider == col))
            {
                IngameItem.Picked = true;
                IngameItem.PickedUp();
                return;
            }

            // With the net upgrade the net also collects items, with the feature value as the
            // percentage chance.
            if (Froggy.Net && Froggy.Net.Collider == col && 
                FroggyItems.HasFeature(Items.Features.NetMajorUpgrade) && UnityEngine.Random.Range(0f, 100f) < FroggyItems.GetValue(Items.Features.NetMajorUpgrade))
            {
                IngameItem.Picked = true;
                IngameItem.PickedUp();
                return;
            }
        }

        public void Attach(PlatformBase platform)
        {
            ParentPlatform = platform;
            // Hangs the item on the platform's objectjoin bone, 70 units toward the camera on z.
            transform.parent = platform.LinkedObject.SkeletonImpl.GetBoneByName("objectjoin").Trans;
            transform.localPosition = new Vector3(0, 0, -70f);
        }

        public void Unattach()
        {
            ParentPlatform = null;
            Trans.parent = null;
        }

        public void UnattachFromParent()
        {
            if (ParentPlatform != null)
                ParentPlatform.UnattachIngameItem(false);
        }

        public void OnVisible(VisibilityWatcher sender)
        {

        }

        public void OnInvisible(VisibilityWatcher sender)
        {
            // Destroy here pools the item. Destroying is set only on the real-destroy path, so a
            // watcher callback during that destruction does nothing.
            if (!Destroying)
                Destroy();
        }

        public bool IsVisible()
        {
            // Returns false when the item logic, linked object or skeleton is missing.
            return IngameItem != null && IngameItem.LinkedObject != null && IngameItem.LinkedObject.SkeletonImpl != null ? IngameItem.LinkedObject.SkeletonImpl.IsVisible() : false;
        }

        public void SetMagneted()
        {
            // Ignored while the item is already lerping, for example during a pickup flight, or
            // when it is already magneted.
            if (RegisteredForLateUpdate)
                return;

            if (IsMagneted)
                return;

            IsMagneted = true;
            // StartPosition is recorded before registering so the lerp starts where the item
            // currently is.
            StartPosition = Trans.position;
            UpdateManager.RegisterForLateUpdate(this);
            UnattachFromParent();
        }

        public void Destroy(bool really = false)
        {
            // The default path pools the item: it detaches it, stops updates, turns off watcher
            // auto-destroy and ends any flight. With really set, or with no item logic, the
            // GameObject is destroyed instead.
            if (IngameItem != null && !really)
            {
                if (ParentPlatform)
                    ParentPlatform.UnattachIngameItem(false);

                IsMagneted = false;

                if (RegisteredForLateUpdate)
                    UpdateManager.UnregisterFromLateUpdate(this);

                if (Watcher)
                    Watcher.AutoDestroy = false;

                // EndPickupAnimation clears TargetPosition and calls Destroy again, which pushes
                // the item. When control returns here, Recicled is already true, so the check
                // below keeps the item from being pooled twice.
                if (TargetPosition != null)
                    EndPickupAnimation();

                if (!Recicled)
                    PushItem(this);

                LerpTime = 0;
            }
            else if (this)
            {
                Destroying = true;
                UnityEngine.Object.Destroy(gameObject);
            }
        }

        private void Recicle()
        {
            // Undoes PushItem: clears Picked and re-enables the linked object and the collider.
            IngameItem.Picked = false;
            IngameItem.LinkedObject.Enable();
            Collider.enabled = true;
        }

        public void StartPickupAnimation(Func<Vector3> targetPos)
        {
            // A second call while a flight is running logs an error and then replaces the target.
            if (TargetPosition != null)
                UnityEngine.Debug.LogError("TargetPosition != null");
            
            TargetPosition = targetPos;
            // The DontCollide layer is kept during the flight; EndPickupAnimation restores the
            // item's own layer.
            gameObject.layer = LayerMask.NameToLayer("DontCollide");
            StartPosition = Trans.position;
            LerpTime = 0;
            IsMagneted = false;

            // An item that was magneted is already registered, so the same registration carries on
            // into the flight.
            if (!RegisteredForLateUpdate)
                UpdateManager.RegisterForLateUpdate(this);
        }

        private void EndPickupAnimation()
        {
            UpdateManager.UnregisterFromLateUpdate(this);
            gameObject.layer = IngameItem.GetLayer();
            // TargetPosition is cleared before Destroy so Destroy does not call this method again.
            TargetPosition = null;
            LerpTime = 0;
            Destroy();
        }

        private void CreateCollider()
        {
            // Skips setup when a SphereCollider already exists.
            if (gameObject.GetComponent<SphereCollider>())
                return;

            // A kinematic, gravity-free Rigidbody lets trigger events fire without physics moving
            // the item.
            Rigidbody rb = gameObject.AddComponent<Rigidbody>();
            rb.useGravity = false;
            rb.isKinematic = true;
            coll = gameObject.AddComponent<SphereCollider>();
            coll.isTrigger = true;
            // The sphere is centred halfway between the skeleton's left and right jump positions,
            // with a radius of half their distance. Example: (−20,0,0) and (20,0,0) give centre 0
            // and radius 20.
            coll.center = Vector3.Lerp(IngameItem.LinkedObject.SkeletonImpl.LinkedSkeleton.JumpPosLeft, IngameItem.LinkedObject.SkeletonImpl.LinkedSkeleton.JumpPosRight, 0.5f);
            coll.radius = Vector3.Distance(IngameItem.LinkedObject.SkeletonImpl.LinkedSkeleton.JumpPosLeft, coll.center);
        }
    }
