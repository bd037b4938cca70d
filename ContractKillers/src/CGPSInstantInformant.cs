/*
 * Models an informant on the GPS map who hands out bounties. It is parsed from a data node holding
 * the id, type, costs, cooldown, unlock level, bounty types and optional squads. UpdateState
 * derives one of five states from tutorial visibility, player level, the bought flag, whether a
 * bounty camera is assigned and how long ago the last bounty was completed. Update reruns it every
 * frame, and the bounty, buy and load methods rerun it after changing those inputs. Buy, BuyFree
 * and BuyInfoFaster spend or skip player currency and log analytics. Save and Load persist only
 * the id, completion time, bounty camera and bought flag.
 */
using System;
using System.Linq;
using com.zenmetor.shared;

public class CGPSInstantInformant : CGPSItem
{
    /// <summary>
    /// ParseInfo casts the numeric type attribute straight to this enum, so these values must match
    /// the data. TYPE_COUNT is the number of real types.
    /// </summary>
    public enum EType
    {
        TYPE_GREEN = 0,
        TYPE_BLUE = 1,
        TYPE_ORANGE = 2,
        TYPE_GATED = 3,
        TYPE_TARGETTING = 4,
        TYPE_COUNT = 5
    }

    public CGPSInstantInformant(XDictionary informantNode)
    {
        m_listener = null;
        m_lastBountyCompletedTime = 0;

        // -1 means no bounty is assigned; UpdateState treats any value of 0 or more as a bounty in
        // progress.
        m_bountyCameraId = -1;

        m_bought = false;
        m_bIsWeaponGated = false;

        ParseNode(informantNode);

        m_pTimeFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS);
        m_pNameFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);

        UpdateIcon();

        SetPressImage("IDB_GPS_ROUND_ICON_ANIM");
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public void SetListener(CGPSInstantInformantListener listener)
    {
        m_listener = listener;
    }
    /// <summary>
    /// The state is recomputed every frame because the cooldown depends on the wall clock.
    /// </summary>
    public override void Update(int deltaMs)
    {
        UpdateState();

        if (App.TutorialManager().IsPlayerInTutorial())
        { // highlighting must be here, because it shouldn't be saved
            if (App.TutorialManager().IsInstantInformantBlink(m_id))
            {
                SetBlinking(true);
            }
            else
            {
                SetBlinking(false);
            }
        }
    }

    public override void Save(XDictionary root)
    {
        XDictionary info = new XDictionary();

        info.AddInt("id", m_id);
        // The completion time is stored as an int and Load casts it back to uint, so it
        // round-trips through a signed value.
        info.AddInt("lastBountyCompletedTime", (int)m_lastBountyCompletedTime);
        info.AddInt("bountyCameraId", m_bountyCameraId);
        info.AddBool("bought", m_bought);

        root.AddListItem("instant_informant", info);
        info = null;
    }

    public override void OnClick()
    {
        // Hidden informants ignore clicks even when hit.
        if (m_listener != null && m_state != EInformantState.STATE_INVISIBLE)
        {
            m_listener.OnGPSInstantInformantSelected(this);
        }
    }

    public override void Paint(ref ICGraphics2d g, int sx = 0, int sy = 0)
    {
        if (m_state == EInformantState.STATE_INVISIBLE)
        {
            return;
        }

        App.DGH().DrawImage(GetImage(), GetX() + sx, GetY() + sy, 1.0f, 0, 0, 0.0f, 0);

        int nameWidth = App.DGH().GetTextWidth(m_name.ToChar(), m_pNameFont);
        m_pNameFont.PaintText(m_name, -1, GetX() + GetWidth() / 2 - nameWidth / 2 + sx, GetY() + GetWidth() + sy);

        // The countdown line is drawn one font height below the name, and only for non-blue
        // informants while searching. When no time is left it paints an empty string.
        if (m_state == EInformantState.STATE_SEARCHING && EType.TYPE_BLUE != m_type)
        {
            XString s = "";
            uint timeElapsed = ICStdUtil.GetTimeSeconds();
            uint timeRemained = GetCooldownTimeLeft();

            if (timeRemained > 0)
            {
                s += new XString("\n") + DGHelper.ClockStringFromSeconds((uint)timeRemained);
            }
            nameWidth = App.DGH().GetTextWidth(s.ToChar(), m_pNameFont);
            m_pNameFont.PaintText(s, -1, GetX() + GetWidth() / 2 - nameWidth / 2 + sx, GetY() + GetWidth() + sy + m_pNameFont.GetFontHeight());
        }

        base.Paint(ref g, sx, sy);
    }
    public override void Load(XDictionary root)
    {
        // Entries with other ids are skipped; if several entries match, the last one wins.
        for (int i = 0, icount = root.ItemCount("instant_informant"); i < icount; i++)
        {
            XDictionary informant = root.GetListItem("instant_informant", i);

            int id = CXmlHelper.GetAttributeValue(informant, "id").ToInt();

            if (id == m_id)
            {
                m_lastBountyCompletedTime = (uint)CXmlHelper.GetAttributeValue(informant, "lastBountyCompletedTime").ToInt();
                m_bountyCameraId = CXmlHelper.GetAttributeValue(informant, "bountyCameraId").ToInt();
                m_bought = CXmlHelper.GetAttributeValue(informant, "bought").ToBool();
            }
        }

        UpdateState();
        UpdateIcon();
    }

    public EType GetType()
    {
        return m_type;
    }

    public bool IsBought()
    {
        return m_bought;
    }

    /// <summary>
    /// Picks a random entry from the parsed bounty types. With none, it reports through CHECK and
    /// returns 0.
    /// </summary>
    public int GetRandomBountyType()
    {
        int count = m_bountyTypes.Size();
        if (!GlobalFunctions.CHECK(count > 0, "No bounty types for informant"))
        {
            return 0;
        }

        int randomIndex = (int)CRandGen.GetInstance().GetRand((uint)count);

        return m_bountyTypes.ElementAt(randomIndex);
    }

    public int GetBountyCameraId()
    {
        return m_bountyCameraId;
    }

    public float GetXpMultiplier()
    {
        return m_xpMultiplier;
    }
    public float GetMoneyMultiplier()
    {
        return m_moneyMultiplier;
    }

    public int GetUnlockLevel()
    {
        return m_unlockLvl;
    }
    public bool IsBountyAvailable()
    {
        return m_state == EInformantState.STATE_READY;
    }

    public bool IsSearching()
    {
        return m_state == EInformantState.STATE_SEARCHING;
    }

    /// <summary>
    /// Storing a camera id of 0 or more moves the informant into the bounty-given state.
    /// OnBountyCanceled clears the id without touching the cooldown.
    /// </summary>
    public void OnBountyGiven(int cameraId)
    {
        m_bountyCameraId = cameraId;
        UpdateState();
    }

    /// <summary>
    /// Stamping the current time restarts the cooldown that UpdateState measures against
    /// m_lastBountyCompletedTime.
    /// </summary>
    public void OnBountyCompleted()
    {
        uint timeSinceEpoch = ICStdUtil.GetTimeSeconds();

        m_lastBountyCompletedTime = timeSinceEpoch;
        m_bountyCameraId = -1;
        UpdateState();
    }

    public void OnBountyCanceled()
    {
        m_bountyCameraId = -1;

        UpdateState();
    }

    public XString GetComeLaterMessage()
    {
        return m_comeLaterText;
    }
    public XString GetStartMessage()
    {
        return m_startText;
    }

    public XString GetName()
    {
        return m_name;
    }
    public XString GetCameraImage()
    {
        return m_cameraImage;
    }
    public int GetId()
    {
        return m_id;
    }
    public int GetMoneyCost()
    {
        return m_moneyCost;
    }
    public int GetCreditsCost()
    {
        return m_creditsCost;
    }
    public int GetResetTimerCreditsCost()
    {
        return m_resetTimerCreditsCost;
    }
    /// <summary>
    /// Returns false with no side effects if the informant is already bought or the player cannot
    /// afford it. Otherwise both currencies are reduced and logged under a name such as
    /// 07_informant for id 7.
    /// </summary>
    public bool Buy()
    {
        if (!GlobalFunctions.CHECK(!m_bought, "Already bought this informant"))
        {
            return false;
        }

        if (!DRADARIA_Player.GetInstance().RichEnough(m_moneyCost, m_creditsCost))
        {
            return false;
        }

        DRADARIA_Player.GetInstance().ReduceMoney(m_moneyCost);
        DRADARIA_Player.GetInstance().ReduceCredits(m_creditsCost);

        XString transactionName = XString.Format("{0}_informant", m_id.ToString("00"));

        CGameAnalytics.logCurrencyChange(transactionName, -m_moneyCost, CGameAnalytics.ECurrencyType.CASH);
        CGameAnalytics.logCurrencyChange(transactionName, -m_creditsCost, CGameAnalytics.ECurrencyType.CREDITS);

        m_bought = true;
        UpdateState();
        UpdateIcon();

        CGameAnalytics.logInformantUnlocked(GetId());
        DRADARIA_Player.GetInstance().GetGameStats().AddInformantsUnlocked(1);

        return true;
    }
    /// <summary>
    /// Unlocks without checking m_bought or charging anything, but still logs and counts the
    /// unlock.
    /// </summary>
    public bool BuyFree()
    {
        m_bought = true;
        UpdateState();
        UpdateIcon();

        CGameAnalytics.logInformantUnlocked(GetId());
        DRADARIA_Player.GetInstance().GetGameStats().AddInformantsUnlocked(1);

        return true;
    }
    /// <summary>
    /// Charges the reset cost in credits and zeroes the completion time, so UpdateState sees the
    /// cooldown as elapsed and the informant turns ready if it is bought and unlocked.
    /// </summary>
    public bool BuyInfoFaster()
    {
        if (!DRADARIA_Player.GetInstance().RichEnough(0, m_resetTimerCreditsCost))
        {
            return false;
        }

        DRADARIA_Player.GetInstance().ReduceCredits(m_resetTimerCreditsCost);

        XString transactionName = new XString("informant timer");

        CGameAnalytics.logCurrencyChange(transactionName, -m_resetTimerCreditsCost, CGameAnalytics.ECurrencyType.CREDITS);

        FlushTimer();
        UpdateState();
        UpdateIcon();

        return true;
    }
    public bool IsAffordable()
    {
        return DRADARIA_Player.GetInstance().RichEnough(m_moneyCost, m_creditsCost);
    }

    /// <summary>
    /// Only a change from not blinking to blinking swaps in the tutorial image; turning blinking
    /// off just clears the flag.
    /// </summary>
    public override void SetBlinking(bool blink)
    {
        if (m_isBlinking == blink)
        {
            return;
        }
        m_isBlinking = blink;

        if (blink)
        {
            SetBlinkingImage("IDB_GPS_ROUND_ICON_ANIM_TUTORIAL");
        }
    }
    /// <summary>
    /// Checks run in order and the first match wins: hidden by the tutorial, blue at max player
    /// level, a bounty in progress (even below the unlock level), below the unlock level, not
    /// bought, cooldown over, otherwise searching. For example, with a cooldown of 3600, a bought
    /// informant whose last completion was 1000 seconds ago stays searching with 2600 seconds left.
    /// </summary>
    public override void UpdateState()
    {
        if (App.TutorialManager().IsPlayerInTutorial() && !App.TutorialManager().IsInstantInformantVisible(m_id))
        {
            m_state = EInformantState.STATE_INVISIBLE;
            m_visible = false;
            return;
        }

        if (EType.TYPE_BLUE == GetType() && DRADARIA_Player.GetInstance().IsPlayerLevelMax())
        {
            m_state = EInformantState.STATE_INVISIBLE;
            m_visible = false;
            return;
        }

        m_visible = true;

        int playerLvl = DRADARIA_Player.GetInstance().GetLvl() - m_unlockLvl;

        uint timeSinceEpoch = ICStdUtil.GetTimeSeconds();

        if (m_bountyCameraId >= 0)
        {
            m_state = EInformantState.STATE_BOUNTY_GIVEN;
        }
        else if (playerLvl < 0)
        {
            m_state = EInformantState.STATE_INVISIBLE;
            m_visible = false;
        }
        else if (playerLvl >= 0 && !IsBought())
        {
            m_state = EInformantState.STATE_LOCKED;
        }
        // after first level up we should immediately change state, 
        // and not wait for timer, because in starting level
        // we also have 0 timer after level up
        else if (playerLvl >= 0 && ((timeSinceEpoch - m_lastBountyCompletedTime) >= m_cooldownTime))
        {
            m_state = EInformantState.STATE_READY;
        }
        else
        {
            m_state = EInformantState.STATE_SEARCHING;
        }
    }

    /// <summary>
    /// Returns 0 outside the searching state. It also returns 0 when the stored time lies in the
    /// future, which keeps the unsigned subtraction from wrapping.
    /// </summary>
    public uint GetCooldownTimeLeft()
    {
        if (m_state == EInformantState.STATE_SEARCHING)
        {
            uint timeElapsed = ICStdUtil.GetTimeSeconds();

            if (timeElapsed < m_lastBountyCompletedTime)
            {
                return 0;
            }

            uint timeSinceRecharging = timeElapsed - m_lastBountyCompletedTime;

            if (timeSinceRecharging < m_cooldownTime)
            {
                return (uint)(m_cooldownTime - timeSinceRecharging);
            }
        }

        return 0;
    }

    /// <summary>
    /// A completion time of 0 makes the elapsed time equal to the whole clock value, which exceeds
    /// any ordinary cooldown.
    /// </summary>
    public void FlushTimer()
    {
        m_lastBountyCompletedTime = 0;
    }

    public bool IsWeaponGated()
    {
        return m_bIsWeaponGated;
    }

    public bool HasSpecialSquad()
    {
        return m_squads.Size() > 0;
    }

    /// <summary>
    /// Draws an index from the inclusive range 0 to count minus 1. With no squads no index passes
    /// the range check, so an empty string is returned; HasSpecialSquad tells whether a real name
    /// is available.
    /// </summary>
    public XString GetSquadName()
    {
        int squadsCount = m_squads.Size();
        int randomSquadIndex = CRandGen.GetInstance().GetRandRange(0, squadsCount - 1);

        if (!GlobalFunctions.CHECK(randomSquadIndex >= 0 && randomSquadIndex < squadsCount, "Random fetch of special squad works wrong"))
        {
            return "";
        }
        return m_squads[randomSquadIndex];
    }

    private void ParseNode(XDictionary pNode)
    {
        m_id = CXmlHelper.GetAttributeValue(pNode, "id").ToInt();
        XDictionary info = pNode.Dict("info");
        ParseInfo(info);
    }

    private void ParseInfo(XDictionary pInfoNode)
    {
        int type = CXmlHelper.GetAttributeValue(pInfoNode, "type").ToInt();
        m_type = (EType)type;
        m_imageResourceId = CXmlHelper.GetAttributeValue(pInfoNode, "image");
        m_cameraImage = CXmlHelper.GetAttributeValue(pInfoNode, "imageCamera");
        m_unlockLvl = CXmlHelper.GetAttributeValue(pInfoNode, "unlock_lvl").ToInt();
        m_cooldownTime = CXmlHelper.GetAttributeValue(pInfoNode, "cooldown_time").ToInt();
        m_resetTimerCreditsCost = CXmlHelper.GetAttributeValue(pInfoNode, "reset_timer_credits_cost").ToInt();
        String nameCode = CXmlHelper.GetAttributeValue(pInfoNode, "name");
        // Names containing IDS_ are looked up as string resources; any other name is shown exactly
        // as written.
        m_name = nameCode.Contains("IDS_") ? Window.ResString(nameCode) : nameCode;
        m_startText = Window.ResString(CXmlHelper.GetAttributeValue(pInfoNode, "start_text"));
        m_comeLaterText = Window.ResString(CXmlHelper.GetAttributeValue(pInfoNode, "come_later_text"));
        m_moneyCost = CXmlHelper.GetAttributeValue(pInfoNode, "money_cost").ToInt();
        m_creditsCost = CXmlHelper.GetAttributeValue(pInfoNode, "credits_cost").ToInt();
        m_xpMultiplier = CXmlHelper.GetAttributeValue(pInfoNode, "bounty_xp_multiplier").ToFloat();
        m_moneyMultiplier = CXmlHelper.GetAttributeValue(pInfoNode, "bounty_money_multiplier").ToFloat();
        m_bIsWeaponGated = CXmlHelper.GetAttributeValue(pInfoNode, "is_weapon_gated").ToBool();

        ParseBountuies(pInfoNode);
        ParseSquad(pInfoNode);

        int posX = CXmlHelper.GetAttributeValue(pInfoNode, "posX").ToInt();
        int posY = CXmlHelper.GetAttributeValue(pInfoNode, "posY").ToInt();
        SetPos(posX, posY);
    }

    /// <summary>
    /// Splits the comma-separated bounty_types attribute, trims each piece and skips empty ones, so
    /// "1, 2,,3" gives 1, 2 and 3. An empty result triggers the assert.
    /// </summary>
    private void ParseBountuies(XDictionary pNode)
    {
        if (!GlobalFunctions.CHECK(pNode != null, "Invalid XDictionary pointer"))
        {
            return;
        }


        XString listLine = CXmlHelper.GetAttributeValue(pNode, "bounty_types");
        CVector<XString> stringTypes = new CVector<XString>();
        listLine.Split(ref stringTypes, ',');

        for (int i = 0; i < stringTypes.Size(); ++i)
        {
            XString sType = stringTypes[i].Trim(true, true);
            if (sType.IsEmpty())
                continue;
            m_bountyTypes.AddElement(sType.ToInt());
        }

        GlobalFunctions.ASSERT(m_bountyTypes.Size() != 0, "This informant doesn't have any bounties");
    }

    private void ParseSquad(XDictionary pNode)
    {
        if (!GlobalFunctions.CHECK(pNode != null, "Invalid XDictionary pointer"))
        {
            return;
        }

        // Squads are read only when the attribute exists; otherwise the list stays empty and
        // HasSpecialSquad returns false.
        bool hasAttribute = CXmlHelper.HasAttribute(pNode, "squads");
        if (!hasAttribute)
        {
            return;
        }

        XString listLine = CXmlHelper.GetAttributeValue(pNode, "squads");
        CVector<XString> stringSquads = new CVector<XString>();

        listLine.Split(ref m_squads, ',');
    }

    private void UpdateIcon()
    {
        switch (m_state)
        {
            case EInformantState.STATE_LOCKED:
                SetImage(m_imageResourceId.ToChar());
                break;

            default:
                SetImage(m_imageResourceId.ToChar());
                break;
        }
    }

    private enum EInformantState
    {
        STATE_INVISIBLE = 0,
        STATE_LOCKED,
        STATE_READY,
        STATE_BOUNTY_GIVEN,
        STATE_SEARCHING
    }

    XString m_name = new XString();
    XString m_imageResourceId = new XString();
    XString m_comeLaterText = new XString();
    XString m_startText = new XString();
    XString m_cameraImage = new XString();

    int m_unlockLvl;
    int m_id;

    /// <summary>
    /// Wall-clock seconds from ICStdUtil.GetTimeSeconds at the last completed bounty. A value of 0
    /// makes the cooldown count as over.
    /// </summary>
    uint m_lastBountyCompletedTime;

    bool m_bought;

    EType m_type;
    CVector<int> m_bountyTypes = new CVector<int>();
    CVector<XString> m_squads = new CVector<XString>();

    CGPSInstantInformantListener m_listener;

    CFont m_pTimeFont;
    CFont m_pNameFont;

    /// <summary>
    /// Cooldown length, compared against the seconds elapsed since the last completion.
    /// </summary>
    int m_cooldownTime;

    int m_moneyCost;
    int m_creditsCost;
    int m_resetTimerCreditsCost;

    float m_xpMultiplier;
    float m_moneyMultiplier;

    bool m_bIsWeaponGated;

    int m_bountyCameraId;

    EInformantState m_state;
}
