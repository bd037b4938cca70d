/*
 * Walks a visit to the safehouse from the map and fails at the first step that does not happen.
 * The home icon opens the safehouse, its menu bar opens the career screen (whose rows are checked
 * against the stats list), the avatar button changes the avatar when another can be picked, and
 * the slot 1 screen swaps the weapon. TakeIntroduction first clears the map's one-time dialogs.
 * Back taps a screen's back button once it has settled and leaves the caller to wait for the
 * screen below. Slot 1's weapon is put back afterwards.
 */
using com.zenmetor.shared;
using Xunit;

namespace Tests.Jobs
{
    [Collection("Game")]
    public sealed class SafehouseTests
    {
        private readonly GameAtMap game;

        public SafehouseTests(GameAtMap game) { this.game = game; }

        [Fact]
        public void SafehouseOpensCareerAndChangesAvatar()
        {
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 600));
            TakeIntroduction();
            DRADARIA_GPSMap map = GameAtMap.TopMap();

            // The home icon, tapped where the map draws it.
            CVector<CGPSItem> items = (CVector<CGPSItem>)GameAtMap.Field(map, typeof(DRADARIA_GPSMap), "m_items");
            CGPSNetwork home = null;
            // If the map holds several networks, the last one in m_items is used.
            for (int i = 0; i < items.Size(); i++) if (items.ElementAt(i) is CGPSNetwork n) home = n;
            Assert.NotNull(home);
            // Takes the icon's centre in map coordinates, then converts it to the screen. With
            // map.GetX() = 0, home.GetX() = 100 and GetWidth() = 40, the x passed on is
            // LocalToGlobalX(120); y is found the same way.
            game.TapAt(map.LocalToGlobalX(map.GetX() + home.GetX() + home.GetWidth() / 2), map.LocalToGlobalY(map.GetY() + home.GetY() + home.GetHeight() / 2));
            DRADARIA_NetworkWindow safehouse = null;
            Assert.True(game.RunUntil(() => (safehouse = GameAtMap.Top<DRADARIA_NetworkWindow>()) != null, 300), GameAtMap.Chain(App.GameLayer()));
            game.BackBuffer("safehouse");

            // Career, from the menu bar.
            DRADARIA_MenuButton career = GameAtMap.Find<DRADARIA_MenuButton>(safehouse, b => GameAtMap.Command(b) == (uint)DRADARIA_MainMenuBar.EMainMenuBarEvent.MMB_EVENT_PRESSED_PROFILE);
            Assert.NotNull(career);
            game.Tap(career);
            CCareerWindow careerWindow = null;
            Assert.True(game.RunUntil(() => (careerWindow = GameAtMap.Top<CCareerWindow>()) != null, 300), GameAtMap.Chain(App.GameLayer()));
            // Waits until no StatItem in the career window reports IsEasyRunning before the
            // screenshot and the row checks.
            Assert.True(game.RunUntil(() => GameAtMap.Find<StatItem>(careerWindow, s => s.IsEasyRunning()) == null, 300));
            game.BackBuffer("career");
            // Each statistic's row shows its name and its value, inside the row on the screen.
            var stats = (CVector<CCareerWindow.StatItemInfo>)GameAtMap.Field(careerWindow, typeof(CCareerWindow), "m_stats");
            for (int i = 0; i < stats.Size(); i++)
            {
                // The row for stat i is the StatItem whose m_num field equals i.
                StatItem item = GameAtMap.Find<StatItem>(careerWindow, s => (int)GameAtMap.Field(s, typeof(StatItem), "m_num") == i);
                // Each row has two texts: the name resource in upper case, and the value with " %"
                // added when showBar is set. So a val of 75 with a bar must read "75 %".
                foreach (string text in new[] { Window.ResString(stats[i].textResId).ToUpper(), stats[i].val + (stats[i].showBar ? " %" : "") })
                {
                    TextWindow t = GameAtMap.Find<TextWindow>(item, w => (string)w.Text() == text);
                    // The row must lie within x 0..800 on screen, with the text window inside the
                    // row; the text is the failure message.
                    Assert.True(item.LocalToGlobalX(0) >= 0 && item.LocalToGlobalX(item.Width()) <= 800 && GameAtMap.Within(t, item), text);
                }
            }
            Back(careerWindow);
            // Back only taps, so this waits until the safehouse is the top window again.
            Assert.True(game.RunUntil(() => GameAtMap.Top<DRADARIA_NetworkWindow>() == safehouse, 300), GameAtMap.Chain(App.GameLayer()));

