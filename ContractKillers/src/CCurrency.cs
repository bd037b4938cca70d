/// <summary>
/// Shop item that grants cash instead of becoming available: isAvailable always returns false, and
/// each setAvailable call, whatever its flag, adds the configured cash_gain to the player's money.
/// The change is logged to analytics under an id such as "07_currency" for item 7. The amount is
/// read from the stats dictionary after the base parsing, and name and description come from
/// resource strings.
/// </summary>
public class CCurrency : CItem
{
    private int m_cashGain;

    public CCurrency()
        : base(0)
    {
    }

    public override bool isAvailable() /*const*/
    {
        return false;
    }
    
    public override void setAvailable(bool available)
    {
        DRADARIA_Player.GetInstance().AddMoney(m_cashGain);

        XString uidString = XString.Format("{0}_currency", getId().ToString("00"));
        CGameAnalytics.logCurrencyChange(uidString, m_cashGain, CGameAnalytics.ECurrencyType.CASH);
    }

    public override CItem.EItemTypes getType() /*const*/
    {
        return EItemTypes.TYPE_CURRENCY;
    }

    public int GetCashGain() /*const*/
    {
        return m_cashGain;
    }

    protected override void ParseStats(XDictionary stats)
    {
        base.ParseStats(stats);

        m_cashGain = CXmlHelper.GetAttributeValue(stats, "cash_gain").ToInt();
    }

    protected override void ParseTexts(XDictionary texts)
    {
        setName(Window.ResString(CXmlHelper.GetAttributeValueOptional(texts, "name").ToChar()));
        setDescription(Window.ResString(CXmlHelper.GetAttributeValueOptional(texts, "desc").ToChar()));
    }

    protected override XString getUIDString() /*const*/
    {
        return XString.Format("currency_{0}", getId());
    }
}
