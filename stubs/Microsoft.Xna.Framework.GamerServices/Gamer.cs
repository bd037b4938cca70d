// Stands in for XNA's Microsoft.Xna.Framework.GamerServices gamers: no Xbox LIVE account exists here, so nobody ever signs in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum SigninStatus
    {
        None,
        UpdateNeeded,
    }

    public class GameUpdateRequiredException : Exception
    {
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public abstract class Gamer
    {
        // Always empty: SignedInGamer.SignedIn never fires.
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection(new List<SignedInGamer>());

        public string Gamertag { get; protected set; }

        public static Gamer GetFromGamertag(string gamertag)
        {
            throw GuideAsyncResult.NoLive();
        }

        public static string GetPartnerToken(string audienceUri)
        {
            throw GuideAsyncResult.NoLive();
        }

        public GamerProfile GetProfile()
        {
            throw GuideAsyncResult.NoLive();
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        // Never fires: nobody can sign in here.
        public static event EventHandler<SignedInEventArgs> SignedIn { add { } remove { } }

        SignedInGamer()
        {
        }

        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public LeaderboardWriter LeaderboardWriter
        {
            get { throw GuideAsyncResult.NoLive(); }
        }

        public IAsyncResult BeginAwardAchievement(string achievementKey, AsyncCallback callback, object state)
        {
            return GuideAsyncResult.Complete(callback, state);
        }

        public void EndAwardAchievement(IAsyncResult result)
        {
            throw GuideAsyncResult.NoLive();
        }

        public IAsyncResult BeginGetAchievements(AsyncCallback callback, object state)
        {
            return GuideAsyncResult.Complete(callback, state);
        }

        public AchievementCollection EndGetAchievements(IAsyncResult result)
        {
            throw GuideAsyncResult.NoLive();
        }
    }

    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        // The gamer of that controller, or null when nobody is signed in there.
        public SignedInGamer this[PlayerIndex index]
        {
            get { return (int)index < Count ? this[(int)index] : null; }
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }

        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }

    public sealed class GamerProfile
    {
        GamerProfile()
        {
        }

        public Stream GetGamerPicture()
        {
            throw GuideAsyncResult.NoLive();
        }
    }
}
