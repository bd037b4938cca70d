/*
 * Tracks a social mission whose friend slots come from XML config, along with which users were
 * invited and which users accepted. Every slot starts open. Accepting fills the first open slot
 * with the user, and a cached open-slot count answers HaveOpenSlots without scanning. Save and
 * Load handle invited users, accepted users and each slot's open state and user id; Load applies
 * saved slot state onto the config slots by position and then recounts. OnMissionComplete reopens
 * all slots and clears both user lists.
 */
using System;
using com.zenmetor.shared;

public class CSocialMission
{

    private int m_id;
	private int m_xpMultiplier;
	private int m_cashMultiplier;
	private int m_openSlotCount;
	private CVector<SFriendSlot> m_slots = new CVector<SFriendSlot>();
    private CVector<int> m_invitedUserIds = new CVector<int>();
    private CVector<int> m_acceptedUserIds = new CVector<int>();

    public CSocialMission(XDictionary pNode)
	{
		m_id = 0;
        m_cashMultiplier = 0;
        m_xpMultiplier = 0;
		ParseRootNode(pNode);
		// Derived after parsing; every slot is open at this point, so this equals the slot count.
		m_openSlotCount = CalculateOpenSlotsCount();
	}
	public void Dispose()
	{
		DGHelper.SAFE_DELETE_VECTOR<SFriendSlot>(ref m_slots);
	}

    public int GetId()
    {
        return m_id;
    }

    public int GetUserIdAtSlot(int slotId)
    {
        // Slot ids are positions in m_slots, and the ASSERT checks only the upper bound.
        GlobalFunctions.ASSERT(m_slots.Size() > slotId, "Wrong slot id requested");
        return m_slots.ElementAt(slotId).userId;
    }

	public int	GetSlotUnlockPrice(int slotId)
	{
        GlobalFunctions.ASSERT(m_slots.Size() > slotId, "Wrong slot id requested");
		return m_slots.ElementAt(slotId).unlock_credits;
	}

	public XString GetSlotRole(int slotId)
	{
		GlobalFunctions.ASSERT(m_slots.Size() > slotId, "Wrong slot id requested");
		return m_slots.ElementAt(slotId).name;
	}
	public void		CloseSlot(int slotId)
	{
		GlobalFunctions.ASSERT(m_slots.Size() > slotId, "Wrong slot id requested");
		m_slots.ElementAt(slotId).isOpen = false;
		// Keeps the cached count in step with the slot just closed.
		m_openSlotCount--;
	}
    public void UserAcceptMission(int userId)
    {
        int slotIndex = 0;
        // Walks the slots in order and fills the first open one; when no slot is open, the user is
        // neither placed nor added to the accepted list. Example: with slots [closed, open, open],
        // the user goes into slot 1 and the open count drops from 2 to 1.
        while (slotIndex < m_slots.Size())
        {
            SFriendSlot currentSlot = m_slots.ElementAt(slotIndex);
            if (currentSlot.isOpen == true)
            {
                // Marks the slot as taken and records the user, updating the accepted list and the
                // cached count together.
                currentSlot.isOpen = false;
                currentSlot.userId = userId;
                m_acceptedUserIds.AddElement(userId);
                m_openSlotCount--;
                break;
            }
            slotIndex++;
        }
    }

    public void UserInvitedToMission(int userId)
    {
        // Keeps invited ids unique.
        if (m_invitedUserIds.Contains(userId) == false)
        {
            m_invitedUserIds.AddElement(userId);
        }
    }

    public bool IsUserInvitedToMission(int userId)
    {
        return m_invitedUserIds.Contains(userId);
    }
	public bool		HaveOpenSlots()
	{
		return m_openSlotCount > 0;
	}
	public bool		IsSlotOpen(int slotId)
	{
		GlobalFunctions.ASSERT(m_slots.Size() > slotId, "Wrong slot id requested");
		return m_slots.ElementAt(slotId).isOpen;
	}

    public int GetSlotCount()
    {
        return m_slots.Size();
    }
	public int  GetOpenSlotCount()
	{
        return m_openSlotCount;
	}
	public void OnMissionComplete()
	{
		// Resets runtime state only; the slots defined by config remain.
		FlushSlots();
        m_invitedUserIds.RemoveAllElements();
        m_acceptedUserIds.RemoveAllElements();
	}
    public void Save(XDictionary root)
    {
        SaveAcceptedUsers(root);
        SaveInvitedUsers(root);
        SaveSlots(root);
    }

    public void Load(XDictionary root)
    {
        // Entries are appended to the current lists, and the open count is rebuilt from the loaded
        // slot states.
        LoadAcceptedUsers(root);
        LoadInvitedUsers(root);
        LoadSlots(root);
        m_openSlotCount = CalculateOpenSlotsCount();
    }
	private void ParseRootNode(XDictionary pNode)
	{
		m_id = CXmlHelper.GetAttributeValue(pNode, "id").ToInt();
		
		m_cashMultiplier = CXmlHelper.GetAttributeValue(pNode, "cash_coef").ToInt();

		m_xpMultiplier  = CXmlHelper.GetAttributeValue(pNode, "xp_coef").ToInt();
		
        // Each "slot" child becomes one slot in file order, and that order defines the slot ids
        // the other methods use.
        XDictionary pSlotsNode = pNode.Dict("slots") as XDictionary;
		GlobalFunctions.ASSERT(pSlotsNode != null, "There is no slots for mission! Is it correct?");

		int count = pSlotsNode.ItemCount("slot");
		for (int i = 0; i < count; ++i)
		{
			XDictionary pSlotNode = pSlotsNode.GetListItem("slot", i) as XDictionary;
			SFriendSlot slot = ParseSlotNode(pSlotNode);
			m_slots.AddElement(slot);
		}
	}

