/*
 * Parses bounty types from the bounty XML and targeting texts from the targeting XML during
 * construction, holding them in two vectors for the manager's lifetime. ParseBounty builds one
 * SBountyGeneralInfo per bountyType node through a chain of section parsers, each filling the same
 * object. Queries find a type by its id and pick ambush types, messages and scripts. Message and
 * script picks use a caller's seed modulo the candidate count, so the same seed and config give
 * the same result. Ambush and targeting picks draw from the shared CRandGen instead.
 */
using System;
using com.zenmetor.shared;

public class CBountyManager 
{
	/// <summary>
	/// A goal, title and text triple used for haunt, common, weapon-gated and targeting messages.
	/// Targeting messages leave goal empty.
	/// </summary>
	public class SMessage 
	{
        public XString goal = new XString();
		public XString title = new XString();
		public XString text = new XString();
		public SMessage(XString _goal, XString _title, XString _text)
		{
			goal = _goal;
            title = _title;
			text = _text; 
		}
	}

    /// <summary>
    /// Messages tied to one haunt name. GetRandomMessageWithSeed uses them only for requests that
    /// are not weapon-gated.
    /// </summary>
    public class HauntInfo
    {
        public XString name = new XString();
        public CVector<SMessage> messages = new CVector<SMessage>();
    };

    public class SBountyGeneralInfo
    {
        // Common
        public int typeId;
        public bool usedForAmbush;
        public XString name = new XString();
        // Reward
        public int rewardMoney;
        public int rewardXP;
        // Punishment
        public int punishmentMoney;
        public int punishmentXP;
        // Refusal 
        public int refuseMoney;
        public int refuseXP;
        // Info
        public float diffRandomizerFrom;
        public float diffRandomizerTo;
        public int baseEnergyReduce;
        public int baseTimeSecAlert;
        public int baseTimeSecRunAway;
        public bool isBossKillingFirst;
        public bool isBossKillingWin;
        public bool isTranquillize;
        public bool isBossSpawnWhenAllDead;
        // messages
        public CVector<SMessage> commonMessages = new CVector<SMessage>();
        public CVector<SMessage> weaponGatedMessages = new CVector<SMessage>();
        // haunts
        public CVector<HauntInfo> haunts = new CVector<HauntInfo>();
        // possible scripts
        public CVector<XString> scripts = new CVector<XString>();
        /// <summary>
        /// Fraction from 0 to 1 that GetRandomScriptWithSeed turns into a percent chance of
        /// choosing no script. It stays 0 when the config has no scripts node.
        /// </summary>
        public float noScriptProb;

        public float minimalWeaponRange;

        public SBountyGeneralInfo() { }
    };

	internal static string BOUNTY_FILENAME = "res/common/configs/bounty.xml";
	internal static string TARGETTING_FILENAME = "res/common/configs/target_missions.xml";

    CVector<SBountyGeneralInfo> m_bountyInfo = new CVector<SBountyGeneralInfo>();
    CVector<SMessage> m_targettingMessages = new CVector<SMessage>();

    public CBountyManager()
    {
        ParseBountyConfig();
        ParseTargettingConfig();
    }

    // Memory release
    public void Dispose()
    {
        DGHelper.SAFE_DELETE_VECTOR(ref m_targettingMessages);
    }

    /// <summary>
    /// Linear search by typeId. On a miss it asserts and falls back to the first parsed type, so
    /// there must be at least one bounty type.
    /// </summary>
    public SBountyGeneralInfo GetInfo(int type)
    {
		for (int i = 0; i < m_bountyInfo.Size(); ++i)
		{
			if (m_bountyInfo[i].typeId == type)
				return m_bountyInfo[i];
		}

        GlobalFunctions.ASSERT(false, "Wrong bounty type");
        return m_bountyInfo[0];
    }

    public int GetRandomAmbushTypeId()
    {
        // Gathers every type flagged usedForAmbush in config order before the random index is
        // drawn.
        CVector<SBountyGeneralInfo> ambushTypes = new CVector<SBountyGeneralInfo>();
        for (int i = 0; i < m_bountyInfo.Size(); ++i)
        {
            if (m_bountyInfo[i].usedForAmbush) ambushTypes.AddElement(m_bountyInfo[i]);
        }
        int count = ambushTypes.Size();
        // With no ambush types it returns 0 rather than indexing an empty vector.
        if (!GlobalFunctions.CHECK(count > 0, "No ambushes in bounty.xml")) return 0;
        int ambushTypeIdx = (int)CRandGen.GetInstance().GetRand(count);
        return ambushTypes[ambushTypeIdx].typeId;
    }

