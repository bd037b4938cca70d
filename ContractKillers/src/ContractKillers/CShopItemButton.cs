/*
 * Builds one shop tile for a catalog item. The constructor reads the item from CItemManager,
 * settles the price, picks a background and pressed surface and a size by type, overlays marker
 * badges and amount labels, and finally adds a name line under the image. Update drives the
 * blinking state, and Paint draws the background, image, optional dark glass and blend, the
 * pressed overlay and a price line, then the children. Dispose releases the surface that the
 * constructor created. The nested Label shows a live owned amount that refreshes on a matching
 * command.
 */
using System;

using com.zenmetor.shared;

namespace ContractKillers
{
	public class CShopItemButton : DRADARIA_Button
	{
		public const uint CLICK = 4167107484u;	// command of a shop item press; nothing else uses this id

		// Type
		//  0 - weapon
		//  2 - ammo
		//  3 - item
		//  4 - energy item
		//  5 - IAP_ITEM
		//  7 - cash item
		//  8 - UNIT_PACK
		//  9 - AMMO_PACK
		protected int m_type;
		
		protected int m_unlockLevel;
		protected int m_price;
		protected int m_id;
		/// <summary>
		/// Added to both tile dimensions, and Paint draws the item image inset by half of it.
		/// </summary>
		protected int m_imagePadding;
		/// <summary>
		/// Set only by the constructor, when ammo has no matching weapon. It dims the tile in
		/// Paint, blocks the pressed overlay, and suppresses the amount bar and count label.
		/// </summary>
		protected bool m_locked;
		/// <summary>
		/// Toggled each frame by Update through SetBlinking. Paint pulses the image blend while it
		/// is true and the tile is not locked.
		/// </summary>
		protected bool m_isBlinking;
		
		/// <summary>
		/// Created last in the constructor so it picks up the final name and font. Paint uses its
		/// height to place the price line.
		/// </summary>
		protected TextWindow m_nameTextWnd;

		protected CFont m_pPriceFont, m_pNameFont;
		
		/// <summary>
		/// Pressed-state overlay, created through the surface manager in the constructor and
		/// released in Dispose. m_image comes from the caller and is not released here.
		/// </summary>
		protected ICRenderSurface m_activeImage;
		protected ICRenderSurface m_image;
		
		protected CItemManager m_manager;

		protected XString m_name = new XString();
		/// <summary>
		/// Stays empty when the item was already purchased at construction time.
		/// </summary>
		protected XString m_priceString = new XString();
		protected ImageRes m_background = new ImageRes();
		protected ImageRes m_priceImage = new ImageRes();

		/// <summary>
		/// These values are cast to int wherever they are used. ADDITIONAL_SIZE_CONSTANT is the
		/// extra height that most non-weapon tiles add on top of the name and price font heights.
		/// </summary>
		public static SScreenAdaptingConstant ADDITIONAL_SIZE_CONSTANT	 = new SScreenAdaptingConstant(37, 60, 60);
		public static SScreenAdaptingConstant LABEL_OUTSET_CENTER	  	 = new SScreenAdaptingConstant(15, 30, -1);
		/// <summary>
		/// Weapons and unit packs draw everything shifted down by this amount, so their marker
		/// corners add it as well.
		/// </summary>
		public static SScreenAdaptingConstant WEAPON_LABEL_OUTSET_BOTTOM = new SScreenAdaptingConstant(15, 30, -1);
		public static SScreenAdaptingConstant WEAPON_LABEL_OUTSET_SIDE 	 = new SScreenAdaptingConstant(1, 14, -1);
		public static SScreenAdaptingConstant LABEL_OUTSET_RIGHT		 = new SScreenAdaptingConstant(5, 10, -1);
		
		public static SScreenAdaptingConstant XP_IMAGE_X				 = new SScreenAdaptingConstant(10, 21, -1);
		public static SScreenAdaptingConstant XP_IMAGE_Y				 = new SScreenAdaptingConstant(8, 22, -1);
		
