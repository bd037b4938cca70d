/// <summary>
/// Holds one mission's settings, read once from a mission XML node by the constructor and
/// afterwards read through getters. Parse reads the info, reward and boss child nodes, which are
/// asserted to exist, then the optional fakeBoss node, then every startDialog, priorDialog,
/// inMissionDialog and finalDialog element in document order. Screen name, objective texts and
/// dialog text pass through Window.ResString, while boss names, script name and dialog titles are
/// stored as written. Weapon restrictions come from optional info attributes, and defaults are kept
/// when those are absent.
/// </summary>
public class CMission {
    /// <summary>
    /// One dialog entry: imageRes is the resource id resolved from the image attribute, and
    /// condition is -1 when the element has no condition attribute.
    /// </summary>
    public class Dialog {
        public XString text = new XString();
        public int id;
        public string imageRes;
        public int condition;
        public XString title = new XString();
    }

    public CMission(XDictionary pNode) {
        // Set before Parse so that a mission without estimatedWeaponID keeps -1 as its estimated
        // weapon and 0 ammo.
        m_estimatedWeaponID = -1;
        m_estimatedWeaponAmmoCount = 0;
        Parse(pNode);
    }

    public XString GetScreenName() {
        return m_screenName;
    }

    public XString GetObjectiveTitle() {
        return m_objectiveTitle;
    }

    public XString GetObjectiveGoal() {
        return m_objectiveGoal;
    }

    public XString GetBossName() {
        return m_bossName;
    }

    public XString GetBossScreenName() {
        return m_bossScreenName;
    }

    public float GetDiffRandomizerFrom() {
        return m_diffRandomizerFrom;
    }

    public float GetDiffRandomizerTo() {
        return m_diffRandomizerTo;
    }

    public int GetEnergyReduce() {
        return m_energyReduce;
    }

    public int GetCiviliansCount() {
        return m_civiliansCount;
    }

    public int GetTimeSecAlert() {
        return m_timeSecAlert;
    }

    public int GetTimeSecRunAway() {
        return m_timeSecRunAway;
    }

    public bool IsWarTimerEnabled() {
        return m_isWarTimerEnabled;
    }

    public bool IsBossKillingFirst() {
        return m_isBossKillingFirst;
    }

    public bool IsBossKillingWin() {
        return m_isBossKillingWin;
    }

    public bool IsTranquillize() {
        return m_isTranquillize;
    }

    public bool IsBossSpawnWhenAllDead() {
        return m_isBossSpawnWhenAllDead;
    }

    public float GetMinimalWeaponRange() {
        return m_minimalWeaponRange;
    }

    public XString GetScriptName() {
        return m_scriptName;
    }

    public int GetId() {
        return m_id;
    }

    public string GetFakeBossName() {
        // Returns the fakeBoss node's name if that node exists, otherwise whatever the optional
        // fakeBossName info attribute gave.
        return (string)m_fakeBossName;
    }

    public string GetFakeBossScreenName() {
        return (string)m_fakeBossScreenName;
    }

    public int GetRewardMoney() {
        return m_rewardMoney;
    }

    public int GetRewardXP() {
        return m_rewardXP;
    }

    public int GetRewardWeaponId() {
        return m_rewardWeaponId;
    }

    public CVector<Dialog> GetPriorDialogs() {
        return m_priorDialogs;
    }

    public CVector<Dialog> GetStartDialogs() {
        return m_startDialogs;
    }

    public CVector<Dialog> GetInMissionDialogs() {
        return m_inMissionDialogs;
    }

    public CVector<Dialog> GetFinalDialogs() {
        return m_finalDialogs;
    }

    public CVector<int> GetPermitedWeapon() {
        return m_permitedWeapon;
    }

    public int GetEstimatedWeaponID() {
        return m_estimatedWeaponID;
    }

    public int GetEstimatedAmmonCount() {
        return m_estimatedWeaponAmmoCount;
    }

    private void Parse(XDictionary pNode) {
        GlobalFunctions.ASSERT(pNode != null, "Algorithm works wrong. This pointer must be non zero");

        XDictionary info = pNode.Dict("info");
        ParseInfo(info);

        XDictionary reward = pNode.Dict("reward");
        ParseReward(reward);

        XDictionary boss = pNode.Dict("boss");
        ParseBoss(boss);
        // ParseFakeBoss runs after ParseInfo, so a fakeBoss node's name overrides the fakeBossName
        // attribute read from info; a missing fakeBoss node is skipped rather than asserted.
        XDictionary fakeBoss = pNode.Dict("fakeBoss");
        ParseFakeBoss(fakeBoss);

        // Each call appends to its own list; a kind with no elements leaves its list empty.
        ParseDialogs(pNode, "startDialog", ref m_startDialogs);
        ParseDialogs(pNode, "priorDialog", ref m_priorDialogs);
        ParseDialogs(pNode, "inMissionDialog", ref m_inMissionDialogs);
        ParseDialogs(pNode, "finalDialog", ref m_finalDialogs);
    }

