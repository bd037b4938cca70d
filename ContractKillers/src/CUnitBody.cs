/*
 * Keeps one unit's body on the map. It clones the character model, hangs it under the world's
 * "worldTransform" node, and attaches the unit's weapon, tag icon and hit effect to named nodes of
 * that clone. Call the constructor, then Init, before any Tick, because Init creates the animation
 * object and transition that the animation methods need. Each Tick runs in a fixed order: register
 * obstacles through the map, steer around them, turn the body, step and rebuild the transform,
 * then animate. Obstacle lists filled through AddStaticObstacle and AddDynamicObstacle are emptied
 * every tick. Pick and SpreadPick record the hit ray that DrawHitEffect later uses to place the
 * blood effect.
 */
using System;

using com.zenmetor.m3g;
using com.zenmetor.shared;


/// <summary>
/// Also serves as the listener for its own AnimationTransition, so animation events arrive in
/// eventListener and are passed to the unit's mind.
/// </summary>
public class CUnitBody : AnimationListener {


    // some common parameters
    static internal float    UNIT_BODY_RADIUS = 0.7f;
    static internal float    UNIT_BODY_HEIGHT = 1.7f;
    /// <summary>
    /// Inside twice this distance, 0.5 units, AvoidCollision halves speed instead of turning.
    /// </summary>
    static internal float    UNIT_BODY_RADIUS_STOP = 0.25f;
    /// <summary>
    /// Approximately 180/pi, used to turn Acos and Atan results into degrees.
    /// </summary>
    static internal float    RAD_TO_DEGREE = 57.295826f;
    static internal float    DEGREE_TO_RAD = 0.01745328f;
    /// <summary>
    /// Number of one-degree buckets AvoidObstacles uses for its danger table; GetAngleIndex maps
    /// any angle into this range.
    /// </summary>
    static internal int      ANGLE_COUNT = 360;

    /// <summary>
    /// Wall segments collected for the current tick; AvoidObstacles reads and then empties them.
    /// </summary>
    private CVector<SStaticObstacle>  m_staticObstacle = new CVector<SStaticObstacle>();
    /// <summary>
    /// A wall segment given by its two endpoints in pos[0] and pos[1]; AvoidObstacles derives a
    /// normal from them itself.
    /// </summary>
    private class SStaticObstacle {
        public vec3[]   pos = new vec3[2];
        public vec3     nor = new vec3();
    }

    /// <summary>
    /// Nearby bodies collected by CheckDynamicObstacle for the current tick, each stored as a
    /// circle; emptied in AvoidObstacles.
    /// </summary>
    private CVector<SDynamicObstacle>  m_dynamicObstacle = new CVector<SDynamicObstacle>();
    private class SDynamicObstacle {
        public vec3     pos = new vec3();
        public float    rad;
    }


    /// <summary>
    /// Sphere of radius 1.0 around the skin; CheckVisibility moves it to the world position before
    /// testing it against the frustum.
    /// </summary>
    private FrustumCulling.CullSphere m_pBoundingSphere;

    private CUnit       m_pUnit;
    /// <summary>
    /// The constructor replaces this initial group with a per-unit copy of the character model;
    /// Cleanup hands that copy back.
    /// </summary>
    private Group       m_skin = new Group();
    /// <summary>
    /// Node "down_barTransform" inside the skin; SetWorldPositionToMassCenter reads its world
    /// translation.
    /// </summary>
    private Group       m_massCenter = new Group();
    private Group       m_healthBar = new Group();

    private AnimatableSwerveObject m_pSkinAnimObj;
    private AnimationTransition   m_pAnimTransition;

    /// <summary>
    /// The four hit-zone groups come from the skin by name and may be missing. They are never
    /// rendered and only serve pick tests, which are checked in order: armor, then kill zone, then
    /// vital.
    /// </summary>
    private Group       m_headKillZone = new Group();
    private Group       m_headArmorZone = new Group();
    private Group       m_bodyVitalZone = new Group();
    private Group       m_bodyArmorZone = new Group();
    /// <summary>
    /// Per-unit copy of the weapon model, or null when the person type has no weapon; the weapon
    /// and muzzle-flash methods depend on it.
    /// </summary>
    private Group       m_mainHandWeapon = null;
    /// <summary>
    /// The single tag icon currently attached to the ground dummy; null means none, and the bind
    /// methods refuse to bind a second one.
    /// </summary>
    private Group       m_headIconMindType = null;

    private DRADARIA_PersonType m_pType;
    
    private CGameAIMap  m_pMap;

    private SwerveAnimations.Animation  m_pAnimHealthBarPulsar;
    private SwerveAnimations.Animation  m_pAnimHealthBar;
    private SwerveAnimations.Animation  m_pShotAnimationHandle;

    private AnimationImpl[]             m_pCachedAnimation = new AnimationImpl[(int) EPersonAnimType.PERSON_ANIM_TYPE_COUNT];

    /// <summary>
    /// Type of the last animation started through this class; PERSON_ANIM_TYPE_COUNT means none
    /// yet. IsRunning, the off-screen death rule and the low-end idle skip all read it.
    /// </summary>
    private EPersonAnimType             m_cachedAnimType;

    private SwerveAnimations            m_healthBarAnimation = new SwerveAnimations();
    private SwerveAnimations            m_shootAnimation = new SwerveAnimations();

    private vec3        m_worldPos = new vec3();
    private vec3        m_cachedDestPos = new vec3();
    /// <summary>
    /// Heading in the XY plane; obstacle avoidance, UpdateAngle and CalculateStep all steer or step
    /// along it.
    /// </summary>
    private vec3        m_movementDir = new vec3();

    private int         m_currentCellID;
    private int         m_currentSpecialPointID;

    /// <summary>
    /// When set, the next Tick rebuilds the skin transform from position and body angle.
    /// </summary>
    private bool        m_bIsNeedPositionUpdate;
    /// <summary>
    /// Units per second, used for exactly one CalculateStep and then reset to zero, so movement
    /// needs a fresh SetMovementParam before each step.
    /// </summary>
    private float       m_movementSpeed;
    /// <summary>
    /// Yaw in degrees applied about Z to the skin; it chases the movement heading in UpdateAngle.
    /// </summary>
    private float       m_bodyAngle;
    private RayIntersection m_rayIntersection = new RayIntersection();
    private RayIntersection m_hitIntersection = new RayIntersection();
    private EPersonAnimShotDirectionType m_shotDirType;
    private EPersonAnimShotAttitudeType  m_attitudeType;

    /// <summary>
    /// Tag state for OnTagged: whether any tag arrived and whether a full-info tag arrived.
    /// </summary>
    private bool        m_bWasTagged = false;
    private bool        m_bHasFullTagInfo = false;

    private bool        m_bIsVisible = false;
    /// <summary>
    /// Milliseconds the blood effect has been shown; Tick hides it once this passes 400.
    /// </summary>
    private int         m_animTime = 0;
    private Transform   m_hitPointTransform;
    private Node        m_hitEffectNode;
    private bool        m_drawEffectNode = false;
    /// <summary>
    /// Ray origin in elements 0..2 and direction in 3..5, taken from the last successful pick for
    /// DrawHitEffect.
    /// </summary>
    private float [] m_tmpRayData = new float [6];
    /// <summary>
    /// Distance along the stored ray to the skin hit; DrawHitEffect puts the effect at origin plus
    /// this times the direction.
    /// </summary>
    private float       m_rayDist = 0.0f;
    /// <summary>
    /// Skin hit distance from the last Pick that hit, returned by GetPickDistance.
    /// </summary>
    private float m_pickDistance = 0.0f;
    /// <summary>
    /// Low-end frame counter; the skin animates only when it reaches 3, which is then reset.
    /// </summary>
    private int m_emptyFrameCount = 0;

