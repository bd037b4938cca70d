/*
 * Describes one visual character type read from a config node, and builds its 3D model and
 * animation tables on demand from a shared animation pool. Static methods load the walk and run
 * speeds and the common animation list, which are shared by every character type.
 * LoadCommonAnimation has to run before any model is requested, because ParseAnimation looks each
 * animation up by name in that shared list. GetCharacterModelCopy loads the model on first use,
 * hands out duplicates and counts them, and ReleaseCharacterModelCopy drops the model and tables
 * when the count returns to zero. The animation getters pick from those tables at random, from a
 * fixed slot, or by flattened attitude, direction and weapon indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using M3G = com.zenmetor.m3g;

public class CVisualCharacterType
{
    /// <summary>
    /// Shared pool of animations loaded once by LoadCommonAnimation. Every per-type table below
    /// holds references into this list, found by animation name.
    /// </summary>
    private static com.zenmetor.shared.CVector<AnimationImpl> m_commonAnimation = new com.zenmetor.shared.CVector<AnimationImpl>();
    
    /// <summary>
    /// Resource IDs resolved from the "map" and "anm" attributes of the common animation node. The
    /// anm ID is what the pool is loaded from.
    /// </summary>
    private static string m_commonMapResourceID;
    private static string m_commonAnmResourceID;

    /// <summary>
    /// Node name searched for in the loaded body scene. The subtree under it becomes the character
    /// model that is duplicated for callers.
    /// </summary>
    private static string m_pBodyDummyName = "dummy_guyTransform";
    
    /// <summary>
    /// Prefixes for the numbered animation families. ParseEnumerateAnimation appends a two-digit
    /// counter starting at 01, so "idle_" looks up "idle_01", "idle_02" and so on.
    /// </summary>
    private static string m_pIdleAnimationPrefix = "idle_";
    private static string m_pAfraidAnimationPrefix = "affride";
    private static string m_pWalkAnimationPrefix = "walk_";
    private static string m_pWoundAnimationPrefix = "wound_";
    private static string m_pDeathFrontAnimationPrefix = "death_shoot_front_";
    private static string m_pDeathBackAnimationPrefix = "death_shoot_back_";
    
    /// <summary>
    /// Name fragments indexed by the attitude, direction and weapon enum values. Shot, hide,
    /// unhide, reload and get-weapon names are built from them, so their order has to match the
    /// enum order.
    /// </summary>
    private static string[] m_pAttutideAffix = {"stand", "crouch", "wallR", "wallL"};
    private static string[] m_pDirectionAffix = {"up", "front"};
    private static string[] m_pWeaponAffix = {"pistol", "rifle", "shotgun", "mashinegun"};

    /// <summary>
    /// Movement speeds shared by all character types. They stay at zero until LoadCommonInfo reads
    /// them from config.
    /// </summary>
    private static float m_walkSpeedMan = 0f;
    private static float m_walkSpeedWoman = 0f;
    private static float m_runSpeedMan = 0f;
    private static float m_runSpeedWoman = 0f;
    private static float m_runWoundSpeed = 0f;

    private XString m_name          = new XString();
    private M3G.Object3D m_modelBody = null;
    /// <summary>
    /// Number of model copies currently handed out by GetCharacterModelCopy. When it is zero, the
    /// getters (re)build the animation tables; when ReleaseCharacterModelCopy brings it back to
    /// zero, the resources are cleared.
    /// </summary>
    private int m_modelRC           = 0;
    
    /// <summary>
    /// Resource IDs of the body and head scenes and of the textures applied to them. They are read
    /// by ParseModel and used later by LoadModel.
    /// </summary>
    private XString m_m3gBodyModelResID  = new XString();
    private XString m_m3gHeadModelResID  = new XString();
    private XString m_m3gBodyTextureResID       = new XString();
    private XString m_m3gHeadTextureResID       = new XString();
    
    private string m_screenImage;
    
    private bool m_bHasBodyArmor    = false;
    private bool m_bIsMan           = true;
    
    /// <summary>
    /// Indexed by EPersonAnimType. A slot holds a single animation taken straight from the common
    /// pool (women's walk, the runs, tranquillize); the other slots are set to null by
    /// ParseAnimation.
    /// </summary>
    private AnimationImpl[] m_pCachedAnimation = new AnimationImpl[(int)EPersonAnimType.PERSON_ANIM_TYPE_COUNT];
    
    /// <summary>
    /// Per-type animation tables. The numbered families are filled in name order, and the shot,
    /// hide, unhide, reload and get-weapon tables are flattened arrays indexed by enum values.
    /// </summary>
    private com.zenmetor.shared.CVector<AnimationImpl> m_animationIdle = new com.zenmetor.shared.CVector<AnimationImpl>();
    private com.zenmetor.shared.CVector<AnimationImpl> m_animationAfraid = new com.zenmetor.shared.CVector<AnimationImpl>();
    private com.zenmetor.shared.CVector<AnimationImpl> m_animationWalk = new com.zenmetor.shared.CVector<AnimationImpl>();
    private com.zenmetor.shared.CVector<AnimationImpl> m_animationWound = new com.zenmetor.shared.CVector<AnimationImpl>();
    private com.zenmetor.shared.CVector<AnimationImpl> m_animationShot = new com.zenmetor.shared.CVector<AnimationImpl>();
    private com.zenmetor.shared.CVector<AnimationImpl> m_animationHide = new com.zenmetor.shared.CVector<AnimationImpl>();
    private com.zenmetor.shared.CVector<AnimationImpl> m_animationUnhide = new com.zenmetor.shared.CVector<AnimationImpl>();
    private com.zenmetor.shared.CVector<AnimationImpl> m_animationReload = new com.zenmetor.shared.CVector<AnimationImpl>();
    private com.zenmetor.shared.CVector<AnimationImpl> m_animationGetWeapon = new com.zenmetor.shared.CVector<AnimationImpl>();
    private com.zenmetor.shared.CVector<AnimationImpl> m_animationDeathFront = new com.zenmetor.shared.CVector<AnimationImpl>();
    private com.zenmetor.shared.CVector<AnimationImpl> m_animationDeathBack = new com.zenmetor.shared.CVector<AnimationImpl>();

    /// <summary>
    /// Only reads the config node; the model and animations are not loaded until a model getter is
    /// first called.
    /// </summary>
    public CVisualCharacterType(XDictionary pNode)
    {
        m_modelRC = 0;
        m_bHasBodyArmor = false;
        m_bIsMan = true;
        m_modelBody = null;
        Parse(pNode);
    }
    
    public void Dispose()
    {
        CleanupResources();
    }

    /// <summary>
    /// Reads the shared walk and run speeds from the node's attributes and asserts that each is
    /// positive. A null node is reported and leaves the speeds unchanged.
    /// </summary>
    public static void LoadCommonInfo(XDictionary pNode)
    {
        if(!GlobalFunctions.CHECK(!(pNode == null),
                "Invalid poointer"))
            return;

        m_walkSpeedMan = CXmlHelper.GetAttributeValue(pNode, "walk_speed_man").ToFloat();
        m_walkSpeedWoman = CXmlHelper.GetAttributeValue(pNode, "walk_speed_woman").ToFloat();
        m_runSpeedMan = CXmlHelper.GetAttributeValue(pNode, "run_speed_man").ToFloat();
        m_runSpeedWoman = CXmlHelper.GetAttributeValue(pNode, "run_speed_woman").ToFloat();
        m_runWoundSpeed = CXmlHelper.GetAttributeValue(pNode, "run_wound_speed").ToFloat();
        
        GlobalFunctions.ASSERT(m_walkSpeedMan > 0, "Man's walk speed have to be more than zero");
        GlobalFunctions.ASSERT(m_walkSpeedWoman > 0, "Woman's walk speed have to be more than zero");
        GlobalFunctions.ASSERT(m_runSpeedMan > 0, "Man's run speed have to be more than zero");
        GlobalFunctions.ASSERT(m_runSpeedWoman > 0, "Woman's run speed have to be more than zero");
        GlobalFunctions.ASSERT(m_runWoundSpeed > 0, "Wound run speed have to be more than zero");
    }
    
    /// <summary>
    /// Resolves the shared map and anm resource IDs and loads the common animation pool from the
    /// anm resource. The assert on an empty pool guards against loading it twice;
    /// DestroyCommonAnimation has to run before loading again.
    /// </summary>
    public static void LoadCommonAnimation(XDictionary pNode)
    {
        if(!GlobalFunctions.CHECK(!(pNode == null),
                "Invalid poointer"))
            return;

        XString mapResourceID = CXmlHelper.GetAttributeValue(pNode, "map");
        XString anmResourceID = CXmlHelper.GetAttributeValue(pNode, "anm");
        
        m_commonMapResourceID = App.RM().getResourceID((string)mapResourceID);
        m_commonAnmResourceID = App.RM().getResourceID((string)anmResourceID);
        
        GlobalFunctions.ASSERT(m_commonMapResourceID != null, 
                "Can't find person's map resource");
        GlobalFunctions.ASSERT(m_commonAnmResourceID != null, 
                "Can't find person's anm resource");
        GlobalFunctions.ASSERT(0 == m_commonAnimation.Size(), 
                "Repeated initialization of animations");

        // Fills m_commonAnimation, which ParseAnimation and ParseEnumerateAnimation later search
        // by name.
        App.DGH().LoadAnims(ref m_commonAnimation, m_commonAnmResourceID);
    }

    /// <summary>
    /// Releases the shared pool. Character types whose tables still point into it should not be
    /// used afterwards.
    /// </summary>
    public static void DestroyCommonAnimation()
    {
        DGHelper.SAFE_DELETE_VECTOR(ref m_commonAnimation);
    }
    
    public static string GetCommonMapResourceID()
    {
        return m_commonMapResourceID;   
    }

    public XString GetName()
    {
        return m_name;
    }

    public string GetGroundDummyName()
    {
        return m_pBodyDummyName;
    }

    /// <summary>
    /// Returns the shared model itself, not a copy, and does not change the reference count. With a
    /// count of zero, the animation tables are rebuilt on each call.
    /// </summary>
    public M3G.Group GetCharacterModel()
    {
        if(m_modelBody == null)
        {
            LoadModel();
        }
        
        if(m_modelRC == 0)
        {
            LoadAnimationOnDemand();
        }
        
        return (M3G.Group)m_modelBody;
    }

    /// <summary>
    /// Loads the model and animations if needed, then increments the count, so each call should be
    /// matched by ReleaseCharacterModelCopy.
    /// </summary>
    public M3G.Group GetCharacterModelCopy()
    {
        if(m_modelBody == null)
        {
            LoadModel();
        }

        if(m_modelRC == 0)
        {
            LoadAnimationOnDemand();
        }

        ++m_modelRC;
        // The duplicate is what the caller gets, so it can change its copy while m_modelBody stays
        // the template for later copies.
        return (M3G.Group)m_modelBody.duplicate();
    }
    
    /// <summary>
    /// Decrements the copy count. When it reaches zero, CleanupResources clears the model and
    /// tables, so the next getter call loads the model and parses the animations again.
    /// </summary>
    public void ReleaseCharacterModelCopy()
    {
        GlobalFunctions.ASSERT(m_modelRC > 0, "Visual character refCount system works wrong");
        --m_modelRC;
        if(0 == m_modelRC)
            CleanupResources();
    }

    public static float GetWalkSpeedMan()
    {
        return m_walkSpeedMan;
    }

    public static float GetWalkSpeedWoman()
    { 
        return m_walkSpeedWoman;
    }

    public static float GetRunSpeedMan()
    {
        return m_runSpeedMan;
    }
    
    public static float GetRunSpeedWoman()
    {
        return m_runSpeedWoman;
    }
    
    public static float GetRunWoundSpeed()
    {
        return m_runWoundSpeed;
    }

    public bool HasBodyArmor()
    {
        return m_bHasBodyArmor;
    }

    public bool IsMan()
    {
        return m_bIsMan;
    }

    public string GetScreenImageResourceId()
    {
        return m_screenImage;
    }

    //
    // Animation methods
    //

    public AnimationImpl GetAnimation(EPersonAnimType animType)
    {
        // Returns an animation for the simple types. The numbered families give a random member,
        // and the common single animations come from m_pCachedAnimation; types that need attitude
        // or weapon arguments assert and return null.
        GlobalFunctions.ASSERT((int)animType >= 0 && (int)animType < (int)EPersonAnimType.PERSON_ANIM_TYPE_COUNT,
                "Incorrect type of animation");
        
        switch(animType)
        {
            case EPersonAnimType.PERSON_ANIM_TYPE_IDLE:
                // GetEnumerateAnimationImpl picks a random element and returns null if the table
                // is empty.
                return GetEnumerateAnimationImpl(ref m_animationIdle);
            
            case EPersonAnimType.PERSON_ANIM_TYPE_AFRAID:
                return GetEnumerateAnimationImpl(ref m_animationAfraid);
            
            case EPersonAnimType.PERSON_ANIM_TYPE_WALK_MAN:

                return GetEnumerateAnimationImpl(ref m_animationWalk);
            
            case EPersonAnimType.PERSON_ANIM_TYPE_WOUND:
                return GetEnumerateAnimationImpl(ref m_animationWound);
            
            case EPersonAnimType.PERSON_ANIM_TYPE_DEATH_FRONT:
                return GetEnumerateAnimationImpl(ref m_animationDeathFront);
            
            case EPersonAnimType.PERSON_ANIM_TYPE_DEATH_BACK:
                return GetEnumerateAnimationImpl(ref m_animationDeathBack);
            
            // These tables are indexed by attitude, direction or weapon, so callers must use
            // GetShotAnimation, GetHideAnimation, GetUnhideAnimation, GetReloadAnimation or
            // GetTakeOutWeaponAnimation.
            case EPersonAnimType.PERSON_ANIM_TYPE_SHOT:
            case EPersonAnimType.PERSON_ANIM_TYPE_HIDE:
            case EPersonAnimType.PERSON_ANIM_TYPE_UNHIDE:
            case EPersonAnimType.PERSON_ANIM_TYPE_RELOAD: 
            case EPersonAnimType.PERSON_ANIM_TYPE_GET_WEAPON:
                GlobalFunctions.ASSERT(false, "You should use special function instead of this functuon");
                return null;
            
            case EPersonAnimType.PERSON_ANIM_TYPE_WALK_WOMAN: 
            case EPersonAnimType.PERSON_ANIM_TYPE_RUN_MAN: 
            case EPersonAnimType.PERSON_ANIM_TYPE_RUN_WOMAN: 
            case EPersonAnimType.PERSON_ANIM_TYPE_RUN_CROUCH:
            case EPersonAnimType.PERSON_ANIM_TYPE_RUN_WOUND:
            case EPersonAnimType.PERSON_ANIM_TYPE_TRANQUILLIZE:
                // These slots were filled from the common pool by ParseAnimation; they are null
                // before the animations are parsed.
                return m_pCachedAnimation[(int)animType];
            
            default: GlobalFunctions.ASSERT(false, "Unknown animation type"); return null;
        };
    }

    public AnimationImpl GetIdleAnimation(int animationID)
    {
        // An out-of-range index falls back to the first idle animation. For example, ID 5 with
        // three idle animations returns element 0.
        if(!GlobalFunctions.CHECK(animationID >= 0 && animationID < m_animationIdle.Size(),
                "Wrong animation index"))
        {
            animationID = 0;
        }

        return m_animationIdle.ElementAt(animationID);
    }

    public AnimationImpl GetBossAfraidAnimation()
    {
        // GetEnumerateAnimationCount returns a random index into the table, or -1 when the table
        // is empty.
        int index = GetEnumerateAnimationCount(ref m_animationAfraid);
        
        if(!GlobalFunctions.CHECK(index >= 0,
                "Invalid animation index"))
            return null;

        // A draw of 1 is turned into 0, so element 1 of the afraid table is never returned. With
        // three afraid animations, draws 0 and 1 both give element 0, and draw 2 gives element 2.
        if(1 == index)
            index = 0;

        return m_animationAfraid.ElementAt(index);
    }

    public AnimationImpl GetShotAnimation(EPersonAnimShotAttitudeType attitude, 
                                            EPersonAnimShotDirectionType direction, 
                                            EPersonAnimWeaponType weapon)
    {
        // An empty table (animations not parsed yet, or already cleaned up) yields null instead of
        // an indexing error.
        if(m_animationShot.Size() <= 0)
            return null;

        GlobalFunctions.ASSERT((int)attitude >= 0 && (int)attitude < (int)EPersonAnimShotAttitudeType.PERSON_ANIM_SHOT_ATTITUDE_TYPE_COUNT,
                "Wrong attitude");
        
        GlobalFunctions.ASSERT((int)direction >= 0 && (int)direction < (int)EPersonAnimShotDirectionType.PERSON_ANIM_SHOT_DIRECTION_TYPE_COUNT,
                "Wrong direction");
        
        GlobalFunctions.ASSERT((int)weapon >= 0 && (int)weapon < (int)EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_COUNT,
                "Wrong weapon");
        
        // NOTE: if you have changed this algorithm don't forget to
        // redone this in ParseShotAnimation function
        int attitudeCount = (int)EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_COUNT * 
                                (int)EPersonAnimShotDirectionType.PERSON_ANIM_SHOT_DIRECTION_TYPE_COUNT;

        int directionCount = (int)EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_COUNT;

        // Flattened index: attitude * (weapons * directions) + direction * weapons + weapon, which
        // matches the i, j, k loop order in ParseShotAnimation. With 2 directions and 4 weapons,
        // attitude 1, direction 1 and weapon 2 give 8 + 4 + 2 = 14.
        int attitudeOffset = attitudeCount * (int)attitude;
        int directionOffset = directionCount * (int)direction;
        int offset = attitudeOffset + directionOffset + (int)weapon;
        
        // If the index falls outside the table, it is clamped to the nearest valid element instead
        // of failing.
        if (!GlobalFunctions.CHECK(offset >= 0 && offset < m_animationShot.Size(), 
                "Algorithm works wrong. Incorrect 3d array addressation"))
        {
            offset = MathLib.Clamp(offset, 0, m_animationShot.Size() - 1);
        }
        
        return m_animationShot.ElementAt(offset);
    }
    
    /// <summary>
    /// The hide, unhide and reload tables use the same attitude-by-weapon layout, so all three go
    /// through GetHideAndReloadAnimationImpl.
    /// </summary>
    public AnimationImpl GetHideAnimation(EPersonAnimShotAttitudeType attitude, 
                                          EPersonAnimWeaponType weapon)
    {
        return GetHideAndReloadAnimationImpl (ref m_animationHide,attitude, weapon);
    }
    
    public AnimationImpl GetUnhideAnimation(EPersonAnimShotAttitudeType attitude, 
                                          EPersonAnimWeaponType weapon)
    {
        return GetHideAndReloadAnimationImpl(ref m_animationUnhide,attitude, weapon);
    }
    
    public AnimationImpl GetReloadAnimation(EPersonAnimShotAttitudeType attitude, 
                                          EPersonAnimWeaponType weapon)
    {
        return GetHideAndReloadAnimationImpl(ref m_animationReload, attitude, weapon);
    }
    
    /// <summary>
    /// The get-weapon table has one entry per weapon, in enum order, so the weapon value is the
    /// index.
    /// </summary>
    public AnimationImpl GetTakeOutWeaponAnimation(EPersonAnimWeaponType weapon)
    {
        if (m_animationGetWeapon.Size() <= 0)
            return null;
        
        GlobalFunctions.ASSERT((int)weapon >= 0 && (int)weapon < (int)EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_COUNT,
                "Wrong weapon");
        
        int offset = (int)weapon;

        if (!GlobalFunctions.CHECK(offset >= 0 && offset < m_animationGetWeapon.Size(), 
                "Algorithm works wrong. Incorrect 3d array addressation"))
        {
            offset = MathLib.Clamp(offset, 0, m_animationGetWeapon.Size() - 1);
        }
        
        return m_animationGetWeapon.ElementAt(offset);
    }

    //
    // private methods, which are uniqe for the class CVisualCharacterType have started
    //
    private void Parse(XDictionary pNode)
    {
        // Reads the name, then the required "info", "model" and "sounds" sections. Missing
        // sections are asserted and then passed on as null, where each parser reports them and
        // returns.
        GlobalFunctions.ASSERT(pNode != null, "Algorithm works wrong. This pointer must be non zero");
        
        m_name = CXmlHelper.GetAttributeValue(pNode, "name");
            
        XDictionary pNodeInfo = pNode.Dict("info");
        GlobalFunctions.ASSERT(pNodeInfo != null, "Xml-file doesn't contain 'info' section");
        
        ParseInfo(pNodeInfo);
        
        XDictionary pNodeModel = pNode.Dict("model");
        GlobalFunctions.ASSERT(pNodeModel != null, "Xml-file doesn't contain 'model' section");
        
        ParseModel(pNodeModel);
            
        XDictionary pNodeSounds = pNode.Dict("sounds");
        
        GlobalFunctions.ASSERT(pNodeSounds != null, "Xml-file doesn't contain 'sounds' section");
        
        ParseSounds(pNodeSounds);
    }
    
    // General settings of visual character
    private void ParseInfo(XDictionary pNode)
    {
        if (!GlobalFunctions.CHECK(!(pNode == null), 
                "Invalid poointer"))
            return;

        // Gender 0 marks a man; any other value marks a woman.
        int genderID = CXmlHelper.GetAttributeValue(pNode, "gender").ToInt();
        
        m_bIsMan = (0 == genderID);

        // The armor flag has its own "armor" attribute; a character without it has no armor.
        int armorID = CXmlHelper.GetAttributeValueOrUseDefault(pNode, "armor", "0").ToInt();
        
        // Only the value 1 sets armor. For example, "2" gives no armor, and a missing attribute
        // defaults to "0".
        m_bHasBodyArmor = (1 == armorID);
        
        string screenImageID = pNode.String("screenImage");

        // A missing or empty screenImage attribute leaves m_screenImage null. Otherwise, literal
        // backslash-n pairs in the value are turned into real newlines before the resource lookup.
        if (screenImageID != null && screenImageID != string.Empty)
        {
            m_screenImage = App.RM().getResourceID(screenImageID.Replace("\\n", "\n"));
        }
        else
        {
            m_screenImage = null;
        }
    }

    // List of model's component
    private void ParseModel(XDictionary pNode)
    {
        if (!GlobalFunctions.CHECK(!(pNode == null), 
                "Invalid poointer"))
            return;
        
        // Stores the IDs only; LoadModel loads the scenes and textures from them later.
        m_m3gBodyModelResID = CXmlHelper.GetAttributeValue(pNode, "body");
        m_m3gHeadModelResID = CXmlHelper.GetAttributeValue(pNode, "head");
        m_m3gBodyTextureResID = CXmlHelper.GetAttributeValue(pNode, "bodyTexture");
        m_m3gHeadTextureResID = CXmlHelper.GetAttributeValue(pNode, "headTexture");
    }

    // List of sounds, which have to proceed together with animation
    // Is not implement yet
    private void ParseSounds(XDictionary pNode)
    {
        // Only reports a null node; nothing is read from the sounds section.
        GlobalFunctions.CHECK(!(pNode == null), 
            "Invalid poointer");
    }

    /// <summary>
    /// Walks a scene graph depth-first and puts the image on texture unit 0 of each submesh
    /// appearance found in meshes. Appearances or textures that are null are skipped, and the walk
    /// goes down through group children.
    /// </summary>
    private void ChangeImageRecursively(M3G.Object3D  obj, M3G.Image2D  image)
    {
        M3G.Mesh mesh = obj as M3G.Mesh;
        
        if(mesh != null)
        {
            int sucmeshCount = mesh.getSubmeshCount();
            
            for(int i = 0; i < sucmeshCount; ++i)
            {
                M3G.Appearance appearance = mesh.getAppearance(i);
                
                if(appearance != null)
                {
                    M3G.Texture2D textrX = appearance.getTexture(0);
                    
                    if(textrX != null)
                    {
                        textrX.setImage(image);
                    }
                }
            }
        }

        M3G.Group group = obj as M3G.Group;
        
        if(group == null)
            return;

        int childCount = group.getChildCount();
        
        for(int i = 0; i < childCount; ++i)
        {
            M3G.Node child = group.getChild(i);
            ChangeImageRecursively(child, image);
        }
    }
    
    /// <summary>
    /// Removes the last four characters when the path ends in ".m3g" or ".png". For example,
    /// "body.m3g" becomes "body"; any other path is left unchanged.
    /// </summary>
    private void StripExtension(ref string path)
    {
        if(path.EndsWith(".m3g") || path.EndsWith(".png"))
        {
            path = path.Substring(0, path.Length - 4);
        }
    }

    private void ReplaceTexture(M3G.Object3D body, M3G.Object3D head)
    {
        changeTexture(body, m_m3gBodyTextureResID);
        changeTexture(head, m_m3gHeadTextureResID);            
    }

    /// <summary>
    /// Loads the image for the given texture ID and applies it throughout the object's subtree. A
    /// null object or a missing image is reported and leaves the textures unchanged.
    /// </summary>
    private void changeTexture(M3G.Object3D obj, XString texture)
    {
        if(!GlobalFunctions.CHECK(obj != null, 
                "Invalid body obejct"))
            return;
        
        M3G.Image2D  img = (M3G.Image2D)App.LoadObject3D(texture.ToChar());
        
        if (!GlobalFunctions.CHECK(img != null, 
                "Can't find body texture"))
            return;
        
        ChangeImageRecursively(obj, img);   
    }

    /// <summary>
    /// Loads the body and head scenes and retextures both. It keeps the dummy subtree of the body
    /// as m_modelBody, and moves the head's head-transform group under the body's group of the same
    /// name.
    /// </summary>
    private void LoadModel()
    {
        GlobalFunctions.ASSERT(m_modelBody == null, 
                "Repeated loading body model");
        
        M3G.Object3D body = App.LoadObject3D(m_m3gBodyModelResID.ToChar());
        M3G.Object3D head = (M3G.Group)App.LoadObject3D(m_m3gHeadModelResID.ToChar());
        
        
        // If a load fails, the method returns before anything is assigned, so m_modelBody stays
        // null and the next getter call tries loading again.
        if(!GlobalFunctions.CHECK(body != null, 
                "Can't load peron's body model m3g-file"))
            return;

        if(!GlobalFunctions.CHECK(head != null, 
                "Can't load peron's head model m3g-file"))
            return;

        // Textures are replaced before the dummy lookup and the head move, so the new images are
        // already on the meshes of both scenes.
        ReplaceTexture(body, head);

        // From here on, m_modelBody is set, so a later early return leaves a model without the
        // head attached, and the getters will not reload it.
        m_modelBody = body.find(DGHelper.getSwerveID(m_pBodyDummyName));
        
        if(!GlobalFunctions.CHECK(m_modelBody != null,
                "Can't find person's dummy object to operate with it"))
            return;
        
        M3G.Group bodyHead = (M3G.Group)body.find(DGHelper.getSwerveID("Player01 HeadTransform"));
        M3G.Group headHead = (M3G.Group)head.find(DGHelper.getSwerveID("Player01 HeadTransform"));

        if(!GlobalFunctions.CHECK(bodyHead != null, "Can't find Player01 Head dummy in body"))
            return;

        if(!GlobalFunctions.CHECK(headHead != null, "Can't find Player01 Head dummy in head"))
            return;

        // The head group is detached from its original parent first, so it is not attached to two
        // groups when it is added to the body.
        M3G.Group parentHead = (M3G.Group)((M3G.Node)headHead).getParent();

        if(parentHead != null)
        {
            parentHead.removeChild(headHead);
        }
        
        bodyHead.addChild(headHead);   
    }

    /// <summary>
    /// Called by the model getters when the copy count is zero; it fills every animation table for
    /// this type.
    /// </summary>
    private void LoadAnimationOnDemand()
    {
        ParseAnimation();
    }
    
    private void ParseAnimation()
    {
        // Every lookup below searches m_commonAnimation, so LoadCommonAnimation has to have run
        // first.
        GlobalFunctions.ASSERT(m_commonAnimation.Size() > 0, "You should load animation before");
        
        // Walks every EPersonAnimType value. Numbered and indexed types fill their tables and null
        // their cache slot; single common animations are stored in m_pCachedAnimation under their
        // type.
        for (int i = 0; i < (int)EPersonAnimType.PERSON_ANIM_TYPE_COUNT; ++i)
        {
            switch((EPersonAnimType)i)
            {
                case EPersonAnimType.PERSON_ANIM_TYPE_IDLE: 
                    ParseEnumerateAnimation(ref m_animationIdle, ref m_pIdleAnimationPrefix); 
                    m_pCachedAnimation[i] = null;
                    break;
                
                case EPersonAnimType.PERSON_ANIM_TYPE_AFRAID: 
                    ParseEnumerateAnimation(ref m_animationAfraid, ref m_pAfraidAnimationPrefix); 
                    m_pCachedAnimation[i] = null;
                    break;
                
                case EPersonAnimType.PERSON_ANIM_TYPE_WALK_MAN: 
                    ParseEnumerateAnimation(ref m_animationWalk, ref m_pWalkAnimationPrefix); 
                    m_pCachedAnimation[i] = null;
                    break;
                
                case EPersonAnimType.PERSON_ANIM_TYPE_WALK_WOMAN: 
                    // getAnimationByName can return null, in which case this slot stays null and
                    // GetAnimation returns null for the type.
                    m_pCachedAnimation[i] = AnimationImpl.getAnimationByName("girl_walk", ref m_commonAnimation);
                    break;
                
                case EPersonAnimType.PERSON_ANIM_TYPE_RUN_MAN: 
                    m_pCachedAnimation[i] = AnimationImpl.getAnimationByName("run_simple", ref m_commonAnimation);
                    break;
                
                case EPersonAnimType.PERSON_ANIM_TYPE_RUN_WOMAN: 
                    m_pCachedAnimation[i] = AnimationImpl.getAnimationByName("girl_run", ref m_commonAnimation);
                    break;
                
                case EPersonAnimType.PERSON_ANIM_TYPE_RUN_CROUCH: 
                    m_pCachedAnimation[i] = AnimationImpl.getAnimationByName("run_crouch", ref m_commonAnimation);
                    break;
                
                case EPersonAnimType.PERSON_ANIM_TYPE_RUN_WOUND: 
                    m_pCachedAnimation[i] = AnimationImpl.getAnimationByName("run_wound", ref m_commonAnimation);
                    break;
                
                // Shot, hide, unhide, reload and get-weapon tables are built by dedicated parsers
                // that add elements to the end of their tables.
                case EPersonAnimType.PERSON_ANIM_TYPE_SHOT: 
                    ParseShotAnimation(); 
                    m_pCachedAnimation[i] = null;
                    break;
                
                case EPersonAnimType.PERSON_ANIM_TYPE_HIDE: 
                case EPersonAnimType.PERSON_ANIM_TYPE_UNHIDE: 
                case EPersonAnimType.PERSON_ANIM_TYPE_RELOAD: 
                    ParseHideUnhideAndReloadAnimation(); 
                    m_pCachedAnimation[i] = null;
                    break;
                
                case EPersonAnimType.PERSON_ANIM_TYPE_GET_WEAPON: 
                    ParseGetWeaponAnimation(); 
                    m_pCachedAnimation[i] = null;
                    break;
                
                case EPersonAnimType.PERSON_ANIM_TYPE_WOUND: 
                    ParseEnumerateAnimation(ref m_animationWound, ref m_pWoundAnimationPrefix); 
                    m_pCachedAnimation[i] = null;
                    break;
                
                case EPersonAnimType.PERSON_ANIM_TYPE_DEATH_FRONT: 
                    ParseEnumerateAnimation(ref m_animationDeathFront, ref m_pDeathFrontAnimationPrefix); 
                    m_pCachedAnimation[i] = null;
                    break;
                
                case EPersonAnimType.PERSON_ANIM_TYPE_DEATH_BACK: 
                    ParseEnumerateAnimation(ref m_animationDeathBack, ref m_pDeathBackAnimationPrefix); 
                    m_pCachedAnimation[i] = null;
                    break;

                case EPersonAnimType.PERSON_ANIM_TYPE_TRANQUILLIZE:
                    m_pCachedAnimation[i] = AnimationImpl.getAnimationByName("tranquilise", ref m_commonAnimation);
                    break;
                
                default: GlobalFunctions.ASSERT(false, "Unknown animation type"); break;
            }
        }
    }

    /// <summary>
    /// Counts how many consecutively numbered animations exist for the prefix, then adds them to
    /// the vector in order. For example, with "wound_01" and "wound_02" present and "wound_03"
    /// missing, it adds two, and "wound_04" is ignored even if present.
    /// </summary>
    private void ParseEnumerateAnimation(ref com.zenmetor.shared.CVector<AnimationImpl> pVector, ref string pPrefix)
    {
        GlobalFunctions.ASSERT(pVector != null, "Pointer to vector must be valid");
        GlobalFunctions.ASSERT(pPrefix != null, "Pointer to prefix must be valid");
        GlobalFunctions.ASSERT(m_commonAnimation.Size() > 0, "You should load animation before");

        // The counter is formatted with two digits, so the 12th animation is named prefix + "12",
        // and number 100 would become "100".
        string tmpString = pPrefix + "{0}";
        int count = 0;
        
        while(true)
        {
            String animationName = (string)XString.Format(tmpString, (count + 1).ToString("00"));
            AnimationImpl animation = AnimationImpl.getAnimationByName(animationName, ref m_commonAnimation);
            
            if (null == animation)
            {
                break;
            }
            
            ++count;
        }

        // The second pass rebuilds the same names for the counted numbers, so each lookup is
        // expected to succeed; it adds to whatever the vector already holds.
        pVector.EnsureCapacity(count);
        
        for(int i = 0; i < count; ++i)
        {
            string animationName = "";
            ICStdUtil.SPrintF( out animationName, tmpString, (i + 1).ToString("00"));
            AnimationImpl animation = AnimationImpl.getAnimationByName(animationName, ref m_commonAnimation);
            GlobalFunctions.ASSERT(animation != null, "Algorithm works wrong. This pointer have to be valid.");
            pVector.AddElement(animation);
        }
    }

    /// <summary>
    /// Builds the flattened shot table with attitude as the outer loop, then direction, then
    /// weapon, producing names like "fire_crouch_front_rifle". GetShotAnimation's offset formula
    /// depends on this exact order.
    /// </summary>
    private void ParseShotAnimation()
    {
        int animationCount = (int)EPersonAnimShotAttitudeType.PERSON_ANIM_SHOT_ATTITUDE_TYPE_COUNT * 
            (int)EPersonAnimShotDirectionType.PERSON_ANIM_SHOT_DIRECTION_TYPE_COUNT * 
                (int)EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_COUNT;
    
        m_animationShot.EnsureCapacity(animationCount);

        for(int i = 0; i < (int)EPersonAnimShotAttitudeType.PERSON_ANIM_SHOT_ATTITUDE_TYPE_COUNT; ++i)
        {
            for(int j = 0; j < (int)EPersonAnimShotDirectionType.PERSON_ANIM_SHOT_DIRECTION_TYPE_COUNT; ++j)
            {
                for(int k = 0; k < (int)EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_COUNT; ++k)
                {
                    string tmpAttitude = m_pAttutideAffix[i];
                    string tmpDirection = m_pDirectionAffix[j];
                    string tmpWeapon = m_pWeaponAffix[k];
                    
                    string animationName = new string(new char[200]);
                    
                    ICStdUtil.SPrintF(out animationName, "fire_{0}_{1}_{2}", tmpAttitude, tmpDirection, tmpWeapon);
                    
                    AnimationImpl animation = AnimationImpl.getAnimationByName(animationName, ref m_commonAnimation);

                    // Any missing combination is filled with the fixed fallback animation, so the
                    // table keeps its full size and the flattened indices stay aligned.
                    if (animation == null)
                        animation = AnimationImpl.getAnimationByName("fire_stand_mashinegun_front", ref m_commonAnimation);

                    GlobalFunctions.ASSERT(animation != null, "Can't find shot animation");
                    m_animationShot.AddElement(animation);
                }
            }
        }
    }

    /// <summary>
    /// Builds the hide, unhide and reload tables in the same attitude-then-weapon order used by
    /// GetHideAndReloadAnimationImpl. A missing name adds null in its slot, which keeps the layout
    /// aligned.
    /// </summary>
    private void ParseHideUnhideAndReloadAnimation()
    {
        int animationCount = (int)EPersonAnimShotAttitudeType.PERSON_ANIM_SHOT_ATTITUDE_TYPE_COUNT * 
            (int)EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_COUNT;
        
        m_animationHide.EnsureCapacity(animationCount);
        m_animationUnhide.EnsureCapacity(animationCount);
        m_animationReload.EnsureCapacity(animationCount);

        for(int i = 0; i < (int)EPersonAnimShotAttitudeType.PERSON_ANIM_SHOT_ATTITUDE_TYPE_COUNT; ++i)
        {
            for(int j = 0; j < (int)EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_COUNT; ++j)
            {
                string tmpAttitude = m_pAttutideAffix[i];
                string tmpWeapon = m_pWeaponAffix[j];
                
                string animationName = new string(new char[200]);
                
                ICStdUtil.SPrintF(out animationName, "hide_{0}_{1}", tmpAttitude, tmpWeapon);
                AnimationImpl animationHide = AnimationImpl.getAnimationByName(animationName, ref m_commonAnimation);
                m_animationHide.AddElement(animationHide);
                
                ICStdUtil.SPrintF(out animationName, "unhide_{0}_{1}", tmpAttitude, tmpWeapon);
                AnimationImpl animationUnhide = AnimationImpl.getAnimationByName(animationName, ref m_commonAnimation);
                m_animationUnhide.AddElement(animationUnhide);
                
                ICStdUtil.SPrintF(out animationName, "reload_{0}_{1}", tmpAttitude, tmpWeapon);
                AnimationImpl animationReload = AnimationImpl.getAnimationByName(animationName, ref m_commonAnimation);
                m_animationReload.AddElement(animationReload);
            }
        }
    }

    /// <summary>
    /// Adds one get-weapon animation per weapon in enum order, asserting that each one is found.
    /// </summary>
    private void ParseGetWeaponAnimation()
    {
        int animationCount = (int)EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_COUNT;
        
        m_animationGetWeapon.EnsureCapacity(animationCount);
        
        for(int i = 0; i < animationCount; ++i)
        {
            string tmpWeapon = m_pWeaponAffix[i];
            
            string animationName = new string(new char[200]);
            
            ICStdUtil.SPrintF(out animationName, "get_%s", tmpWeapon);
            AnimationImpl animation = AnimationImpl.getAnimationByName(animationName, ref m_commonAnimation);
            GlobalFunctions.ASSERT(animation != null, "Can't find GetWeapon animation");
            m_animationGetWeapon.AddElement(animation);
        }
    }

    /// <summary>
    /// Returns a random index into the vector, not a count, or -1 when the vector is empty. The
    /// draw is clamped into 0..count-1 if the generator returns something outside it.
    /// </summary>
    private int GetEnumerateAnimationCount(ref com.zenmetor.shared.CVector<AnimationImpl> pVector)
    {
        GlobalFunctions.ASSERT(pVector != null, "Pointer to vector must be valid");
        
        int count = pVector.Size();

        if(!GlobalFunctions.CHECK(count > 0, 
            "There is none animtaion"))
        return -1;

        com.zenmetor.shared.CRandGen rand = com.zenmetor.shared.CRandGen.GetInstance();
        
        int index = rand.GetRandRange(0, count - 1);

        if (!GlobalFunctions.CHECK(index >= 0 && index < count, 
                "Random works wrong"))
        {
            index = MathLib.Clamp(index, 0, count - 1);
        }
        
        return index;
    }

    /// <summary>
    /// Returns a random element of the vector, or null when it is empty.
    /// </summary>
    private AnimationImpl GetEnumerateAnimationImpl(ref com.zenmetor.shared.CVector<AnimationImpl> pVector)
    {
        int index = GetEnumerateAnimationCount(ref pVector);
        
        if(!GlobalFunctions.CHECK(index >= 0,
                "Invalid animation index"))
            return null;
        
        return pVector.ElementAt(index);
    }

    /// <summary>
    /// Shared lookup for the hide, unhide and reload tables. The offset is attitude * weapons +
    /// weapon; for example, with 4 weapons, attitude 2 and weapon 1 give 9. Out-of-range offsets
    /// are clamped.
    /// </summary>
    private AnimationImpl GetHideAndReloadAnimationImpl(ref com.zenmetor.shared.CVector<AnimationImpl> pVector, 
                                                        EPersonAnimShotAttitudeType attitude, 
                                                        EPersonAnimWeaponType weapon)
    {
        GlobalFunctions.ASSERT(pVector != null, "Pointer to vector must be valid");

        // An empty table, for instance before the animations are parsed, yields null.
        if(pVector.Size() <= 0)
            return null;

        GlobalFunctions.ASSERT((int)attitude >= 0 && (int)attitude < (int)EPersonAnimShotAttitudeType.PERSON_ANIM_SHOT_ATTITUDE_TYPE_COUNT,
                "Wrong attitude");
        GlobalFunctions.ASSERT((int)weapon >= 0 && (int)weapon < (int)EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_COUNT,
                "Wrong weapon");
        
        // NOTE: if you have changed this algorithm don't forget to
        // redone this in ParseHideUnhideAndReloadAnimation function
        int directionCount = (int)EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_COUNT;
        
        int attitudeOffset = directionCount * (int)attitude;
        int offset = attitudeOffset + (int)weapon;
        
        if (!GlobalFunctions.CHECK(offset >= 0 && offset < pVector.Size(), 
                "Algorithm works wrong. Incorrect 3d array addressation"))
        {
            offset = MathLib.Clamp(offset, 0, pVector.Size() - 1);
        }
        
        return pVector.ElementAt(offset);
    }

    /// <summary>
    /// Clears the cache slots, the listed animation tables and the model reference, so the next
    /// model getter reloads the model and parses its animations again.
    /// </summary>
    private void CleanupResources()
    {
        for(int i = 0; i < (int)EPersonAnimType.PERSON_ANIM_TYPE_COUNT; ++i)
        {
            m_pCachedAnimation[i] = null;
        }
        
        m_animationIdle.RemoveAllElements();
        m_animationWound.RemoveAllElements();
        m_animationShot.RemoveAllElements();
        m_animationHide.RemoveAllElements();
        m_animationUnhide.RemoveAllElements();
        m_animationReload.RemoveAllElements();
        m_animationGetWeapon.RemoveAllElements();
        m_animationDeathFront.RemoveAllElements();
        m_animationDeathBack.RemoveAllElements();
        
        m_modelBody = null;
    }
}