    private void ParseInfo(XDictionary pNode) {
        GlobalFunctions.ASSERT(pNode != null, "No info tag in Mission description");

        m_id = CXmlHelper.GetAttributeValue(pNode, "id").ToInt();
        // Screen name and objective texts are resource ids turned into display text by ResString;
        // the other attributes are read with GetAttributeValue and converted to their types.
        m_screenName = Window.ResString(CXmlHelper.GetAttributeValue(pNode, "screenName"));
        m_objectiveTitle = Window.ResString(CXmlHelper.GetAttributeValue(pNode, "objectiveTitle"));
        m_objectiveGoal = Window.ResString(CXmlHelper.GetAttributeValue(pNode, "objectiveGoal"));

        // Optional here; ParseFakeBoss may overwrite it later.
        m_fakeBossName = CXmlHelper.GetAttributeValueOptional(pNode, "fakeBossName");
        m_diffRandomizerFrom = CXmlHelper.GetAttributeValue(pNode, "diff_randomizer_from").ToFloat();
        m_diffRandomizerTo = CXmlHelper.GetAttributeValue(pNode, "diff_randomizer_to").ToFloat();
        m_energyReduce = CXmlHelper.GetAttributeValue(pNode, "energyReduce").ToInt();
        m_civiliansCount = CXmlHelper.GetAttributeValue(pNode, "civiliansCount").ToInt();
        m_timeSecAlert = CXmlHelper.GetAttributeValue(pNode, "timeSecAlert").ToInt();
        m_timeSecRunAway = CXmlHelper.GetAttributeValue(pNode, "timeSecRunAway").ToInt();
        m_isWarTimerEnabled = CXmlHelper.GetAttributeValue(pNode, "isWarTimerEnabled").ToBool();
        m_isBossKillingFirst = CXmlHelper.GetAttributeValue(pNode, "isBossKillingFirst").ToBool();
        m_isBossKillingWin = CXmlHelper.GetAttributeValue(pNode, "isBossKillingWin").ToBool();
        m_isTranquillize = CXmlHelper.GetAttributeValue(pNode, "isTranquillize").ToBool();
        m_isBossSpawnWhenAllDead = CXmlHelper.GetAttributeValue(pNode, "isBossSpawnWhenAllDead").ToBool();
        m_scriptName = CXmlHelper.GetAttributeValue(pNode, "scriptName");
		m_minimalWeaponRange = CXmlHelper.GetAttributeValue(pNode, "minimalWeaponRange").ToFloat();

		// The weapon attributes also live on the info node; both parsers return without changes
		// when their attribute is absent.
		ParsePermittedWeapon(pNode);
        ParseEstimatedWeapon(pNode);
    }

    void ParsePermittedWeapon(XDictionary pNode) {
        if (!GlobalFunctions.CHECK(pNode != null, "Invalid XDictionary pointer")) {
            return;
        }
        if (!CXmlHelper.HasAttribute(pNode, "permittedWeapon")) {
            return;
        }

        // A comma-separated id list: tokens are trimmed and empty ones skipped, so "3, 7,,12 "
        // yields 3, 7 and 12 in that order.
        XString permittedWeaponString = CXmlHelper.GetAttributeValue(pNode, "permittedWeapon");
        CVector<XString> permittedWeaponTokens = new CVector<XString>();
        permittedWeaponString.Split(ref permittedWeaponTokens, ',');
        for (int i = 0; i < permittedWeaponTokens.Size(); i++) {
            XString token = permittedWeaponTokens[i].Trim(true, true);

            if (token.IsEmpty()) {
                continue;
            }

            m_permitedWeapon.AddElement(token.ToInt());
        }
    }

    void ParseEstimatedWeapon(XDictionary pNode) {
        if (!GlobalFunctions.CHECK(pNode != null, "Invalid XDictionary pointer")) {
            return;
        }
        if (!CXmlHelper.HasAttribute(pNode, "estimatedWeaponID")) {
            return;
        }

        // The ammo count is read only alongside an estimatedWeaponID, with GetAttributeValue
        // rather than the optional form.
        m_estimatedWeaponID = CXmlHelper.GetAttributeValue(pNode, "estimatedWeaponID").ToInt();
        m_estimatedWeaponAmmoCount = CXmlHelper.GetAttributeValue(pNode, "estimatedWeaponAmmoCount").ToInt();
    }

