/*
 * Shows a server award message and applies its rewards when either reply button is pressed. If the
 * message names a gift, the constructor lays out the text, looks the gift up through the social
 * gift manager and shows its item's shop image. OnCommand repeats that lookup and adds money,
 * credits, XP, energy or item availability to the player. It then logs the analytics and removes
 * the message from both the news feed and the local user's notification handler before closing.
 */
using DorreVan;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

class CServerGiftDialog : CDialogWindow
{
	private SServerAwardMessage m_message = null;

	public CServerGiftDialog(SServerAwardMessage message) : base(false)
	{
		// keep the text contained
		m_messageTextWindow.SetAlign(Flag_ALIGN_CENTER);
        m_messageTextWindow.setDebugBorders(true);

		// message will be centered in this window and the text is inside
		// this window will set vertical position inside text window
		m_messageContainerWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        m_messageContainerWindow.setDebugBorders(true);
		m_messageContainerWindow.SetAlign(Flag_ALIGN_BOTTOM);
		m_messageContainerWindow.SetOutsetSpacing((int)TITLE_TEXT_Y * 2, 0, 0, (int)NO_IMAGE_TITLE_TEXT_X);

		m_messageContainerWindow.SetPercentWidth(80, 0, 0);
		m_titleTextWindow.SetOutsetSpacing((int)TITLE_TEXT_Y, 0, 0, (int)NO_IMAGE_TITLE_TEXT_X);
		m_messageContainerWindow.SetCorner((int)NO_IMAGE_TEXT_X, (int)TEXT_Y);
		m_downMessageContainerWindow.SetPercentWidth(80, 0, 0);

		m_message = message;
        
        // A negative item_id means there is no gift. A gift or item that cannot be found leaves
        // the extra image unset.
        if (message.item_id >= 0)
        {
            SGift gift = App.SocialGiftManager().GetGift(m_message.item_id);
            if (gift != null)
            {
                CItemManager itemManager = gift.manager;
                int itemId = gift.itemId;
                CItem item = itemManager.getItemById(itemId);
                if (item != null)
                {
                    m_extraImageWindow.SetImage(item.getShopImage());
                    m_extraImageWindow.SetAlign(Flag_ALIGN_CENTER);
                }
            }
        }
	}

	public override void OnCommand(ref Event e)
	{
		uint cmd = e.m_cmd;
		switch (cmd)
		{
			case EvCmd.REP_BUTTON0:
			case EvCmd.REP_BUTTON1:
			// Money and credits are added even when they are zero; only XP is guarded.
			DRADARIA_Player.GetInstance().AddMoney(m_message.money);
			DRADARIA_Player.GetInstance().AddCredits(m_message.credits);
			if (m_message.xp > 0)
			{
				DRADARIA_Player.GetInstance().AddXp(m_message.xp);
				WindowApp.HandleTunnelCommand(EvTunnelCmd.TLM_HIDE_XP_SCREEN, null, null, null);
			}

            if (m_message.money > 0 || m_message.credits > 0)
            {
                CGameAnalytics.logCurrencyRecieved(m_message.money, m_message.credits);
            }

            if (m_message.item_id >= 0)
            {
                SGift gift = App.SocialGiftManager().GetGift(m_message.item_id);

                if (gift != null)
                {
                    CItemManager itemManager = gift.manager;
                    int itemId = gift.itemId;
                    CItem item = itemManager.getItemById(itemId);

                    if (item != null)
                    {
                        // Energy items are consumed at once as an energy gain. Any other item is
                        // unlocked by marking it available.
                        if (item.getType() == CItem.EItemTypes.TYPE_ENERGY)
                        {
                            CEnergy energyItem = (CEnergy)item;
                            int energyGain = energyItem.GetEnergyGain();
                            DRADARIA_Player.GetInstance().AddEnergy(energyGain, true);

                            CGameAnalytics.logGiftAccepted(0, item.getName());
                        }
                        else
                        {
                            item.setAvailable(true);
                            CGameAnalytics.logGiftAccepted(0, item.getName());
                        }
                    }
                }
            }

			App.NewsFeedManager().RemoveMessage(m_message);
			// Removes the notification handler's copy too, keyed by gserv_message_id rather than
			// by the message object.
			CNGS.GetInstance().GetLocalUser().getNotificationHandler().RemoveGameSpecificMessage(m_message.gserv_message_id);
			// Cleared before closing so the handled command goes no further.
			e.Clear();
			Close();
			break;
		}
	}
}