    // constructor/destructor /////////////////////////////////////////////////////////////
    public CUnitBody(DRADARIA_PersonType pType, CGameAIMap pMap ) {
        m_pBoundingSphere = null;
        m_pUnit = null;
        m_pSkinAnimObj = null;
        m_pAnimTransition = null;
        m_pType = pType;
        m_pMap = pMap;
        m_pAnimHealthBarPulsar = null;
        m_pAnimHealthBar = null;
        m_pShotAnimationHandle = null;
        // The type count acts as a "no animation yet" marker that matches none of the checks on
        // m_cachedAnimType.
        m_cachedAnimType = EPersonAnimType.PERSON_ANIM_TYPE_COUNT;
        m_currentCellID = CGameAIMap.NON_EXIST_POINT;
        m_currentSpecialPointID = CGameAIMap.NON_EXIST_POINT;
        // Set so the first Tick places the skin even if nothing moved.
        m_bIsNeedPositionUpdate = true;
        m_bodyAngle = 0.0f;
        m_movementSpeed = 0.0f;
        m_shotDirType = EPersonAnimShotDirectionType.PERSON_ANIM_SHOT_DIRECTION_TYPE_FRONT;
        m_attitudeType = EPersonAnimShotAttitudeType.PERSON_ANIM_SHOT_ATTITUDE_TYPE_CROUCH;
        m_rayIntersection = new RayIntersection();
        m_hitIntersection = new RayIntersection();
        m_bWasTagged = false;
        m_bHasFullTagInfo = false;
        m_bIsVisible = false;
        m_drawEffectNode = false;
        m_pickDistance = 0.0f;
        m_emptyFrameCount = 0;

        m_cachedDestPos = new vec3(0,0,0);
        // Both references are dereferenced throughout without rechecks, so they must be present
        // from here on.
        GlobalFunctions.ASSERT( !(m_pType == null),"Invalid pointer to the PersonType");
        GlobalFunctions.ASSERT( !(m_pMap == null),"Invalid pointer to the GameAIMap");

        // Takes a model copy that Cleanup returns with ReleaseCharacterModelCopy; every later node
        // lookup searches this copy.
        m_skin = m_pType.GetVisualObject().GetCharacterModelCopy();
        m_pBoundingSphere = new FrustumCulling.CullSphere( m_skin,1.0f );

        m_massCenter = (Group) m_skin.find( DGHelper.getSwerveID( "down_barTransform" ));
        GlobalFunctions.ASSERT( !(m_massCenter == null),"Can't find down_barTransform" );
        
        // InitBodyZones needs the skin assigned above. InitWeapon loads the weapon model and its
        // shotflash animation, but attaching it to the hand waits for Init.
        InitBodyZones();
        InitHealthBar();
        InitWeapon();

        for( int i=0; i<(int)EPersonAnimType.PERSON_ANIM_TYPE_COUNT; i++ ) {
            m_pCachedAnimation[i] = null;
        }

        // Reserves room so a typical tick's obstacle registrations fit without growing the lists.
        int reserveSize = 10;
        m_staticObstacle.EnsureCapacity( reserveSize );
        m_dynamicObstacle.EnsureCapacity( reserveSize );
    }

    public override void Dispose() {
        // Cleanup detaches the skin from the world while m_skin is still set, then releases the
        // model copies.
        Cleanup();
        base.Dispose();
    }


    // methods to get parameters ///////////////////////////////////////////////////////////

    public CUnit GetUnit() {
        return m_pUnit;
    }

    public CGameAIMap GetMap() {
        return m_pMap;
    }

    /// <summary>
    /// The order matters. LoadSkin creates m_pSkinAnimObj, CreateAnimTransition wraps it, and then
    /// the skin joins the world and the weapon goes into the hand before the body is placed on the
    /// map point.
    /// </summary>
    public void Init( CUnit pUnit, int mapPointID ) {
        GlobalFunctions.ASSERT( !(pUnit == null), "Pointer must be valid" );
        m_pUnit = pUnit;
        LoadSkin();
        CreateAnimTransition();
        BindToWorld();
        BindWeaponToHand();
        SetToPoint( mapPointID );

        // With an unknown point (-1), SetToPoint has already refused, and Init stops here: no
        // blood effect is loaded and the squad is not notified.
        if(!GlobalFunctions.CHECK(!(-1 == mapPointID), "Unknown position on the map")) {
            return;
        }

        // Reads the position of the special point that SetToPoint just stored.
        m_worldPos = m_pMap.GetMapPointPostition( m_currentSpecialPointID );
        m_bIsNeedPositionUpdate = true;

        // Each body loads its own blood effect. It starts hidden and with picking off, so it never
        // registers in picks on the skin.
        World world = (World) App.LoadObject3D("BIN_M3G_HIT_EFFECT_BLOOD");
        m_hitEffectNode = (Node) world.find(SwerveHelper.Id("dummy_bloodTransform"));
        m_hitEffectNode.setRenderingEnable( false );
        m_hitEffectNode.setPickingEnable( false );

        // Lets the squad record the unit's starting parameters; units without a squad skip this.
        CSquad pSquad = pUnit.GetSquad();
        if( pSquad != null ) {
            pSquad.NoticeUnitParams( pUnit );
        }
    }

    public void SetToPoint( int mapPointID ) {
        // A -1 point leaves position, IDs and the update flag unchanged.
        if(!GlobalFunctions.CHECK(!(-1 == mapPointID), "Unknown position on the map")) {
            return;
        }
        
        if( m_pMap != null ) {
            SetCurrentSpecialPointID( mapPointID );
            // The cell ID comes from the map for the chosen point, so cell and point always agree
            // after this call.
            SetCurrentCellID( m_pMap.GetCellIdByPointId( mapPointID ) );
            m_worldPos = m_pMap.GetMapPointPostition( mapPointID );
        }

        m_bIsNeedPositionUpdate = true;
    }

    public void Tick( int timeMS ) { // time in milliseconds
        // Obstacles must be registered and avoided before UpdateAngle, because avoidance rotates
        // m_movementDir, which the body then turns toward and steps along.
        RegisterStaticObstacles();
        AvoidObstacles();
        UpdateAngle( timeMS );
        
        // UpdateAngle sets the flag on every path, so in practice the transform is rebuilt on
        // every tick.
        if(m_bIsNeedPositionUpdate) {
            UpdatePosition( timeMS );
        }

        UpdateHealthBar();
        UpdateAnimation( timeMS );

        // The blood effect timer uses the app's frame delta rather than timeMS. The effect is
        // hidden once more than 400 ms have built up since DrawHitEffect.
        if (m_drawEffectNode)
        {
            m_animTime += WindowApp.DeltaTimeMS();
            if(m_animTime > 400)
            {
                m_drawEffectNode = false;
                m_hitEffectNode.setRenderingEnable( false );
            }
        }
    }

    public void OnPathComplete() {
        
        // The unit's mind must exist here; the notification is passed straight on to it.
        CUnitMind pMind = GetUnit().GetMind();
        GlobalFunctions.ASSERT( !(pMind == null), "Inconsist behaviour. Pointer must be valid" );
        pMind.OnPathComplete();
    }

    public void OnNeutralization() {
        // A neutralized unit loses its hand weapon and any tag icon.
        UnbindWeapon();
        UnbindAllIcons();        
    }

    /// <summary>
    /// Icon state machine. The first partial tag binds the unknown icon. Later partial tags are
    /// ignored. A full tag swaps in the mind-type icon, after which every further tag is ignored.
    /// Example: partial then full gives unknown icon, then known icon; full then partial leaves the
    /// known icon. Units that cannot be handled or are being neutralized ignore tags.
    /// </summary>
    public void OnTagged( bool haveFullInfo ) {
        CUnit pUnit = GetUnit();
        if(!GlobalFunctions.CHECK(!(pUnit == null), "Invalid unitp ointer")) {
            return;
        }
        if( ( pUnit != null ) && (pUnit.CanBeHandled()) && !pUnit.IsDuringNeutralization() ) {
            if( m_bHasFullTagInfo ) {
                return;
            }
            if( m_bWasTagged && !haveFullInfo) {
                return;
            }
            if( haveFullInfo ) {
                UnbindAllIcons();
                BindKnownIcon();
                m_bHasFullTagInfo = true;
            } else {
                BindUnknownIcon();
            }
            m_bWasTagged = true;
        }
    }

    private void UpdateAnimation( int timeMS ) {
        // The transition is updated with the tick time converted to fixed point, while the skin
        // object's advanceTime below takes plain milliseconds.
        int newTime = Fixed.toFixed(timeMS);

        if(m_pAnimTransition != null) {
            m_pAnimTransition.update( newTime );
        }

        if(m_pSkinAnimObj == null) {
            return;
        }

        // Off-screen bodies skip skinning, except death and tranquillize clips, which play to
        // their end even when not visible.
        bool  needToAnimate = m_bIsVisible;
        if( (EPersonAnimType.PERSON_ANIM_TYPE_DEATH_FRONT == m_cachedAnimType) || 
            (EPersonAnimType.PERSON_ANIM_TYPE_DEATH_BACK == m_cachedAnimType) ||
            (EPersonAnimType.PERSON_ANIM_TYPE_TRANQUILLIZE == m_cachedAnimType)) {
            needToAnimate = true;
        }

        // During preliminary simulation nothing is skinned, but advanceTime below still runs, so
        // clip time keeps moving.
        if(!App.DGH().getCSwerveGame().IsPreliminarySimulation()) {
            if(needToAnimate) {
                // On low-end devices skinning runs on every third visible tick only. Ticks 1 and 2
                // just count; tick 3 resets the counter and animates, unless the current clip is
                // idle.
                if( App.IsLowEnd() ) {
                    int k = 3;
                    m_emptyFrameCount++;
                    if( k == m_emptyFrameCount ) {
                        m_emptyFrameCount = 0;
                        if(!CanSkipAnimUpdateForLowEnd()) {
                            m_pSkinAnimObj.animate();
                        }
                    }
                } else {
                    m_pSkinAnimObj.animate();
                }
            }
        }
        m_pSkinAnimObj.advanceTime( timeMS );
    }
    
