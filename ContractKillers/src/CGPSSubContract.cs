/*
 * A map marker for a sub-contract tied to a haunt camera, paying a fraction of the camera's
 * hunting item reward. Before its activation time it draws faded, and a click opens a dialog
 * previewing the bonus with a countdown; after that time, a click adds the bonus, pops up money
 * and XP labels and flies the icon toward the camera. Each Update either moves the flying icon or,
 * once the disappear time is past, reports expiry to the camera. When that time is 0, as Collect
 * leaves it, Update instead plays the collect sound and has the camera start the next
 * sub-contract.
 */
using System;

public class CGPSSubContract : CGPSItem {
    public CGPSSubContract(CGPSHauntCamera hauntCamera) {
        m_hauntCamera = hauntCamera;
        m_disappearTime = 0;
        m_rewardFactor = 0.1f;
        m_flying = false;
        // UInt32.MaxValue marks a sub-contract built without an index; Load can replace it.
        m_index = UInt32.MaxValue;
    }

    public CGPSSubContract(CGPSHauntCamera hauntCamera, uint index) {
        m_hauntCamera = hauntCamera;
        m_disappearTime = 0;
        m_rewardFactor = 0.1f;
        m_index = index;
        m_flying = false;
        // Analytics receive the index plus one, so index 0 is logged as 1.
        CGameAnalytics.logSubContractAppear(index + 1);
    }

    public override void Dispose() {
        base.Dispose();
    }

    public void Init() {
        SetImage("IDB_GPS_ICON_SUBCONTRACT");
    }

    /// <summary>
    /// Overrides the constructor defaults. Update treats a disappear time of 0 as already
    /// collected, not as never expiring.
    /// </summary>
    public void Init(uint activateTime, uint disappearTime, float rewardFactor) {
        Init();
        m_activateTime = activateTime;
        m_disappearTime = disappearTime;
        m_rewardFactor = rewardFactor;
    }

    public CGPSHauntCamera GetHauntCamera() {
        return m_hauntCamera;
    }

    public uint GetActivateTime() {
        return m_activateTime;
    }

    public uint GetDisappearTime() {
        return m_disappearTime;
    }

    public override void Update(int deltaMs) {
        if (!m_flying) {
            // Nothing happens while the marker is pressed. Collect sets the disappear time to 0,
            // so the first non-flying Update after the flight takes the second branch; any other
            // passed deadline takes the expiry branch.
            if (!GetPressed() && m_disappearTime < App.GetTime()) {
                if (m_disappearTime != 0) {
                    CGameAnalytics.logSubContractDisappear(m_index + 1);
                    m_hauntCamera.DisappearSubContract();
                } else {
                    App.SoundManager().PlaySound("IDM_SUBCONTRACTING_COLLECT", false, false);
                    m_hauntCamera.StartNextSubContract();
                }
            }
        } else {
            // Converts to seconds to match m_flyTimeLeft and the per-second speeds set in
            // StartFly.
            float deltaSec = deltaMs * 0.001f;

            m_flyTimeLeft -= deltaSec;
            // The flight stops once less than one more frame of the same length remains, without a
            // final move onto the camera position.
            if (m_flyTimeLeft < deltaSec) {
                m_flying = false;
                return;
            }

            m_flyX += m_flySpeedX * deltaSec;
            m_flyY += m_flySpeedY * deltaSec;
            SetScaledPos((int)m_flyX, (int)m_flyY);
        }
    }

    public override void Paint(ref ICGraphics2d g, int sx = 0, int sy = 0) {
        // Keeps the on-screen position, paint offsets included, so ShowReward can place its labels
        // where the icon was last drawn.
        m_lastDrawX = GetX() + sx;
        m_lastDrawY = GetY() + sy;
        // Drawn at INACTIVE_OPACITY until the activation time is reached, fully opaque after.
        App.DGH().DrawImage(GetImage(), m_lastDrawX, m_lastDrawY, (App.GetTime() < m_activateTime) ? INACTIVE_OPACITY : 1.0f);
        base.Paint(ref g, sx, sy);
    }

    public override void OnClick() {
        if (App.GetTime() < m_activateTime) {
            ShowInactiveInfo();
        } else {
            Collect();
        }
    }

    public override void Save(XDictionary subContractElement) {
        // The index is written with AddFloat but read back in Load as an int and cast to uint.
        subContractElement.AddFloat("index", m_index);
        subContractElement.AddInt("x", GetX());
        subContractElement.AddInt("y", GetY());
        subContractElement.AddInt("activateTime", (int)m_activateTime);
        subContractElement.AddInt("disappearTime", (int)m_disappearTime);
        subContractElement.AddFloat("rewardFactor", m_rewardFactor);
    }

