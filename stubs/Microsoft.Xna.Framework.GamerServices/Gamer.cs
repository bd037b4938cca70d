// Stands in for XNA's Microsoft.Xna.Framework.GamerServices gamers: one local gamer is signed in to LIVE, as the phone's
// account is. The gamertag is the Gamertag item of XboxLIVESettings.xml (in the working directory), else "Player"; the
// partner token carries it for the game's server stand-in (stubs/Server) to read back.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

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

    // Signs the local gamer in at the first update of a game in this process, as the phone's gamer services did once
    // the game ran.
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            SignedInGamer.SignIn();
        }
    }

    public abstract class Gamer
    {
        static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection(signedIn);

        public string Gamertag { get; protected set; }

        public static Gamer GetFromGamertag(string gamertag)
        {
            throw GuideAsyncResult.NoLive();
        }

        // The token is an EncryptedData element whose content is the gamertag in base 64.
        public static string GetPartnerToken(string audienceUri)
        {
            if (signedIn.Count == 0)
                throw GuideAsyncResult.NoLive();
            return "<EncryptedData>" + Convert.ToBase64String(Encoding.UTF8.GetBytes(signedIn[0].Gamertag)) + "</EncryptedData>";
        }

        public GamerProfile GetProfile()
        {
            throw GuideAsyncResult.NoLive();
        }

        internal static void Add(SignedInGamer gamer)
        {
            signedIn.Add(gamer);
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;

        // What LIVE keeps for this gamer: the awarded achievement keys.
        readonly List<string> awarded = new List<string>();

        SignedInGamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        // The local gamer signs in, once a process, and SignedIn is raised for it.
        internal static void SignIn()
        {
            if (SignedInGamers.Count > 0)
                return;
            Add(new SignedInGamer(SettingsGamertag()));
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs(SignedInGamers[0]));
        }

        static string SettingsGamertag()
        {
            if (File.Exists("XboxLIVESettings.xml"))
            {
                XElement item = XElement.Load("XboxLIVESettings.xml").Descendants("Item").FirstOrDefault(i => (string)i.Element("Key") == "Gamertag");
                if (item != null)
                    return (string)item.Element("Value");
            }
            return "Player";
        }

        public bool IsSignedInToLive
        {
            get { return true; }
        }

        public LeaderboardWriter LeaderboardWriter { get { return new LeaderboardWriter(this); } }

        public IAsyncResult BeginAwardAchievement(string achievementKey, AsyncCallback callback, object state)
        {
            if (!awarded.Contains(achievementKey))
                awarded.Add(achievementKey);
            return GuideAsyncResult.Complete(callback, state);
        }

        public void EndAwardAchievement(IAsyncResult result)
        {
        }

        public IAsyncResult BeginGetAchievements(AsyncCallback callback, object state)
        {
            return GuideAsyncResult.Complete(callback, state);
        }

        public AchievementCollection EndGetAchievements(IAsyncResult result)
        {
            return new AchievementCollection(awarded);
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