    public void CheckVisibility( FrustumCulling frustum ) {
        // Cleared first, so a failed check leaves the body treated as invisible.
        m_bIsVisible = false;

        if(!GlobalFunctions.CHECK(!(m_pBoundingSphere == null), "Bounding sphere should be initialized before")) {
            return;
        }

        vec3 offsetPos = GetWorldPosition();

        // The sphere is recentred on the body's world position before the frustum test.
        m_pBoundingSphere.SetOffset( ref offsetPos );
        m_bIsVisible = frustum.CheckVisibility( m_pBoundingSphere );
    }

    public bool IsVisible() {
        return m_bIsVisible;
    }

    private void Cleanup() { // Cleanup m3g pointers
        // Must run before m_skin is nulled below, because it removes that node from the world
        // group.
        UnbindFromWorld();
        GlobalFunctions.ASSERT( !(m_pType == null), "Invalid PersonType pointer" );

        m_pBoundingSphere = null;
        m_healthBar = null;
        m_massCenter = null;
        m_skin = null;

        // Returns the model copy taken in the constructor.
        m_pType.GetVisualObject().ReleaseCharacterModelCopy();

        // The weapon copy is handed back only when one was taken in InitWeapon.
        if( !(m_mainHandWeapon == null) ) {
            m_mainHandWeapon = null;
            m_pType.GetWeapon().ReleaseModelCopy();
        }
        
        m_headKillZone = null;
        m_headArmorZone = null;
        m_bodyVitalZone = null;
        m_bodyArmorZone = null;
        m_rayIntersection = null;
        m_headIconMindType = null;

        m_pSkinAnimObj = null;
        m_pAnimTransition = null;
    }

    private void InitHealthBar() {
    }
    
    /// <summary>
    /// Looks up the optional hit-zone groups and hides them; only zones that exist are touched.
    /// </summary>
    private void InitBodyZones() {
        if(!GlobalFunctions.CHECK(!(m_pType == null), "Invalid PersonType pointer")) {
            return;
        }
        if(!GlobalFunctions.CHECK(!(m_skin == null), "You should init skin previously")) {
            return;
        }
     
       // load body zones        
        m_headKillZone = (Group)( m_skin.find( DGHelper.getSwerveID( "head_kill_zoneTransform" )));
        m_headArmorZone = (Group)( m_skin.find( DGHelper.getSwerveID( "head_armor_zoneTransform" )));
        m_bodyVitalZone = (Group)( m_skin.find( DGHelper.getSwerveID( "body_vital_zoneTransform" ) ));
        m_bodyArmorZone = (Group)( m_skin.find( DGHelper.getSwerveID( "body_armor_zoneTransform" )));
         
        if( m_headKillZone != null ) {
            m_headKillZone.setRenderingEnable( false );
        }
        if( m_headArmorZone != null ) {
            m_headArmorZone.setRenderingEnable( false );
        }
        if( m_bodyVitalZone != null ) {
            m_bodyVitalZone.setRenderingEnable( false );
        }
        if( m_bodyArmorZone != null ) {
            m_bodyArmorZone.setRenderingEnable( false );
            // Body armor is pickable only when the visual type reports body armor; the other zones
            // keep their default picking state.
            m_bodyArmorZone.setPickingEnable( m_pType.GetVisualObject().HasBodyArmor() );
        }
    }
    
    private void InitWeapon() {
        // Units whose type has no weapon keep m_mainHandWeapon null and skip weapon setup.
        if( m_pType.GetWeapon() == null ) {
            return;
        }
        
        m_mainHandWeapon = m_pType.GetWeapon().GetModelCopy();
        if(!GlobalFunctions.CHECK(!(m_mainHandWeapon == null), "Can't load weapon")) {
            return;
        }

        // Collects the weapon's animations and stops them so the flash is not playing when the
        // weapon first appears.
        m_shootAnimation.LoadFrom( m_mainHandWeapon );
        m_shootAnimation.StopAll();

        m_pShotAnimationHandle = m_shootAnimation.Anim( "shotflash" );
        GlobalFunctions.ASSERT( !(m_pShotAnimationHandle == null), "Can't find shotflash animation" );
    }

    public void SetAttitude( EPersonAnimShotAttitudeType attitude ) {
        // Attitude selects the shot, hide, unhide and reload clips, so it must be within the enum
        // range.
        GlobalFunctions.ASSERT( (int)attitude >= 0 && (int)attitude < (int)EPersonAnimShotAttitudeType.PERSON_ANIM_SHOT_ATTITUDE_TYPE_COUNT, "Wrong attitude" );
        m_attitudeType = attitude;
    }

    /// <summary>
    /// Sets the shot direction from the elevation of dir. The dot product of dir with its
    /// horizontal projection is the cosine of the elevation, so under 0.86 (about 31 degrees) means
    /// UP. Example: (1,0,1) gives 0.707, so UP; (1,0,0.2) gives about 0.98, so FRONT. The sign of z
    /// is dropped, so steep downward aims also give UP.
    /// </summary>
    public void DefineCameraPitch( ref vec3 dir ) {
        vec3 dir2D = new vec3( dir );
        dir2D.z = 0.0f;
        vec3 dirN = dir.Norm();
        vec3 dir2DN = dir2D.Norm();

        float fDot = dirN.Dot( dir2DN );
        if( fDot < 0.86f ) {
            m_shotDirType = EPersonAnimShotDirectionType.PERSON_ANIM_SHOT_DIRECTION_TYPE_UP;
        } else {            
            m_shotDirType = EPersonAnimShotDirectionType.PERSON_ANIM_SHOT_DIRECTION_TYPE_FRONT;
        }
    }

    /// <summary>
    /// Refines a hit already on the skin. Either armor zone wins first, then the head kill zone,
    /// then the vital zone. When no zone is hit, pHitType keeps the caller's value. x and y are the
    /// normalised screen coordinates M3G pick expects, and scope -1 matches every node.
    /// </summary>
    private void DefineBodyZones( ref EHitType pHitType, float x, float y, ref Camera camera ) {

        if( ((m_bodyArmorZone != null) && m_bodyArmorZone.pick( -1, x, y, camera, m_rayIntersection )) ||
            ((m_headArmorZone != null) && m_headArmorZone.pick( -1, x, y, camera, m_rayIntersection )) ) {
            pHitType = EHitType.HIT_ARMOR;
            return;
        }
        
        if( (m_headKillZone != null) && m_headKillZone.pick( -1, x, y, camera, m_rayIntersection ) ) {
            pHitType = EHitType.HIT_KILLZONE;
            return;
        }

        if( (m_bodyVitalZone != null) && m_bodyVitalZone.pick( -1, x, y, camera, m_rayIntersection ) ) {
            pHitType = EHitType.HIT_VITAL;
            return;
        }
    }

    public bool Pick( float x, float y, float obstacleDistance, ref Camera camera, ref EHitType hitType ) {

        bool pickResult = false;
        // Skin picking is forced on for the test and the caller's previous setting is restored
        // afterwards.
        bool enable0 = m_skin.isPickingEnabled();
        m_skin.setPickingEnable( true );
        // Screen pixels become the 0..1 viewport coordinates that Group.pick takes.
        x = x / App.DGH().GetScreenWidth();
        y = y / App.DGH().GetScreenHeight();
        RayIntersection rayIntersection = new RayIntersection();
        if( m_skin.pick( -1, x, y, camera, rayIntersection )) {
            m_pickDistance = rayIntersection.getDistance();
            // A positive obstacleDistance is the distance to the nearest blocking geometry; a
            // farther skin hit is hidden. Example: obstacle at 5, skin at 7 gives false. Zero or
            // negative values turn this test off.
            if( obstacleDistance > 0 && m_pickDistance > obstacleDistance ) {
                return false;
            }
            // Origin, direction and distance are kept for DrawHitEffect.
            rayIntersection.getRay( m_tmpRayData );
            m_rayDist = rayIntersection.getDistance();
            pickResult = true;
            // Starts as a regular hit; DefineBodyZones only upgrades it.
            hitType = EHitType.HIT_REGULAR;
            DefineBodyZones( ref hitType, x, y, ref camera );
        }
        m_skin.setPickingEnable( enable0 );
        return pickResult;
    }

