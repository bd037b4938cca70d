/*
 * Shop button for a single weapon id that works out whether the weapon is locked, equipped, owned
 * or for sale, and shows a matching caption. The state comes from the weapons manager, the
 * player's level and the gameplay manager's two weapon slots. Update polls the state every frame
 * and rewrites the caption only when the state changes. Update also copies the tutorial blink
 * flag, which Paint uses to pulse the button's alpha around the base drawing.
 */
using com.zenmetor.shared;

public class CShopButtonWeapon : CShopItemButton
{
    /// <summary>
    /// Possible display states. GetCurrState tests them in the order locked, equipped, owned, for
    /// sale, and the first match wins.
    /// </summary>
    private enum EWeaponState
    {
        STATE_UNKNOWN = 0,
        STATE_FOR_SALE = 1,
        STATE_LOCKED = 2,
        STATE_EQUIPED = 3,
        STATE_OWNED = 4
    };

    private int m_id;
    private TextWindow m_captionWindow;
    private EWeaponState m_state;
    private bool m_isWeaponBlinking;

    private bool IsOwned()
    {
        // The weapon's isAvailable result is what counts as owned here.
        return App.WeaponsManager().getWeaponById(m_id).isAvailable();
    }

    private bool IsEquiped()
    {
        CDH_Weapon weap = App.WeaponsManager().getWeaponById(m_id);

        // The weapon counts as equipped when it is the same object as either of the two gameplay
        // weapon slots.
        return weap == App.DGH().GetGamePlayManager().GetWeapon01() || weap == App.DGH().GetGamePlayManager().GetWeapon02();
    }

    public override bool IsLocked()
	{
        // Locked only when the unlock level is strictly above the player's level, so reaching that
        // level unlocks the weapon.
        return (App.WeaponsManager().getWeaponById(m_id).getUnlockLvl() > DRADARIA_Player.GetInstance().GetLvl());
    }

    private void UpdateCaption(EWeaponState state)
    {
        // The for-sale state returns early, so this method sets no caption text and no font for
        // it.
        if (state == EWeaponState.STATE_FOR_SALE)
        {
            return;
        }

        // If the state matches none of the cases below (unknown), this empty value is what gets
        // written to the caption.
        XString caption = new XString();

        switch (state)
        {
            case EWeaponState.STATE_LOCKED:
                caption = (XString)CUtility.GetString("IDS_ITEM_UNLOCK_LEVEL");
                // Fills the localized template with the level from GetUnlockLevel.
                caption = XString.Format(caption, GetUnlockLevel());
                m_captionWindow.SetFont(CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_RED));
                break;

            case EWeaponState.STATE_OWNED:
                caption = (XString)CUtility.GetString("IDS_OWNED");
                m_captionWindow.SetFont(CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_GREEN));
                break;

            case EWeaponState.STATE_EQUIPED:
                caption = (XString)CUtility.GetString("IDS_EQUIPED");
                m_captionWindow.SetFont(CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_YELLOW));
                break;
        }

        m_captionWindow.SetText(caption);
    }

    /// <summary>
    /// Because locked is tested first, a weapon above the player's level shows as locked even if it
    /// is also equipped or owned.
    /// </summary>
    private EWeaponState GetCurrState()
    {
        EWeaponState state = EWeaponState.STATE_UNKNOWN;

        if (IsLocked())
        {
            state = EWeaponState.STATE_LOCKED;
        }
        else if (IsEquiped())
        {
            state = EWeaponState.STATE_EQUIPED;
        }
        else if (IsOwned())
        {
            state = EWeaponState.STATE_OWNED;
        }
        else
        {
            state = EWeaponState.STATE_FOR_SALE;
        }

        return state;
    }

    /// <summary>
    /// The base class receives the weapons manager and the weapon's type as an int, so the id must
    /// resolve through getWeaponById before this body runs.
    /// </summary>
    public CShopButtonWeapon(XString name, int unlockLevel, int price, int id,
                             ICRenderSurface imageSurface) :
        base(App.WeaponsManager(), (int)App.WeaponsManager().getWeaponById(id).getType(),
        name, unlockLevel, price, id, imageSurface, 0)
    {
        m_id = id;

        m_state = EWeaponState.STATE_UNKNOWN;

        m_isWeaponBlinking = false;

        m_captionWindow = new TextWindow();
        m_captionWindow.SetFont(CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_GREEN));
        m_captionWindow.SetAlign(34);
        m_captionWindow.SetOutsetSpacing(0, (int)new SScreenAdaptingConstant(12, 24, 24), 0, 0);

        // The caption window must be created and attached before the state is computed below,
        // because UpdateCaption writes into it.
        AddToFront(m_captionWindow);

        m_state = GetCurrState();
        UpdateCaption(m_state);
    }

    override public void Dispose()
    {
        base.Dispose();
    }


    override public void Update()
    {
        base.Update();

        // The state is recomputed every frame, but the caption and font are rewritten only on a
        // transition.
        EWeaponState currState = GetCurrState();
        if (m_state != currState)
        {
            UpdateCaption(currState);
            m_state = currState;
        }

        //tutorial
        if (App.TutorialManager().IsWeaponBlink(m_id))
        {
            m_isWeaponBlinking = true;
        }
        else
        {
            m_isWeaponBlinking = false;
        }
    }

    override public void Paint(ref ICGraphics2d g) 
    {
        if(m_isWeaponBlinking)
        {
            int period = 600;
            // This gives a triangle wave over 600 ms. With t = uptime % 600, |t - 300| runs from
            // 300 down to 0 and back up, and dividing by 420 and adding 0.4 gives alpha from about
            // 1.11 at t = 0 to 0.4 at t = 300.
            float alpha = MathLib.Abs((int)(ICStdUtil.GetUpTimeMS() % period) - period/2) / (period * 0.5f * 1.40f) + 0.40f;
            BeginBlend(ref g, alpha, 1.0f, 1.0f, 1.0f, true, false);        
        }

        // The base button is drawn inside the blend, which is closed right after it when blinking.
        base.Paint(ref g);

        if(m_isWeaponBlinking)
        {
            EndBlend(ref g);
        }
   }
};
