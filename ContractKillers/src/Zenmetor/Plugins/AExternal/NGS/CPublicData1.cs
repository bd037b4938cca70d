/*
 * Keeps a player's public profile values (level, contract and a list of guild friend ids) and
 * converts them to and from named attributes for the save and restore base class. The ids live in
 * m_guildFriendsIds, and m_guild_friends holds the same ids as text in the form "12;34;".
 * PrepareGuildFriendListAsString rebuilds the text from the ids before saving.
 * initGuildFriendsList parses the text back into ids after restoring or copying. addGuildFriend
 * changes the list, sends tunnel command 4u and schedules a save.
 */
using com.zenmetor.shared;

namespace Zenmetor.Plugins.AExternal.NGS
{
	public class CPublicData1 : CSaveRestoreInterface
	{
		public short m_level;
		public int m_contract;
		public CStrWChar m_guild_friends;
		public CVector<int> m_guildFriendsIds = new CVector<int>();

		public CPublicData1()
			: base((int)COLLECTION_TYPE, PUBLICDATA1_CURRENT_VERSION, BackingStoreType.BST_ATTRIBUTE)
		{
			resetData();
		}

		public override void resetData()
		{
			m_level = 0;
			m_contract = 0;
			m_guild_friends = new CStrWChar("");
			m_guildFriendsIds.RemoveAllElements();
		}

		/// <summary>
		/// The text form is rebuilt from the ids first, so the saved attribute matches the current
		/// list.
		/// </summary>
		public override void getData(CVector<CNGSAttribute> attributes)
		{
			CStrWChar wlevelName = getwTokenNameFor(LEVEL);
			CStrWChar wcontractName = getwTokenNameFor(CONTRACT);
			CStrWChar wguild_friendsName = getwTokenNameFor(GUILD_FRIENDS);

			CNGSAttribute levelAttrib = new CNGSAttribute(wlevelName, m_level, m_collectionType);
			CNGSAttribute contractAttrib = new CNGSAttribute(wcontractName, m_contract, m_collectionType);
			PrepareGuildFriendListAsString();
			CNGSAttribute guildfriendAttrib = new CNGSAttribute(wguild_friendsName, m_guild_friends, false, m_collectionType);

			attributes.Add(levelAttrib);
			attributes.Add(contractAttrib);
			attributes.Add(guildfriendAttrib);
		}

		/// <summary>
		/// Resetting first leaves missing attributes at their defaults. A missing level or contract
		/// calls dataNotFound, but a missing guild friend list does not.
		/// </summary>
		public override void setData(CHash attributes)
		{
			resetData();

			CNGSAttribute cat1 = null, cat2 = null;
			CNGSAttribute cat3 = null;
			CStrChar wlevelName = getTokenNameFor(LEVEL);
			CStrChar wcontractName = getTokenNameFor(CONTRACT);
			CStrChar wguild_friendsName = getTokenNameFor(GUILD_FRIENDS);

			if (attributes.Find<CNGSAttribute>(wlevelName.ToString(), out cat1))
			{
				m_level = cat1.getVal_int16();
			}
			else dataNotFound();

			if (attributes.Find<CNGSAttribute>(wcontractName.ToString(), out cat2))
			{
				m_contract = cat2.getVal_int32();
			}
			else dataNotFound();

			if (attributes.Find<CNGSAttribute>(wguild_friendsName.ToString(), out cat3))
			{
				m_guild_friends = cat3.getVal_string();

				if (m_guild_friends != null && m_guild_friends.GetLength() > 0)
				{
					initGuildFriendsList();
				}

			}
		}

		/// <summary>
		/// pData must be a CPublicData1, because it is cast without a check; guild friends are not
		/// compared.
		/// </summary>
		public override bool compareData(CSaveRestoreInterface pData)
		{
			bool equal = m_level == ((CPublicData1)pData).m_level &&
				m_contract == ((CPublicData1)pData).m_contract;

			return equal;
		}