    /// <summary>
    /// Casts five picks through PickWithAngleAndCollisionGeometry. The first uses angle 0; the
    /// others use plus or minus 1.5 with axis (1,0,0) or (0,1,0). All five always run because |=
    /// does not short-circuit. The result is true if any hit, and hitType and the stored ray come
    /// from the last one that hit.
    /// </summary>
    public bool SpreadPick( ref Camera camera, ref Group collisionGeometry, ref EHitType hitType ) {
        bool enable0 = m_skin.isPickingEnabled();
        m_skin.setPickingEnable( true );
        RayIntersection rayIntersection = new RayIntersection();

        bool pickResult = false;

        float angle = 1.5f;

        pickResult |= PickWithAngleAndCollisionGeometry( ref camera, ref collisionGeometry, 0, 0 , 0 , 0, rayIntersection, ref hitType );
        pickResult |= PickWithAngleAndCollisionGeometry( ref camera, ref collisionGeometry, angle , 1, 0 , 0, rayIntersection, ref hitType );
        pickResult |= PickWithAngleAndCollisionGeometry( ref camera, ref collisionGeometry, -angle, 1 , 0 , 0, rayIntersection, ref hitType );
        pickResult |= PickWithAngleAndCollisionGeometry( ref camera, ref collisionGeometry, angle , 0, 1 , 0, rayIntersection, ref hitType );
        pickResult |= PickWithAngleAndCollisionGeometry( ref camera, ref collisionGeometry, -angle, 0 , 1 , 0, rayIntersection, ref hitType );

        m_skin.setPickingEnable( enable0 );
        return pickResult;
    }

    /// <summary>
    /// The skin must be hit first. The collision geometry is then picked with the same angle and
    /// axis, and a nearer hit there means the skin is blocked, so the result is false. Otherwise
    /// the ray and skin distance are stored and the zones are tested in the same order as
    /// DefineBodyZones.
    /// </summary>
    private bool PickWithAngleAndCollisionGeometry( ref Camera camera, ref Group collisionGeometry, float angle, float x, float y, float z, RayIntersection ri, ref EHitType hitType) {
        bool result = SwerveHelper.PickWithAngle( ref m_skin, ref camera, angle, x, y, z, ri);
        
        if( result ) {
            // Saved now, because the following picks overwrite ri.
            float dist0 = ri.getDistance();

            if( SwerveHelper.PickWithAngle( ref collisionGeometry, ref camera, angle, x, y, z, ri ) ) {
                if( ri.getDistance() < dist0 ) {
                    return false;   // collision with something else
                }
            }
            
            ri.getRay( m_tmpRayData );
            m_rayDist = dist0;

            if( (m_bodyArmorZone != null) && SwerveHelper.PickWithAngle( ref m_bodyArmorZone, ref camera, angle, x, y, z, ri ) ) {
                hitType = EHitType.HIT_ARMOR;
            } else if( (m_headArmorZone != null) && SwerveHelper.PickWithAngle( ref m_headArmorZone, ref camera, angle, x, y, z, ri ) ) {
                hitType = EHitType.HIT_ARMOR;
            } else if( (m_headKillZone != null) && SwerveHelper.PickWithAngle( ref m_headKillZone, ref camera, angle, x, y, z, ri ) ) {
                hitType = EHitType.HIT_KILLZONE;
            } else if( (m_bodyVitalZone != null) && SwerveHelper.PickWithAngle( ref m_bodyVitalZone, ref camera, angle, x, y, z, ri ) ) {
                hitType = EHitType.HIT_VITAL;
            } else {
                hitType = EHitType.HIT_REGULAR;
            }
            return true;     
        }
        return false;
    }

    /// <summary>
    /// M3G Transform.get yields a row-major 4x4, so elements 2, 6 and 10 are the camera's Z axis in
    /// skin space. angleV is its angle from the skin's up axis. angleH is the unsigned angle
    /// between its horizontal part and +Y, so left and right give the same value.
    /// </summary>
    public void GetAimCameraAngle(ref Camera cam, ref float angleV, ref float angleH) {
        Transform fullMat = new Transform();
        bool bRet = cam.getTransformTo(m_skin, fullMat);
        GlobalFunctions.ASSERT(bRet, "Can't get camera transform");
        fullMat.postTranslate(0.0f, 0.0f, 0.0f);
        float[] fullMat_arr = new float[16];
        fullMat.@get(fullMat_arr);
        vec3 dir = new vec3();
        // CCameraPerson's look at dir is always the -Z axis in the post transformed cam space
        dir.x = fullMat_arr[2];
        dir.y = fullMat_arr[6];
        dir.z = fullMat_arr[10];
        angleV = MathLib.ArcCos(dir.z);
        dir.z = 0;
        dir = dir.Norm();
        vec3 standardDir = new vec3(0.0f, 1.0f, 0.0f);
        angleH = MathLib.ArcCos(dir.Dot(standardDir));
    }

    /// <summary>
    /// Returns the world translation of the head kill zone (elements 3, 7 and 11 of its row-major
    /// transform). The head kill zone must exist.
    /// </summary>
    public vec3 GetAutoAimPointPosition() {
        vec3 pos = new vec3();
        Transform headMat = new Transform();
        m_headKillZone.getTransformTo(App.DGH().getCSwerveGame().m_swerveWorld, headMat);
        float[] headMat_arr = new float[16];
        headMat.@get(headMat_arr);
        pos.x = headMat_arr[3];
        pos.y = headMat_arr[7];
        pos.z = headMat_arr[11];
        return pos;
    }


    public float GetPickDistance() {
        return m_pickDistance;
    }

    private void UnbindWeapon() {
        if(m_mainHandWeapon == null) {
            return;
        }
        // The weapon is looked up under the right-hand node by name; the hand must exist once a
        // weapon was bound.
        Group transf = (Group) m_skin.find( DGHelper.getSwerveID( "Player_parent_weaponR_Transform" ));
        GlobalFunctions.ASSERT( !(transf == null), "Can't find the hand trasnform" );
        transf.removeChild( m_mainHandWeapon );
    }

    public void ShowWeapon(bool isEnable) {
        if(!GlobalFunctions.CHECK( !(m_mainHandWeapon == null), "This method has to be called not for civilian units" )) {
            return;
        }
        m_mainHandWeapon.setRenderingEnable (isEnable);
    }

    /// <summary>
    /// Attaches m_healthBar under the type's ground dummy node; UnbindHealthBar finds the same node
    /// and detaches it.
    /// </summary>
    private void BindHealthBar() {
        if(!GlobalFunctions.CHECK(!(m_healthBar == null), "Invalid health bar model pointer")) {
            return;
        }
        GlobalFunctions.ASSERT( !(m_pType == null),"Invalid health bar model pointer" );
        string bodyDummyName = m_pType.GetVisualObject().GetGroundDummyName();
        Group transf = (Group) m_skin.find( DGHelper.getSwerveID( bodyDummyName ));
        GlobalFunctions.ASSERT( !(transf == null), "Can't find the hand trasnform" );
        transf.addChild( m_healthBar );
    }

    private void UnbindHealthBar() {
        if(!GlobalFunctions.CHECK(!(m_healthBar == null), "Invalid health bar model pointer")) {
            return;
        }
        GlobalFunctions.ASSERT( !(m_pType == null),"Invalid health bar model pointer" );
        string bodyDummyName = m_pType.GetVisualObject().GetGroundDummyName();
        Group transf = (Group) m_skin.find( DGHelper.getSwerveID( bodyDummyName ));
        GlobalFunctions.ASSERT( !(transf == null), "Can't find the hand trasnform" );
        transf.removeChild( m_healthBar );
    }

    private void BindWeaponToHand() { 
        if(m_mainHandWeapon == null) {
            return;
        }
        // A missing hand node leaves the weapon unattached but still owned, so Cleanup still
        // releases it.
        Group transf = (Group) m_skin.find( DGHelper.getSwerveID( "Player_parent_weaponR_Transform" ));
        if(!GlobalFunctions.CHECK(!(transf == null), "Can't find the hand trasnform")) {
            return;
        }
        transf.addChild( m_mainHandWeapon );
        // Bound hidden; ShowWeapon(true) is needed to show it.
        ShowWeapon( false );
    }

    private void LoadSkin() {
        GlobalFunctions.ASSERT( !(m_pType == null),"Invalid pointer" );
        // All characters share one animation resource ID; CreateAnimatableObject fills
        // m_pSkinAnimObj through the ref argument.
        string sResourceID = CVisualCharacterType.GetCommonMapResourceID();
        App.DGH().CreateAnimatableObject( m_skin , ref m_pSkinAnimObj, sResourceID );
    }
    
    private void CreateAnimTransition() {
        // Passing this makes eventListener receive the clips' events.
        m_pAnimTransition = new AnimationTransition( m_pSkinAnimObj, this ); 
    }

    private void BindToWorld() {
        // The skin is a direct child of the scene's "worldTransform" group; UnbindFromWorld
        // removes it from the same node.
        Group transf = (Group) (App.DGH ().getCSwerveGame().m_swerveWorld).find( DGHelper.getSwerveID( "worldTransform") );
        GlobalFunctions.ASSERT( !(transf == null), "Can't find the wordlTransform" );
        transf.addChild(m_skin);
    }
    