    public SMessage GetRandomMessageWithSeed(int type, XString HauntName, uint seed, bool isWeaponGated)
    {
        SBountyGeneralInfo info = GetInfo(type);
        int hNum = info.haunts.Size();
        CVector<SMessage> messages = new CVector<SMessage>();
        // Non-gated requests first collect the messages of every haunt whose name equals
        // HauntName. Several matching haunts add all their messages, and the common messages
        // follow.
        if (!isWeaponGated)
        {
            // fill "messages"
            for (int i = 0; i < hNum; ++i)
            {
                if (HauntName == info.haunts[i].name)
                {
                    HauntInfo hauntInfo = info.haunts[i];
                    int mNum = hauntInfo.messages.Size();
                    for (int j = 0; j < mNum; ++j)
                        messages.AddElement(hauntInfo.messages[j]);
                }
            }
        }
        // Weapon-gated requests ignore HauntName and use only the weapon-gated list.
        if (isWeaponGated)
        {
            //fill "messages" with weapongated messages
            for (int i = 0; i < info.weaponGatedMessages.Size(); ++i)
            {
                messages.AddElement(info.weaponGatedMessages[i]);
            }
        }
        else
        {
            // fill "messages" with common messages
            for (int i = 0; i < info.commonMessages.Size(); ++i)
                messages.AddElement(info.commonMessages[i]);
        }
        // using seed for random
        int msgsNum = messages.Size();
        // An empty candidate list yields a placeholder message whose fields are all "error".
        if (!GlobalFunctions.CHECK(msgsNum > 0, "No messages to choice"))
            return new SMessage("error","error","error");
        // Deterministic pick: with seed 7 and 3 candidates, 7 % 3 = 1 selects the second message.
        int msgIdx = (int)(seed % msgsNum);
        return (messages[msgIdx]);
    }

    /// <summary>
    /// Static helper that works on a supplied info. It first rolls for "no script", then filters
    /// the scripts by location, camera and level, and picks one by seed. An empty XString means no
    /// script.
    /// </summary>
    public static XString GetRandomScriptWithSeed(SBountyGeneralInfo info, int type, XString locationName, int cameraID, int level, uint seed)
    {
        int sNum = info.scripts.Size();
        CVector<XString> scripts = new CVector<XString>();

        // The fraction is truncated to a whole percent: 0.25 gives 25, so a roll from GetRand(100)
        // below 25 returns no script. This roll uses the global generator, not the seed.
        int probability = (int)(info.noScriptProb * 100);
        if (CRandGen.GetInstance().GetRand(100) < probability)
        {
            return new XString("");
        }

        for (int i = 0; i < sNum; ++i)
        {
            CScriptType scrType = App.ScriptManager().GetType(info.scripts[i]);
            // The level must lie within the script type's inclusive min and max range, and both
            // location and camera id must match exactly.
            if (scrType.GetLocation() == locationName && 
                scrType.GetCameraId() == cameraID &&
                scrType.GetMinLevel() <= level && 
                scrType.GetMaxLevel() >= level)
            {
                scripts.AddElement(info.scripts[i]);
            }
        }
        int msgsNum = scripts.Size();
        if (msgsNum == 0)
        {
            return new XString("");
        }
        // using seed for random
        int scrIdx = (int)(seed % msgsNum); 
        return (scripts.ElementAt(scrIdx));
    }

    public SMessage GetRandomTargettingMessage()
    {
        // Index is drawn from 0 to size-1 through GetRandRange.
        int messageIdx = CRandGen.GetInstance().GetRandRange(0, m_targettingMessages.Size() - 1);
        return m_targettingMessages.ElementAt(messageIdx);
    }

    // Private functions ////////////////////////////////////////////////////////
    private void ParseTargettingConfig()
    {
        // Each "text" child of the mission_texts root becomes a message with an empty goal. Title
        // and text come from its title and message attributes.
        XDictionary dictY = DataLoader.Instance.LoadDictFromTextFile(TARGETTING_FILENAME, "mission_texts");
        GlobalFunctions.ASSERT(dictY != null, "Can't load targetting's data file");

        int count = dictY.ItemCount("text");
        for (int i = 0; i < count; ++i)
        {
            XDictionary dict = dictY.GetListItem("text", i);
            GlobalFunctions.ASSERT(dict != null, "No one text node was found in xml-file");

            if (!GlobalFunctions.CHECK(dict != null, "Can't find 'text' node in Xml-file")) return;
            XString title = CXmlHelper.GetAttributeValue(dict,"title");
            XString text = CXmlHelper.GetAttributeValue(dict,"message");
            SMessage msg = new SMessage("", title, text);
            m_targettingMessages.AddElement(msg);
        }
    }

