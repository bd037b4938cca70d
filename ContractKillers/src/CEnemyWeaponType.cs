/*
 * Holds the parameters of one enemy weapon read from a dictionary node and lends out duplicates of
 * a single cached 3D model node. The constructor sets defaults, then Parse reads the name and the
 * required "info", "model" and "sounds" sections. From these it fills in damage, animation type,
 * hand dummy name, range and resource ids. The model is loaded only on the first GetModelCopy, and
 * a counter tracks the copies handed out. Each non-null copy needs one matching ReleaseModelCopy;
 * the last release drops the cache, so the next request loads the model again. Dispose drops the
 * cache whatever the counter holds.
 */
using System;
using Object3D = com.zenmetor.m3g.Object3D;
using Group = com.zenmetor.m3g.Group;

public class CEnemyWeaponType: ICDisposable
{

	public CEnemyWeaponType(XDictionary pNode)
	{
        m_baseDamage = 0;
        m_characterAnimationType = EPersonAnimWeaponType.PERSON_ANIM_WEAPON_TYPE_PISTOL;
		m_modelRefCount = 0;
		m_model = null;

		Parse(pNode);
	}
	public void Dispose()
	{
		CleanupResource();
	}

	public XString GetName() 
	{
		return m_name;
	}

    public int GetDamage()
    {
        return m_baseDamage;
    }

    public int GetEffectiveRange()
    {
        return m_effectiveRange;
    }

    public EPersonAnimWeaponType GetCharacterAnimationType()
    {
        return m_characterAnimationType;
    }

    public Group GetModelCopy()
	{
		// If loading fails, m_model stays null and null is returned without touching the counter,
		// so the next call tries to load again.
		if (m_model == null) LoadModel();
		if (m_model == null) return null;
		m_modelRefCount++;
		// The cast assumes that the node LoadModel found by the dummy name is a Group.
		return SwerveHelper.FullObjectDuplicate((Group)m_model, 0);
	}

    public void ReleaseModelCopy()
	{
		GlobalFunctions.ASSERT(m_modelRefCount > 0, "Visual character refCount system works wrong");
		
		m_modelRefCount--;
		// Dropping the cache at zero sends the next GetModelCopy through LoadModel again, which
		// asserts that m_model is null.
		if (m_modelRefCount == 0)
		{
			CleanupResource();
		}
	}

    public String GetSoundShoot()
    {
        return m_soundShoot;
    }

    private void Parse(XDictionary pNode)
    {
        GlobalFunctions.ASSERT(pNode != null, "Algorithm works wrong. This pointer must be non zero");

        m_name = CXmlHelper.GetAttributeValue(pNode, "name");

        XDictionary nodeInfo = pNode.Dict("info");
        GlobalFunctions.ASSERT(nodeInfo != null, "Xml-file doesn't contain 'info' section");
        ParseInfo(nodeInfo);

        XDictionary nodeModel = pNode.Dict("model");
        GlobalFunctions.ASSERT(nodeModel != null, "Xml-file doesn't contain 'model' section");
        ParseModel(nodeModel);

        XDictionary nodeSounds = pNode.Dict("sounds");
        GlobalFunctions.ASSERT(nodeSounds != null, "Xml-file doesn't contain 'sounds' section");
        ParseSounds(nodeSounds);
    }

    private void ParseInfo(XDictionary pNode)
    {
        if (!GlobalFunctions.CHECK(pNode != null, "Invalid poointer")) return;

        m_baseDamage = CXmlHelper.GetAttributeValue(pNode, "base_damage").ToInt();
        // The check accepts zero, so a weapon may have no base damage.
        GlobalFunctions.ASSERT(m_baseDamage >= 0, "Base damage have to be more than zero");

        int characterAnimType = CXmlHelper.GetAttributeValue(pNode, "characterAnimationType").ToInt();
        m_characterAnimationType = (EPersonAnimWeaponType)(characterAnimType);
        // Valid animation types are the values 0 to 3; the cast above is applied before this check
        // runs.
        GlobalFunctions.ASSERT(((int)m_characterAnimationType >= 0) && ((int)m_characterAnimationType < 4), "Wrong character animation type assigned for enemy weapon");

        m_handDummyName = CXmlHelper.GetAttributeValue(pNode, "dummy");
        m_effectiveRange = CXmlHelper.GetAttributeValue(pNode, "effectiveRange").ToInt();
    }

    private void ParseModel(XDictionary pNode)
    {
        if (!GlobalFunctions.CHECK(pNode != null, "Invalid poointer")) return;

        XString m3g_resource_name = CXmlHelper.GetAttributeValue(pNode, "m3g");
        // Only the resource id is resolved here; LoadModel loads the model itself later, on the
        // first copy request.
        m_m3gResourceID = App.RM().getResourceID(m3g_resource_name);
        GlobalFunctions.ASSERT(m_m3gResourceID != null, "Can't find person's m3g resource");
    }

    private void ParseSounds(XDictionary pNode)
    {
        if (!GlobalFunctions.CHECK(pNode != null, "Invalid poointer")) return;

        XString pXString = CXmlHelper.GetAttributeValue(pNode, "shoot");
        string resourceId = App.RM().getResourceID(pXString);
        m_soundShoot = resourceId;
    }

    private void LoadModel()
    {
        GlobalFunctions.ASSERT(m_model == null, "Repeated loading on model");

        Object3D pModel = App.LoadObject3D(m_m3gResourceID);
        if (!GlobalFunctions.CHECK(pModel != null, "Can't load peron's model m3g-file")) return;

        // Only the sub-node whose id matches the hand dummy name is kept, not the whole loaded
        // object.
        m_model = pModel.find(DGHelper.getSwerveID(m_handDummyName.ToChar()));
        GlobalFunctions.CHECK(m_model != null, "Can't find person's dummy object to operate with it");
    }

    private void CleanupResource()
    {
        m_model = null;
    }

    private Object3D m_model;
    private int m_baseDamage;
    private int m_effectiveRange;
    private EPersonAnimWeaponType m_characterAnimationType;
    private XString m_name = new XString();
    private string m_m3gResourceID;
    private XString m_handDummyName = new XString();
    private string m_soundShoot;
    /// <summary>
    /// Number of model copies handed out by GetModelCopy and not yet released.
    /// </summary>
    private int m_modelRefCount;
}
