/*
 * Loads every ammo definition from the ammo XML config when constructed, keeps each CAmmo in a
 * hash table keyed by its ammo type, and records the types in load order in a separate vector.
 * That vector turns a numeric internal id into a type, which getItemByInternalId then resolves
 * through the table, so the base item manager can address ammo by index. Resource loading and
 * freeing go to every stored ammo. Amounts come from the player's available ammo, and
 * IsAllAmmoTypesOpen checks each ammo against the weapons manager.
 */
using System;
using com.zenmetor.shared;

public class CAmmoManager : CItemManager 
{
	internal static string AMMO_CONFIG = "res/common/configs/ammo.xml";

	/// <summary>
	/// Keyed by ammo type; m_ammoTypes holds the same keys in load order.
	/// </summary>
	HashTable<string, CAmmo> m_ammo = new HashTable<string, CAmmo>();
	private CVector<XString> m_ammoTypes = new CVector<XString>();
	public CAmmoManager()	{
	    XDictionary dictY = DataLoader.Instance.LoadDictFromTextFile(AMMO_CONFIG, "ammolist");
		int count = dictY.ItemCount("ammo");
		for (int i=0; i < count; ++i)
		{
			XDictionary dict = dictY.GetListItem("ammo", i);
			GlobalFunctions.ASSERT(dict != null,"No one ammo element was found in xml-file");

			CAmmo ammo = new CAmmo();
			ammo.init(dict);
                     
			// Both containers are filled in one step, so the position in m_ammoTypes matches the
			// load order of the XML entries.
			m_ammo.Set(ammo.getAmmoType(), ammo);
			m_ammoTypes.AddElement(ammo.getAmmoType());
		}
	}

  	  public void Dispose()
    {
        m_ammo.DeleteContents();
    }

 	public CAmmo GetAmmoByType(XString name) {
	    return m_ammo.GetValue(name);
	}

	public override void loadResources() {
        for (int i=0; i<m_ammo.Count(); i++) m_ammo.GetValueAt(i).loadResources();
	}

	public override void freeResources() {
		for (int i = 0; i < m_ammo.Count(); i++) 
			m_ammo.GetValueAt(i).releaseResources();
	}

	public override int getItemsCount() 
	{
		return m_ammo.Count();
	} 

	public void onTabStartup() {}

	/// <summary>
	/// Converts the index to a CAmmo through the base lookup, then asks the player how much of it
	/// is available.
	/// </summary>
	public override int getAmount(int i) {
		return DRADARIA_Player.GetInstance().GetAvailableAmmo(getAmmoById(i));
	}

	public CAmmo getAmmoById(int id) {
		return (CAmmo)getItemById(id);
	}

	public bool IsAllAmmoTypesOpen()
	{
		// Stops at the first ammo that no weapon uses. An empty list returns true.
		for (CAmmo ammo = (CAmmo)firstItem(); ammo != null; ammo = (CAmmo)nextItem())
		{
			if (!App.WeaponsManager().HasWeaponForAmmo(ammo.getId()))
			{
				return false;
			}
		}
		return true;
	}

    protected override CItem getItemByInternalId(int id) 
	{
		if (id < 0) return null;
					
		// Bounded by both counts so the index is valid in the type vector and in the table.
		if (id >= m_ammo.Count() || id >= m_ammoTypes.Size()) return null;
					
		return m_ammo.GetValue(m_ammoTypes[id]);
	}
}