    private void UnbindFromWorld() {
        Group transf = (Group) (App.DGH ().getCSwerveGame().m_swerveWorld).find( DGHelper.getSwerveID( "worldTransform") );
        GlobalFunctions.ASSERT( !(transf == null), "Can't find the wordlTransform" );
        transf.removeChild(m_skin);
    }
    
    private void BindUnknownIcon() {
        // Refuses while any icon is bound; UnbindAllIcons must run first for a replacement.
        if(!GlobalFunctions.CHECK(m_headIconMindType == null, "Repeatedly icon binding")) {
            return;
        }
        
 // bind head icon
        String mindTypePath = "BIN_CHARACTER_MARK_SIDE_UNKNOWN_M3G";
        
        Object3D iconModelObject = App.LoadObject3D(mindTypePath);
        GlobalFunctions.ASSERT(!(iconModelObject == null), "Can't load mind unknown icon m3g-file");

        // Only the "dummy_markTransform" subtree of the loaded file is kept and reparented under
        // the ground dummy.
        m_headIconMindType = (Group)iconModelObject.find(DGHelper.getSwerveID("dummy_markTransform"));
        GlobalFunctions.ASSERT(!(m_headIconMindType == null), "Can't find dummy_markTransform in model of head icon");
        iconModelObject = null;
    
        string bodyDummyName = m_pType.GetVisualObject().GetGroundDummyName();
        Group transfBodyGround = (Group) m_skin.find( DGHelper.getSwerveID( bodyDummyName ));
        if(!GlobalFunctions.CHECK(!(transfBodyGround == null), "Can't find the hand trasnform")) {
            return;
        }

        m_headIconMindType.setPickingEnable( false );
        SwerveHelper.SetParent(m_headIconMindType, transfBodyGround);

        // The icon is moved to layer 0 after it is attached.
        SetIconTransparencyParameters();
    }
    
    private void BindKnownIcon() {
        if(!GlobalFunctions.CHECK(m_headIconMindType == null, "Repeatedly icon binding")) {
            return;
        }

        // bind mind type icon
        String mindTypePath = "";
        // The icon file depends on mind type. Any other mind type only asserts and leaves the path
        // empty.
        switch(GetUnit().GetMindType()) {
            case EUnitMindType.UNIT_MIND_TYPE_CIVILIAN       : { mindTypePath = "BIN_CHARACTER_MARK_MIND_CIVILIAN_M3G"; } break;
            case EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS    : { mindTypePath = "BIN_CHARACTER_MARK_MIND_BOSS_M3G"; } break;
            case EUnitMindType.UNIT_MIND_TYPE_COMBAT_MINION  : { mindTypePath = "BIN_CHARACTER_MARK_MIND_MINION_M3G"; } break;
            default : GlobalFunctions.ASSERT(false, "Unknown mind type"); break;
        }
    
        Object3D iconModelObject = App.LoadObject3D(mindTypePath);
        GlobalFunctions.ASSERT(!(iconModelObject == null), "Can't load mind type icon model m3g-file");
        m_headIconMindType = (Group)iconModelObject.find(DGHelper.getSwerveID("dummy_markTransform"));
        GlobalFunctions.ASSERT(!(m_headIconMindType == null), "Can't find center dummy in model of head icon");
        iconModelObject = null;
    
        string bodyDummyName = m_pType.GetVisualObject().GetGroundDummyName();
        Group transfBodyGround = (Group) m_skin.find( DGHelper.getSwerveID( bodyDummyName ));
        if(!GlobalFunctions.CHECK(!(transfBodyGround == null), "Can't find the hand trasnform")) {
            return;
        }

        m_headIconMindType.setPickingEnable( false );
        // A failing reparent is swallowed, so the icon field stays set even if it never reached
        // the body.
        try {
            SwerveHelper.SetParent(m_headIconMindType, transfBodyGround);
        } catch(Exception) {
        }
        SetIconTransparencyParameters();
    }

    /// <summary>
    /// Detaches the icon from the ground dummy and clears the field, so a new icon can be bound
    /// later; nothing happens if none is bound.
    /// </summary>
    private void UnbindAllIcons() {
        string bodyDummyName = m_pType.GetVisualObject().GetGroundDummyName();
        Group transfBodyGround = (Group) m_skin.find( DGHelper.getSwerveID( bodyDummyName ));
        if(!GlobalFunctions.CHECK(!(transfBodyGround == null), "Can't find the hand trasnform")) {
            return;
        }
        if( m_headIconMindType != null ) {
            transfBodyGround.removeChild( m_headIconMindType );
            m_headIconMindType = null;
        }
    }

    private void SetIconTransparencyParameters() {        
        if(!GlobalFunctions.CHECK(!(m_headIconMindType == null), "Repeatedly icon binding")) {
            return;
        }
        // Sets layer 0 on every mesh and sprite in the icon subtree.
        SetLayerForChild( m_headIconMindType, 0 );
    }

    /// <summary>
    /// Fetches the clip for type from the visual type and starts it through the transition.
    /// m_cachedAnimType is recorded only after the clip was found, so a failed call keeps the
    /// previous type.
    /// </summary>
    public void StartAnimation( EPersonAnimType type, bool isLooped ) {
        if(!GlobalFunctions.CHECK(!(m_pType == null), "Invalid pointer to PersonType")) {
            return;
        }
        if(!GlobalFunctions.CHECK(!(m_pAnimTransition == null), "Invalid pointer to AnimationTransition")) {
            return;
        }
        if(!GlobalFunctions.CHECK((int)type >= 0 && (int)type < (int)EPersonAnimType.PERSON_ANIM_TYPE_COUNT, "Incorrect animation type")) {
            return;
        }
        AnimationImpl anim = m_pType.GetVisualObject().GetAnimation( type );
        if(!GlobalFunctions.CHECK(!(anim == null), "Cant find animation")) {
            return;
        }
        m_pAnimTransition.startAnimation( anim, 1.0f, isLooped, 0, 1.0f, 0 );
        m_cachedAnimType = type;
    }

    public void StopAllAnimations() {
        if(!GlobalFunctions.CHECK(!(m_pAnimTransition == null), "Invalid pointer to AnimationTransition")) {
            return;
        }
        // Stops playback but leaves m_cachedAnimType as it was, so IsRunning and the off-screen
        // death rule still see the last started type.
        m_pAnimTransition.stopAllAnims( 200 );
    }

    public void PlayIdleAnimation( int idleAnimationID) {
        if(!GlobalFunctions.CHECK(!(m_pType == null), "Invalid pointer to PersonType")) {
            return;
        }
        if(!GlobalFunctions.CHECK(!(m_pAnimTransition == null), "Invalid pointer to AnimationTransition")) {
            return;
        }
        const bool isLooped = false;
        // Idle clips are chosen by ID rather than by enum; all of them are recorded as IDLE, which
        // the low-end path skips.
        AnimationImpl anim = m_pType.GetVisualObject().GetIdleAnimation(idleAnimationID);
        if(!GlobalFunctions.CHECK(!(anim == null), "Cant find animation")) {
            return;
        }
        m_pAnimTransition.startAnimation( anim, 1.0f, isLooped, 0, 1.0f, 0 );
        m_cachedAnimType = EPersonAnimType.PERSON_ANIM_TYPE_IDLE;
    }

    public void PlayAfraidAnimation() { 
        // Bosses use their own afraid clip; other units use the standard one through
        // StartAnimation.
        if( EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS == GetUnit().GetMindType() ) {
            AnimationImpl anim = m_pType.GetVisualObject().GetBossAfraidAnimation();
            if(!GlobalFunctions.CHECK(!(anim == null), "Cant find animation")) {
                return;
            }
            m_pAnimTransition.startAnimation( anim, 1.0f, false, 0, 1.0f, 0 );
            m_cachedAnimType = EPersonAnimType.PERSON_ANIM_TYPE_AFRAID;
        } else {
            StartAnimation( EPersonAnimType.PERSON_ANIM_TYPE_AFRAID, false );
        }
    }
    
    public void PlayDeathAnimation( ref vec3 firePoint ) {        

        // The shooter is in front when the horizontal vector to the fire point points along the
        // movement heading. Example: heading +Y with the shooter at +Y gives a positive dot, so
        // front.
        vec3 fireDir = firePoint - m_worldPos;
        fireDir.z = 0;
        vec3 movementDir2D = new vec3( m_movementDir.x, m_movementDir.y, 0);
        float dotProduct = fireDir.Dot(movementDir2D);
        bool front = (dotProduct > 0);

        // For a back hit the heading is reversed, so the back faces the shooter.
        SetOrientationToPoint( ref firePoint, front );

        // The body angle snaps to the new heading instead of turning over several ticks, so the
        // death clip starts already oriented.
        m_bodyAngle = GetMovementDirAngle();
        if ( front ) {
            StartAnimation( EPersonAnimType.PERSON_ANIM_TYPE_DEATH_FRONT, false );
        } else {
            StartAnimation( EPersonAnimType.PERSON_ANIM_TYPE_DEATH_BACK, false );
        }
    }
    
