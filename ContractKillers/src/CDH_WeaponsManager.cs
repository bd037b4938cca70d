/*
 * Loads every weapon listed in the weapons file into an in-memory list at construction. It records
 * the largest wander, range, damage, RPM and shot count among them for the accessors. The list is
 * exposed to the CItemManager base through getItemByInternalId, so the inherited lookups and the
 * firstItem/nextItem cursor walk it by position. Other methods filter the list by availability or
 * unlock level, forward resource loading to each weapon, and write or read every weapon's state in
 * list order.
 */
using com.zenmetor.shared;
public class CDH_WeaponsManager : CItemManager
{
    public static readonly string WEAPONS_FILENAME = "res/common/configs/weapons.xml";

    private float WANDER_AMOUNT_MAX = 0.0f;
    private CVector<CDH_Weapon> m_weapons = new CVector<CDH_Weapon>();
    private int m_maxWander = 0;
    private int m_maxRange = 0;
    private int m_maxDamage = 0;
    private int m_maxRPM = 0;
    private int m_maxNumOfShots = 0;

    public CDH_WeaponsManager()
    {
        XDictionary dictionary = DataLoader.Instance.LoadDictFromTextFile(WEAPONS_FILENAME, "weaponlist");

        // Universal ammo is initialised before any weapon in the list is constructed or
        // initialised.
        CDH_Weapon.InitUniversalAmmo();

        int size = dictionary.ItemCount("weapon");
        for (int index = 0; index < size; index++)
        {
            XDictionary record = dictionary.GetListItem("weapon", index);

            // Each record supplies the weapon id and the path of its own config file, which
            // ParseWeapon loads.
            int wid = CXmlHelper.GetAttributeValue(record, "wid").ToInt();
            XString filename = CXmlHelper.GetAttributeValue(record, "config");

            CDH_Weapon weapon = ParseWeapon(wid, ref filename);
            if (weapon.wanderAmount() > m_maxWander)
            {
                // Wander and range are compared as read but stored truncated to int.
                m_maxWander = (int)weapon.wanderAmount();
            }
            if (weapon.effectiveRange() > m_maxRange)
            {
                m_maxRange = (int)weapon.effectiveRange();
            }
            if (weapon.damage() > m_maxDamage)
            {
                m_maxDamage = weapon.damage();
            }
            if (weapon.getRPM() > m_maxRPM)
            {
                m_maxRPM = weapon.getRPM();
            }
            // A shot count of exactly 1000000 is left out of the maximum.
            if (weapon.numOfShots() > m_maxNumOfShots && weapon.numOfShots() != 1000000)
            {
                m_maxNumOfShots = weapon.numOfShots();
            }
            m_weapons.AddElement(weapon);
        }

        // A second pass takes the largest wanderAmountMax, truncated to int before the comparison,
        // so 7.9 counts as 7.
        for (int i = 0; i < m_weapons.Size(); i++)
        {
            int wanderVal = (int)m_weapons.ElementAt(i).wanderAmountMax();
            if (wanderVal > WANDER_AMOUNT_MAX)
                WANDER_AMOUNT_MAX = wanderVal;
        }
    }

    public void Dispose()
    {
        ReleaseResourcesImpl();
        for (int i = 0; i < m_weapons.Size(); i++)
        {
            // Each weapon's state is saved before that weapon is disposed.
            m_weapons.ElementAt(i).Save(true);
            m_weapons.ElementAt(i).Dispose();
        }
    }

    public float GetAvailableWeapons(ref CVector<CDH_Weapon> items)
    {
        int itemsCount = 0;

        for (int i = 0; i < m_weapons.Size(); i++)
        {
            CDH_Weapon item = m_weapons.ElementAt(i);
            // Matches are appended to whatever items already holds; the vector is not cleared.
            if (item.isAvailable())
                items.AddElement(item);
            itemsCount++;
        }

        return itemsCount;
    }

    public float GetUnavailableWeapons(ref CVector<CDH_Weapon> items)
    {
        int itemsCount = 0;

        for (int i = 0; i < m_weapons.Size(); i++)
        {
            CDH_Weapon item = m_weapons.ElementAt(i);
            // Hidden weapons are left out even when they are unavailable.
            if (!item.isAvailable() && !item.isHidden())
                items.AddElement(item);
            itemsCount++;
        }

        return itemsCount;
    }

    public override void loadResources()
    {
        for (int i = 0; i < m_weapons.Size(); i++)
        {
            m_weapons[i].loadResources();
        }
    }

    public override void freeResources()
    {
        ReleaseResourcesImpl();
    }

    public void loadSurfaces(float itemIndex)
    {
    }

