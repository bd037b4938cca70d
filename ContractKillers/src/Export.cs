/*
 * Plain data holders for game-service offers and shared state. CNGSSharedData keeps a game id, a
 * user id and a locked resource name and value, and derives a numeric key from three of them.
 * CDataOffer holds the fields of an offer and a vector of incentives that can be searched by
 * category. CInviteOffer adds seven per-snType friend lists: friends already invited and friends
 * queued to invite, plus a bitmask marking which previously-invited lists have been filled.
 * CFeaturedInstallOffer carries raw image bytes and a length, and CTweetOffer adds nothing to the
 * base offer.
 */
using com.zenmetor.shared;

using DorreVan;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Microsoft.Phone.Shell;

// System.Windows namespace
using System.Windows;


public class CNGSSharedData
{
    public int m_gameId;
    public int m_userId;

    public CStrWChar m_lockedResourceName;
    public CStrWChar m_lockedResourceValue;

    public CNGSSharedData()
    {
        // Both ids start at -1 and the resource strings start empty, so a key taken before they
        // are assigned is built from these defaults.
        m_gameId = -1;
        m_userId = -1;

        m_lockedResourceName = "";
        m_lockedResourceValue = "";
    }

    public void debugPrint()
    {
    }

    public uint getKey()
    {
        uint a = generateKey();
        return a;
    }


    private uint generateKey()
    {
        // The key text joins the resource name, user id and game id with underscores, then goes
        // through CStringToKey and a cast to uint; for example name "gold", user 5 and game 12
        // give "gold_5_12". The locked resource value is not part of the key.
        uint a = (uint)new CStringToKey(m_lockedResourceName.ToString() + "_" + m_userId + "_" + m_gameId);
        return a;
    }
};

public class CDataOffer
{
    public const int INVALID = -1;

    public CStrWChar deepLink;

    public CStrWChar effectiveDate;

    public int gameId;

    public CStrWChar longDescription;

    public int newOfferedGameId;

    public CStrWChar newOfferedGameName;

    public int offerItemId;

    public CStrWChar shortDescription;

    public int sourceGameId;

    public int offerType;

    public CVector<CDataIncentive> incentives;

    public CDataOffer()
    {
        // incentives is not assigned here, so it must be set before the incentive lookups or
        // debugPrint call Size on it.
        gameId = newOfferedGameId = offerItemId = sourceGameId = 0;
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Linear scan that returns the index of the first incentive whose offerCategoryId is 1, or -1
    /// if there is none. hasFriendInstallIncentive does the same for category 2.
    /// </summary>
    public int hasFriendInviteIncentive()
    {
        for (int i = 0; i < incentives.Size(); ++i)
        {
            if (incentives.Get(i).offerCategoryId == 1)
                return i;
        }
        return -1;
    }

    public int hasFriendInstallIncentive()
    {
        for (int i = 0; i < incentives.Size(); ++i)
        {
            if (incentives.Get(i).offerCategoryId == 2)
                return i;
        }
        return -1;
    }

    public void debugPrint()
    {
        for (int i = 0; i < incentives.Size(); i++)
        {
            incentives.ElementAt(i).debugPrint();
        }
    }
};

public class CInviteOffer : CDataOffer
{
    public int previouslyInvitedFriendsListPopulated;

    /// <summary>
    /// Both arrays are indexed by snType (0–6), but their elements are not created here, so every
    /// slot must be filled before any method indexes it.
    /// </summary>
    public CFriendInviteeList[] previouslyInvitedFriends = new CFriendInviteeList[7];

    public CFriendInviteeList[] potentialInvitees = new CFriendInviteeList[7];

    public CInviteOffer()
    {
        previouslyInvitedFriendsListPopulated = 0;
    }

    public bool wasPreviouslyInvited(int snType, CStrWChar snID)
    {
        CFriendInviteeList fl = previouslyInvitedFriends[snType];
        if (fl.Exists(snID))
            return true;

        return false;
    }


    public void addPreviouslyInvitedFriend(int snType, CStrWChar snID)
    {
        if (snID.GetLength() == 0)
            return;

        previouslyInvitedFriends[snType].Add(snID);
    }


    public void addPotentialInvitee(int snType, CStrWChar snID)
    {
        if (snID.GetLength() == 0)
            return;

        potentialInvitees[snType].Add(snID);
    }

    public void removePotentialInvitee(int snType, CStrWChar snID)
    {
        if ((snID.GetLength() == 0) || !(potentialInvitees[snType].Exists(snID)))
            return;

        potentialInvitees[snType].RemoveElement(snID);
    }

    public void clearPotentialInvitee()
    {
        for (uint i = 0; i < (uint)7; ++i)
            potentialInvitees[i].Clear();
    }


    public int getNumInviteesInSN(int snType)
    {
        return previouslyInvitedFriends[snType].Size();
    }

    public int getNumQueuedInviteesInSN(int snType)
    {
        return potentialInvitees[snType].Size();
    }

    public bool isPreviouslyInvitedFriendsListPopulated(int snType)
    {
        // Each snType owns one bit of the mask; snType 3, for example, tests 1 << 3 = 8.
        if ((previouslyInvitedFriendsListPopulated & (1 << snType)) > 0)
        {
            return true;
        }
        return false;
    }

    public void setPreviouslyInvitedFriendsListPopulated(int snType, bool invited)
    {
        if (invited)
        {
            previouslyInvitedFriendsListPopulated |= (1 << snType);
        }
        else
        {
            previouslyInvitedFriendsListPopulated &= ~(1 << snType);
        }
    }

    /// <summary>
    /// Dequeues one invitee by scanning the lists in index order and taking the head of the first
    /// non-empty list. If lists 0 and 1 are empty and list 2 has entries, it removes list 2's head
    /// and returns 2. When every list is empty, returnValue is set to null and INVALID (-1) is
    /// returned.
    /// </summary>
    public int getPotentialInvitee(ref CStrWChar returnValue)
    {
        for (uint i = 0; i < 7; ++i)
        {
            if (potentialInvitees[i].Size() > 0)
            {
                CLinkListNode node = potentialInvitees[i].list.GetHead();

                if (node != null)
                {
                    returnValue = (CStrWChar)node.GetData();
                    potentialInvitees[i].RemoveElement(returnValue);
                    return (int)i;
                }
            }
        }

        returnValue = null;
        return CDataOffer.INVALID;
    }


};

public class CFeaturedInstallOffer : CDataOffer
{
    public byte[] m_Image;

    public int length;

    public CFeaturedInstallOffer()
    {
        m_Image = null;
        length = 0;
    }


    /// <summary>
    /// Dispose only drops the image reference; length is left as it was, so getLength still reports
    /// the old size afterwards.
    /// </summary>
    public override void Dispose()
    {
        freeImage();
    }

    public int getLength()
    {
        return length;
    }

    public byte[] getImage()
    {
        return m_Image;
    }

    private void freeImage()
    {
        m_Image = null;
    }

};

public class CTweetOffer : CDataOffer
{
    public CTweetOffer()
    {
    }
};