    public void PlayTranquillizeAnimation() { 
        StartAnimation( EPersonAnimType.PERSON_ANIM_TYPE_TRANQUILLIZE, false );
    }

    public bool IsRunning() {
        return ( EPersonAnimType.PERSON_ANIM_TYPE_RUN_MAN == m_cachedAnimType || 
                 EPersonAnimType.PERSON_ANIM_TYPE_RUN_WOMAN == m_cachedAnimType );
    }

    public void PlayShotAnimation() {
        if(!GlobalFunctions.CHECK(!(m_pType == null), "Invalid pointer to PersonType")) {
            return;
        }

        if(!GlobalFunctions.CHECK(!(m_pAnimTransition == null), "Invalid pointer to AnimationTransition")) {
            return;
        }
        const bool isLooped = false;
        EPersonAnimWeaponType eWeapon = GetUnit().GetAnimWeapon();
        // The clip depends on attitude, the shot direction from DefineCameraPitch and the unit's
        // weapon.
        AnimationImpl anim = m_pType.GetVisualObject().GetShotAnimation( m_attitudeType, m_shotDirType, eWeapon );
        if(!GlobalFunctions.CHECK(!(anim == null), "Cant find animation")) {
            return;
        }

        m_pAnimTransition.startAnimation( anim, 1.0f, isLooped, 0, 1.0f, 0 );
        m_cachedAnimType = EPersonAnimType.PERSON_ANIM_TYPE_SHOT;
    }

    public void PlayHideAnimation() {
        if(!GlobalFunctions.CHECK(!(m_pType == null), "Invalid pointer to PersonType")) {
            return;
        }

        if(!GlobalFunctions.CHECK(!(m_pAnimTransition == null), "Invalid pointer to AnimationTransition")) {
            return;
        }
        EPersonAnimWeaponType eWeapon = GetUnit().GetAnimWeapon();
        const bool needToLoop = false;
        AnimationImpl anim = m_pType.GetVisualObject().GetHideAnimation( m_attitudeType, eWeapon );
        if(!GlobalFunctions.CHECK(!(anim == null), "Cant find animation")) {
            return;
        }
        m_pAnimTransition.startAnimation( anim, 1.0f, needToLoop, 0, 1.0f, 0 );
        m_cachedAnimType = EPersonAnimType.PERSON_ANIM_TYPE_HIDE;
    }

    public void PlayUnhideAnimation() {
        if(!GlobalFunctions.CHECK(!(m_pType == null), "Invalid pointer to PersonType")) {
            return;
        }

        if(!GlobalFunctions.CHECK(!(m_pAnimTransition == null), "Invalid pointer to AnimationTransition")) {
            return;
        }
        EPersonAnimWeaponType eWeapon = GetUnit().GetAnimWeapon();
        const bool needToLoop = false;

        AnimationImpl anim = m_pType.GetVisualObject().GetUnhideAnimation( m_attitudeType, eWeapon );
        if(!GlobalFunctions.CHECK(!(anim == null), "Cant find animation")) {
            return;
        }
        m_pAnimTransition.startAnimation( anim, 1.0f, needToLoop, 0, 1.0f, 0 );
        m_cachedAnimType = EPersonAnimType.PERSON_ANIM_TYPE_UNHIDE;
    }
    
    public bool PlayReloadAnimation() {
        if(!GlobalFunctions.CHECK(!(m_pType == null), "Invalid pointer to PersonType")) {
            return false;
        }

        if(!GlobalFunctions.CHECK(!(m_pAnimTransition == null), "Invalid pointer to AnimationTransition")) {
            return false;
        }
        EPersonAnimWeaponType eWeapon = GetUnit().GetAnimWeapon();
        const bool needToLoop = false;

        AnimationImpl anim = m_pType.GetVisualObject().GetReloadAnimation( m_attitudeType, eWeapon );
        // A missing reload clip is not an error here; false tells the caller no reload animation
        // was started.
        if(anim == null) {
            return false;
        }

        m_pAnimTransition.startAnimation( anim, 1.0f, needToLoop, 0, 1.0f, 0 );
        m_cachedAnimType = EPersonAnimType.PERSON_ANIM_TYPE_RELOAD;
        return true;
    }
    
    public void PlayGetWeaponAnimation() {
        if(!GlobalFunctions.CHECK(!(m_pType == null), "Invalid pointer to PersonType")) {
            return;
        }

        if(!GlobalFunctions.CHECK(!(m_pAnimTransition == null), "Invalid pointer to AnimationTransition")) {
            return;
        }
        EPersonAnimWeaponType eWeapon = GetUnit().GetAnimWeapon();
        const bool needToLoop = false;

        AnimationImpl anim = m_pType.GetVisualObject().GetTakeOutWeaponAnimation( eWeapon );
        if(!GlobalFunctions.CHECK(!(anim == null), "Cant find animation")) {
            return;
        }
        m_pAnimTransition.startAnimation( anim, 1.0f, needToLoop, 0, 1.0f, 0 );
        m_cachedAnimType = EPersonAnimType.PERSON_ANIM_TYPE_GET_WEAPON;
    }

    public void ShowBulletMuzzleFlash( ) {
        if(!GlobalFunctions.CHECK(!(m_pShotAnimationHandle == null), "Invalid weapon animation pointer")) {
            return;
        }
        // Restarts the weapon's shotflash animation from its beginning.
        m_pShotAnimationHandle.Start( 0.0f, 1.0f, 0.0f, 0.0f, 1.0f );
    }

    public void PlayWeaponSound() {
        if(!GlobalFunctions.CHECK(!(GetPersonType() == null), "Invalid DRADARIA_PersonTypet pointer")) {
            return;
        }
        if(!GlobalFunctions.CHECK(!(GetPersonType().GetWeapon() == null), "Invalid CEnemyWeaponType pointer")) {
            return;
        }
        // In speed mode a fixed slow gunshot sound replaces the weapon's own shot sound.
        if( DRADARIA_Player.GetInstance().IsSpeedMode() ) {
            App.SoundManager().PlaySound("IDM_SLOW_GUNSHOT", false, false);
        } else {
            App.SoundManager().PlaySound( GetPersonType().GetWeapon().GetSoundShoot(), false, false );
        }
    }

    public DRADARIA_PersonType GetPersonType() {
        return m_pType;
    }

    /// <summary>
    /// Steers around another body that is close and ahead. Bodies 1.4 or more apart are ignored. If
    /// this body moves away (dot of offset and velocity not positive), nothing happens. Within 0.5
    /// units, speed is halved. Otherwise the angle between the relative velocity and the line to
    /// the other body is compared with atan(1.4/distance). Example: at distance 1.0 that limit is
    /// about 54.5 degrees; a 20 degree approach rotates the heading by 34.5 degrees.
    /// </summary>
    public void AvoidCollision( CUnitBody pOtherBody ) {
        GlobalFunctions.ASSERT(!(pOtherBody == null), "Invalid CUnitBody pointer");

        vec3 distance = pOtherBody.GetWorldPosition() - m_worldPos;
        float disLen = distance.Len();

        if(disLen >= 2.0f * UNIT_BODY_RADIUS) {
            return;
        }
                
        float dotSpeed = distance.Dot( GetSpeed() );
        
        if(dotSpeed <= 0) {
            return;
        }

        float NOTICABLE_CLOSE = 2.0f * UNIT_BODY_RADIUS_STOP;

        if( disLen <= NOTICABLE_CLOSE ) {
            m_movementSpeed *= 0.5f;
            return;
        }

        vec3 n = distance.Norm();
        vec3 relativeSpeed = GetSpeed() - pOtherBody.GetSpeed();
        vec3 relativeDir = relativeSpeed.Norm();

        float scalar = n.Dot( relativeDir );
        // Clamped because rounding can push the dot of two unit vectors slightly past 1, and Acos
        // would then return NaN.
        scalar = Microsoft.Xna.Framework.MathHelper.Clamp( scalar, -1.0f , 1.0f );

        float dotAngle =  (float)(Math.Acos( (double)scalar ) * RAD_TO_DEGREE);

        float closingAngle = (float)Math.Atan( (double)(2.0f * UNIT_BODY_RADIUS / disLen) ) * RAD_TO_DEGREE;

        if( dotAngle >= closingAngle || dotAngle <= -closingAngle) {
            return;
        }
        
        float deltaAngle = 0.0f;
        if( dotAngle >= 0 ) {
            deltaAngle = closingAngle - dotAngle;
        } else {
            deltaAngle = -(closingAngle + dotAngle);
        }
        AdditionalRotate( deltaAngle );
    }
    