    private void ParseBountyConfig()
    {
        // Each bountyType child is parsed in document order, so m_bountyInfo keeps the config
        // order and GetInfo returns the first entry with a matching id.
        XDictionary dictY = DataLoader.Instance.LoadDictFromTextFile(BOUNTY_FILENAME, "bountyTypeList");
        GlobalFunctions.ASSERT(dictY != null, "Can't load Bounty's data file");

        int count = dictY.ItemCount("bountyType");
        for (int i = 0; i < count; ++i)
            ParseBounty(dictY.GetListItem("bountyType", i));
    }

    private void ParseReward(XDictionary pNode, ref SBountyGeneralInfo bounty)
    {
        // The reward section is required: a missing baseReward node triggers this assertion.
        GlobalFunctions.ASSERT(pNode != null, "No reward tag in Bounty description");
        bounty.rewardMoney = CXmlHelper.GetAttributeValue(pNode, "money").ToInt();
        bounty.rewardXP = CXmlHelper.GetAttributeValue(pNode, "xp").ToInt();
    }

    private void ParseBounty(XDictionary pNode)
    {
        // Sections are read in a fixed order: info, baseReward, punishment, refuse and scripts
        // come from named child nodes. Haunt, message and weaponGatedMessage children are read
        // directly from the bountyType node. The finished object is appended only after all
        // sections are read.
        SBountyGeneralInfo bounty = new SBountyGeneralInfo();
        bounty.typeId = CXmlHelper.GetAttributeValue(pNode, "typeId").ToInt();
        bounty.usedForAmbush = CXmlHelper.GetAttributeValue(pNode, "usedForAmbush").ToBool();

        XDictionary nodeInfo = pNode.Dict("info");
        ParseInfo(nodeInfo, ref bounty);
        XDictionary nodeReward = pNode.Dict("baseReward");
        ParseReward(nodeReward, ref bounty);
        XDictionary nodePunishment = pNode.Dict("punishment");
        ParsePunishment(nodePunishment, ref bounty);
        XDictionary nodeRefuse = pNode.Dict("refuse");        
        ParseRefuse(nodeRefuse, ref bounty);
        XDictionary nodeScripts = pNode.Dict("scripts");
        ParsePossibleScripts(nodeScripts, ref bounty);
        ParseHaunts(pNode, ref bounty);
        ParseCommonMessages(pNode, ref bounty);
        ParseWeaponGatedMessages(pNode, ref bounty);

        m_bountyInfo.AddElement(bounty);
    }

    private void ParseInfo(XDictionary pNode, ref SBountyGeneralInfo bounty)
    {
        GlobalFunctions.ASSERT(pNode != null, "No info tag in Bounty description");

        bounty.diffRandomizerFrom = CXmlHelper.GetAttributeValue(pNode, "diff_randomizer_from").ToFloat();
        bounty.diffRandomizerTo = CXmlHelper.GetAttributeValue(pNode, "diff_randomizer_to").ToFloat();
        // The name attribute is a resource key resolved to display text through Window.ResString.
        bounty.name = (XString)Window.ResString(CXmlHelper.GetAttributeValue(pNode, "name"));
        bounty.baseEnergyReduce = CXmlHelper.GetAttributeValue(pNode, "baseEnergyReduce").ToInt();
        bounty.baseTimeSecAlert = CXmlHelper.GetAttributeValue(pNode, "baseTimeSecAlert").ToInt();
        bounty.baseTimeSecRunAway = CXmlHelper.GetAttributeValue(pNode, "baseTimeSecRunAway").ToInt();
        bounty.isBossKillingFirst = CXmlHelper.GetAttributeValue(pNode, "isBossKillingFirst").ToBool();
        bounty.isBossKillingWin = CXmlHelper.GetAttributeValue(pNode, "isBossKillingWin").ToBool();
        bounty.isTranquillize = CXmlHelper.GetAttributeValue(pNode, "isTranquillize").ToBool();
        bounty.isBossSpawnWhenAllDead = CXmlHelper.GetAttributeValue(pNode, "isBossSpawnWhenAllDead").ToBool();
        bounty.minimalWeaponRange = CXmlHelper.GetAttributeValue(pNode, "minimalWeaponRange").ToFloat();
    }