    public override void Load(XDictionary subContractElement) {
        // Without an x attribute nothing is read, so the constructor and Init values stay in
        // place; index is the only optional attribute among the rest.
        if (!CXmlHelper.HasAttribute(subContractElement, "x")) {
            return;
        }

        m_index = (uint)CXmlHelper.GetAttributeValueOptional(subContractElement, "index").ToInt();
        SetScaledPos(CXmlHelper.GetAttributeValue(subContractElement, "x").ToInt(), CXmlHelper.GetAttributeValue(subContractElement, "y").ToInt());
        m_activateTime = (uint)CXmlHelper.GetAttributeValue(subContractElement, "activateTime").ToInt();
        m_disappearTime = (uint)CXmlHelper.GetAttributeValue(subContractElement, "disappearTime").ToInt();
        m_rewardFactor = CXmlHelper.GetAttributeValue(subContractElement, "rewardFactor").ToFloat();
    }

    void Collect() {
        CGPSHuntingItem huntingItem = m_hauntCamera.GetGPSHuntingItem();
        DRADARIA_Player player = DRADARIA_Player.GetInstance();

        // Both bonuses round up. With a money reward of 105 and factor 0.1, ceil(10.5) gives 11,
        // and the hunting item's money becomes 116.
        int moneyReward = (int)MathLib.Ceil(huntingItem.GetRewardMoney() * m_rewardFactor);
        huntingItem.SetRewardMoney(huntingItem.GetRewardMoney() + moneyReward);

        int xpReward = (int)MathLib.Ceil(huntingItem.GetRewardXp() * m_rewardFactor);
        huntingItem.SetRewardXp(huntingItem.GetRewardXp() + xpReward);

        huntingItem.SetBonus(true);
        ShowReward(moneyReward, xpReward);
        StartFly();

        m_disappearTime = 0;

        CGameAnalytics.logSubContractCollected((uint)m_index);
    }

    void ShowReward(int money, int xp) {
        // The anchor is offset from the last drawn position by half the icon width on both axes.
        int rewardX = m_lastDrawX + GetWidth() / 2;
        int rewardY = m_lastDrawY + GetWidth() / 2;

        Window win = MakeRewardWindow("+$" + money);
        // Centres the money label vertically on the anchor; for example, anchor y 200 and label
        // height 30 give a top of 185.
        rewardY -= win.Height() / 2;
        win.SetRect(rewardX - win.Width() / 2, rewardY, win.Width(), win.Height());
        App.GameLayer().AddToFront(win);

        win = MakeRewardWindow("+" + xp + " XP");
        // rewardY is decremented inside the argument list before it is used, so the XP label sits
        // one label height above the money label, at 155 in the example above.
        win.SetRect(rewardX - win.Width() / 2, rewardY -= win.Height(), win.Width(), win.Height());
        App.GameLayer().AddToFront(win);
    }

    static Window MakeRewardWindow(XString rewardMsg) {
        CFont rewardFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        // The window is later sized to this measured text width and the font height, so the label
        // fits it.
        int rewardWidth = App.DGH().GetTextWidth(rewardMsg.ToChar(), rewardFont);
        int rewardHeight = rewardFont.GetFontHeight();

        LabelWithIcon rewardLabel = new LabelWithIcon(null, rewardMsg, false, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));

        AnimatedWindow rewardWindow = new AnimatedWindow(AnimatedWindow.EMode.MODE_START_AND_CLOSE);
        rewardWindow.AddToFront(rewardLabel);
        rewardWindow.SetStartEasy(0, 0 * App.Scale(), 0.55f, 0f, 0.7f, 0, EasyLib.EMethod.LINEAR);
        rewardWindow.SetCloseEasy(0, -70 * App.Scale(), 0.30f, 0.7f, 0, 0.05f, EasyLib.EMethod.LINEAR);
        rewardWindow.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        rewardWindow.SetSize(rewardWidth, rewardHeight);

