/*
 * Holds shared lookup values for profile data: a table of collection type names and the numeric
 * codes for custom NGS message types, such as friend kills, mission invites, guild invites and
 * co-op invites with their accept, decline and completion replies. It has no behaviour of its own.
 */
using System;
using System.Xml.Serialization;

using com.zenmetor.shared;


namespace Zenmetor.Plugins.AExternal.NGS
{
	public class ProfileDataCollection
	{
		public static string[] TypeStrings = new string[]{"PUBLICDATA1", "PRIVATEDATA1", "FILEDATA1", "SAMPLEDATA2", "SAMPLEDATA3"};

		private uint FRIENDS_PIC_LOAD_MAX = 10;

		public ProfileDataCollection()
		{
		}
		
		/// <summary>
		/// The custom message codes run from 1001 to 1011 in order, one code per message kind.
		/// </summary>
		public const Int64 CNGSMESSAGETYPE_CUSTOM_FRIEND_KILL = 1001;
		public const Int64 CNGSMESSAGETYPE_CUSTOM_MISSION_INVITE = 1002;
		public const Int64 CNGSMESSAGETYPE_CUSTOM_MISSION_INVITE_ACCEPTED = 1003;
		public const Int64 CNGSMESSAGETYPE_CUSTOM_FRIEND_REVENGE = 1004;
		public const Int64 CNGSMESSAGETYPE_CUSTOM_GUILD_INVITE = 1005;
		public const Int64 CNGSMESSAGETYPE_CUSTOM_GUILD_INVITE_ACCEPTED = 1006;
		public const Int64 CNGSMESSAGETYPE_CUSTOM_GUILD_INVITE_DECLINED = 1007;
		public const Int64 CNGSMESSAGETYPE_CUSTOM_COOP_INVITE = 1008;
		public const Int64 CNGSMESSAGETYPE_CUSTOM_COOP_INVITE_ACCEPTED = 1009;
		public const Int64 CNGSMESSAGETYPE_CUSTOM_COOP_INVITE_DECLINED = 1010;
		public const Int64 CNGSMESSAGETYPE_CUSTOM_COOP_COMPLETED = 1011;
	}
}