		public static SScreenAdaptingConstant NEW_IMAGE_LEFT_OFFSET		 = new SScreenAdaptingConstant(50, 107, -1);
		public static SScreenAdaptingConstant NEW_IMAGE_TOP_OFFSET		 = new SScreenAdaptingConstant(8, 16, -1);
		public static SScreenAdaptingConstant SALE_IMAGE_LEFT_OFFSET	 = new SScreenAdaptingConstant(8, 16, -1);
		public static SScreenAdaptingConstant SALE_IMAGE_TOP_OFFSET		 = new SScreenAdaptingConstant(51, 104, -1);
		public static SScreenAdaptingConstant LIMITED_IMAGE_LEFT_OFFSET	 = new SScreenAdaptingConstant(8, 16, -1);
		public static SScreenAdaptingConstant LIMITED_IMAGE_TOP_OFFSET	 = new SScreenAdaptingConstant(52, 104, -1);
		public static SScreenAdaptingConstant FEATURED_IMAGE_LEFT_OFFSET = new SScreenAdaptingConstant(8, 16, -1);
		public static SScreenAdaptingConstant FEATURED_IMAGE_TOP_OFFSET	 = new SScreenAdaptingConstant(52, 104, -1);

		public static SScreenAdaptingConstant NEW_IMAGE_WEAPON_LEFT_OFFSET	    = new SScreenAdaptingConstant(151, 314, -1);
		public static SScreenAdaptingConstant NEW_IMAGE_WEAPON_TOP_OFFSET		= new SScreenAdaptingConstant(6, 18, -1);
		public static SScreenAdaptingConstant SALE_IMAGE_WEAPON_LEFT_OFFSET		= new SScreenAdaptingConstant(8, 17, -1);
		public static SScreenAdaptingConstant SALE_IMAGE_WEAPON_TOP_OFFSET		= new SScreenAdaptingConstant(29, 64, -1);
		public static SScreenAdaptingConstant LIMITED_IMAGE_WEAPON_LEFT_OFFSET	= new SScreenAdaptingConstant(8, 17, -1);
		public static SScreenAdaptingConstant LIMITED_IMAGE_WEAPON_TOP_OFFSET	= new SScreenAdaptingConstant(30, 64, -1);
		public static SScreenAdaptingConstant FEATURED_IMAGE_WEAPON_LEFT_OFFSET = new SScreenAdaptingConstant(8, 17, -1);
		public static SScreenAdaptingConstant FEATURED_IMAGE_WEAPON_TOP_OFFSET	= new SScreenAdaptingConstant(30, 64, -1);

		public static SScreenAdaptingConstant MARGIN_BARTEXT = new SScreenAdaptingConstant(2, 4, -1);

		#region Ammo label
		/// <summary>
		/// Bar showing the owned amount of one item, refreshed when a matching command arrives.
		/// </summary>
		public class Label : FillerBar
		{
			protected int m_id;
			protected int m_type;
			protected CItemManager m_manager;
			protected TextWindow m_wndText;
			
			protected void SetAmount()
			{
				if (m_wndText != null)
				{
					// Reads the count from the manager on every call, so the text follows changes
					// reported through the command.
					m_wndText.SetText((string)new XString(m_manager.getAmount(m_id)));
				}
			}
			
			public Label(CItemManager manager, int id, int type)
			{
				m_id = id;
				m_manager = manager;
				m_wndText = null;
				m_type = type;
				m_wndText = new TextWindow(new XString(""), CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS));
				m_wndText.SetAlign(36);
				m_wndText.SetOutsetSpacing((int) MARGIN_BARTEXT, 0, 0, 0);
				AddToFront((Window)m_wndText);
				
				SetAmount();
			}
			
			//@Override
			public override void OnCommand(ref Event e)
			{
				uint dwCmd = e.m_cmd;
				switch(dwCmd)
				{
					// Refreshes only when the event's first uint parameter equals this label's id;
					// every other command is ignored.
					case 0x81F81622:
					{
						if (m_id == e.ParamsUint(0))
						{
							SetAmount();
						}
					}
					break;
				}
			}
		}
		#endregion
		