    private void ParseReward(XDictionary pNode) {
        GlobalFunctions.ASSERT(pNode != null, "No reward tag in Mission description");

        m_rewardMoney = CXmlHelper.GetAttributeValue(pNode, "money").ToInt();
        m_rewardXP = CXmlHelper.GetAttributeValue(pNode, "xp").ToInt();
        m_rewardWeaponId = CXmlHelper.GetAttributeValue(pNode, "weaponGiftId").ToInt();
    }

    private void ParseDialogs(XDictionary pNode, XString typeName, ref CVector<Dialog> pDialogs) {
        // Dialogs are looked up by element name on the mission node itself and appended to the
        // vector passed by ref, in document order.
        int itemCount = pNode.ItemCount(typeName);
        for (int i = 0; i < itemCount; ++i) {
            XDictionary currentDialog = pNode.GetListItem(typeName, i);
            Dialog d = new Dialog();
            d.id = CXmlHelper.GetAttributeValue(currentDialog, "id").ToInt();
            XString imageName = CXmlHelper.GetAttributeValue(currentDialog, "image");
            // The image attribute names a resource that the resource manager maps to an id; the
            // assert below fires when that lookup gives null.
            d.imageRes = App.RM().getResourceID(imageName);
            // The title is optional and defaults to an empty value; unlike the text, it is not
            // passed through ResString.
            d.title = CXmlHelper.GetAttributeValueOrUseDefault(currentDialog, "title", "");
            GlobalFunctions.ASSERT(d.imageRes != null, "Can't find mission dialog image resource");
            d.text = Window.ResString(CXmlHelper.GetAttributeValue(currentDialog, "text"));
            // -1 marks a dialog without a condition; a condition that is present is parsed as an
            // int.
            if (currentDialog.IsExist("condition")) {
                d.condition = CXmlHelper.GetAttributeValue(currentDialog, "condition").ToInt();
            } else {
                d.condition = -1;
            }
            pDialogs.AddElement(d);
        }
    }

    private void ParseBoss(XDictionary pNode) {
        GlobalFunctions.ASSERT(pNode != null, "No boss tag in Mission description");

        m_bossName = CXmlHelper.GetAttributeValue(pNode, "name");
        // Boss names are stored as written in the XML, not resolved through ResString.
        m_bossScreenName = CXmlHelper.GetAttributeValue(pNode, "screenName");
    }

    private void ParseFakeBoss(XDictionary pNode) {
        if (pNode == null) {
            return;
        }

        // Applies only when a fakeBoss node exists; the screen name has no other source.
        m_fakeBossName = CXmlHelper.GetAttributeValue(pNode, "name");
        m_fakeBossScreenName = CXmlHelper.GetAttributeValue(pNode, "screenName");
    }

    private XString m_screenName = new XString();
    private XString m_objectiveTitle = new XString();
    private XString m_objectiveGoal = new XString();
    private XString m_scriptName = new XString();
    private int m_rewardMoney = 0;
    private int m_rewardXP = 0;
    private int m_rewardWeaponId = 0;
    private int m_id;
    private float m_diffRandomizerFrom;
    private float m_diffRandomizerTo;
    private int m_energyReduce;
    private int m_civiliansCount;
    private int m_timeSecAlert;
    private int m_timeSecRunAway;
    private bool m_isWarTimerEnabled;
    private bool m_isBossKillingFirst;
    private bool m_isBossKillingWin;
    private bool m_isTranquillize;
    private bool m_isBossSpawnWhenAllDead;
    private float m_minimalWeaponRange;
    private XString m_bossName = new XString();
    private XString m_bossScreenName = new XString();
    private XString m_fakeBossName = new XString();
    private XString m_fakeBossScreenName = new XString();
    private CVector<Dialog> m_startDialogs = new CVector<Dialog>();
    private CVector<Dialog> m_priorDialogs = new CVector<Dialog>();
    private CVector<Dialog> m_inMissionDialogs = new CVector<Dialog>();
    private CVector<Dialog> m_finalDialogs = new CVector<Dialog>();
    /// <summary>
    /// Permitted weapon ids in attribute order; empty when permittedWeapon is absent or holds only
    /// blank tokens.
    /// </summary>
    private CVector<int> m_permitedWeapon = new CVector<int>();
    /// <summary>
    /// Stays at -1, with ammo at 0, until an estimatedWeaponID attribute supplies values.
    /// </summary>
    private int m_estimatedWeaponID;
    private int m_estimatedWeaponAmmoCount;

    public enum EState {
        STATE_COMPLETED,
        STATE_ACTIVE,
        STATE_UNAVAILABLE
    }
}
