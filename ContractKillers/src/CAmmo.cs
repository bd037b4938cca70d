using com.zenmetor.shared;

/// <summary>
/// Ammo of one type from ammo.xml. Weapons name it by its type ("type" in their "ammo" nodes); a
/// universal ammo fits every weapon and adds its extra damage to the weapon's own.
/// </summary>
public class CAmmo : CItem
{
    /// <summary>
    /// Count reported for a weapon that needs no ammo. It is positive, so "has ammo" checks pass,
    /// and two of them still add up without overflow.
    /// </summary>
    public const int INFINITE_AMMO_COUNT = 99999;

    private XString m_ammoType = new XString();
    private int m_countInPack;
    private int m_extraDamage;
    private bool m_universal;

    public CAmmo() : base(0)
    {
    }

    public XString getAmmoType()
    {
        return m_ammoType;
    }

    public int getCountInPack()
    {
        return m_countInPack;
    }

    public int getExtraDamage()
    {
        return m_extraDamage;
    }

    public bool IsUniversal()
    {
        return m_universal;
    }

    /// <summary>
    /// Ammo is never owned: the argument is ignored and each call gives the player one pack.
    /// </summary>
    public override void setAvailable(bool available)
    {
        DRADARIA_Player.GetInstance().IncAmmo(this, 1);
    }

    public override CItem.EItemTypes getType()
    {
        return CItem.EItemTypes.TYPE_AMMO;
    }

    protected override void ParseTexts(XDictionary texts)
    {
        base.ParseTexts(texts);
        m_ammoType = CXmlHelper.GetAttributeValue(texts, "type");
    }

    /// <summary>
    /// "count_in_pack" is required; "extra_damage" and "universal" default to 0.
    /// </summary>
    protected override void ParseStats(XDictionary stats)
    {
        base.ParseStats(stats);
        m_countInPack = CXmlHelper.GetAttributeValue(stats, "count_in_pack").ToInt();
        m_extraDamage = CXmlHelper.GetAttributeValueOrUseDefault(stats, "extra_damage", (XString)"0").ToInt();
        m_universal = CXmlHelper.GetAttributeValueOrUseDefault(stats, "universal", (XString)"0").ToBool();
    }

    protected override XString getUIDString()
    {
        // For id 2 this gives "ammo_2".
        return XString.Format("ammo_{0}", getId());
    }
}
