/*
 * Pairs a friend's name with a socialID, both held as CStrWChar strings.
 */
using com.zenmetor.shared;

public struct FriendInfo
{
	public CStrWChar name;

	public CStrWChar socialID;
}
