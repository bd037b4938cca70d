/// <summary>
/// Reads every enemyWeapon entry from the enemy weapon config at construction, wraps each in a
/// CEnemyWeaponType and stores it in a hash table keyed by that type's own name, so GetType looks
/// types up by name; Dispose deletes the table contents.
/// </summary>
public class CEnemyWeaponTypeManager {
    public CEnemyWeaponTypeManager() {
        XDictionary personsList = DataLoader.Instance.LoadDictFromTextFile(PERSONS_FILENAME, "enemyWeaponList");
        GlobalFunctions.ASSERT(personsList != null, "Can't load Person's data file");

        int itemCount = personsList.ItemCount("enemyWeapon");
        for (int i = 0; i < itemCount; ++i) {
            CEnemyWeaponType type = new CEnemyWeaponType(personsList.GetListItem("enemyWeapon", i));
            m_enemyWeaponType.Set(type.GetName(), type);
        }
    }

    public virtual void Dispose() {
        m_enemyWeaponType.DeleteContents();
    }

    public CEnemyWeaponType GetType(ref XString name) {
        return m_enemyWeaponType.GetValue(name);
    }

    HashTable<string, CEnemyWeaponType> m_enemyWeaponType = new HashTable<string, CEnemyWeaponType>();
    internal static string PERSONS_FILENAME = "res/common/configs/enemy_weapons.xml";
}
