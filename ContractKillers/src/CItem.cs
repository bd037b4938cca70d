/*
 * Two concrete item kinds built from XML configuration: a medicant that grants medkits and an ammo
 * pack that grants bullets of a named ammo type. Each overrides the parse hooks to read its own
 * attributes after the base class has read the shared ones, and each builds a unique id string
 * from its numeric id. Calling setAvailable does not store availability; it hands the item's
 * contents to the player singleton.
 */
using com.zenmetor.shared;

public class CMedicant : CItem
{
    private int m_medkitsGain;
    private bool m_available;

    //--------------------------------------------------------------------------------
    public CMedicant() : base(0)
    {
        m_available = false;
    }

    //--------------------------------------------------------------------------------
    public int GetMedkitsCount()
    {
        return m_medkitsGain;
    }

    //--------------------------------------------------------------------------------
    public override bool isAvailable()
    {
        return m_available;
    }

    //--------------------------------------------------------------------------------
    public override void setAvailable(bool available)
    {
        // The flag is ignored; each call adds m_medkitsGain more medkits, so repeated calls grant
        // medkits repeatedly.
        DRADARIA_Player.GetInstance().AddMedkits(m_medkitsGain);
    }

    //--------------------------------------------------------------------------------
    public override CItem.EItemTypes getType()
    {
        return CItem.EItemTypes.TYPE_MEDICANT;
    }

    //--------------------------------------------------------------------------------
    protected override void ParseStats(XDictionary stats)
    {
        base.ParseStats(stats);
        // Base stats are read first, so this class only adds its own attribute.
        m_medkitsGain = CXmlHelper.GetAttributeValue(stats, "medkits_gain").ToInt();
    }

    //--------------------------------------------------------------------------------
    protected override XString getUIDString()
    {
        // For id 3 this yields medicant_3.
        XString uid = XString.Format("medicant_{0}", new object[] { getId() });
        return uid;
    }
}

public class CAmmoPack : CItem
{
    private int m_countInPack;
    private XString m_ammoType = new XString();

    //--------------------------------------------------------------------------------
    public CAmmoPack() : base(0)
    {
    }

    //--------------------------------------------------------------------------------
    public override bool isAvailable()
    {
        // Ammo packs always report themselves as unavailable.
        return false;
    }

    //--------------------------------------------------------------------------------
    public override void setAvailable(bool available)
    {
        // The ammo type is resolved from the name read in ParseTexts, so Parse must have run
        // first; the flag itself is ignored.
        CAmmo ammo = App.AmmoManager().GetAmmoByType(m_ammoType);
        GlobalFunctions.ASSERT(ammo != null, "No ammo type for ammo pack");
        DRADARIA_Player.GetInstance().IncAmmoByBulletsCount(ammo, m_countInPack);
    }

    //--------------------------------------------------------------------------------
    public XString getAmmoType()
    {
        return m_ammoType;
    }

    //--------------------------------------------------------------------------------
    public override CItem.EItemTypes getType()
    {
        return CItem.EItemTypes.TYPE_AMMO_PACK;
    }

    //--------------------------------------------------------------------------------
    public int GetCountInPack()
    {
        return m_countInPack;
    }

    //--------------------------------------------------------------------------------
    protected override void Parse(XDictionary data)
    {
        // The id comes from the root node; texts, stats and graphics are all read from the
        // required info child.
        setId(CXmlHelper.GetAttributeValue(data, "id").ToInt());
        XDictionary dictionary = data.Dict("info");
        GlobalFunctions.ASSERT(dictionary != null, "No info node was found in ammo_pack xml-file");
        ParseTexts(dictionary);
        ParseStats(dictionary);
        ParseGraphics(dictionary);
    }

    //--------------------------------------------------------------------------------
    protected override void ParseTexts(XDictionary texts)
    {
        base.ParseTexts(texts);
        // ammo_type is read with the texts, not the stats, and later names the CAmmo looked up in
        // setAvailable.
        m_ammoType = CXmlHelper.GetAttributeValue(texts, "ammo_type");
    }

    //--------------------------------------------------------------------------------
    protected override void ParseStats(XDictionary stats)
    {
        base.ParseStats(stats);
        // count_in_pack is the bullet count passed to IncAmmoByBulletsCount.
        m_countInPack = CXmlHelper.GetAttributeValue(stats, "count_in_pack").ToInt();
    }

    //--------------------------------------------------------------------------------
    protected override XString getUIDString()
    {
        // For id 7 this yields ammo_pack_7.
        XString uid = XString.Format("ammo_pack_{0}", new object[] { getId() });
        return uid;
    }

}
