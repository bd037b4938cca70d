using com.zenmetor.shared;

/// <summary>
/// Shop items that friends can send each other, from gserve_gifts.xml: each "gift" node names the
/// item by its manager ("item_type", as App.GetItemManagerByName takes it) and id ("item_id");
/// "hidden" = 1 keeps it out of the gifts window. A gift's id is its position in the file; gift
/// messages carry that id.
/// </summary>
public class CSocialGiftManager
{
    private CVector<SGift> m_gifts = new CVector<SGift>();

    public CSocialGiftManager()
    {
        XDictionary giftList = DataLoader.Instance.LoadDictFromTextFile(CGiftsWindow.GIFTS_CONFIG, "giftlist");
        GlobalFunctions.ASSERT(giftList != null, "Can't load file gserve_gifts.xml");

        int count = giftList.ItemCount("gift");
        for (int i = 0; i < count; ++i)
        {
            XDictionary node = giftList.GetListItem("gift", i);
            SGift gift = new SGift();
            gift.manager = App.GetItemManagerByName((string)CXmlHelper.GetAttributeValue(node, "item_type"));
            gift.itemId = CXmlHelper.GetAttributeValue(node, "item_id").ToInt();
            gift.isHidden = CXmlHelper.GetAttributeValueOrUseDefault(node, "hidden", (XString)"0").ToBool();
            GlobalFunctions.ASSERT(gift.manager != null, "Unknown item type of a gift");
            m_gifts.AddElement(gift);
        }
    }

    public int GetGiftsCount()
    {
        return m_gifts.Size();
    }

    /// <summary>
    /// Null for an id outside the list.
    /// </summary>
    public SGift GetGift(int giftId)
    {
        if (giftId < 0 || giftId >= m_gifts.Size())
            return null;
        return m_gifts[giftId];
    }

    /// <summary>
    /// Gives the gift's item to the player the way a purchase does.
    /// </summary>
    public void GiveGift(int giftId)
    {
        SGift gift = GetGift(giftId);
        if (!GlobalFunctions.CHECK(gift != null, "Unknown gift id"))
            return;
        gift.manager.getItemById(gift.itemId).setAvailable(true);
    }
}