    public vec3 GetWorldPosition() {
        return m_worldPos;
    }

    public void SetWorldPosition( vec3 pos ) {
        m_worldPos = new vec3( pos );
    }

    public void SetWorldPositionToMassCenter() {
        if(!GlobalFunctions.CHECK(!(m_massCenter == null), "Invalid mass center pointer")) {
            return;
        }
        Transform massMat = new Transform();
        // Row-major translation of the mass-center node in world space; this overwrites the body
        // position.
        m_massCenter.getTransformTo(App.DGH().getCSwerveGame().m_swerveWorld, massMat);
        float[] massMat_arr = new float[16];
        massMat.@get(massMat_arr);
        m_worldPos.x = massMat_arr[3];
        m_worldPos.y = massMat_arr[7];
        m_worldPos.z = massMat_arr[11];
    }
    
    public void SetMovementDirection( vec3 dir ) {
        m_movementDir = new vec3( dir );
    }
    
    public vec3 GetMovementDirection() {
        return m_movementDir;
    }

    public vec3 GetSpeed() {
        // Zero after any tick that stepped, because CalculateStep resets the speed.
        vec3 vel = m_movementDir.Mul( m_movementSpeed );
        return vel;
    }

    public vec3 GetDestinationPosition() {
        return m_cachedDestPos;
    }

    public float GetRadius() {
        return UNIT_BODY_RADIUS;
    }

    public float GetHeight() {
        return UNIT_BODY_HEIGHT;
    }

    /// <summary>
    /// Records another body as a dynamic obstacle when it overlaps in height and lies horizontally
    /// inside the summed radii. Example: an offset of (1,1,0) gives 2, not under 1.4 squared
    /// (1.96), so it is ignored.
    /// </summary>
    public void CheckDynamicObstacle( CUnitBody pOtherBody ) {
        GlobalFunctions.ASSERT(!(pOtherBody == null), "Invalid CUnitBody pointer");

        vec3 distance = pOtherBody.GetWorldPosition() - m_worldPos;

        // Bodies more than both heights apart vertically, 3.4 units, never interact.
        if( Math.Abs( distance.z ) > (GetHeight() + pOtherBody.GetHeight()) ) {
            return;
        }

        float dist2 = distance.x * distance.x + distance.y * distance.y;
        float minDist = GetRadius() + pOtherBody.GetRadius();
        if(dist2 >= minDist * minDist) {
            return;
        }
        AddDynamicObstacle( pOtherBody.GetWorldPosition(), pOtherBody.GetRadius() );
    }

    public void AddStaticObstacle( vec3 posA, vec3 posB ) {
        SStaticObstacle o = new SStaticObstacle();
        o.pos[0] = posA;
        o.pos[1] = posB;
        m_staticObstacle.AddElement( o );
    }

    public void AddDynamicObstacle( vec3 pos, float radius ) {
        SDynamicObstacle obs = new SDynamicObstacle();
        obs.pos = new vec3( pos );
        obs.rad = radius;
        m_dynamicObstacle.AddElement( obs );
    }

    private float GetMovementDirAngle() {
        // Normalising a zero vector gives no usable angle, so the current body angle stands in
        // until a heading exists.
        if( m_movementDir.x == 0 && m_movementDir.y == 0 ) return m_bodyAngle; // not moved yet: keep the body angle
        return GetYawAngle( ref m_movementDir );
    }

    /// <summary>
    /// Turns the heading toward position. isFront false turns the back toward it instead, as the
    /// death clip needs. The shot direction type is set from the full 3D offset before z is
    /// flattened.
    /// </summary>
    public void SetOrientationToPoint( ref vec3 position, bool isFront = true ) {
        vec3 dir = position - m_worldPos;
        DefineCameraPitch( ref dir );
        dir.z = 0; // 2d rotation
        m_movementDir = dir.Norm();
        if( !isFront ) {
            m_movementDir = -m_movementDir;
        }
        m_bIsNeedPositionUpdate = true;
    }

    public void SetCurrentCellID( int id ) {
        m_currentCellID = id;
    }
    
    public int GetCurrentCellID() {
        return m_currentCellID; 
    }

    public void SetCurrentSpecialPointID( int id ) {
        m_currentSpecialPointID = id;
    }

    public int GetCurrentSpecialPointID() {
        return m_currentSpecialPointID; 
    }               

    /// <summary>
    /// Sets one step toward destPos. The heading is the normalised 3D offset, and speed is per
    /// second, used only by the next CalculateStep.
    /// </summary>
    public void SetMovementParam( vec3 destPos, float speed ) {
        m_cachedDestPos = new vec3( destPos );
        vec3 dir = destPos - GetWorldPosition();
        m_movementSpeed = speed;
        m_movementDir = dir.Norm();
        m_bIsNeedPositionUpdate = true;
    }

    public void SetExactlyToPoint() {
        // Snaps the position to the stored special point, discarding any drift from stepping.
        m_worldPos = m_pMap.GetMapPointPostition( m_currentSpecialPointID );
    }

    /// <summary>
    /// Rotates the heading in the XY plane; positive angles turn counter-clockwise, matching
    /// positive yaw from GetYawAngle. Example: 90 turns (1,0) into (0,1). The result is
    /// renormalised.
    /// </summary>
    private void AdditionalRotate(float diffAngleDegree) {
        vec3 srcDir = m_movementDir;
        float angle = DEGREE_TO_RAD * diffAngleDegree;
        float sinF = (float)Math.Sin( angle );
        float cosF = (float)Math.Cos( angle );
        m_movementDir.x = srcDir.x * cosF - srcDir.y * sinF;
        m_movementDir.y = srcDir.x * sinF + srcDir.y * cosF;
        m_movementDir = m_movementDir.Norm();
    }

    /// <summary>
    /// Advances the position by speed times the elapsed seconds along the heading. Example: speed 2
    /// over 500 ms along (0,1,0) moves 1 unit. Speed is then zeroed, so a body stops unless it is
    /// driven again.
    /// </summary>
    private void CalculateStep( int timeMS ) {
        if( !(m_movementSpeed > 0) ) {
            return;
        }
        float movementTime =  timeMS / 1000.0f;
        vec3 addvec = m_movementDir * m_movementSpeed * movementTime;
        m_worldPos = m_worldPos.Add( addvec );

        m_movementSpeed = 0.0f;
    }

    /// <summary>
    /// Only idle clips may skip their low-end skinning frame.
    /// </summary>
    private bool CanSkipAnimUpdateForLowEnd() {
        bool res = false;
        if( EPersonAnimType.PERSON_ANIM_TYPE_IDLE == m_cachedAnimType ) {
            res = true;
        }
        return res;
    }

    /// <summary>
    /// Returns the signed yaw in degrees measured from -Y, with the sign taken from the Z part of
    /// the cross product. For example, +X gives 90 and -X gives -90. A zero 2D direction normalises
    /// to something undefined and yields NaN, so GetMovementDirAngle keeps the body angle for it.
    /// </summary>
    private float GetYawAngle( ref vec3 dir ) {
        vec3 dir2D = new vec3( dir.x, dir.y, 0 );
        vec3 standardDir = new vec3( 0, -1, 0 );

        dir2D = dir2D.Norm();
        float dot = standardDir.Dot( dir2D );
        vec3 normal = standardDir.Cross( dir2D );
        float angle = (float)Math.Acos( (double)dot ) * RAD_TO_DEGREE;
        if( normal.z < 0 ) {
            angle *= -1.0f;
        }
        return angle;
    }
    
    /// <summary>
    /// Turns the body halfway toward the heading on each call, or snaps once within 5 degrees. The
    /// +180 shifts cancel in the difference, and delta2 is the other way around the circle.
    /// Example: body 0, target 90 gives 45, then 67.5, and so on. Example: body 170, target -170
    /// takes the 20 degree short way: 180, then 185, then a snap to -170. The wrap only subtracts
    /// 360 above 360, so the angle may sit outside -180..180, which the rotation treats the same.
    /// </summary>
    private void UpdateAngle( int timeMS ) {
        float movDir = GetMovementDirAngle();
        float movDirPos = (float)(m_bodyAngle + 180.0);
        float posAng = movDir + 180.0f;
        
        float delta1 = Math.Abs( movDirPos - posAng );
        float delta2 = 360 - delta1;
        
        float eps = 5; // max delta

        if( delta1 <= eps || delta2 <= eps ) {
            m_bodyAngle = movDir;
            m_bIsNeedPositionUpdate = true;
            return;
        }

        float delta = 0;
        if( delta1 < delta2 ) {
            delta = delta1 / 2;
        } else {
            delta = delta2 / 2;
        }
        if( movDirPos > posAng ) {
            delta = -delta;
        }
        if( (delta1 - delta2) > 0.0f ) {
            delta = -delta;
        }

        m_bodyAngle += delta;

        if(m_bodyAngle > 360) {
            m_bodyAngle -= 360;
        }   

        m_bIsNeedPositionUpdate = true;
    }