		public CShopItemButton(CItemManager manager, int type, XString name, int unlockLevel, int price, int id, ICRenderSurface imageSurface, int imgPadding = 0)
		{
			m_locked = false;
			
			// Assign type
			m_type = type;
			m_unlockLevel = unlockLevel;
			m_id = id;
			m_image = imageSurface;
			m_manager = manager;
			
			m_background = new ImageRes();
			
			m_isBlinking = false;
			
			m_imagePadding = imgPadding;
			
			// The result is dereferenced without a check, so id must name an item the manager
			// holds.
			CItem item = manager.getItemById(id);
			
			// Get cash price
			m_price = item.getPricePoints();
			
			// Get credit price
			if (item.getPriceCredits() > 0)
			{
				// Each later positive price overrides the earlier one, so IAP beats credits and
				// credits beat points; e.g. points 500, credits 20 and IAP 0 leave 20.
				m_price = item.getPriceCredits();
			}
			
			// Get IAP price
			if (item.getPriceIAP() > 0)
			{
				m_price = item.getPriceIAP();
			}
			
			if (!IsItemPurchased())
			{
				m_priceString = DGHelper.FormatMoneyString(m_price);
			}
			
			// If weapon
			if (m_type == 0)
			{
				// Create surface
				m_activeImage = App.SurfaceManager().CreateSurface("IDB_WEAPON_SHOP_ICON_ACTIVE", true);
				
				// Set surface
				m_background = new ImageRes(m_activeImage);
				
				// Set size
				SetSize(imgPadding + Window.ImageWidth(m_background), imgPadding + Window.ImageHeight(m_background) + (int) WEAPON_LABEL_OUTSET_BOTTOM);
			}
			// unit pack
			else if (8 == m_type)
			{
				// Create surface
				m_activeImage = App.SurfaceManager().CreateSurface("IDB_WEAPON_SHOP_ICON_ACTIVE_GREEN", true);
				
				// Set surface
				m_background = new ImageRes(m_activeImage);
				
				// Set size
				SetSize(imgPadding + Window.ImageWidth(m_background), imgPadding + Window.ImageHeight(m_background) + (int) WEAPON_LABEL_OUTSET_BOTTOM);
			}
			else if (5 == m_type && App.IAPCurrencyManager().getIAPCurrencyById(m_id).getCurrencyType() == "tapjoy")
			{
				// Create surface
				m_activeImage = App.SurfaceManager().CreateSurface("IDB_SQUARE_SHOP_ICON_ACTIVE_GREEN", true);
				
				// Set size
				SetSize(imgPadding + Window.ImageWidth(m_image), imgPadding + Window.ImageHeight(m_image));
			}
			else
			{
				// Create surface
				m_activeImage = App.SurfaceManager().CreateSurface("IDB_SQUARE_SHOP_ICON_ACTIVE", true);
				
				// Set size
				SetSize(imgPadding + Window.ImageWidth(m_image), imgPadding + Window.ImageHeight(m_image));
			}
			
			// The credits icon is used only when a credits price exists; points- and IAP-priced
			// items show the money icon.
			if(item.getPriceCredits() > 0)
			{
				m_priceImage.Create("SUR_HUD_ICON_CREDITS");
			}
			else
			{
				m_priceImage.Create("SUR_HUD_ICON_MONEY");
			}
			
	        // Uses the original id; the parameter is overwritten for ammo packs further down.
	        setWindowID(id);

	        // The name font may be switched to green below, for tapjoy offers and unit packs. It
	        // is read only when the name window is built at the end.
	        m_pNameFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
	        m_pPriceFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_GREY);

