/*
 * Holds the single player character and the player's progress as static state. It builds the
 * skeleton object with trigger colliders, a root Rigidbody and a hinged ragdoll, drives jumps and
 * ragdoll forces, and owns the in-game powerups, currency balances, shop purchases and save/load.
 * Setup must run before the physics, clothing and powerup methods, since they dereference
 * FroggyObj and its bones; Setdown or ChangeTheme tears the character down. Clothing follows
 * skeleton and sprite animation events subscribed in Setup, and powerups are components parented
 * under named bones. Balances change through property setters that raise change events, and Save
 * writes nothing until Load has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using UnityEngine;
using ZalnotixJump;

/// <summary>
/// All members are static, so there is one character and one set of balances per process, and Setup
/// replaces the character rather than adding another.
/// </summary>
public static class Froggy {
    /// <summary>
    /// Runs once, on first use of any member, so theme data and the services exist before other
    /// members read CurrentTheme or Friends. ThemeStore.Load runs before LoadUserData, which fills
    /// currentTheme.
    /// </summary>
    static Froggy() {
        ThemeStore.Load();
        ThemeStore.LoadUserData( out currentTheme );
        Friends = new FriendsService();
        WeeklyTournament.Create();
        WeeklyMissionClient.Create();
        LocalNotifications.Init();
        SoundPlayer.CheckInstance();
    }

    #region FroggyObj

    public static FJObjectImpl FroggyObj { get; set; }
    public static BoxCollider PlatformCollider { get; private set; }
    public static BoxCollider ItemCollider { get; private set; }
    /// <summary>
    /// Dresses the character in the items an animation lists. On any state change while dress mode
    /// is on, it takes off each temporary item and puts back whatever FroggyItems holds in that
    /// item's type slot, so the player's own cloth returns. On Start of an animation with ItemIds,
    /// it records them in ItemsOnFroggy, wears them and turns dress mode on, so the next change
    /// undoes it. ItemsOnFroggy is not cleared afterwards, so the sprite animation handlers keep
    /// setting states on the last animation's items.
    /// </summary>
    static void SkeletonImpl_AnimStateChanged( AnimStates state ) {
        if ( AnimDressMode ) {
            AnimDressMode = false;

            for ( int i = 0; i < ItemsOnFroggy.Length; i++ ) {
                FroggyItems.TakeOffCloth( ItemStore.Cloths[ ItemsOnFroggy[ i ] ], false );

                // ClothsOnFroggy is indexed by cloth type; a null slot means the player wears
                // nothing there, so nothing is put back.
                var cloth = FroggyItems.ClothsOnFroggy[ ( int )ItemStore.Cloths[ ItemsOnFroggy[ i ] ].Type ];
                if( cloth != null )
                    FroggyItems.WearCloth( cloth, true, false );
            }
        }

        switch ( state ) {
            case AnimStates.Start:
                if( FroggyObj.SkeletonImpl.CurrentAnimation.ItemIds  != null ) {
                    AnimDressMode = true;
                    ItemsOnFroggy = FroggyObj.SkeletonImpl.CurrentAnimation.ItemIds;

                    for( int i = 0; i < ItemsOnFroggy.Length; i++ )
                        FroggyItems.WearCloth( ItemStore.Cloths[ ItemsOnFroggy[ i ] ], false, false );
                }
                break;
        }
    }

    #endregion

    #region FroggyRigidbody

    /// <summary>
    /// Upper bound, per axis, on the force UseTheForce applies to one ragdoll part.
    /// </summary>
    public const float MAX_FORCE = 3500;
    /// <summary>
    /// Multipliers on the base jump height, indexed by the integer value of JumpModes in
    /// GetJumpHeight; a mode value of 6 or more would fall past the six entries.
    /// </summary>
    private static float[] JumpModifiers = new float[] { 0.3f, 1.0f, 2.0f, 4.0f, 4.5f, 1.0f };
    public static float scaleFactor = 1.0f;
    private static Vector3 velocity = Vector3.zero;
    private static bool useGravity = false;
    private static bool isKinematic = true;

    /// <summary>
    /// The root body added in Setup; the head's hinge joint connects to it.
    /// </summary>
    static Rigidbody PhysicsObj { get; set; }

    public static bool InPlatform { get; set; }
    public static JumpMotionBlur JumpBlur { get; private set; }

    /// <summary>
    /// Velocity, UseGravity and IsKinematic are plain stored values; setting them does not touch
    /// the root Rigidbody here, and Jump writes Velocity.
    /// </summary>
    public static Vector3 Velocity {
        get { return velocity; }
        set { velocity = value; }
    }
    public static bool UseGravity {
        get { return useGravity; }
        set{ useGravity = value; }
    }
    public static bool IsKinematic {
        get { return isKinematic; }
        set { isKinematic = value; }
    }
    /// <summary>
    /// Reads and writes the skeleton root's world position. The setter ignores writes while no
    /// character exists, while the getter and transform need Setup to have run.
    /// </summary>
    public static Vector3 Position {
        get { return FroggyObj.SkeletonImpl.Root.Trans.position; }
        set {
            if ( FroggyObj != null ) {
                FroggyObj.SkeletonImpl.Root.Trans.position = value;
            }
        }
    }
    public static Transform transform {
        get { return FroggyObj.SkeletonImpl.Root.Trans; }
    }

    #endregion

    #region Resources

    /// <summary>
    /// Subscribers receive the new value after it is stored. The events are raised from the
    /// property setters, so Load raises them too.
    /// </summary>
    public static event Action<int> OnCoinsChanged;
    public static event Action<int> OnGemsChanged;
    public static event Action<int> OnChallangeTicketsChanged;
    public static event Action<ThemeIds, int> OnResourcesChanged;

    static ProtectedInt coins;
    static ProtectedInt gems;
    static ProtectedInt challangeTickets;

    public static ProtectedInt Coins {
        get { return coins; }
        set {
            coins = value;
            if( OnCoinsChanged != null )
                OnCoinsChanged( coins );
        }
    }
    public static ProtectedInt Gems {
        get { return gems; }
        set {
            gems = value;
            if( OnGemsChanged != null )
                OnGemsChanged( gems );
        }
    }
    /// <summary>
    /// Negative values are clamped to 0 first. ItemSpawnManager gets the old and new count before
    /// the field changes. Example: with 2 tickets, setting -1 stores 0 and reports 2 to 0.
    /// </summary>
    public static ProtectedInt ChallangeTickets {
        get { return challangeTickets; }
        set {
            if( value < 0 ) value = 0;
            ItemSpawnManager.ChallengeTicketsChanged( challangeTickets, value );
            challangeTickets = value;
             
            if( OnChallangeTicketsChanged != null )
                OnChallangeTicketsChanged( challangeTickets );
        }
    }
    /// <summary>
    /// Raises no event; ClearIngameItems zeroes it together with the rocket and shield counts.
    /// </summary>
    public static ProtectedInt SlotMachineCoins {
        get;
        set;
    }

    #endregion

    #region Themes

    /// <summary>
    /// Filled by ThemeStore.LoadUserData in the static constructor and replaced by ChangeTheme.
    /// </summary>
    static Theme currentTheme;

    public static Theme CurrentTheme {
        get { return currentTheme; }
    }

    #endregion

    #region Friends

    public static FriendsService Friends {
        get;
        private set;
    }

    #endregion

    #region Rocket

    /// <summary>
    /// Rockets held for the current run; capped by the RocketSlot feature value in AddRocket and
    /// RestoreRockets and zeroed by ClearIngameItems.
    /// </summary>
    public static ProtectedInt RocketCount {
        get;
        private set;
    }

    #endregion

    #region Shield

    /// <summary>
    /// Shields held for the current run; capped by ShieldSlot in AddShield and zeroed by
    /// ClearIngameItems.
    /// </summary>
    public static ProtectedInt ShieldCount {
        get;
        private set;
    }

    #endregion

    #region IngamePowerups

    public static RocketPowerup Rocket {
        get;
        private set;
    }
    public static BalloonPowerup Balloon {
        get;
        private set;
    }
    public static DiedPowerup Died {
        get;
        private set;
    }
    /// <summary>
    /// Uses Unity's object truth test, so a destroyed powerup component counts as absent.
    /// </summary>
    public static bool HasActivePowerup {
        get{ return Rocket || Balloon || Died;}
    }
    public static CoinMagnetPowerup Magnet {
        get;
        private set;
    }
    public static ParachutePowerup Parachute {
        get;
        private set;
    }
    public static NetPowerup Net {
        get;
        private set;
    }

    #endregion

    #region Sound

    /// <summary>
    /// Persisted in SecurePlayerPrefs under CurrentSoundPack; until something is stored, the shared
    /// pack name is returned.
    /// </summary>
    public static string CurrentSoundPackName {
        get { return SecurePlayerPrefs.GetString( "CurrentSoundPack", Extensions.SoundPackName( "Shared" ) ); }
        set { SecurePlayerPrefs.SetString( "CurrentSoundPack", value ); }
    }

    /// <summary>
    /// The unload reads the stored name before the assignment inside the LoadSoundPack call
    /// replaces it, so the old pack is unloaded and the new name is both saved and loaded.
    /// </summary>
    public static void ChangeSoundPack( string packName ) {
        SoundPlayer.UnloadSoundPack( CurrentSoundPackName );
        SoundPlayer.LoadSoundPack( CurrentSoundPackName = packName );
    }

    #region Music

    public static StreamedMusicPlayer StreamedPlayer;

    /// <summary>
    /// Keeps one music player across scenes: an existing reference wins, then an instance already
    /// in the scene, and only then is the prefab instantiated and marked DontDestroyOnLoad. With a
    /// null prefab and none found, StreamedPlayer stays null.
    /// </summary>
    public static void StartMusic( StreamedMusicPlayer prefab ) {
        if( StreamedPlayer )
            return;

        UnityEngine.Object[] existing = GameObject.FindObjectsOfType( typeof( StreamedMusicPlayer ) );
        if( existing != null && existing.Length > 0 ) {
            StreamedPlayer = existing[ 0 ] as StreamedMusicPlayer;
            return;
        }

        if( prefab != null ) {
            StreamedPlayer = GameObject.Instantiate( prefab ) as StreamedMusicPlayer;
            GameObject.DontDestroyOnLoad( StreamedPlayer );
        }
    }

    /// <summary>
    /// Restricts the playlist to entries from the default music bundle, rebuilds it and starts the
    /// next track; PlayWormholeMusic differs only in the bundle.
    /// </summary>
    public static void PlayDefaultMusic() {
        string bundleName = Extensions.MusicPackName("Default");
        MusicPlayer.PlayListSelector = ent => ent.BundleName == bundleName;
        MusicPlayer.RefinePlayList();
        MusicPlayer.PlayNext();
    }

    public static void PlayWormholeMusic() {
        string bundleName = Extensions.MusicPackName("Wormhole");
        MusicPlayer.PlayListSelector = ent => ent.BundleName == bundleName;
        MusicPlayer.RefinePlayList();
        MusicPlayer.PlayNext();
    }

    #endregion

    #endregion

    #region Froggy Setup

    /// <summary>
    /// Ragdoll rigidbodies in the order UseTheForce's switch expects: body 0, left thigh 1, left
    /// shin 2, left foot 3, left toes 4, right thigh 5, right shin 6, right arm 7, right forearm 8,
    /// head 9.
    /// </summary>
    static List<Rigidbody> ragdollParts = new List<Rigidbody>();
    /// <summary>
    /// The same ten bones as skeleton objects, used by AutoEnableRagdoll.
    /// </summary>
    static List<FJBoneImpl> bones = new List<FJBoneImpl>();
    static PhysicMaterial material;

    /// <summary>
    /// Builds the character for the current theme, replacing an existing one. The body sprite mesh
    /// gets two trigger boxes: ItemCollider keeps the full box on its own layer and
    /// PlatformCollider is shrunk to the lower half. The root gets a kinematic Rigidbody, then the
    /// ragdoll, clothing and event handlers are attached.
    /// </summary>
    public static void Setup() {
        if( FroggyObj != null )
            Setdown();

        FroggyObj = new FJObjectImpl( CurrentTheme.FroggyObjectId  );

        GameObject body = FroggyObj.GetFirstBoneWithSprite().Sprite.SpriteMesh;
        body.layer = LayerMask.NameToLayer( "Froggy" );

        PlatformCollider = body.AddComponent<BoxCollider>();
        PlatformCollider.isTrigger = true;

        // ItemCollider copies size and center before PlatformCollider is shrunk below, so it keeps
        // the full body box.
        ItemCollider = new GameObject( "ItemCollider" ) { transform = { parent = body.transform, localPosition = Vector3.zero } }.AddComponent<BoxCollider>();
        ItemCollider.isTrigger = true;
        ItemCollider.size = PlatformCollider.size;
        ItemCollider.center = PlatformCollider.center;
        ItemCollider.gameObject.layer = LayerMask.NameToLayer( "FroggyItemCollider" );

        // Halves the height, then moves the center down by the new half height, leaving the bottom
        // half of the box. Example: size.y 100 at center.y 0 becomes size.y 50 at center.y -25,
        // spanning -50 to 0.
        PlatformCollider.size = new Vector3( PlatformCollider.size.x, PlatformCollider.size.y / 2, PlatformCollider.size.z );
        PlatformCollider.center = new Vector3( PlatformCollider.center.x, PlatformCollider.center.y - PlatformCollider.size.y / 2, PlatformCollider.center.z );

        PhysicsObj = FroggyObj.SkeletonImpl.Root.U3DObject.AddComponent<Rigidbody>();
        // Z position and all rotation are frozen, so the body moves only in the XY plane; it
        // starts kinematic and without gravity.
        PhysicsObj.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        PhysicsObj.mass = 1;
        PhysicsObj.drag = 0;
        PhysicsObj.collisionDetectionMode = CollisionDetectionMode.Continuous;
        PhysicsObj.interpolation = RigidbodyInterpolation.Interpolate;
        PhysicsObj.useGravity = false;
        PhysicsObj.isKinematic = true;

        #region Ragdoll

        SetupRagdoll();

        #endregion

        // A LoadedCurrentSet of 0 means no set; a loaded set with attached cloth is taken off
        // before WearCloths dresses the new skeleton.
        if( FroggyItems.LoadedCurrentSet != 0 && ItemStore.ClothingSets[ FroggyItems.LoadedCurrentSet ].HasAttachedCloth() )
            FroggyItems.TakeOffSet( ItemStore.ClothingSets[ FroggyItems.LoadedCurrentSet ], false );

        FroggyItems.WearCloths();

        // Setdown unsubscribes these same handlers, so a replaced character stops calling into
        // this class.
        FroggyObj.OnStateChanged += FroggyObj_OnStateChanged;
        FroggyObj.OnStartSpriteAnim += FroggyObj_OnStartSpriteAnim;
        FroggyObj.OnEndSpriteAnim += FroggyObj_OnEndSpriteAnim;
        FroggyObj.SkeletonImpl.AnimStateChanged += SkeletonImpl_AnimStateChanged;
    }

    /// <summary>
    /// Adds a sphere-collider Rigidbody to ten bones found by id and links them with hinge joints;
    /// several limbs hang directly from the head, and the head hangs from the root body.
    /// </summary>
    private static void SetupRagdoll() {
        if( FroggyObj != null ) {
            material = Resources.Load( "Charactermaterial", typeof( PhysicMaterial ) ) as PhysicMaterial;

            FJSkeletonImpl skeleton = FroggyObj.SkeletonImpl;
            FJBoneImpl head = skeleton.GetBoneById( 35 );            
            FJBoneImpl body = skeleton.GetBoneById( 2 );
            FJBoneImpl leftThigh = skeleton.GetBoneById( 7 );            
            FJBoneImpl leftShin = skeleton.GetBoneById( 8 );
            FJBoneImpl leftFoot = skeleton.GetBoneById( 13 );            
            FJBoneImpl leftToes = skeleton.GetBoneById( 14 );            
            FJBoneImpl rightThigh = skeleton.GetBoneById( 4 );
            FJBoneImpl rightShin = skeleton.GetBoneById( 5 );
            FJBoneImpl rightArm = skeleton.GetBoneById( 10 );            
            FJBoneImpl rightForearm = skeleton.GetBoneById( 11 );            

            // A new Setup builds new bones: those of the character it tore down are dropped.
            bones.Clear();
            bones.Add( body );
            bones.Add( leftThigh );
            bones.Add( leftShin );
            bones.Add( leftFoot );
            bones.Add( leftToes );
            bones.Add( rightThigh );
            bones.Add( rightShin );
            bones.Add( rightArm );
            bones.Add( rightForearm );
            bones.Add( head );

            // The head is created first because most joints use it as parent. The Clear below then
            // drops it, along with parts from an earlier Setup, and it is appended again at the
            // end so it sits at index 9.
            Rigidbody headRB = AddRigidbody( head, 1, 0, 20, -15f );
            headRB.collisionDetectionMode = CollisionDetectionMode.Continuous;
            headRB.interpolation = RigidbodyInterpolation.Interpolate;

            ragdollParts.Clear();

            Rigidbody bodyRB = AddRigidbody( body, 1, 15, 10, 0 );

            Rigidbody leftThighRB = AddRigidbody( leftThigh, 0.2f, 7, 10, 0 );
            Rigidbody leftShinRB = AddRigidbody( leftShin, 0.2f, 9, 10, 0 );
            Rigidbody leftFootRB = AddRigidbody( leftFoot, 0.6f, 3, 10, 0 );
            Rigidbody leftToesRB = AddRigidbody( leftToes, 0.2f, 10, 10, 0 );
            Rigidbody rightThighRB = AddRigidbody( rightThigh, 0.2f, 7, 10, 0 );
            Rigidbody rightShinRB = AddRigidbody( rightShin, 0.2f, 7, 10, 0 );
            Rigidbody rightArmRB = AddRigidbody( rightArm, 0.5f, 3, 10, 0 );
            Rigidbody rightForearmRB = AddRigidbody( rightForearm, 0.2f, 12, 10, 0 );

            // Each call hinges the first Rigidbody to the second with a Z-axis limit in degrees;
            // for example, the left shin may turn from -80 to 10 relative to the left thigh.
            AddCharacterJoint( bodyRB, headRB, -15, 15 );
            AddCharacterJoint( leftThighRB, headRB, -40, 80 );
            AddCharacterJoint( leftShinRB, leftThighRB, -80, 10 );
            AddCharacterJoint( leftFootRB, headRB, -30, 70 );
            AddCharacterJoint( leftToesRB, leftFootRB, -40, 35 );
            AddCharacterJoint( rightThighRB, headRB, -80, 40 );
            AddCharacterJoint( rightShinRB, rightThighRB, -10, 80 );
            AddCharacterJoint( rightArmRB, headRB, -70, 30 );
            AddCharacterJoint( rightForearmRB, rightArmRB, -35, 40 );
            AddCharacterJoint( headRB, PhysicsObj, -15, 15 );

            ragdollParts.Add( headRB );
        }
    }

    /// <summary>
    /// Adds a kinematic, gravity-free Rigidbody and a sphere collider to the bone, moves the bone
    /// to the Ragdoll layer and appends the body to ragdollParts. The collider center is the
    /// sprite's middle measured from its pivot, y negated, plus verticalOffset. Example: size (40,
    /// 60) with pivot (10, 10) gives offset (10, 20) and center (10, -20 + verticalOffset). The
    /// centre of mass is set to that same point.
    /// </summary>
    static Rigidbody AddRigidbody( FJBoneImpl bone, float mass, float drag, float radius = 10, float verticalOffset = 0 ) {
        Rigidbody newRigidBody = bone.U3DObject.AddComponent<Rigidbody>();
        bone.U3DObject.layer = LayerMask.NameToLayer("Ragdoll");
        newRigidBody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        newRigidBody.mass = mass;
        newRigidBody.drag = drag;
        newRigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
        newRigidBody.interpolation = RigidbodyInterpolation.None;
        newRigidBody.useGravity = false;
        newRigidBody.isKinematic = true;

        FJSprite sprite = bone.Sprite.LinkedSprite;
        Vector2 offset = sprite.Size / 2 - sprite.Pivot;

        SphereCollider collider = bone.U3DObject.AddComponent<SphereCollider>();
        collider.center = new Vector3( offset.x, -offset.y + verticalOffset, 0 );
        collider.radius = radius;
        // material is the one SetupRagdoll loaded from Resources before its first call here.
        collider.material = material;

        newRigidBody.centerOfMass = collider.center;

        ragdollParts.Add( newRigidBody );
        return newRigidBody;
    }

    /// <summary>
    /// Not called; AddCharacterJoint below uses a hinge joint.
    /// </summary>
    static void AddCharacterJoint_( Rigidbody bone, Rigidbody parent, float lowTwistLimit, float highTwistLimit ) {
        CharacterJoint joint = bone.gameObject.AddComponent<CharacterJoint>();
        bone.gameObject.AddComponent<EnhanceCharacterJoint>();
        joint.connectedBody = parent;
        joint.anchor = Vector3.zero;
        joint.axis = Vector3.forward;
        joint.swingAxis = Vector3.right;

        SoftJointLimit lowTwistLimitSoft = new SoftJointLimit();
        SoftJointLimit highTwistLimitSoft = new SoftJointLimit();
        SoftJointLimit swing1LimitSoft = new SoftJointLimit();
        SoftJointLimit swing2LimitSoft = new SoftJointLimit();
        lowTwistLimitSoft.limit = lowTwistLimit;
        highTwistLimitSoft.limit = highTwistLimit;
        // Zero swing limits leave only twist about the forward axis.
        swing1LimitSoft.limit = 0;
        swing2LimitSoft.limit = 0;

        lowTwistLimitSoft.damper = 0.2f;
        highTwistLimitSoft.damper = 0.2f;

        joint.lowTwistLimit = lowTwistLimitSoft;
        joint.highTwistLimit = highTwistLimitSoft;
        joint.swing1Limit = swing1LimitSoft;
        joint.swing2Limit = swing2LimitSoft;

        joint.breakForce = Mathf.Infinity;
        joint.breakTorque = Mathf.Infinity;
    }

    /// <summary>
    /// Hinges bone to parent around the Z axis, limited to lowTwistLimit..highTwistLimit degrees,
    /// with spring 500 and damper 25 pulling back toward angle 0. Infinite break force and torque
    /// keep the joint from ever breaking.
    /// </summary>
    static void AddCharacterJoint( Rigidbody bone, Rigidbody parent, float lowTwistLimit, float highTwistLimit ) {
        HingeJoint joint = bone.gameObject.AddComponent<HingeJoint>();
        joint.connectedBody = parent;
        joint.anchor = Vector3.zero;
        joint.axis = Vector3.forward;

        JointLimits limit = new JointLimits();
        limit.min = lowTwistLimit;
        limit.max = highTwistLimit;
        joint.limits = limit;
        joint.useLimits = true;

        JointSpring spring = new JointSpring();
        spring.damper = 25;
        spring.spring = 500;
        spring.targetPosition = 0;
        joint.spring = spring;
        joint.useSpring = true;

        joint.breakForce = Mathf.Infinity;
        joint.breakTorque = Mathf.Infinity;
    }

    /// <summary>
    /// Switches every ragdoll part between simulated (gravity on, not kinematic) and
    /// animation-driven (kinematic, no gravity).
    /// </summary>
    public static void UseRagdoll( bool enable ) {
        for( int i = 0; i < ragdollParts.Count; i++ ) {
            ragdollParts[ i ].useGravity = enable;
            ragdollParts[ i ].isKinematic = !enable;
        }
    }

    /// <summary>
    /// Per bone, physics drives it while the bone is not animating and the animation drives it
    /// while it is; the Rigidbody read here is the one AddRigidbody added.
    /// </summary>
    public static void AutoEnableRagdoll() {
        for( int i = 0; i < bones.Count; i++ ) {
            bones[ i ].U3DObject.rigidbody.useGravity = !bones[ i ].IsAnimating;
            bones[ i ].U3DObject.rigidbody.isKinematic = bones[ i ].IsAnimating;
        }
    }

    /// <summary>
    /// Scratch values for one part inside UseTheForce, zeroed at the start of each call.
    /// </summary>
    static float forceX = 0, forceY = 0;

    /// <summary>
    /// Pushes only the parts that are currently simulated (useGravity true), each by its own share.
    /// The input is first scaled by deltaTime times 500: force.x 10 at deltaTime 0.02 becomes 100,
    /// of which the body gets 50. While the scaled force.y is negative but above a per-part
    /// threshold and no balloon is present, left parts get an extra +x push, right parts a -x push,
    /// and the downward share is turned upward.
    /// </summary>
    public static void UseTheForce( Vector3 force ) {
        force = force * Time.deltaTime * 500;
        forceX = 0;
        forceY = 0;

        for( int i = 0; i < ragdollParts.Count; i++ ) {
            if( ragdollParts[ i ].useGravity ) {
                switch( i ) {
                    case 0:// body
                        forceX = force.x * 0.5f;
                        forceY = 0;
                        break;
                    case 1:// left thigh
                        forceX = force.x * 0.01f;
                        forceY = force.y * 0.1f;
                        // Example with scaled force (0, -1000): forceX = 0 + 100 = 100 and forceY
                        // = -100 + 200 = 100, so the left thigh goes right and up; the right thigh
                        // gets -100 and 100.
                        if( -7500 < force.y && force.y < 0 && !Balloon ) {
                            forceX -= force.y * 0.1f;
                            forceY -= force.y * 0.2f;
                        }
                        break;
                    case 5:// right thigh                
                        forceX = force.x * 0.01f;
                        forceY = force.y * 0.1f;
                        if( -7500 < force.y && force.y < 0 && !Balloon ) {
                            forceX += force.y * 0.1f;
                            forceY -= force.y * 0.2f;
                        }
                        break;
                    case 2:// left shin
                        forceX = force.x * 0.5f;
                        forceY = force.y * 0.125f;
                        if( -7500 < force.y && force.y < 0 && !Balloon ) {
                            forceX -= force.y * 0.1f;
                            forceY -= force.y * 0.125f;
                        }
                        break;
                    case 6:// right shin                
                        forceX = force.x * 0.5f;
                        forceY = force.y * 0.125f;
                        if( -7500 < force.y && force.y < 0 && !Balloon ) {
                            forceX += force.y * 0.1f;
                            forceY -= force.y * 0.125f;
                        }
                        break;
                    case 3:// left foot
                        forceX = force.x * 0.1f;
                        forceY = force.y * 0.6f;
                        if( -9500 < force.y && force.y < 0 && !Balloon ) {
                            forceX -= force.y * 0.6f;
                            forceY -= force.y * 0.225f;
                        }
                        break;
                    case 7:// right arm                
                        forceX = force.x * 0.1f;
                        forceY = force.y * 0.6f;
                        if( -9500 < force.y && force.y < 0 && !Balloon ) {
                            forceX += force.y * 0.1f;
                            forceY -= force.y * 0.225f;
                        }
                        break;
                    case 4:// left toes
                        forceX = force.x * 0.8f;
                        forceY = force.y * 0.5f;
                        if( -1500 < force.y && force.y < 0 && !Balloon ) {
                            forceX -= force.y * 0.5f;
                            forceY -= force.y * 0.125f;
                        }
                        break;
                    case 8:// right forearm    
                        forceX = force.x * 0.8f;
                        forceY = force.y * 0.5f;
                        if( -1500 < force.y && force.y < 0 && !Balloon ) {
                            forceX += force.y * 0.5f;
                            forceY -= force.y * 0.125f;
                        }
                        break;
                    case 9:// head
                        forceX = force.x * 5;
                        forceY = 0;
                        break;
                    default:
                        forceX = forceY = 0;
                        break;
                }

                // Each axis is clamped to plus or minus MAX_FORCE and applied at the world centre
                // of mass, so it adds no torque; parts with zero force are skipped but still
                // limit-checked.
                if( forceX != 0 || forceY != 0 )
                    ragdollParts[ i ].AddForceAtPosition( new Vector3( Mathf.Clamp( forceX, -MAX_FORCE, MAX_FORCE ), Mathf.Clamp( forceY, -MAX_FORCE, MAX_FORCE ), 0 ), ragdollParts[ i ].worldCenterOfMass );

                CheckJointLimits( ragdollParts[ i ] );
            }
        }
    }

    /// <summary>
    /// Snaps the bone's local Z rotation back into its joint limits. eulerAngles.z lies in 0..360
    /// and is mapped to -180..180, so 350 reads as -10 and passes limits of -15..15, while 340
    /// reads as -20 and is set to -15. With no joint both limits stay 0, so any non-zero Z rotation
    /// is reset to 0.
    /// </summary>
    static void CheckJointLimits( Rigidbody rigidbody ) {
        Joint joint = rigidbody.gameObject.GetComponent<Joint>();
        Transform boneTransform = rigidbody.transform;
        float minAngle = 0;
        float maxAngle = 0;

        if( joint is HingeJoint ) {
            minAngle = ( joint as HingeJoint ).limits.min;
            maxAngle = ( joint as HingeJoint ).limits.max;
        } else if( joint is CharacterJoint ) {
            minAngle = ( joint as CharacterJoint ).lowTwistLimit.limit;
            maxAngle = ( joint as CharacterJoint ).highTwistLimit.limit;
        }

        float currentZRotation = boneTransform.localRotation.eulerAngles.z;
        if( currentZRotation > 180 )
            currentZRotation -= 360;
        if( Debug.isDebugBuild && currentZRotation > 180 )
            Debug.Log( rigidbody.gameObject.name + " rotation: " + currentZRotation );
        if( currentZRotation < minAngle ) {
            boneTransform.localRotation = Quaternion.AngleAxis( minAngle, Vector3.forward );
        } else if( currentZRotation > maxAngle ) {
            boneTransform.localRotation = Quaternion.AngleAxis( maxAngle, Vector3.forward );
        }
    }

    /// <summary>
    /// Unhooks the handlers, destroys the character object and clears FroggyObj; a character must
    /// exist, since FroggyObj is dereferenced without a check.
    /// </summary>
    public static void Setdown() {
        FroggyObj.SkeletonImpl.AnimStateChanged -= SkeletonImpl_AnimStateChanged;
        FroggyObj.Destroy();
        FroggyObj.OnStateChanged -= FroggyObj_OnStateChanged;
        FroggyObj.OnStartSpriteAnim -= FroggyObj_OnStartSpriteAnim;
        FroggyObj.OnEndSpriteAnim -= FroggyObj_OnEndSpriteAnim;
        FroggyObj = null;
    }

    #endregion

    #region Clothing

    /// <summary>
    /// True between an animation Start that dressed the character in its ItemIds and the next state
    /// change that undoes it.
    /// </summary>
    static bool AnimDressMode = false;
    static int[] ItemsOnFroggy;

    /// <summary>
    /// When a sprite-change animation starts, the worn cloths and the last animation's items take
    /// its ClothState; OnEndSpriteAnim returns them to their default states.
    /// </summary>
    static void FroggyObj_OnStartSpriteAnim( FJObjectImpl obj, FJSpriteChangeAnim anim ) {
        FroggyItems.SetStates( anim.ClothState );

        if( ItemsOnFroggy != null && ItemsOnFroggy.Length > 0 ) {
            for( int i = 0; i < ItemsOnFroggy.Length; i++ ) {
                ItemStore.Cloths[ ItemsOnFroggy[ i ] ].SetState( anim.ClothState );
            }
        }
    }
    static void FroggyObj_OnEndSpriteAnim( FJObjectImpl obj, FJSpriteChangeAnim anim ) {
        FroggyItems.SetDefaultStates( anim.ClothState );

        if( ItemsOnFroggy != null && ItemsOnFroggy.Length > 0 ) {
            for( int i = 0; i < ItemsOnFroggy.Length; i++ ) {
                ItemStore.Cloths[ ItemsOnFroggy[ i ] ].SetDefaultState( anim.ClothState );
            }
        }
    }
    /// <summary>
    /// Refreshes the worn cloths for the character's new state.
    /// </summary>
    static void FroggyObj_OnStateChanged( FJObjectImpl obj, FJObjectState oldState, FJObjectState state ) {
        FroggyItems.RefreshCloths( state );
    }

    #endregion

    /// <summary>
    /// Removes the powerup objects and restores the body mesh's Froggy layer, which also holds
    /// PlatformCollider. By default it then zeroes the in-run counts, and it resets missions. Of
    /// the powerup references, only Died is set to null here; the others rely on Unity's
    /// destroyed-object test.
    /// </summary>
    public static void Reset( bool clearIngameItems = true ) {
        if( Balloon )
            Balloon.Destroy();

        if( Rocket )
            GameObject.Destroy( Rocket.gameObject );

        if( Net )
            GameObject.Destroy( Net.gameObject );

        if( Died ) {
            Died.Destroy();
            Died = null;
        }

        if( FroggyObj != null)
            FroggyObj.GetFirstBoneWithSprite().Sprite.SpriteMesh.layer = LayerMask.NameToLayer( "Froggy" );

        if( Magnet )
            GameObject.Destroy( Magnet.gameObject );

        // Logged when a powerup still tests as present after the removals above.
        if( HasActivePowerup ) {
            Debug.LogWarning( "HasActivePowerup" );
            if( Died )
                Debug.LogWarning( "Died!" );
        }

        if( clearIngameItems )
            ClearIngameItems();

        MissionSystem.Reset();
    }

    static void ClearIngameItems() {
        RocketCount = 0;
        ShieldCount = 0;
        SlotMachineCoins = 0;
    }

    /// <summary>
    /// Pools are cleared before UnloadUnusedAssets, so assets only they referenced can be unloaded;
    /// a full garbage collection follows.
    /// </summary>
    public static void ResetCaches() {
        FJGraveyard.Purge();
        U3DIngameItem.Clear();
        ParticlePool.Clear();
        PlatformPool.Clear();
        FJObjectPool.Clear();
        Resources.UnloadUnusedAssets();
        PlatformControllerFactory.Clear();
        System.GC.Collect();
    }

    /// <summary>
    /// UseCoinMagnet, UseParachute and UseNetPowerup share one pattern: refused after death,
    /// otherwise reuse the existing powerup or create it under the Body bone, then restart its
    /// timer.
    /// </summary>
    public static bool UseCoinMagnet() {
        if( Died )
            return false;

        if( !Magnet )
            Magnet = AddPowerup<CoinMagnetPowerup>();

        Magnet.ResetTime();
        return true;
    }

    /// <summary>
    /// Refused when the count already reaches the RocketSlot value or the character died; otherwise
    /// increments and updates the HUD with the second flag true, where RestoreRockets passes false.
    /// </summary>
    public static bool AddRocket() {
        if( RocketCount >= FroggyItems.GetValue( Items.Features.RocketSlot ) || Died )
            return false;

        ++RocketCount;
        MenuManager.RunAction<IngameHud>( Screens.IngameHUD, hud => {
            hud.SetRockets( RocketCount, true );
        } );

        return true;
    }

    /// <summary>
    /// Spends a rocket. Refused with none left, after death, while a rocket is still running, or in
    /// or on the way to a wormhole. A balloon is removed first, the HUD and mission progress are
    /// updated, and a RocketPowerup on the rocketjoin bone has its timer restarted.
    /// </summary>
    public static bool UseRocket( bool autoRocket ) {
        if( RocketCount <= 0 || Died )
            return false;

        if( ( Rocket && Rocket.State != RocketStates.Off) || Gamelogic.IsInWormhole || Gamelogic.toWormhole)
            return false;

        if( Balloon )
            Balloon.Destroy();

        --RocketCount;
        MenuManager.RunAction<IngameHud>( Screens.IngameHUD, hud => {
            hud.SetRockets( RocketCount, true );
        } );

        MissionSystem.IncrementProgress( autoRocket ? MissionTypes.UseAutoRocket : MissionTypes.UseRocket, 1 );

        if( !Rocket || Rocket.State == RocketStates.Off )
            Rocket = AddPowerup<RocketPowerup>( "Rocket", "rocketjoin" );
        Rocket.ResetTime();
        return true;
    }

    /// <summary>
    /// Only drops the reference; the rocket object is not destroyed here.
    /// </summary>
    public static void RemoveRocket() {
        Rocket = null;
    }

    /// <summary>
    /// Sets the count to at most the RocketSlot capacity: restoring 5 with 3 slots gives 3.
    /// </summary>
    public static void RestoreRockets( int count ) {
        RocketCount = Mathf.Min( count, ( int )FroggyItems.GetValue( Items.Features.RocketSlot ) );
        MenuManager.RunAction<IngameHud>( Screens.IngameHUD, hud => {
            hud.SetRockets( RocketCount, false );
        } );
    }

    /// <summary>
    /// Attaches a rocket without checking or spending RocketCount; dest, when given, is handed to
    /// the powerup.
    /// </summary>
    public static void SaveMeRocket( Vector3? dest = null ) {
        Rocket = AddPowerup<RocketPowerup>( "Rocket", "rocketjoin" );
        Rocket.dest = dest;
        Rocket.ResetTime();
    }

    /// <summary>
    /// Same capacity rule as AddRocket, using ShieldSlot.
    /// </summary>
    public static bool AddShield() {
        if( ShieldCount >= FroggyItems.GetValue( Items.Features.ShieldSlot ) || Died )
            return false;

        ++ShieldCount;
        MenuManager.RunAction<IngameHud>( Screens.IngameHUD, hud => {
            hud.SetShields( ShieldCount );
        } );

        return true;
    }
    public static bool HasShield() {
        return ShieldCount > 0;
    }
    /// <summary>
    /// Uses a shield against platform, which must not be null. With ShieldUpgrade value u, the
    /// shield is kept when a roll of 0..99 is below u, so u = 30 keeps it 30 percent of the time
    /// and u = 0 always spends it. ShieldMajorUpgrade is the percent chance of a free rocket, still
    /// limited by rocket capacity, and MoneyShield spawns that many coins at the root.
    /// </summary>
    public static bool UseShield( PlatformBase platform ) {
        if( ShieldCount <= 0 || Died )
            return false;

        if( FroggyItems.GetValue( Items.Features.ShieldUpgrade ) == 0 || UnityEngine.Random.Range( 0, 100 ) >= FroggyItems.GetValue( Items.Features.ShieldUpgrade ) ) {
            --ShieldCount;
            MenuManager.RunAction<IngameHud>( Screens.IngameHUD, hud => {
                hud.SetShields( ShieldCount );
            } );
        }
        
        if( UnityEngine.Random.Range( 0, 100 ) < FroggyItems.GetValue( Items.Features.ShieldMajorUpgrade ) ) {
            if( AddRocket() )
                SoundPlayer.Play( "itempick" );
        }
        
        if( FroggyItems.GetValue( Items.Features.MoneyShield ) > 0 ) {
            for( int i = ( int )FroggyItems.GetValue( Items.Features.MoneyShield ); i > 0; --i ) {
                U3DIngameItem.Create( IngameItemTypes.Coin ).Trans.position = FroggyObj.SkeletonImpl.Root.Trans.position;
            }
        }        

        // The shield powerup goes on the root bone, facing Up against Debris platforms and Down
        // against others.
        AddPowerup<ShieldPowerup>( null, "root" ).Direction = platform.ControllerType == PlatformControllers.Debris ? ShieldDirection.Up : ShieldDirection.Down;
        return true;
    }
    /// <summary>
    /// Refused after death or while a rocket is present. A new balloon turns UseGravity off; an
    /// existing one only restarts its timer. Half the time a joy sound plays.
    /// </summary>
    public static bool UseBalloon() {
        if( Died || Rocket )
            return false;

        if( !Balloon ) {
            Balloon = AddPowerup<BalloonPowerup>();
            UseGravity = false;
        } else
            Balloon.ResetTime();

        if( UnityEngine.Random.Range( 0, 100 ) < 50 ) {
            SoundPlayer.Play( SoundPlayer.eSoundCategory.joy );
        }
        return true;
    }
    public static bool UseParachute() {
        if( Died )
            return false;

        if( !Parachute )
            Parachute = AddPowerup<ParachutePowerup>();

        Parachute.ResetTime();
        return true;
    }
    public static bool UseNetPowerup() {
        if( Died )
            return false;

        if( !Net )
            Net = AddPowerup<NetPowerup>();

        Net.ResetTime();
        return true;
    }
    /// <summary>
    /// A second call returns false while DiedPowerup is present. Ragdoll parts become kinematic,
    /// the item spawn session ends, and the DiedPowerup is attached.
    /// </summary>
    public static bool Die() {
        if( Died )
            return false;

        UseRagdoll( false );

        ItemSpawnManager.EndSession();

        Died = AddPowerup<DiedPowerup>();
        return true;
    }

    static T AddPowerup<T>() where T : MonoBehaviour {
        return AddPowerup<T>( null, "Body" );
    }
    /// <summary>
    /// Creates a GameObject named name, or after the type when name is null or empty, adds T and
    /// places it at the origin of the named bone. A character must exist and the bone name must
    /// resolve.
    /// </summary>
    static T AddPowerup<T>( string name, string boneName = "Body" ) where T : MonoBehaviour {
        T powerup = ( new GameObject( string.IsNullOrEmpty( name ) ? typeof( T ).Name : name ) ).AddComponent<T>();
        powerup.gameObject.transform.parent = FroggyObj.SkeletonImpl.GetBoneByName( boneName ).Trans;
        powerup.transform.localPosition = Vector3.zero;
        return powerup;
    }

    /// <summary>
    /// Moves the platform trigger to the FastFroggy layer. StopFastFroggy leaves it there after
    /// death; Reset sets the body mesh, which carries PlatformCollider, back to Froggy.
    /// </summary>
    public static void SetupFastFroggy() {
        if( PlatformCollider ) {
            PlatformCollider.gameObject.layer = LayerMask.NameToLayer( "FastFroggy" );
        }
    }

    public static void StopFastFroggy() {
        if( Died )
            return;

        if( PlatformCollider ) {
            PlatformCollider.gameObject.layer = LayerMask.NameToLayer( "Froggy" );
        }
    }

    public static void SetDefaultState() {
        FroggyObj.SetDefaultState();
    }
    public static void SetState( string state ) {
        FroggyObj.SetState( state );
    }
    public static void SetState( params string[] states ) {
        FroggyObj.SetState( states );
    }

    /// <summary>
    /// Jump(offset) uses Normal mode with its sound; Jump(mode, playSound) uses offset 0 and the
    /// mode's default sound.
    /// </summary>
    public static void Jump( float offset = 0 ) {
        Jump( JumpModes.Normal, offset );
    }
    public static void Jump( JumpModes mode, bool playSound = true ) {
        Jump( mode, 0, playSound, string.Empty );
    }

    public static float GetJumpHeight( JumpModes mode, float offset ) {
        // Height = base jump height times the mode modifier, plus 1 percent per SportyFroggy point
        // in endless mode, plus offset. Example: base 100, Big (2.0), Sporty 10 gives 220.
        return Gamelogic.JumpHeight * JumpModifiers[( int )mode] * ( CurrentTheme.CurrentMode == ChallangeModes.Endless ? 1f + 0.01f * FroggyItems.GetValue( Items.Features.SportyFroggy ) : 1f ) + offset;
    }

    public static void Jump( JumpModes mode, float offset, bool playSound = true, string soundToPlay = "" ) {
        float jumpHeight = GetJumpHeight( mode, offset );

        // Sets the upward speed that peaks at the requested height: v = sqrt(2 g h) with g =
        // -gravity.y. Example: h = 100 and gravity.y = -9.81 give about 44.3.
        Velocity = Vector3.up * Mathf.Sqrt( jumpHeight * 2.0f * -Physics.gravity.y );

        // An explicit soundToPlay replaces the mode sound; Big and Start add a 20 percent chance
        // of a category sound, and modes without a case play nothing.
        if( playSound ) {
            if( string.IsNullOrEmpty( soundToPlay ) ) {
                switch( mode ) {
                    case JumpModes.Normal:
                        SoundPlayer.Play( "jump_base" );
                        break;
                    case JumpModes.Middle:
                        SoundPlayer.Play( "jump_boost" );
                        break;
                    case JumpModes.Big:
                        SoundPlayer.Play( "jump_big" );
                        if( UnityEngine.Random.Range( 0, 100 ) < 20 )
                            SoundPlayer.Play( SoundPlayer.eSoundCategory.fun );
                        break;
                    case JumpModes.Start:
                        SoundPlayer.Play( "jump_big" );
                        if( UnityEngine.Random.Range( 0, 100 ) < 20 )
                            SoundPlayer.Play( SoundPlayer.eSoundCategory.joy );
                        break;
                    case JumpModes.Shielded:
                        SoundPlayer.Play( "use_shield" );
                        break;
                }
            } else {
                SoundPlayer.Play( soundToPlay );
            }
        }
    }

    #region Blur

    /// <summary>
    /// Max is a count, not a blur type: it sizes Protos to one prototype slot per type.
    /// </summary>
    public enum MotionBlurTypes : byte { Rocket, Jump, Falling, Max }
    public static MotionBlur[] Protos = new MotionBlur[ ( int )MotionBlurTypes.Max ];

    /// <summary>
    /// Only at high texture quality. Walks the worn set's mapping, skipping 0 entries, and applies
    /// blur to each mapped cloth's attached bones.
    /// </summary>
    public static void SetClothingBlur( MotionBlurTypes type ) {
        if( FJAtlas.Quality != TextureQuality.High )
            return;

        if( FroggyItems.CurrentSet != null ) {
            for( int i = 0; i < FroggyItems.CurrentSet.Mapping.Length; i++ ) {
                if( FroggyItems.CurrentSet.Mapping[ i ] != 0 ) {
                    var attachebones = ItemStore.Cloths[ FroggyItems.CurrentSet.Mapping[ i ] ].AttachedBones;
                    if( attachebones != null )
                        SetBlurOnBones( attachebones, type );
                }
            }
        }
    }

    /// <summary>
    /// Deactivates the blur nodes on the worn set's bones, as RemoveBlur does for the whole
    /// character.
    /// </summary>
    public static void RemoveClothingBlur( MotionBlurTypes type ) {
        if( FJAtlas.Quality != TextureQuality.High )
            return;

        if( FroggyItems.CurrentSet != null ) {
            for( int i = 0; i < FroggyItems.CurrentSet.Mapping.Length; i++ ) {
                if( FroggyItems.CurrentSet.Mapping[ i ] != 0 ) {
                    var attachebones = ItemStore.Cloths[ FroggyItems.CurrentSet.Mapping[ i ] ].AttachedBones;
                    if( attachebones != null )
                        foreach( var bone in attachebones )
                            if( bone != null && bone.Sprite != null && bone.Sprite.BlurNode )
                                bone.Sprite.BlurNode.SetActive( false );
                }
            }
        }
    }

    /// <summary>
    /// Finds the prototype for type by the name MotionBlurProto plus the type name among scene
    /// objects, the last match winning, and caches it; while none is found, the search repeats on
    /// each call. Each bone with a mesh sprite and an active object gets a Blur child under its
    /// sprite mesh, created once and kept in Sprite.BlurNode, whose MotionBlur copies the prototype
    /// settings with quality capped at 3, and the node is activated.
    /// </summary>
    public static void SetBlurOnBones( IEnumerable<FJBoneImpl> bones, MotionBlurTypes type ) {
        if( FJAtlas.Quality != TextureQuality.High )
            return;
        

        MotionBlur proto = Protos[( int )type];
        if( !proto ) {
            UnityEngine.Object[] all = GameObject.FindObjectsOfType( typeof( MotionBlur ) );
            string protoName = "MotionBlurProto" + type;
            foreach( var obj in all ) {
                if( obj && obj.name == protoName ) {
                    proto = obj as MotionBlur;
                }
            }
            Protos[( int )type] = proto;
        }

        if( proto && bones != null ) {
            foreach( var bone in bones ) {
                if( bone == null || bone.Sprite == null || !bone.Sprite.IsMesh || !bone.U3DObject.activeSelf )
                    continue;

                GameObject blurNode = bone.Sprite.BlurNode;
                MotionBlur blur = null;
                if( blurNode ) {
                    blur = blurNode.GetComponent<MotionBlur>();
                } else {
                    if( !blurNode ) {
                        blurNode = new GameObject( "Blur" );
                        blurNode.transform.parent = bone.Sprite.SpriteMesh.transform;
                        blurNode.transform.localPosition = Vector3.zero;
                        blurNode.transform.localScale = Vector3.one;
                        blurNode.transform.localRotation = Quaternion.identity;
                        bone.Sprite.BlurNode = blurNode;
                    }
                    blur = blurNode.AddComponent<MotionBlur>();
                }
                blur.movementMode = proto.movementMode;
                blur.persistenceDuration = proto.persistenceDuration;
                blur.quality = Mathf.Min( proto.quality, 3 );
                blur.opacity = proto.opacity;
                blur.fadeType = proto.fadeType;
                blur.localVelocity = proto.localVelocity;
                blur.offset = proto.offset;
                blurNode.SetActive( true );

            }
        }
    }

    /// <summary>
    /// Deactivates blur nodes under the object's root instead of removing them, so SetBlurOnBones
    /// can reuse and reactivate them.
    /// </summary>
    public static void RemoveBlur( FJObjectImpl obj ) {
        if( FJAtlas.Quality != TextureQuality.High )
            return;
        

        MotionBlur[] blurs = obj.SkeletonImpl.Root.U3DObject.GetComponentsInChildren<MotionBlur>();
        if( blurs != null ) {
            for( int i = 0; i < blurs.Length; i++ ) {
                blurs[ i ].gameObject.SetActive( false );
            }
        }
    }

    #endregion

    /// <summary>
    /// Switches theme and restarts through the Splash scene. Returns false with no action when the
    /// theme is already current, unless forced. Old resources are unloaded before the new ones
    /// load, and Setdown needs a character to exist.
    /// </summary>
    public static bool ChangeTheme( ThemeIds to, bool forced = false ) {
        if( CurrentTheme.Id == to && !forced )
            return false;

        currentTheme.UnloadResources();
        currentTheme = ThemeStore.Themes[ ( int )to ];
        currentTheme.LoadResources();
        Setdown();
        // No matter what was happening here, go to Splash.
        ResetCaches();
        ThemeStore.Shared.DisableCaches = true;
        Application.LoadLevel( "Splash" );
        return true;
    }

    #region Themes, Coins ... Game Resources

    /// <summary>
    /// Changes a theme's resource total and reports the new total; SubThemeResource does the same
    /// by subtraction.
    /// </summary>
    public static void AddThemeResource( ThemeIds themeId, int amount ) {
        ThemeStore.Themes[ ( int )themeId ].Resources += amount;
        if( OnResourcesChanged != null )
            OnResourcesChanged( themeId, ThemeStore.Themes[ ( int )themeId ].Resources );
    }

    public static void SubThemeResource( ThemeIds themeId, int amount ) {
        Theme theme = ThemeStore.Themes[ ( int )themeId ];
        theme.Resources -= amount;
        if( OnResourcesChanged != null )
            OnResourcesChanged( themeId, ThemeStore.Themes[ ( int )themeId ].Resources );
    }

    #endregion

    #region Shop

    /// <summary>
    /// Checks in order: coin and gem balances, theme resource when the item has both a price in it
    /// and a theme, ownership (consumables may be bought again), theme unlocked, and dependencies.
    /// Any failure returns false.
    /// </summary>
    public static bool CanBuyItem( Item item ) {
        if( item.PriceCoins > Coins )
            return false;
        if( item.PriceGems > Gems )
            return false;
        if( item.PriceThemeResource > 0 && item.ThemeId != ThemeIds.None && item.PriceThemeResource > ThemeStore.Themes[ ( int )item.ThemeId ].Resources )
            return false;
        if( !( item is Consumable ) && FroggyItems.HasItem( item.Id ) )
            return false;
        if( item.ThemeId != ThemeIds.None && !ThemeStore.Themes[ ( int )item.ThemeId ].IsUnlocked() )
            return false;
        if( !item.HasDependency() )
            return false;

        return true;
    }

    /// <summary>
    /// Throws ArgumentException when CanBuyItem fails, so callers check first; otherwise pays and
    /// adds the item.
    /// </summary>
    static void BuyItem( Item item ) {
        if( !CanBuyItem( item ) )
            throw new ArgumentException( "Olyan itemet probalsz megvenni, amit nem tudsz." );

        item.Buy();
        FroggyItems.AddItem( item );
    }

    /// <summary>
    /// Buys at once when affordable. Otherwise it installs purchase handlers on the shared
    /// InAppPurchase instance, replacing any set before, and offers the smallest product for the
    /// shortfall, gems checked before coins. Example: price 50 gems with 20 held asks for a gem
    /// product for 30. If neither currency is short, no offer appears. A successful purchase shows
    /// a popup whose close checks CanBuyItem again and only then buys.
    /// </summary>
    public static void TryToBuyItem( Item item, System.Action buySucceed, UIButton btnToHandle = null ) {
        if( !CanBuyItem( item ) ) {
            InAppPurchase.Instance.OnPurchaseCancelled = delegate {
                PopupManager.Instance.ThrowInfoPopup( LocalizeExtensions.Localize( "NOPURCHASE" ), false,
                    delegate {
                        PopupManager.Instance.ClosePopup();
                        if( btnToHandle != null )
                            btnToHandle.SetControlState( UIButton.CONTROL_STATE.NORMAL );
                    }, null );
            };

            InAppPurchase.Instance.OnPurchaseFailed = delegate {
                PopupManager.Instance.ThrowInfoPopup( LocalizeExtensions.Localize( "NOPURCHASE" ), false,
                    delegate {
                        PopupManager.Instance.ClosePopup();
                        if( btnToHandle != null )
                            btnToHandle.SetControlState( UIButton.CONTROL_STATE.NORMAL );
                    }, null );
            };

            InAppPurchase.Instance.OnPurchaseSuccessful = delegate( InAppProduct product ) {
                PopupManager.Instance.ThrowInfoPopup( LocalizeExtensions.Localize( "PURCHASESUCCESFUL" ), true,
                    delegate {
                        PopupManager.Instance.ClosePopup();
                        if( btnToHandle != null )
                            btnToHandle.SetControlState( UIButton.CONTROL_STATE.NORMAL );
                        if( CanBuyItem( item ) ) {
                            BuyItem( item );
                            if( buySucceed != null )
                                buySucceed();
                        }
                    }, null );
            };

            InAppProduct prod = null;
            string text = string.Empty;
            if( item.PriceGems > 0 && item.PriceGems > Gems ) {
                prod = InAppPurchase.Instance.GetSmallestProduct( item.PriceGems - Gems, eRewardType.Gem );
                text = LocalizeExtensions.LocalizeFormatted( "BUYSMALLESTPRODUCT", "\u0085", ( item.PriceGems - Gems ).ToString() );

            } else if( item.PriceCoins > 0 && item.PriceCoins > Coins ) {
                prod = InAppPurchase.Instance.GetSmallestProduct( item.PriceCoins - Coins, eRewardType.Coin );
                text = LocalizeExtensions.LocalizeFormatted( "BUYSMALLESTPRODUCT", "\u0084", ( item.PriceCoins - Coins ).ToString() );

            }

            // When PurchaseProduct returns false, FailedGemToCoin takes over with the same item
            // and callback.
            if( prod != null ) {
                PopupManager.Instance.ThrowBuyPopup( prod, text,
                    delegate {
                        PopupManager.Instance.ClosePopup();

                        if( !InAppPurchase.Instance.PurchaseProduct( prod ) )
                            FailedGemToCoin( prod, item, buySucceed );
                    }, null, null );
            }
            return;

        } else {
            BuyItem( item );
            if( buySucceed != null )
                buySucceed();
        }
    }

    /// <summary>
    /// Handles a product priced in gems when the player holds too few: it offers the smallest gem
    /// product for the gap. Once that succeeds, the success handler is replaced before the original
    /// product is purchased again, so the second success ends the chain by buying the item. Does
    /// nothing when gems already cover GemPrice or no gem product is found.
    /// </summary>
    static void FailedGemToCoin( InAppProduct prod, Item item, System.Action buySucceed, UIButton btnToHandle = null ) {
        if( Gems < prod.GemPrice ) {
            InAppProduct btnProd2 = InAppPurchase.Instance.GetSmallestProduct( prod.GemPrice - Gems, eRewardType.Gem );
            string btnTextMessage2 = LocalizeExtensions.LocalizeFormatted( "BUYSMALLESTPRODUCT", "\u0085", ( prod.GemPrice - Gems ).ToString() );
            if( btnProd2 != null ) {
                InAppPurchase.Instance.OnPurchaseCancelled = delegate {
                    PopupManager.Instance.ThrowInfoPopup( LocalizeExtensions.Localize( "NOPURCHASE" ), false, delegate {
                        PopupManager.Instance.ClosePopup();
                        if( btnToHandle != null )
                            btnToHandle.SetControlState( UIButton.CONTROL_STATE.NORMAL );
                    }, null );
                };

                InAppPurchase.Instance.OnPurchaseFailed = delegate {
                    PopupManager.Instance.ThrowInfoPopup( LocalizeExtensions.Localize( "NOPURCHASE" ), false, delegate {
                        PopupManager.Instance.ClosePopup();
                        if( btnToHandle != null )
                            btnToHandle.SetControlState( UIButton.CONTROL_STATE.NORMAL );
                    }, null );
                };

                InAppPurchase.Instance.OnPurchaseSuccessful = delegate( InAppProduct productSmallest ) {
                    InAppPurchase.Instance.OnPurchaseSuccessful = delegate( InAppProduct productAgain ) {
                        PopupManager.Instance.ThrowInfoPopup( LocalizeExtensions.Localize( "PURCHASESUCCESFUL" ), true, delegate {
                            PopupManager.Instance.ClosePopup();
                        }, null );

                        PopupManager.Instance.ClosePopup();
                        if( btnToHandle != null )
                            btnToHandle.SetControlState( UIButton.CONTROL_STATE.NORMAL );
                        // Checked again as in TryToBuyItem: balances may have changed meanwhile.
                        if( CanBuyItem( item ) ) {
                            BuyItem( item );
                            if( buySucceed != null )
                                buySucceed();
                        }
                    };

                    InAppPurchase.Instance.PurchaseProduct( prod );
                };

                PopupManager.Instance.ThrowBuyPopup( btnProd2, btnTextMessage2, delegate {
                    PopupManager.Instance.ClosePopup();
                    InAppPurchase.Instance.PurchaseProduct( btnProd2 );
                }, null, null );
            }
        }
    }

    #endregion

    #region Save & Load

    /// <summary>
    /// Set by Load; Save does nothing until then, so default zero balances cannot overwrite saved
    /// data.
    /// </summary>
    public static bool LoadCalled { get; private set; }

    /// <summary>
    /// Saves items, then balances as attributes of an F element in the Froggy document, then themes
    /// and missions, and flushes PlayerPrefs last.
    /// </summary>
    public static void Save() {
        if( !LoadCalled )
            return;

        FroggyItems.Save();
        XmlHelper.Save( doc => {
            var node = doc.AddElement( "F" );
            node.AddAttribute( "Coins", ( int )Coins, 0 );
            node.AddAttribute( "Gems", ( int )Gems, 0 );
            node.AddAttribute( "ChallangeTickets", ( int )ChallangeTickets, 0 );
        }, "Froggy" );

        ThemeStore.SaveUserData();
        MissionSystem.SaveUserDataToXml();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Marks LoadCalled first, then reads balances through the property setters, so change events
    /// fire and ChallangeTickets is clamped and reported to ItemSpawnManager. The mission callback
    /// merges user data, refreshes main menu badges, initialises the weekly mission and tournament
    /// clients and checks the tutorial step.
    /// </summary>
    public static void Load() {
        LoadCalled = true;

        XmlHelper.Load( doc => {
            XmlNode node = doc[ "F" ];
            Coins = node.GetAttribute( "Coins", 0 );
            Gems = node.GetAttribute( "Gems", 0 );
            ChallangeTickets = node.GetAttribute( "ChallangeTickets", 0 );
        }, "Froggy" );

        MissionSystem.Load( () => {
            Debug.Log( "MissionSystem Request loaded - MergeUserDataFromXml " + System.DateTime.Now );
            MissionSystem.MergeUserDataFromXml();
            Debug.Log( "MissionSystem Request loaded - RefreshBadges " + System.DateTime.Now );
            MenuManager.RunAction<MainMenu>( Screens.MainMenu, mm => {
                mm.RefreshBadges();
            } );
            Debug.Log( "MissionSystem Request loaded - WeeklyMissionClient.Instance.Init " + System.DateTime.Now );
            WeeklyMissionClient.Instance.Init();
            Debug.Log( "MissionSystem Request loaded - WeeklyTournament.Instance.Init " + System.DateTime.Now );
            WeeklyTournament.Instance.Init();

            TutorialManager.Instance.CheckForStep();
        }, false );
    }
    #endregion
}
