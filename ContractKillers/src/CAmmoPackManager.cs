/// <summary>
/// Loads the ammo pack definitions once, at construction, from an XML config. The packs are kept in
/// file order, so a pack's internal id is its index in m_ammoPacks. Resource loading and freeing
/// are passed on to each pack. The amount reported for a pack is the player's available ammo of
/// that pack's ammo type.
/// </summary>
public class CAmmoPackManager : CItemManager
{
    internal static string AMMO_PACKS_CONFIG = "res/common/configs/ammo_packs.xml";

    private CVector<CAmmoPack> m_ammoPacks = new CVector<CAmmoPack>();

    public CAmmoPackManager()
    {
        XDictionary ammoPackConfig = DataLoader.Instance.LoadDictFromTextFile(AMMO_PACKS_CONFIG, "ammo_pack_list");

        Parse(ref ammoPackConfig);
    }

    public void Dispose()
    {
        DGHelper.SAFE_DELETE_VECTOR<CAmmoPack>(ref m_ammoPacks);
    }

    public override void loadResources()
    {
        for (int i = 0; i < m_ammoPacks.Size(); i++)
        {
            m_ammoPacks[i].loadResources();
        }
    }

    public override void freeResources()
    {
        for (int i = 0; i < m_ammoPacks.Size(); i++)
        {
            m_ammoPacks[i].releaseResources();
        }
    }

    public override int getItemsCount()
    {
        return m_ammoPacks.Size();
    }

    public override int getAmount(int id)
    {
        // This is not a count of packs but the player's stock of the ammo type this pack supplies.
        // It is found by going from the pack to its ammo type, then to the ammo entry in the ammo
        // manager.
        return DRADARIA_Player.GetInstance().GetAvailableAmmo(App.AmmoManager().GetAmmoByType(getAmmoPackById(id).getAmmoType()));
    }

    public CAmmoPack getAmmoPackById(int id)
    {
        return (CAmmoPack)getItemById(id);
    }

    protected override CItem getItemByInternalId(int id)
    {
        // Ids at or past the end give null. For example, with 3 packs, id 3 returns null and id 2
        // returns the last pack.
        if (id >= m_ammoPacks.Size())
        {
            return null;
        }

        return m_ammoPacks.ElementAt(id);
    }

    private void Parse(ref XDictionary data)
    {
        int count = data.ItemCount("ammo_pack");

        // Each "ammo_pack" item becomes one pack, appended in order, so item i gets internal id i.
        for (int i = 0; i < count; ++i)
        {
            CAmmoPack ammo_pack = new CAmmoPack();
            ammo_pack.init(data.GetListItem("ammo_pack", i));
            m_ammoPacks.AddElement(ammo_pack);
        }
    }
};