	        // Get item "extra text" definition (It is being used to show notification "Upgrade yourself to unlock")
			XString extratext = item.getExtraText();
       		// Non-empty extra text adds a full-height container, a 15 percent spacer and a green
       		// aligned text window on top of the tile.
       		if (extratext.Len() > 0)
       		{
       			Window bottom = new Window(false);
       			bottom.setDebugBorders(true);
	       		bottom.SetPercentHeight(100, 0, 0);
				AddToFront(bottom);
	       			
	       		Window rrr = new Window(false);
	       		AddToFront(rrr, 0, 0);
	       		rrr.SetPercentHeight(15, 0, 0);
	       			
	       		TextWindow ddd = new TextWindow(extratext, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN));
	       		ddd.SetLayoutType(Window.ELayoutType.LT_ALIGN);
				ddd.SetAlign(12);
	       		AddToFront(ddd, 0, 1);
       		}
        	
        	// Starts from the caller's name; the ammo, ammo pack and IAP branches may replace it.
        	m_name.CopyFrom(ref name);
			
			// Ammo packs are resolved to the ammo id for their ammo type before checking for an
			// owning weapon.
			if(type == 2 || type == 9)
			{
				id = m_id;
				if(type == 9)
					id = App.AmmoManager().GetAmmoByType(App.AmmoPackManager().getAmmoPackById(m_id).getAmmoType()).getId();
					
				// Without a weapon the tile is relabelled and locked. Later this skips the amount
				// bar and count label, and Paint dims the image.
				if (!App.WeaponsManager().HasWeaponForAmmo(id))
				{
					m_name = (XString)Window.ResString("IDS_SHOP_AMMO_NO_WEAPON");
					m_locked = true;
				}
			}
			else if(type == 5)
			{
				// Tapjoy offers show their own name in green. Other unavailable offers show retry
				// or loading text, depending on the manager, and available ones show a fixed
				// label.
				if(App.IAPCurrencyManager().getIAPCurrencyById(m_id).getCurrencyType() == "tapjoy")
				{
					m_name = App.IAPCurrencyManager().getIAPCurrencyById(m_id).getName();
					m_pNameFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN);
				}
				else if (!App.IAPCurrencyManager().getIAPCurrencyById(m_id).isAvailable())
				{
					if (App.IAPCurrencyManager().IsRetryWaiting())
					{
						m_name = (XString)Window.ResString("IDS_SHOP_IAP_RETRY");
					}
					else
					{
						m_name = (XString)Window.ResString("IDS_SHOP_IAP_LOADING");
					}
				}
				else
				{
					m_name = (XString)"IAP";
				}
			}

			// Markers appear only for items whose isAvailable is false, the same test
			// IsItemPurchased uses. Weapon and unit pack tiles use their own offsets plus
			// WEAPON_LABEL_OUTSET_BOTTOM, because Paint shifts their content down by that amount.
			if (!item.isAvailable())
			{
	        	// "New" marker
	        	if (item.isNewMarked())
				{
					CImageButton imgSmile = new CImageButton();
					imgSmile.AddImage("IDB_SHOP_ICON_NEW", 0, 0);
					imgSmile.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
					
					if (type == 0 || type == 8)
					{
						imgSmile.SetCorner((int) NEW_IMAGE_WEAPON_LEFT_OFFSET, (int) NEW_IMAGE_WEAPON_TOP_OFFSET + (int) WEAPON_LABEL_OUTSET_BOTTOM);
					}
					else
					{
						imgSmile.SetCorner((int) NEW_IMAGE_LEFT_OFFSET, (int) NEW_IMAGE_TOP_OFFSET);
					}
					
					AddToFront(imgSmile);
				}
				
				// "Sale" marker
				if (item.isSaleMarked())
				{
					CImageButton imgSale = new CImageButton();
					imgSale.AddImage("IDB_SHOP_ICON_SALE", 0, 0);
					imgSale.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
					
					if (type == 0 || type == 8)
					{
						imgSale.SetCorner((int) SALE_IMAGE_WEAPON_LEFT_OFFSET, (int) SALE_IMAGE_WEAPON_TOP_OFFSET + (int) WEAPON_LABEL_OUTSET_BOTTOM);
					}
					else
					{
						imgSale.SetCorner((int) SALE_IMAGE_LEFT_OFFSET, (int) SALE_IMAGE_TOP_OFFSET);
					}
					
					AddToFront(imgSale);
				}
				
				// "Limited" marker
				if (item.isLimitedMarked())
				{
					CImageButton imgLimited = new CImageButton();
					imgLimited.AddImage("IDB_SHOP_ICON_LIMITED", 0, 0);
					imgLimited.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
					
					if (type == 0 || type == 8)
					{
						imgLimited.SetCorner((int) LIMITED_IMAGE_WEAPON_LEFT_OFFSET, (int) LIMITED_IMAGE_WEAPON_TOP_OFFSET + (int) WEAPON_LABEL_OUTSET_BOTTOM);
					}
					else
					{
						imgLimited.SetCorner((int) LIMITED_IMAGE_LEFT_OFFSET, (int) LIMITED_IMAGE_TOP_OFFSET);
					}
					
					AddToFront(imgLimited);
				}
				
				// "Featured" marker
				if (item.isFeaturedMarked())
				{
					CImageButton imgFeatured = new CImageButton();
					imgFeatured.AddImage("IDB_SHOP_ICON_FEATURED", 0, 0);
					imgFeatured.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
					
					if (type == 0 || type == 8)
					{
						imgFeatured.SetCorner((int) FEATURED_IMAGE_WEAPON_LEFT_OFFSET, (int) FEATURED_IMAGE_WEAPON_TOP_OFFSET + (int) WEAPON_LABEL_OUTSET_BOTTOM);
					}
					else
					{
						imgFeatured.SetCorner((int) FEATURED_IMAGE_LEFT_OFFSET, (int) FEATURED_IMAGE_TOP_OFFSET);
					}
					
					AddToFront(imgFeatured);
				}
			}
			
            // Unlocked ammo, items and ammo packs grow here by both font heights plus
            // ADDITIONAL_SIZE_CONSTANT; ammo and packs also get the live amount bar.
            if (((type == 2) || (type == 3) || (type == 9)) && (!m_locked))
            {
				// Add filler
				if ((type == 2) || (type == 9))
				{
					Window w = new CShopItemButton.Label(m_manager, m_id, m_type);
					w.SetAlign(10);
					ServiceWindows.SetSizesByContent(w, ServiceWindows.CONTENT_BY_BOTH);
					AddToFront(w);
				}
			
				SetSize(Width(), Height() + (int)(m_pNameFont.GetFontHeight() + m_pPriceFont.GetFontHeight() + (int) ADDITIONAL_SIZE_CONSTANT));
			}
			
			// Exactly one branch of this chain runs. Type 3 and unlocked types 2 and 9 were
			// already enlarged above, so their branches do not resize again. Locked ammo falls
			// through to the final else and is enlarged there.
			if (type == 4)
			{
				Window w = new LabelWithIcon("IDB_HUD_ICON_ENERGY", App.EnergyManager().getEnergyItem(m_id).GetEnergyGain());
				w.SetAlign(10);
				// The first outset is half the item image height plus LABEL_OUTSET_CENTER, and
				// LABEL_OUTSET_RIGHT is the second.
				w.SetOutsetSpacing((Window.ImageHeight(m_image) / 2) + (int) LABEL_OUTSET_CENTER,
					(int) LABEL_OUTSET_RIGHT, 0, 0);
				AddToFront(w);
				
				SetSize(Width(), Height() + (int)(m_pNameFont.GetFontHeight() + m_pPriceFont.GetFontHeight() + (int) ADDITIONAL_SIZE_CONSTANT));
			}
			else if (type == 7)
			{
				Window w = new LabelWithIcon("IDB_HUD_ICON_MONEY", App.CurrencyManager().getCurrencyById(m_id).GetCashGain());
				w.SetAlign(10);
				w.SetOutsetSpacing((Window.ImageHeight(m_image) / 2) + (int) LABEL_OUTSET_CENTER,
					(int) LABEL_OUTSET_RIGHT, 0, 0);
				AddToFront(w);
				
				SetSize(Width(), Height() + (int)(m_pNameFont.GetFontHeight() + m_pPriceFont.GetFontHeight() + (int) ADDITIONAL_SIZE_CONSTANT));
			}
			else if((type == 2 || type == 9) && !m_locked)
			{
				// The count per purchase comes from the ammo manager or the ammo pack manager,
				// depending on type.
				int n = 0;
				if(type == 2)
					n = App.AmmoManager().getAmmoById(m_id).getCountInPack();
				else if(type == 9)
					n = App.AmmoPackManager().getAmmoPackById(m_id).GetCountInPack();
				
				Window w = new LabelWithIcon("IDB_HUD_HANDGUN_BULLET_ICON", n);
				w.SetAlign(10);
				w.SetOutsetSpacing((Window.ImageHeight(m_image) / 2) + (int) LABEL_OUTSET_CENTER,
					(int) LABEL_OUTSET_RIGHT, 0, 0);
				AddToFront(w);
			}
			else if(type == 0 || type == 8)
			{
				// Plain weapons add a transparent spacer, plus an XP badge when the weapon grants
				// bonus XP; unit packs only switch the name font to green.
				if(type == 0)
				{
					Window wnd_transparent = new WindowTransparent();
					CDH_Weapon weapon = App.WeaponsManager().getWeaponById(m_id);
					ServiceWindows.SetSizesByContent(wnd_transparent, ServiceWindows.CONTENT_BY_BOTH);
					wnd_transparent.SetOutsetSpacing(0, (int) LABEL_OUTSET_RIGHT, 0, 0);
					AddToFront(wnd_transparent);
					
					if (weapon.getBonusXp() > 0)
					{
						CImageButton imgXp = new CImageButton();
						imgXp.AddImage("IDB_EXP_PLUS_SHOP_ICON", 0, 0);
						imgXp.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
						imgXp.SetCorner((int) XP_IMAGE_X, (int) XP_IMAGE_Y + (int) WEAPON_LABEL_OUTSET_BOTTOM);
						AddToFront(imgXp);
					}
				}
				else
				{
					m_pNameFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN);
				}
				
				setDebugBorders(true);
				
				// Weapon tiles grow by the two font heights only, with no additional constant. All
				// three desired width and height values are pinned to the result, so layout keeps
				// this exact size.
				int width	= Width();
				int height	= Height() + (int)(m_pNameFont.GetFontHeight() + m_pPriceFont.GetFontHeight());
				
				SetSize(width, height);
				SetDesiredWidth(width, width, width);
				SetDesiredHeight(height, height, height);
			}
			else if(type == 5)
			{
				// IAP tiles grow by the price font only. The amount label appears only for
				// available non-tapjoy offers.
				SetSize(Width(), Height() + (int)m_pPriceFont.GetFontHeight());

				CIAPCurrency currency = App.IAPCurrencyManager().getIAPCurrencyById(m_id);
				bool isActive = App.IAPCurrencyManager().getIAPCurrencyById(m_id).isAvailable();

				if(currency.getCurrencyType() != "tapjoy")
				{
					if(isActive)
					{
						// Credits gain takes precedence over cash gain in both helpers, so the
						// icon and the amount always agree.
						string icon = GetCurrencyIcon(currency);
						int amount = GetCurrency(currency);
						
						Window w = new LabelWithIcon(icon, amount);
						w.SetAlign(10);
						w.SetOutsetSpacing((Window.ImageHeight(m_image) / 2) + (int) LABEL_OUTSET_CENTER,
							(int) LABEL_OUTSET_RIGHT, 0, 0);
						AddToFront(w);
					}
				}
			}
			else if (type != 3)
			{
				SetSize(Width(), Height() + (int)(m_pNameFont.GetFontHeight() + m_pPriceFont.GetFontHeight() + (int) ADDITIONAL_SIZE_CONSTANT));
			}

			m_nameTextWnd = new TextWindow(m_name, m_pNameFont);
			// Placed directly under the item image. Its width is auto-sized by content, with the
			// image width passed as the last unit value.
			SScreenAdaptingConstant top = new SScreenAdaptingConstant(Window.ImageHeight(m_image), -1, -1);
			m_nameTextWnd.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
			m_nameTextWnd.SetLayoutWidth(new Window.UnitValue(Window.EUnitType.UT_AUTO_BY_CONTENT, (short) 0, 0, Window.ImageWidth(m_image)));
			m_nameTextWnd.SetCorner(0, (int) top);
			m_nameTextWnd.SetAlign(4);
			AddToFront(m_nameTextWnd);
		}
		
		public int GetId()
		{
			return m_id;
		}
		
		public int GetType()
		{
			return m_type;
		}
		
		public int GetPrice()
		{
			return m_price;
		}
		
		/// <summary>
		/// Returns the credits gain if it is non-zero, otherwise the cash gain, otherwise 0.
		/// </summary>
		protected int GetCurrency(CIAPCurrency iapCurrency)
		{
			int amount = 0;

			if (iapCurrency.getCreditsGain() != 0)
			{
				amount = iapCurrency.getCreditsGain();
			}
			else if (iapCurrency.getCashGain() != 0)
			{
				amount = iapCurrency.getCashGain();
			}
			
			return amount;
		}
		
		/// <summary>
		/// Same precedence as GetCurrency; returns null when the offer grants neither.
		/// </summary>
		protected string GetCurrencyIcon(CIAPCurrency iapCurrency)
		{
			string icon = null;
			
			if (iapCurrency.getCreditsGain() != 0)
			{
				icon = "IDB_HUD_ICON_CREDITS";
			}
			else if (iapCurrency.getCashGain() != 0)
			{
				icon = "IDB_HUD_ICON_MONEY";
			}
			
			return icon;
		}
		
		protected int GetUnlockLevel()
		{
			return m_unlockLevel;
		}
		
		public virtual bool IsLocked()
		{
			return m_locked;
		}
		
		//@Override
		public override void Update()
		{			
			// Blinking for locked items
			if (m_locked && m_type == 5)
			{
				int unBlinkTime = 1100;
				// Triangle wave: with t = uptime mod 1100, opacity is |t - 550| / 660 + 0.2, which
				// is about 1.03 at t = 0 and falls to 0.2 at t = 550.
				m_nameTextWnd.SetOpacity(MathLib.Abs((int)((long)ICStdUtil.GetUpTimeMS() % unBlinkTime) - (unBlinkTime / 2)) / ((unBlinkTime * 0.5f) * 1.2f) + 0.2f);	
			}	
			
			// Blinking for beginning player
			if (m_type == 2)
			{
				// Set blink on all
				if (App.TutorialManager().IsAmmoBlink(m_id))
				{
					// Blinking follows the tutorial manager every frame, so it switches off as
					// soon as IsAmmoBlink stops reporting this id.
					SetBlinking(true);
					return;
				}
				
				// Set blink off
				SetBlinking(false);
			}
		}
		
		public void SetBlinking(bool blink)
		{
			m_isBlinking = blink;
		}
		
		//@Override
		public override void Paint(ref ICGraphics2d g)
		{
			// Weapon and unit pack tiles draw their background, image and overlay shifted down by
			// WEAPON_LABEL_OUTSET_BOTTOM.
			int top = 0;
			
			if (m_type == 0 || m_type == 8)
			{
				top = (int)WEAPON_LABEL_OUTSET_BOTTOM;
			}
			
			// Draw background if available
			if (m_background != null)
			{
				DrawImage(ref g, m_background, 0, top);
			}
			
			// Draw image
			// Set lock properties
			int lockFramePadding = 7 * App.Scale();
			// Locked tiles use a fixed blend of 0.5. Blinking tiles use the same triangle wave as
			// Update with a 600 ms period, so t = 0 gives 300 / 360 + 0.2, about 1.03, and t = 300
			// gives 0.2.
			bool needBlend = false;
			float blendValue = 0.0f;
			if (m_locked)
			{
				needBlend = true;
				blendValue = 0.5f;
			}
			else if (m_isBlinking)
			{
				needBlend = true;
				int unBlinkTime = 600;
				blendValue = MathLib.Abs((int)((long)ICStdUtil.GetUpTimeMS() % unBlinkTime) - (unBlinkTime / 2)) / ((unBlinkTime * 0.5f) * 1.2f) + 0.2f;
			}
			
			// Draw glass
			if (needBlend)
			{
				// The black glass is filled before the blend begins, inset by 7 times App.Scale()
				// on each side, so it sits beneath the faded image.
				FillRect(ref g, lockFramePadding, top + lockFramePadding, Window.ImageWidth(m_image) - (lockFramePadding * 2), Window.ImageHeight(m_image) - (lockFramePadding * 2), new Color_A8R8G8B8(Color.A8R8G8B8_t.Black));
			}
			
			if (needBlend)
			{
				// Every BeginBlend is matched by an EndBlend on both exits below, including the
				// early IAP return.
				BeginBlend(ref g, blendValue, 1.0f, 1.0f, 1.0f, true, false);
			}
			
			DrawImage(ref g, m_image, m_imagePadding / 2, (m_imagePadding / 2) + top);
			
			// The pressed overlay is skipped for locked tiles.
			if (IsPressed() && !m_locked)
			{
				DrawImage(ref g, m_activeImage, 0, top);
			}
			
			// From here top marks the price line: image height plus twice the padding plus the
			// name window height.
			top = Window.ImageHeight(m_image) + (m_imagePadding * 2);
			top += m_nameTextWnd.Height();
			
			// Get out for IAP_ITEM
			if (m_type == 5)
			{
				// IAP tiles end here, without a price line and without base.Paint.
				if (needBlend)
				{
					EndBlend(ref g);
				}

				return;
			}
			
			// Draw price
			if (!IsItemPurchased())
			{
				// The currency icon ends at the horizontal centre and the price text starts there.
				DrawImage(ref g, m_priceImage, Width() / 2 - Window.ImageWidth(m_priceImage), top);
				DrawFontText(ref g, m_pPriceFont, (string)m_priceString, Width() / 2, top, 0);
			}
			
			// Complete blend
			if (needBlend)
			{
				EndBlend(ref g);
			}
			
			base.Paint (ref g);
		}
		
		public bool IsItemPurchased()
		{
			// IAP offers are never treated as purchased; every other type asks the item manager on
			// each call.
			if (m_type == 5)
			{
				return false;
			}
			
			return m_manager.getItemById(m_id).isAvailable();
		}

		public override void Dispose()
		{
			// Releases only the surface this button created; m_image belongs to the caller.
			base.Dispose();
			App.SurfaceManager().ReleaseSurface(m_activeImage);
		}
	}
}