		/// <summary>
		/// The ids are rebuilt from the source's text, not copied from its id list.
		/// </summary>
		public override bool copyData(CSaveRestoreInterface pSource)
		{
			m_level = ((CPublicData1)pSource).m_level;
			m_contract = ((CPublicData1)pSource).m_contract;
			m_guild_friends = ((CPublicData1)pSource).m_guild_friends;
			initGuildFriendsList();

			return true;
		}

		public override CStrWChar  asString()
		{
			return new CStrWChar("level=" + m_level +
				" contract="+ m_contract);
		}

		public override void debugPrint()
		{
			debugPrintBase();
		}

		private void init(CPublicData1 data)
		{
			m_level = data.m_level;
			m_contract = data.m_contract;
			m_guild_friends = data.m_guild_friends;
			initGuildFriendsList();
		}

		/// <summary>
		/// Scans the whole list with no early exit, so the cost grows with the number of friends.
		/// </summary>
		public bool isInGuildFriendList(int id)
		{
			bool bInGuildFriendList = false;

			for (int i = 0; i < m_guildFriendsIds.Size(); i++)
			{
				if (m_guildFriendsIds.ElementAt(i) == id) 
				{
					bInGuildFriendList = true; 
				}
			}

			return bInGuildFriendList;
		}

		public void addGuildFriend(int id)
		{
			// Ids of zero or below and duplicates are skipped, but the text rebuild, tunnel
			// command and save still run.
			if (id > 0 && !isInGuildFriendList(id)) 
			{
				m_guildFriendsIds.AddElement(id);
			}
			PrepareGuildFriendListAsString();

			WindowApp.HandleTunnelCommand(4u, null, null, null);

            App.SaveManager().SaveOnNextUpdate(CSaveManager.RootType.All, false);
		}

		public int getNumberOfGuildFriends()
		{
			return m_guildFriendsIds.Size();
		}

		private void initGuildFriendsList()
		{
			m_guildFriendsIds.RemoveAllElements();

			CStrWChar list = m_guild_friends.GetSubString(0, m_guild_friends.GetLength() - 1);

			while (list != null && list.GetLength() > 0)
			{
				// Finds the ';' searching from index 1, and the text before it becomes one id; ids
				// that parse to zero or less are dropped.
				int nFind = list.GetCharIndex(1, ';');

				if (nFind > 0)
				{
					CStrWChar id = list.GetSubString(0, nFind - 1);

					XString strID = new XString(id.ToString());

					int idInt = strID.ToInt();

					if (idInt > 0) 
					{
						m_guildFriendsIds.AddElement(idInt);
					}

					nFind++;

					// When fewer than two characters follow the ';', the loop ends; a piece with
					// no ';' is discarded the same way.
					if (nFind < (list.GetLength() - 1))
					{
						list = list.GetSubString(nFind, list.GetLength() - 1);
					}
					else
					{
						list = "";
					}

				}
				else
				{
					list = "";
				}
			}

			WindowApp.HandleTunnelCommand(4u, null, null, null);


		}

		/// <summary>
		/// Each id gets a ';' after it, so ids 12 and 34 give "12;34;", and an empty list gives an
		/// empty string.
		/// </summary>
		private void PrepareGuildFriendListAsString()
		{
			m_guild_friends = "";

			for (int i = 0; i < m_guildFriendsIds.Size(); i++)
			{
				XString entry = XString.Format("%d;", m_guildFriendsIds.ElementAt(i));

				m_guild_friends = m_guild_friends + new CStrWChar(entry.ToChar());
			}
		}

		/// <summary>
		/// These token names are the keys used by both getData and setData.
		/// </summary>
		static string LEVEL = "LEVEL";
		static string CONTRACT = "CONTRACT";
		static string GUILD_FRIENDS = "GUILD_FRIENDS";
		static ProfileDataCollectionType COLLECTION_TYPE = ProfileDataCollectionType.PDCT_PUBLICDATA1;
		static int PUBLICDATA1_CURRENT_VERSION = 1;
	}
}
