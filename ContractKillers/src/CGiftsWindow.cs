/*
 * A scrollable gift picker. The constructor collects the gifts App.SocialGiftManager() does not
 * mark hidden. It then adds a button for each, made of its item's shop image and name, into
 * fixed-height auto-arranged pages inside a scroll window. When a page will not take another
 * button, a new page is started. Each image button sends CMD_USE_GIFT with the gift's index in the
 * manager.
 */
using com.zenmetor.shared;

//-----------------------
public class CGiftsWindow : Window
{
    private enum eGameCommand : uint { CMD_USE_GIFT = 3122616409u }    // CFriendsWindow sends the gift
    // members
    public static string GIFTS_CONFIG = "res/common/configs/gserve_gifts.xml";
    /// <summary>
    /// Height of each page of gift buttons, chosen from three values by screen size.
    /// </summary>
    public static SScreenAdaptingConstant ARRANGED_WINDOW_HEIGHT = new SScreenAdaptingConstant(220, 440, 550);
    //----------------

    // construction
    public CGiftsWindow()
        : base(false)
    {
        CVector<SGift> gifts = new CVector<SGift>();
        GetGifts(ref gifts);
        CreateUserInterface(ref gifts);
    }
    //----------------

    // private methods
    private void CreateUserInterface(ref CVector<SGift> gifts)
    {
        CAutoArrangedWindow giftsWindow = new CAutoArrangedWindow(WindowApp.Width(), (int)ARRANGED_WINDOW_HEIGHT);
        CScrollWindow scrollWindow = new CScrollWindow(true);
        scrollWindow.Add(giftsWindow);

        for (int i = 0; i < gifts.Size(); ++i)
        {
            // The list holds only the shown gifts, so each gift's own index in the manager is
            // taken, which the button and the use command expect.
            Window button = CreateGiftButton(GetGiftIndex(gifts[i]));
            // Add fails when the page is full; a fresh page is appended to the scroll window and
            // the button goes there.
            if (!giftsWindow.Add(button))
            {
                giftsWindow = new CAutoArrangedWindow(WindowApp.Width(), (int)ARRANGED_WINDOW_HEIGHT);
                scrollWindow.Add(giftsWindow);
                giftsWindow.Add(button);
            }
        }

        AddToFront(scrollWindow);
    }

    private Window CreateGiftButton(int giftId)
    {
        // giftId is the manager's index, so the gift is fetched again from the manager.
        SGift gift = App.SocialGiftManager().GetGift(giftId);

        CItemManager itemManager = gift.manager;
        CItem item = itemManager.getItemById(gift.itemId);

        // The item is looked up in the manager attached to the gift itself.
        GlobalFunctions.ASSERT(item != null, "There is not item with such id");

        Window root = new Window(false);
        root.SetHeightByContent();
        root.SetWidthByContent();

        // create image window
        CImageButton imageButton = new CImageButton();
        imageButton.AddImage(item.getShopImage());
        imageButton.setCommand((uint)eGameCommand.CMD_USE_GIFT, giftId);
        // The root takes the image's size, and the caption goes in the cell below it at (0,1).
        root.SetSize(imageButton.Width(), imageButton.Height());
        root.AddToFront(imageButton);


        // create caption window
        TextWindow caption = new TextWindow(item.getName(), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        // Caption width matches the image so the centred name lines up under it.
        caption.SetDesiredWidth(imageButton.Width());
        caption.SetAlign((int)TextAlign.TEXT_ALIGN_CENTER);
        root.AddToFront(caption, 0, 1);

        root.HandleUpdate(true);

        return root;
    }

    private void GetGifts(ref CVector<SGift> gifts)
    {
        CSocialGiftManager socialGiftManager = App.SocialGiftManager();
        for (int i = 0; i < socialGiftManager.GetGiftsCount(); ++i )
        {
            SGift gift = socialGiftManager.GetGift(i);
            // Null and hidden gifts are skipped, which is why list positions and manager indices
            // differ.
            if (gift != null && !gift.isHidden)
                gifts.AddElement(gift);
        }
    }

    /// <summary>
    /// The manager's index of a gift.
    /// </summary>
    private int GetGiftIndex(SGift gift)
    {
        CSocialGiftManager socialGiftManager = App.SocialGiftManager();
        for (int i = 0; i < socialGiftManager.GetGiftsCount(); ++i)
        {
            // Matches by reference and returns the first hit, or -1 when the gift is not in the
            // manager.
            if (socialGiftManager.GetGift(i) == gift)
                return i;
        }
        return -1;
    }

    private CItemManager GetItemManager(ref XString name)
    {
        // Maps an item type name to its manager; any other name gives null.
        if (name == "ammo") 
            return App.AmmoManager();

        if (name == "medkit") 
            return App.MedicantManager();

        if (name == "weapon") 
            return App.WeaponsManager();

        if (name == "ammo_pack") 
            return App.AmmoPackManager();

        if (name == "armor") 
            return App.ArmorManager();

        return null;
    }
    //----------------
}