        return rewardWindow;
    }

    void StartFly() {
        m_flyX = GetX();
        m_flySpeedX = m_hauntCamera.GetX() - m_flyX;
        m_flyY = GetY();
        m_flySpeedY = m_hauntCamera.GetY() - m_flyY;

        // The offset to the camera gives the distance, and dividing by FLY_SPEED turns it into a
        // flight time in seconds. Dividing the offset by that time makes the velocity's magnitude
        // FLY_SPEED. For example, offset (300, 400) gives distance 500, a time of about 0.98 s and
        // a velocity of (307.2, 409.6) per second.
        float flySpeed = MathLib.Sqrt((m_flySpeedX * m_flySpeedX) + (m_flySpeedY * m_flySpeedY));

        m_flyTimeLeft = flySpeed / FLY_SPEED;
        m_flySpeedX /= m_flyTimeLeft;
        m_flySpeedY /= m_flyTimeLeft;
        m_flying = true;
    }

    void ShowInactiveInfo() {
        CTextDialog dialog = new CTextDialog();
        dialog.SetTitleText("IDS_DIALOG_SUB_CONTRACT_INACTIVE_TITLE");
        dialog.SetMessageText(Window.ResString("IDS_DIALOG_SUB_CONTRACT_INACTIVE_MESSAGE"));

        CGPSHuntingItem huntingItem = m_hauntCamera.GetGPSHuntingItem();
        // Uses the same rounded-up formula as Collect, so the preview matches what a later
        // collection adds, as long as the hunting item's rewards do not change in the meantime.
        int moneyReward = (int)MathLib.Ceil(huntingItem.GetRewardMoney() * m_rewardFactor);
        int xpReward = (int)MathLib.Ceil(huntingItem.GetRewardXp() * m_rewardFactor);

        LabelWithIcon money = new LabelWithIcon("IDB_HUD_ICON_MONEY", "+" + moneyReward, false, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        money.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        money.SetAlign(Window.EAlign.ALIGN_BOTTOM | Window.EAlign.ALIGN_LEFT);
        money.SetOutsetSpacing(0, new SScreenAdaptingConstant(65, 130), new SScreenAdaptingConstant(165, 350), 0);
        dialog.AddToFront(money);

        LabelWithIcon exp = new LabelWithIcon("IDB_HUD_ICON_EXP", "+" + xpReward, false, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        exp.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        exp.SetAlign(Window.EAlign.ALIGN_BOTTOM | Window.EAlign.ALIGN_LEFT);
        exp.SetOutsetSpacing(0, 0, new SScreenAdaptingConstant(165, 350), new SScreenAdaptingConstant(65, 130));
        dialog.AddToFront(exp);

        TextWindow subContractTextWindow = new TextWindow(Window.ResString("IDS_DIALOG_SUB_CONTRACT_APPEARS"), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        subContractTextWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        subContractTextWindow.SetAlign(Window.EAlign.ALIGN_BOTTOM | Window.EAlign.ALIGN_LEFT);
        subContractTextWindow.SetOutsetSpacing(0, 0, new SScreenAdaptingConstant(150, 230), 0);
        dialog.AddToFront(subContractTextWindow);

        CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS);
        HorizImageWindow barBack = new HorizImageWindow(new ImageRes("SUR_HUD_PROGRESSBAR_LEFT"), new ImageRes("SUR_HUD_PROGRESSBAR"), new ImageRes("SUR_HUD_PROGRESSBAR_RIGHT"), false);
        barBack.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        barBack.SetAlign(Window.EAlign.ALIGN_BOTTOM | Window.EAlign.ALIGN_LEFT);
        barBack.SetOutsetSpacing(0, 0, new SScreenAdaptingConstant(130, 195), 0);
        // The bar is as wide as the text 00:00:00 in the timer font plus padding, so the countdown
        // fits inside it.
        barBack.SetDesiredWidth(App.DGH().GetTextWidth("00:00:00", font) + new SScreenAdaptingConstant(16, 32));
        dialog.AddToFront(barBack);

        // The timer is given m_activateTime, the moment after which a click collects instead of
        // opening this dialog.
        CTimerWindow timer = new CTimerWindow(m_activateTime, font);
        timer.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        timer.SetAlign(Window.EAlign.ALIGN_BOTTOM | Window.EAlign.ALIGN_LEFT);
        timer.SetOutsetSpacing(0, 0, new SScreenAdaptingConstant(130, 195), 0);
        dialog.AddToFront(timer);

        dialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);

        App.GameLayer().AddModal(dialog);
    }

    CGPSHauntCamera m_hauntCamera;
    int m_lastDrawX;
    int m_lastDrawY;
    uint m_activateTime;
    /// <summary>
    /// Game time after which an uncollected marker expires; set to 0 once collected.
    /// </summary>
    uint m_disappearTime;
    /// <summary>
    /// Seconds of flight left; m_flySpeedX and m_flySpeedY are position units per second, and
    /// FLY_SPEED sets their combined magnitude.
    /// </summary>
    float m_flyTimeLeft;
    float m_flyX;
    float m_flyY;
    float m_flySpeedX;
    float m_flySpeedY;
    float m_rewardFactor;
    uint m_index;
    bool m_flying;
    static readonly float FLY_SPEED = 512;
    static readonly float INACTIVE_OPACITY = 0.6f;
}
