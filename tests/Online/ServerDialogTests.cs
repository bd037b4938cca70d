using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using com.zenmetor.shared;
using Microsoft.Xna.Framework.GamerServices;
using Tests.Jobs;
using Xunit;

namespace Tests.Online
{
    /// <summary>Dialogs that the game server's answers bring up (DisplayWindow.OnCommand).</summary>
    [Collection("Online")]
    public sealed class ServerDialogTests
    {
        readonly OnlineGame game;

        public ServerDialogTests(OnlineGame game) { this.game = game; }

        // A server holding a later version answers the game's version check with the invalid-version error: the login
        // stops on the version-change dialog, whose button opens the store page (ICCore.LaunchURL, here a browser
        // opener on the PATH that writes down the address it is given). The game then starts again on a server of its
        // own version.
        [Fact]
        public void AnOlderVersionGetsTheVersionChangeDialogWhoseButtonOpensTheStore()
        {
            string bin = Directory.CreateTempSubdirectory().FullName, opened = Path.Combine(bin, "url");
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + "\n");
            File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            game.End();
            game.Server.GameVersion = new Version(1, 3, 1);
            try
            {
                if (System.Globalization.CultureInfo.CurrentCulture.Name == "") System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                Guide.SimulateTrialMode = false;
                game.Applet = new PXNA.CGameApplet();
                game.Applet.IsFixedTimeStep = false;
                CDialogWindow dialog = Shown<CDialogWindow>(d => TitleOf(d) == Window.ResString("IDS_VERSION_CHANGE_TITLE").ToUpper(), 1500);
                Assert.Equal(Window.ResString("IDS_VERSION_CHANGE_DESC"), (string)((TextWindow)GameAtMap.Field(dialog, typeof(CDialogWindow), "m_messageTextWindow")).Text());
                GameAtMap.BackBuffer(game.Applet, "version-change");
                Tap((Window)GameAtMap.Field(dialog, typeof(CDialogWindow), "m_positiveButton"));
                Assert.True(SpinWait.SpinUntil(() => File.Exists(opened) && File.ReadAllText(opened).EndsWith("\n"), 10000), "the store page was not opened");
                Assert.Equal("http://store.example/iphone/iphone.jsp?t=bounty&src=bounty&p=iphone\n", File.ReadAllText(opened));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                game.Server.GameVersion = new Version(1, 3, 0);
                game.End();
                game.Start(null);
            }
            Assert.NotNull(game.Map);
        }

        // The server is away for a while: a message poll (made the next frame's, through the game's own poll period) and
        // the network time's resync (the game comes back from the background) wait on it until they time out, and the
        // game polls again once it is back. Its operator then queues an award for the gamer, with a text (the stand-in's
        // award route); the game's next message poll brings it: the award notifier comes up and its OK lets the game's
        // time run again, and the award waits in the news with its money, where the news feed's award dialog
        // (CNewsFeedWindow.ReceiveAward, CServerGiftDialog), on the Bar's friends window, shows the text and gives it.
        [Fact]
        public void AServerAwardShowsTheNotifierAndIsGivenFromTheNews()
        {
            uint period = CNGS.GetInstance().GetMessagePollPeriod();
            CNGS.GetInstance().SetMessagePollPeriod(1);
            try
            {
                game.Server.Stop();
                game.Applet.RunOneFrame();
                foreach (string name in new[] { "OnDeactivated", "OnActivated" })
                    typeof(PXNA.CGameApplet).GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(game.Applet, new object[] { game.Applet, EventArgs.Empty });
                for (var away = System.Diagnostics.Stopwatch.StartNew(); away.Elapsed < TimeSpan.FromSeconds(32); ) game.Applet.RunOneFrame();
                game.Server.Start();
                using (HttpClient client = new HttpClient())
                    Assert.True(client.Send(new HttpRequestMessage(HttpMethod.Put, game.Server.Url + "award/Player") { Content = new StringContent("{\"MessageText\":\"welcome back\",\"Award\":{\"CurrencyCommon\":100}}") }).IsSuccessStatusCode);
                // (CServerGiftNotifierDialog, a class the game keeps to itself)
                CDialogWindow notifier = Shown<CDialogWindow>(d => d.GetType().Name == "CServerGiftNotifierDialog", 900);
                Assert.Equal(0f, App.TimeSpeed());
                GameAtMap.BackBuffer(game.Applet, "award-notifier");
                Tap((Window)GameAtMap.Field(notifier, typeof(CDialogWindow), "m_positiveButton"));
                Assert.Equal(1f, App.TimeSpeed());
            }
            finally
            {
                CNGS.GetInstance().SetMessagePollPeriod(period);
            }
            CVector<SMessage> news = new CVector<SMessage>();
            Assert.Equal(1, App.NewsFeedManager().GetNewsByType(ENewsType.MESSAGE_TYPE_SERVER_AWARD_RECEIVED, ref news));
            Assert.Equal(100, ((SServerAwardMessage)news[0]).money);

            // The Bar's friends window opens on its news page, whose award dialog gives the award.
            int money = DRADARIA_Player.GetInstance().GetMoney();
            for (int f = 0; f < 150; f++) game.Applet.RunOneFrame();
            AchievementsTests.TapIcon<CGPSBar>(game.Applet);
            CDialogWindow award = Shown<CDialogWindow>(d => d.GetType().Name == "CServerGiftDialog", 300);
            Assert.Equal("welcome back", (string)((TextWindow)GameAtMap.Field(award, typeof(CDialogWindow), "m_messageTextWindow")).Text());
            Tap((Window)GameAtMap.Field(award, typeof(CDialogWindow), "m_positiveButton"));
            Assert.Equal(money + 100, DRADARIA_Player.GetInstance().GetMoney());
        }

        static string TitleOf(CDialogWindow d) => (string)((TextWindow)GameAtMap.Field(d, typeof(CDialogWindow), "m_titleTextWindow")).Text();

        /// <summary>The first dialog over the whole display that fits and has come in, within the frames.</summary>
        T Shown<T>(Func<T, bool> fits, int frames) where T : CDialogWindow
        {
            T shown = null;
            for (int frame = 0; frame < frames && shown == null; frame++)
            {
                game.Applet.RunOneFrame();
                shown = WindowApp.Display() == null ? null : GameAtMap.Find<T>(WindowApp.Display(), d => d.IsEasyExist() && !d.IsEasyRunning() && !d.IsOpeningOrClosing() && fits(d));
            }
            Assert.True(shown != null, typeof(T).Name + " never came: " + GameAtMap.Chain(WindowApp.Display()));
            return shown;
        }

        void Tap(Window w) => ChallengesTests.Tap(game.Applet, w);
    }
}
