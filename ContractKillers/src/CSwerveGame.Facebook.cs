// Stands in for the social network's posting service (Facebook), which is not rebuilt here: every post fails.
using System.Windows;
using com.zenmetor.shared;

public partial class CSwerveGame
{
    /// <summary>
    /// The result arrives later, the way the service answers, after the caller has opened its wait
    /// window: a failed post (EventId_GServeFacebookMessagePostFail).
    /// </summary>
    private static void FinishFacebookPost()
    {
        Deployment.Current.Dispatcher.BeginInvoke(() => CNGS.GetInstance().GetLocalUser().CNGSHandlePostMessage(false, (int)eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK));
    }

    private void PostFacebookMessage(int level)
    {
        FinishFacebookPost();
    }

    private void PostFacebookMessageRandomFriend(CStrWChar friendFBUserId)
    {
        FinishFacebookPost();
    }

    private void PostFacebookMessageTargettedMission(bool killed)
    {
        FinishFacebookPost();
    }
}