    /// <summary>
    /// Maps any whole-degree angle into 0..359; for example -30 gives 330.
    /// </summary>
    internal static int GetAngleIndex( int angle ) {
        int anglei = angle % ANGLE_COUNT;
        if (anglei < 0) {
            anglei += 360;
        }
        return anglei;
    }

    /// <summary>
    /// Casting truncates toward zero, so -0.5 gives index 0 and -1.7 gives 359.
    /// </summary>
    internal static int GetAngleIndex( float angle ) {
        return GetAngleIndex( (int)angle );
    }

    private void RegisterStaticObstacles() {
        if(!GlobalFunctions.CHECK(!(m_pMap == null), "Invalid map pointer")) {
            return;
        }
        // Each tick the map gets this body to collect its nearby walls.
        m_pMap.RegisterStaticCollision( this );
    }

    /// <summary>
    /// Uses a table of 360 one-degree buckets in the GetYawAngle frame. Each obstacle marks a
    /// blocked arc, then the search walks outward from the current heading, trying the positive
    /// side before the negative one at each step, up to 179 degrees. Example: heading 0 with a body
    /// at bearing 10 blocks 326..54; the first free bucket is 325, so the heading turns by -35.
    /// With no free bucket, nothing turns.
    /// </summary>
    private void AvoidObstacles() {
        if( m_dynamicObstacle.Size() == 0 && m_staticObstacle.Size() == 0 ) {
            return;
        }
                
        int vectorAngle = GetAngleIndex( GetMovementDirAngle() );
        int[] angleToDanger = new int[ANGLE_COUNT];
        
        for( int i=0; i<m_dynamicObstacle.Size(); i++ ) {
            vec3 distance = m_dynamicObstacle[i].pos - m_worldPos;
            int angle = GetAngleIndex( GetYawAngle( ref distance ));
            // Each nearby body blocks 44 degrees on each side of its bearing, 89 buckets.
            for( int j=0; j<45; j++ ) {
                int angle1 = GetAngleIndex( angle - j );
                int angle2 = GetAngleIndex( angle + j );
                angleToDanger[angle1] = 1;
                angleToDanger[angle2] = 1;
            }
        }

        for( int i=0; i<m_staticObstacle.Size(); i++ ) {
            // The wall normal is flipped to point from the body toward the segment centre.
            // For example, with the centre straight ahead along +Y, the normal ends up pointing
            // along +Y. The blocked arc is then centred on the direction toward the wall.
            vec3 centrDist = (m_staticObstacle[i].pos[0] + m_staticObstacle[i].pos[1]) / 2.0f - m_worldPos;
            vec3 tmp = m_staticObstacle[i].pos[0] - m_staticObstacle[i].pos[1];
            vec3 normal = new vec3( -tmp.y, tmp.x, 0);            

            if( centrDist.Dot( normal ) < 0.0f ) {
                normal = -normal;
            }

            int angle = GetAngleIndex( GetYawAngle( ref normal ));
            // Each wall blocks 88 degrees on each side of the direction toward it, so nearly the
            // whole half-plane facing the wall.
            for( int j=0; j<89; j++ ) {
                int angle1 = GetAngleIndex( angle - j );
                int angle2 = GetAngleIndex( angle + j );
                angleToDanger[angle1] = 1;
                angleToDanger[angle2] = 1;
            }
        }
        
        int resAngle = 0;
        bool isFoundAngle = false;
        bool isClockwise = true;
        
        for( int i=0; i<180; i++ ) {
            int l1 = GetAngleIndex( vectorAngle + i );
            int l2 = GetAngleIndex( vectorAngle - i );
            if( angleToDanger[l1] == 0 ) {
                resAngle = i;
                isFoundAngle = true;
                isClockwise = true;
                break;
            }
            if( angleToDanger[l2] == 0 ) {
                resAngle = i;
                isFoundAngle = true;
                isClockwise = false;
                break;
            }
        }
            
        // Emptied whatever the outcome, so obstacles count only for the tick in which they were
        // registered.
        m_staticObstacle.SetSize( 0 );
        m_dynamicObstacle.SetSize( 0 );

        if( isFoundAngle) {
       
            // Index 0 means the current heading is already clear.
            if( resAngle == 0) { // no need to avoidance
                return;
            }

            float rot = resAngle;
            if( !isClockwise ) {
                rot = -rot;
            }
            AdditionalRotate( rot );
        }
    }

    private void UpdatePosition( int timeMS ) {
        
        // The step happens here, so a body only moves on ticks where the update flag is set.
        CalculateStep( timeMS );

        // A NaN position or angle would corrupt the skin transform, so the rebuild is skipped and
        // the flag stays set.
        if(float.IsNaN(m_worldPos.x) || float.IsNaN(m_worldPos.y) || float.IsNaN(m_worldPos.z)) {
            GlobalFunctions.ASSERT(false, "m_worldPos is NaN");
            return;
        }
        if(float.IsNaN(m_bodyAngle)) {
            GlobalFunctions.ASSERT(false, "m_worldPos is NaN");
            return;
        }

        Transform tr = new Transform();
        // Translate, then rotate about Z by m_bodyAngle (M3G postRotate takes degrees), so the
        // model turns in place at its position.
        tr.postTranslate( m_worldPos.x, m_worldPos.y, m_worldPos.z );
        tr.postRotate( m_bodyAngle, 0.0f, 0.0f, 1.0f );
        m_skin.setTransform( tr );
        tr = null;

        m_bIsNeedPositionUpdate = false;

        // Reports the new position and angle to the squad after every rebuild.
        CSquad pSquad = GetUnit().GetSquad();
        if( pSquad != null ) {
            pSquad.NoticeUnitParams( GetUnit() );
        }
    }

    private void UpdateHealthBar() {
    }
    public void DrawHitEffect() {
        // The effect is reparented under the skin only once, and then follows the body's
        // transform.
        if(m_hitEffectNode.getParent() != m_skin) {
            SwerveHelper.SetParent(m_hitEffectNode, m_skin);
        }

        m_hitPointTransform = SwerveHelper.NewTransform();
        m_hitPointTransform.setIdentity();
        // Places the effect at ray origin plus hit distance times the ray direction, as stored by
        // the last successful pick.
        m_hitPointTransform.postTranslate(m_tmpRayData[0] + m_rayDist * m_tmpRayData[3], m_tmpRayData[1] + m_rayDist * m_tmpRayData[4], m_tmpRayData[2] + m_rayDist * m_tmpRayData[5]);
        // Turns the effect about Z to face back along the horizontal part of the incoming ray.
        float angle = MathLib.ArcTan(-m_tmpRayData[3], -m_tmpRayData[4]);
        m_hitPointTransform.postRotate(-angle, 0, 0, 1);
        
        m_hitEffectNode.setTransform(m_hitPointTransform);
        m_hitEffectNode.setRenderingEnable( true );
        m_drawEffectNode = true;
        // Restarts the 400 ms display timer that Tick checks.
        m_animTime = 0;
    }

    public override void eventListener(AnimationEvent @event, AnimationInstance animInst) {
        // The event ID is read as a listener event code.
        AnimationListener.EventAnimation animEvt = (AnimationListener.EventAnimation)@event.m_id;

        switch(animEvt) {

            case AnimationListener.EventAnimation.STOP_MOVEMENT_ANIMATION: {
                // The end of a movement clip is reported to the unit's mind.
                GetUnit().GetMind().OnAnimationComplete();
            } break;

            case AnimationListener.EventAnimation.STOP_IDLE_ANIMATION_WITH_BONES: {
            } break;

            default: {
                // Any other event code only asserts.
                GlobalFunctions.ASSERT(false, "Unknown ID of animation event");
            } break;
        }
    }


    /// <summary>
    /// Sets the rendering layer on every mesh submesh appearance and sprite appearance in the
    /// subtree, going depth-first through groups. A null node is ignored.
    /// </summary>
    internal static void SetLayerForChild(Node node, int layer) {
        if(node == null) {
            return;
        }
        Mesh mesh = node as Mesh;
        if(mesh != null) {
            int nSubmeshNum = mesh.getSubmeshCount();
            for(int i = 0; i < nSubmeshNum; i++) {
                Appearance app = mesh.getAppearance(i);
                app.setLayer(layer);
                mesh.setAppearance(i, app);
            }
        }
        Sprite3D sprite = node as Sprite3D;
        if(sprite != null) {
            Appearance app = sprite.getAppearance();
            app.setLayer(layer);
            sprite.setAppearance(app);
        }
        Group group = node as Group;
        if(group != null) {
            int childnum = group.getChildCount();
            for(int childIter = 0; childIter < childnum; childIter++) {
                SetLayerForChild(group.getChild(childIter), layer);
            }
        }
    }
}
