/// <summary>
/// Builds one CGoPill per goPill entry of the go-pill config when constructed and stores them in
/// file order, so an entry's position is its id for GetPillById and the base class's internal-id
/// hook. loadResources and freeResources forward to every pill, and getItemsCount reports the
/// vector size.
/// </summary>
public class CGoPillManager : CItemManager {
    public CGoPillManager() {
        XDictionary cfgPills = DataLoader.Instance.LoadDictFromTextFile(GO_PILL_CONFIG, "goPillList");
        GlobalFunctions.ASSERT(cfgPills != null, "Can't load file go_pils.xml");

        int itemCount = cfgPills.ItemCount("goPill");
        for (int i = 0; i < itemCount; ++i) {
            CGoPill currentPill = new CGoPill();
            currentPill.init(cfgPills.GetListItem("goPill", i));
            m_pill.AddElement(currentPill);
        }
    }

    public void Dispose() {
        for (int i = 0; i < m_pill.Size(); ++i) {
            m_pill[i] = null;
        }
    }

    public override void loadResources() {
        for (int i = 0; i < m_pill.Size(); ++i) {
            m_pill[i].loadResources();
        }
    }

    public override void freeResources() {
        for (int i = 0; i < m_pill.Size(); ++i) {
            m_pill[i].releaseResources();
        }
    }

    public override int getItemsCount() {
        return m_pill.Size();
    }

    public CGoPill GetPillById(int id) {
        // Ids at or past the end yield null; for example, with four pills, id 4 returns null.
        if (id >= m_pill.Size()) {
            return null;
        }

        return m_pill[id];
    }

    protected override CItem getItemByInternalId(int id) {
        return GetPillById(id);
    }

    private CVector<CGoPill> m_pill = new CVector<CGoPill>();
    internal static string GO_PILL_CONFIG = "res/common/configs/go_pills.xml";
}
