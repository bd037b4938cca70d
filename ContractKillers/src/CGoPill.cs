using com.zenmetor.shared;

/// <summary>
/// Speed pill from go_pills.xml; its only stat is how many pills one purchase gives ("pills_count").
/// </summary>
public class CGoPill : CItem
{
    private int m_pillsCount;

    public CGoPill() : base(0)
    {
    }

    public XString GetStatStr()
    {
        XString fmt = Window.ResString("IDS_SHOP_GO_PILL_STATS");
        return XString.Format(fmt, m_pillsCount);
    }

    /// <summary>
    /// Never owned: the argument is ignored and each call gives the player the pills.
    /// </summary>
    public override void setAvailable(bool available)
    {
        DRADARIA_Player.GetInstance().AddGoPills(m_pillsCount);
    }

    public override CItem.EItemTypes getType()
    {
        return CItem.EItemTypes.TYPE_GO_PILL;
    }

    protected override void ParseStats(XDictionary stats)
    {
        base.ParseStats(stats);
        m_pillsCount = CXmlHelper.GetAttributeValue(stats, "pills_count").ToInt();
    }

    protected override XString getUIDString()
    {
        return XString.Format("go_pill_{0}", getId());
    }
}
