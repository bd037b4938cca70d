/// <summary>
/// Builds one CArmor per armor entry of the armor config when constructed and stores them in a
/// vector, so each entry's position in the file becomes its id. GetArmor, GetArmorById and the base
/// class's internal-id hook all read from that vector, and loadResources and freeResources forward
/// to every armor in order.
/// </summary>
public class CArmorManager : CItemManager {
    public CArmorManager() {
        XDictionary cfgArmor = DataLoader.Instance.LoadDictFromTextFile(ARMOR_CONFIG, "armorlist");
        GlobalFunctions.ASSERT(cfgArmor != null, "Can't load file armors.xml");
        int itemCount = cfgArmor.ItemCount("armor");
        for (int i = 0; i < itemCount; ++i) {
            XDictionary currentArmor = cfgArmor.GetListItem("armor", i);
            GlobalFunctions.ASSERT(currentArmor != null, "Can't find any armor element");
            CArmor armor = new CArmor();
            // init fills each armor from its own config entry before it is stored, so every stored
            // armor has been initialized.
            armor.init(currentArmor);
            m_armor.AddElement(armor);
        }
    }

    public void Dispose() {
        for (int i = 0; i < m_armor.Size(); ++i) {
            m_armor[i] = null;
        }
        m_armor.Clear();
    }

    public CArmor GetArmor(int id) {
        // Both bounds are checked here: ids outside 0 to Size()-1 are reported through CHECK and
        // yield null, so with three armors, id 3 returns null.
        if (!GlobalFunctions.CHECK(id >= 0 && id < m_armor.Size(), "Wrong id"))
            return null;

        return m_armor[id];
    }

    public override void loadResources() {
        for (int i = 0; i < m_armor.Size(); ++i) {
            m_armor[i].loadResources();
        }
    }

    public override void freeResources() {
        for (int i = 0; i < m_armor.Size(); ++i) {
            m_armor[i].releaseResources();
        }
    }

    public override int getItemsCount() {
        return m_armor.Size();
    }

    public CArmor GetArmorById(int id) {
        if (id >= m_armor.Size()) {
            return null;
        }
        return m_armor[id];
    }

    protected override CItem getItemByInternalId(int id) {
        return GetArmorById(id);
    }

    CVector<CArmor> m_armor = new CVector<CArmor>();
    internal static string ARMOR_CONFIG = "res/common/configs/armors.xml";
}