    private void ParsePunishment(XDictionary pNode, ref SBountyGeneralInfo bounty)
    {
        GlobalFunctions.ASSERT(pNode != null, "No punishment tag in Bounty description");
        
        bounty.punishmentMoney = CXmlHelper.GetAttributeValue(pNode, "money").ToInt();
        bounty.punishmentXP = CXmlHelper.GetAttributeValue(pNode, "xp").ToInt();
    }

    private void ParseRefuse(XDictionary pNode, ref SBountyGeneralInfo bounty)
    {
        // The refuse section is optional, and without it refusing costs no money and no XP.
        if (pNode == null) {
            bounty.refuseMoney = 0;
            bounty.refuseXP = 0;
            return;
        } 
        bounty.refuseMoney = CXmlHelper.GetAttributeValue(pNode, "money").ToInt();
        bounty.refuseXP = CXmlHelper.GetAttributeValue(pNode, "xp").ToInt();	        
    }

    private void ParseHaunts(XDictionary pNode, ref SBountyGeneralInfo bounty)
    {
        // Parse hauntings
        int haunt_count = pNode.ItemCount("haunt");
        for (int i = 0; i < haunt_count; ++i)
        {
            XDictionary pNodeHaunt = pNode.GetListItem("haunt", i);

            HauntInfo info = new HauntInfo();
            // Haunt names are kept raw because GetRandomMessageWithSeed compares them with the
            // caller's haunt name.
            info.name = CXmlHelper.GetAttributeValue(pNodeHaunt, "name");

            // Parse haunting messages
            int message_count = pNodeHaunt.ItemCount("message");
            for (int j = 0; j < message_count; ++j)
            {
                XDictionary pNodeMessage = pNodeHaunt.GetListItem("message", j);

                // Haunt message text and title are stored as written in the XML, without the
                // ResString lookup that ParseMessagesImpl applies.
                XString message = CXmlHelper.GetAttributeValue(pNodeMessage, "text");
                XString title = CXmlHelper.GetAttributeValue(pNodeMessage, "title");
                XString goal = CXmlHelper.GetAttributeValue(pNodeMessage, "goal");
                info.messages.AddElement(new SMessage(goal, title, message));
            }
            bounty.haunts.AddElement(info);
        }
    }

    private void ParseCommonMessages(XDictionary pNode, ref SBountyGeneralInfo bounty)
    {
        ParseMessagesImpl(pNode, "message", ref bounty.commonMessages);
    }

    private void ParseWeaponGatedMessages(XDictionary pNode, ref SBountyGeneralInfo bounty)
    {
        ParseMessagesImpl(pNode, "weaponGatedMessage", ref bounty.weaponGatedMessages);
    }

    /// <summary>
    /// Shared parser for bountyType-level message lists. pPrefix is the child tag name, for example
    /// "message" or "weaponGatedMessage". Matching children are appended to the given vector.
    /// </summary>
    private void ParseMessagesImpl(XDictionary pNode, string pPrefix, ref CVector<SMessage> stringVector)
    {
        if (!GlobalFunctions.CHECK(pNode != null, "Invalid XDictionary pointer"))
            return;

        if (!GlobalFunctions.CHECK(pPrefix != null, "Invlaid prefix"))
            return;
        
        // Parse common messages
        int message_count = pNode.ItemCount(pPrefix);
        for (int i = 0; i < message_count; ++i)
        {
            XDictionary pNodeMessage = pNode.GetListItem(pPrefix, i);

            // Text and title are resolved through ResString, while goal is kept as the raw
            // attribute.
            XString message = (XString)Window.ResString(CXmlHelper.GetAttributeValue(pNodeMessage, "text"));
            XString title = (XString)Window.ResString(CXmlHelper.GetAttributeValue(pNodeMessage, "title"));
            XString goal = CXmlHelper.GetAttributeValue(pNodeMessage, "goal");
            stringVector.AddElement(new SMessage(goal, title, message));
        }
    }

    private void ParsePossibleScripts(XDictionary pNode, ref SBountyGeneralInfo bounty)
    {
        // A missing scripts node leaves noScriptProb at 0 and the script list empty, so
        // GetRandomScriptWithSeed always returns an empty XString for that type.
        if (pNode == null) {
            return;
        }
        // Read with the optional accessor, so a scripts node may leave this attribute out.
        bounty.noScriptProb = CXmlHelper.GetAttributeValueOptional(pNode, "noScriptProb").ToFloat();
        int scripts_count = pNode.ItemCount("script");
        for (int i = 0; i < scripts_count; ++i)
        {
            XDictionary pNodeScript = pNode.GetListItem("script", i);

            XString scriptName = CXmlHelper.GetAttributeValue(pNodeScript, "name");
            bounty.scripts.AddElement(scriptName);
        }
    }
}