    private SFriendSlot ParseSlotNode(XDictionary pSlotNode)
    {
        SFriendSlot slot = new SFriendSlot();
        slot.id = CXmlHelper.GetAttributeValue(pSlotNode, "id").ToInt();
        slot.name = CXmlHelper.GetAttributeValue(pSlotNode, "name");
        slot.unlock_credits = CXmlHelper.GetAttributeValue(pSlotNode, "unlockCredits").ToInt();

        // Runtime state starts empty; only the id, name and unlock price come from config.
        slot.isOpen = true;
        slot.userId = 0;

        return slot;
    }
    private void SaveInvitedUsers(XDictionary pRoot)
    {
        XDictionary invitedUsersNode = new XDictionary();
        for (int i = 0; i < m_invitedUserIds.Size(); ++i)
        {
            XDictionary userNode = new XDictionary();
            userNode.AddInt("user_id", m_invitedUserIds.ElementAt(i));

            invitedUsersNode.AddListItem("user", userNode);
        }
        // Stored under "invited_users" as a list of "user" entries, each holding a "user_id".
        pRoot.AddDict("invited_users", invitedUsersNode);
        invitedUsersNode = null;
    }

    private void LoadInvitedUsers(XDictionary pRoot)
    {
        XDictionary pInvitedUsersNode = pRoot.Dict("invited_users");
        if (pInvitedUsersNode != null)
        {
            int itemCount = pInvitedUsersNode.ItemCount("user");

            for (int i = 0; i < itemCount; ++i)
            {
                XDictionary userNode = pInvitedUsersNode.GetListItem("user", i);
                int userId = CXmlHelper.GetAttributeValue(userNode, "user_id").ToInt();

                m_invitedUserIds.AddElement(userId);
            }
        }
    }

    private void SaveAcceptedUsers(XDictionary pRoot)
    {
        XDictionary acceptedUsersNode = new XDictionary();
        for (int i = 0; i < m_acceptedUserIds.Size(); ++i)
        {
            XDictionary userNode = new XDictionary();
            userNode.AddInt("user_id", m_acceptedUserIds.ElementAt(i));

            acceptedUsersNode.AddListItem("user", userNode);
        }
        pRoot.AddDict("accepted_users", acceptedUsersNode);
        acceptedUsersNode = null;
    }

    private void LoadAcceptedUsers(XDictionary pRoot)
    {
        XDictionary pAcceptedUsersNode = pRoot.Dict("accepted_users");
        if (pAcceptedUsersNode != null)
        {
            int itemCount = pAcceptedUsersNode.ItemCount("user");

            for (int i = 0; i < itemCount; ++i)
            {
                XDictionary userNode = pAcceptedUsersNode.GetListItem("user", i);
                int userId = CXmlHelper.GetAttributeValue(userNode, "user_id").ToInt();

                m_acceptedUserIds.AddElement(userId);
            }
        }
    }

    private void SaveSlots(XDictionary pRoot)
    {
        XDictionary slotsNode = new XDictionary();
        int slotCount = m_slots.Size();
        for (int slotIdx = 0; slotIdx < slotCount; ++slotIdx)
        {
            XDictionary slotNode = new XDictionary();
            SFriendSlot slot = m_slots.ElementAt(slotIdx);

            // Only runtime state is saved, because the name, id and price are rebuilt from config.
            slotNode.AddBool("isOpen", slot.isOpen);
            slotNode.AddInt("userId", slot.userId);
            slotsNode.AddListItem("slot", slotNode);

            slotNode = null;
        }

        pRoot.AddDict("slots", slotsNode);
    }

    private void LoadSlots(XDictionary pRoot)
    {
        XDictionary pSlotsNode = pRoot.Dict("slots");
        if (pSlotsNode != null)
        {
            int slotCount = pSlotsNode.ItemCount("slot");
            for (int slotIdx = 0; slotIdx < slotCount; ++slotIdx)
            {
                XDictionary slotNode = pSlotsNode.GetListItem("slot", slotIdx);
                // Saved entries beyond the configured slot count are ignored, and if fewer are
                // saved, the remaining slots keep their current state.
                if (slotIdx >= m_slots.Size())
                {
                    break;
                }
                m_slots[slotIdx].isOpen = CXmlHelper.GetAttributeValue(slotNode, "isOpen").ToBool();
                m_slots[slotIdx].userId = CXmlHelper.GetAttributeValue(slotNode, "userId").ToInt();
            }
        }
    }

	private void FlushSlots()
	{
        int slotCount = m_slots.Size();
        for (int slotIdx = 0; slotIdx < slotCount; ++slotIdx)
        {
            SFriendSlot slot = m_slots.ElementAt(slotIdx);

            slot.isOpen = true;
            slot.userId = 0;
        }

        // All slots are open after the flush, so the count equals the slot total.
        m_openSlotCount = m_slots.Size();
	}
	private int CalculateOpenSlotsCount()
	{
		int count = 0;
        int slotCount = m_slots.Size();
        for (int slotIdx = 0; slotIdx < slotCount; ++slotIdx)
        {
            SFriendSlot slot = m_slots.ElementAt(slotIdx);

            if (slot.isOpen == true)
            {
                ++count;
            }
        }
        return count;
	}

	/// <summary>
	/// A class rather than a struct, so a slot fetched from m_slots is changed in place rather than
	/// as a copy.
	/// </summary>
	class SFriendSlot
	{
		public XString name = new XString();
		public int unlock_credits;
		public int id;
		public bool isOpen;
        public int userId;
	};

	
}
