/*
 * Keeps a duplicate-free set of social-network IDs in two structures that must stay in step. A
 * linked list holds the copied IDs and gives Size. A hash maps each ID's string hash to its list
 * node and serves Exists and RemoveElement. Add copies the ID and inserts it at the head, so the
 * list runs newest first.
 */
using com.zenmetor.shared;
using System;
using System.Collections.Generic;

/////////////////////////////////////////////
// May the Source be with you!             //
// LF / CRLF / Tabs = 4                    //
// 789012345678901234567890123456789012345 //
/////////////////////////////////////////////

// Friends selected for invite on Gift/Paid accounts. this happens after the service fetches its own invitees
// each game can show this type of incentivized list to invite friends as a Gift or Paid account (i.e. SGU)
public class CFriendInviteeList
{
	public CLinkList list;
	private CHash inviteeHash;
	private int INVALID = -1;

	public CFriendInviteeList()
	{
		list = new CLinkList();
		inviteeHash = new CHash();
		inviteeHash.Init(10, 10, true);
	}

	#region Interface
	public void Dispose()
	{
		Clear();
	}

	public void Add(CStrWChar snID)
	{
		if (!Exists(snID))
		{
			CStrWChar value = new CStrWChar((CStrChar)snID);
			CLinkListNode node = new CLinkListNode();
			list.InsertBefore(list.GetHead(), node, value);
			inviteeHash.Insert(CHash.Hash(((CStrChar)value).ToString()), node);
		}
	}

	public int Size()
	{
		return list.Size();
	}

	public bool Exists(CStrWChar snID)
	{
		// An empty list answers false without a hash lookup.
		if (Size() > 0)
		{
			Object tmpNode = null;
			return inviteeHash.Find(CHash.Hash(((CStrChar)snID).ToString()), ref tmpNode);
		}
		return false;
	}

	public void RemoveElement(CStrWChar snID)
	{
		Object tmpNode = null;
		bool found = inviteeHash.Find(CHash.Hash(((CStrChar)snID).ToString()), ref tmpNode);
		if (found)
		{
			list.Remove((CLinkListNode)(tmpNode));
		}
		// The hash entry is removed even when Find failed, which leaves both structures unchanged.
		inviteeHash.Remove(CHash.Hash(((CStrChar)snID).ToString()));
	}

	/// <summary>
	/// Clear empties both structures; Dispose only calls it.
	/// </summary>
	public void Clear()
	{
		inviteeHash.RemoveAll();
		list.Clear();
	}

	public void debugPrint()
	{
	}
	#endregion
}