    public void load3dResources(int itemIndex)
    {
        // itemIndex is matched against weapon ids, not against positions in the list.
        getWeaponById(itemIndex).loadWeaponModel();
    }

    public void release3dResources(int itemIndex)
    {
        getWeaponById(itemIndex).releaseWeaponModel();
    }

    public CDH_Weapon ParseWeapon(int wid, ref XString filename)
    {
        XDictionary weaponDict = DataLoader.Instance.LoadDictFromTextFile((string)filename, "weapon");
        // A config file that fails to load trips this assert before any weapon is built.
        GlobalFunctions.ASSERT(weaponDict != null, "Can't load weapon config");

        CDH_Weapon weapon = new CDH_Weapon(wid);
        weapon.init(weaponDict);

        return weapon;
    }

    public CVector<XString> GetUnlockedWeapons( int level )
    {
        CVector<XString> weapons = new CVector<XString>();

        for (int i = 0; i < m_weapons.Size(); i++)
        {
            // Only weapons whose unlock level equals level exactly are returned, and they are
            // returned by name.
            if (m_weapons[i].getUnlockLvl() == level)
                weapons.AddElement(m_weapons[i].getName());
        }

        return weapons;
    }

    public int GetUnlockedWeaponsIdOnLevel(int level, ref CVector<int> unlockedIds)
    {
        int unlocked = 0;

        // This walks the shared base cursor, so no other firstItem/nextItem walk may run on this
        // manager during the loop.
        for (CDH_Weapon m = (CDH_Weapon)firstItem(); m != null; m = (CDH_Weapon)nextItem())
        {
            if (level == m.getUnlockLvl())
            {
                unlocked++;
                unlockedIds.AddElement(m.getId());
            }
        }

        return unlocked;
    }

    public bool HasWeaponForAmmo(int ammoId)
    {
        CAmmo ammoItem = App.AmmoManager().getAmmoById(ammoId);
        if (!GlobalFunctions.CHECK(ammoItem != null, "Invalid CAmmo pointer"))
            return false;

        // Universal ammo returns true without looking at any weapon.
        if (ammoItem.IsUniversal())
            return true;

        // Iterates through App.WeaponsManager() rather than this, and so uses that manager's
        // shared cursor.
        for (CDH_Weapon m = (CDH_Weapon)App.WeaponsManager().firstItem(); m != null; m = (CDH_Weapon)App.WeaponsManager().nextItem())
        {
            if (m.isAvailable() && m.CanUseAmmo(ammoItem))
                return true;
        }

        return false;
    }

	//=========================================================================
	// Accessors

	public int getMaxWander()
	{
		return m_maxWander;
	}

	public int getMaxRange()
	{
		return m_maxRange;
	}

	public int getMaxDamage()
	{
		return m_maxDamage;
	}

	public int getMaxRPM()
	{
		return m_maxRPM;
	}

	public int getMaxNumOfShots()
	{
		return m_maxNumOfShots;
	}

	public CVector<CDH_Weapon> weapons()
	{
		return m_weapons;
	}

	public CDH_Weapon getWeaponById(int id)
	{
		return (CDH_Weapon)getItemById(id);
	}

	public float wanderAmountMax()
	{
		return WANDER_AMOUNT_MAX;
	}

	//=========================================================================
	// CItem implementation

	public void resetData()
	{
		for (int i = 0; i < m_weapons.Size(); i++)
		{
			m_weapons.ElementAt(i).setAvailable(false);
		}
		// unlock the weapons which are available by default
		getWeaponById(0).setAvailable(true);
		getWeaponById(1).setAvailable(true);
	}

	private void Serialize(DataOutputStream dos)
	{
		// No count is written, so Deserialize only lines up when the same weapons exist in the
		// same order as when the data was written.
		for (int i = 0; i < weapons().Size(); i++)
		{
			weapons().ElementAt(i).Serialize(dos);
		}
	}

	private void Deserialize(JDataInputStream jdis)
	{
		for (int i = 0; i < weapons().Size(); i++)
		{
			weapons().ElementAt(i).Deserialize(jdis);
		}
	}

	private void ReleaseResourcesImpl()
	{
		for (int i = 0; i < m_weapons.Size(); i++)
		{
			m_weapons[i].releaseResources();
		}
	}

	public override int getItemsCount()
	{
		return m_weapons.Size();
	}

	public void onTabStartup()
	{
	}

	protected override CItem getItemByInternalId(int id)
	{
		// Positions past the end give null, which is what stops the base class scans.
		if (id >= m_weapons.Size())
			return null;
		return m_weapons.ElementAt(id);
	}
}