            // The avatar: pick any other unlocked one.
            game.Tap((Window)GameAtMap.Field(safehouse, typeof(DRADARIA_NetworkWindow), "m_avatarButton"));
            CChangeAvatarWindow avatars = null;
            Assert.True(game.RunUntil(() => (avatars = GameAtMap.Top<CChangeAvatarWindow>()) != null, 300), GameAtMap.Chain(App.GameLayer()));
            game.BackBuffer("avatars");
            // Kept to compare by reference: the avatar has changed once GetAvatar returns a
            // different object.
            CAvatar before = DRADARIA_Player.GetInstance().GetAvatar();
            CImageButton other = GameAtMap.Find<CImageButton>(avatars, b => GameAtMap.Command(b) == GlobalEventIds.EventId_EventIdAvatarButton && b.FrontChild().Flag(Window.FLAG_VISIBLE));
            // When no button matches, the avatar step is skipped and the test goes on.
            if (other != null)
            {
                game.Tap(other);
                Assert.True(game.RunUntil(() => DRADARIA_Player.GetInstance().GetAvatar() != before, 30));
            }
            Back(avatars);
            Assert.True(game.RunUntil(() => GameAtMap.Top<DRADARIA_NetworkWindow>() == safehouse, 300), GameAtMap.Chain(App.GameLayer()));

            // Slot 1's screen: another owned weapon (the rocket launcher the introduction gave) tapped, then back: it is in
            // slot 1 (put back after, for the hunts).
            GamePlayManager weapons = App.DGH().GetGamePlayManager();
            // Saved so that slot 1 can be set back at the end of this block.
            int first = weapons.GetWeapon01().getId();
            game.Tap((Window)GameAtMap.Field(safehouse, typeof(DRADARIA_NetworkWindow), "m_pWeaponSlot1"));
            CMainItemScreen slot = null;
            Assert.True(game.RunUntil(() => (slot = GameAtMap.Top<CMainItemScreen>()) != null, 300), GameAtMap.Chain(App.GameLayer()));
            // Any weapon button other than the current weapon's, as long as its weapon is
            // available.
            DRADARIA_WeaponButton pick = GameAtMap.Find<DRADARIA_WeaponButton>(slot, b => b.getWindowID() != first && App.WeaponsManager().getWeaponById(b.getWindowID()).isAvailable());
            game.Tap(pick);
            Back(slot);
            Assert.True(game.RunUntil(() => GameAtMap.Top<DRADARIA_NetworkWindow>() == safehouse, 300), GameAtMap.Chain(App.GameLayer()));
            // This is checked only after the slot screen has been left and the safehouse is back
            // on top.
            Assert.Equal(pick.getWindowID(), weapons.GetWeapon01().getId());
            weapons.SetWeapon01(first);

            Back(safehouse);
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 300), GameAtMap.Chain(App.GameLayer()));
        }

        /// <summary>The map's one-time news (what's new, the weapon introduction) as a person takes them: OK, and out of
        /// the shop the introduction opens (as Tests.Jobs.ShopTests does); returns once the map stays in front.</summary>
        private void TakeIntroduction()
        {
            // Takes at most five dialogs. The method returns early as soon as a 400 wait ends with
            // no settled dialog showing a visible OK button.
            for (int round = 0; round < 5; round++)
            {
                CDialogWindow dialog = null;
                Window ok = null;
                if (!game.RunUntil(() => (dialog = GameAtMap.Find<CDialogWindow>(App.GameLayer(), w => !w.IsEasyRunning() && !w.IsOpening())) != null
                    && (ok = (Window)GameAtMap.Field(dialog, typeof(CDialogWindow), "m_positiveButton")).Flag(Window.FLAG_VISIBLE), 400)) return;
                game.Tap(ok);
                // Other dialogs close with OK alone. The item introduction also opens the shop
                // with an item info window, which is closed below.
                if (!(dialog is CIntroduceItemWindow)) continue;
                CShopItemInfoWindow info = null;
                Assert.True(game.RunUntil(() => (info = GameAtMap.Find<CShopItemInfoWindow>(App.GameLayer(), w => true)) != null, 300));
                CRegularShop shop = GameAtMap.Find<CRegularShop>(App.GameLayer(), w => true);
                // Both windows must finish opening before the info window's back button is tapped.
                Assert.True(game.RunUntil(() => !info.IsOpening() && !info.IsEasyRunning() && !shop.IsOpening(), 300));
                game.Tap(GameAtMap.Find<CImageButton>(info, b => GameAtMap.Command(b) == EventIDs.EVENT_BACK));
                // The info window is gone from the shop before the shop itself is left.
                Assert.True(game.RunUntil(() => GameAtMap.Find<CShopItemInfoWindow>(shop, w => true) == null, 300));
                Back(shop);
                Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 300), GameAtMap.Chain(App.GameLayer()));
            }
        }

        /// <summary>
        /// Waits until the screen's IsEasyRunning ends, then taps the m_pBackButton field declared
        /// on CBaseScreen. It does not wait for the screen to close.
        /// </summary>
        private void Back(CBaseScreen screen)
        {
            Assert.True(game.RunUntil(() => !screen.IsEasyRunning(), 300));
            game.Tap((Window)GameAtMap.Field(screen, typeof(CBaseScreen), "m_pBackButton"));
        }

        /// <summary>The screen of type T when it is the game layer's front window and has come in, else null.</summary>
    }
}
