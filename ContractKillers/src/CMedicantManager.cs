/// <summary>
/// Loads every medicant when constructed. A medicant's internal id is its position in the config
/// file, starting at 0.
/// </summary>
public class CMedicantManager : CItemManager
{
    /// <summary>
    /// The config holds a medicantList dictionary with one medicant entry per item.
    /// </summary>
    internal static string MEDICANTS_CONFIG = "res/common/configs/medicants.xml";

    private CVector<CMedicant> m_medicants = new CVector<CMedicant>();

    public CMedicantManager()
    {
        XDictionary cfg = DataLoader.Instance.LoadDictFromTextFile(MEDICANTS_CONFIG, "medicantList");
        GlobalFunctions.ASSERT(cfg != null, "Can't load file medicants.xml");

        int itemCount = cfg.ItemCount("medicant");
        // Entries are appended in file order, so each medicant's index in m_medicants is its
        // internal id.
        for (int i = 0; i < itemCount; ++i)
        {
            CMedicant medicant = new CMedicant();
            medicant.init(cfg.GetListItem("medicant", i));
            m_medicants.AddElement(medicant);
        }
    }

    /// <summary>
    /// Loading and freeing both walk the whole list, and each medicant loads or releases its own
    /// resources.
    /// </summary>
    public override void loadResources()
    {
        for (int i = 0; i < m_medicants.Size(); ++i)
        {
            m_medicants[i].loadResources();
        }
    }

    public override void freeResources()
    {
        for (int i = 0; i < m_medicants.Size(); ++i)
        {
            m_medicants[i].releaseResources();
        }
    }

    public override int getItemsCount()
    {
        return m_medicants.Size();
    }

    protected override CItem getItemByInternalId(int id)
    {
        // An id at or past the count gives null. With three medicants, id 3 returns null and id 2
        // returns the last one.
        if (id >= m_medicants.Size())
        {
            return null;
        }

        return m_medicants[id];
    }
}
