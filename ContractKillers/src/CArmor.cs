/*
 * Describes an armor shop item. ParseStats reads its damage-proof value and ParseGraphics reads
 * its shop and large images from item data. GetStatStr formats the damage-proof value for the
 * shop, and setAvailable passes the item id and that value to the player singleton as the current
 * armor.
 */
using com.zenmetor.shared;

public class CArmor : CItem
{
    public CArmor()
        : base (0)
    {
        m_damageProof = 0;
    }

    public XString GetStatStr()
    {
        XString fmt = Window.ResString("IDS_SHOP_ARMOR_STATS");
        return XString.Format(fmt, m_damageProof);
    }

    /// <summary>
    /// The available flag is ignored, so every call equips this armor on the player.
    /// </summary>
    public override void setAvailable(bool available)
    {
        DRADARIA_Player playerRef = DRADARIA_Player.GetInstance();
        playerRef.SetArmor(getId(), m_damageProof);
    }

    public override EItemTypes getType()
    {
        return EItemTypes.TYPE_ARMOR;
    }

    protected override void ParseStats(XDictionary stats)
    {
        base.ParseStats(stats);
        m_damageProof = CXmlHelper.GetAttributeValue(stats, "damage_proof").ToInt();
    }

    protected override void ParseGraphics(XDictionary g)
    {
        ResMap rm = App.RM();
        setShopImageResId(rm.getResourceID(rm.getFilename(CXmlHelper.GetAttributeValue(g, "shop_button").ToChar())));
        setBigImageResId(rm.getResourceID(rm.getFilename(CXmlHelper.GetAttributeValue(g, "big_image").ToChar())));
    }
    protected override XString getUIDString()
    {
        return XString.Format("armor_{0}", getId());
    }

    private int m_damageProof;
};
