using com.zenmetor.shared;


/// <summary>
/// Every remote user this factory creates is a DRADARIAFriend, and HandleFriendDeepPopulated depends on
/// that when it casts.
/// </summary>
public class CBountyGameFactory : CNGSFactory
{
    // Methods
    public override CNGSRemoteUser createRemoteUser(CNGSUserCredentials remoteCredentials)
    {
        return new DRADARIAFriend(remoteCredentials);
    }
}
