using System;
using com.zenmetor.shared;
using ContractKillers;
using Xunit;

namespace Tests.Jobs
{
    [Collection("Game")]
    public sealed class ShopTests
    {
        private readonly GameAtMap game;

        public ShopTests(GameAtMap game) { this.game = game; }

        [Fact]
        public void ShopFromMapBuysAmmoWithMoney()
        {
            CRegularShop shop = OpenShop();
            game.BackBuffer("shop");
            // The shop on screen is the one its other openers (low money, HUD bars) switch to, not a second shop.
            Assert.Same(shop, CRegularShop.GetInstance());

            CAmmo ammo = App.AmmoManager().GetAmmoByType(new XString("pistol"));
            CShopItemInfoWindow info = OpenAmmo(shop, ammo);
            game.BackBuffer("ammo-info");
            // The ammo page's buttons lie side by side on the screen, each with its name, counts and caption inside it (a
            // later page's, as the ammo pack's, right of the screen).
            void SideBySide(Window tab, Func<Window, Window> button)
            {
                int right = 800;
                for (Window cell = GameAtMap.Find<com.zenmetor.swerve.CAutoArrangedWindow>(tab, p => true).FrontChild(); cell != null; cell = cell.Next())
                {
                    Window b = button(cell);
                    if (b == null || b.LocalToGlobalX(0) >= 800) continue;
                    Assert.True(b.LocalToGlobalX(0) >= 0 && b.LocalToGlobalX(b.Width()) <= right, b.GetType().Name + " at x " + b.LocalToGlobalX(0) + ", the next at " + right);
                    void Inside(Window w)
                    {
                        for (Window c = w.FrontChild(); c != null; Inside(c), c = c.Next())
                            Assert.True(!c.Flag(Window.FLAG_VISIBLE) || c.Width() == 0 || c.LocalToGlobalX(0) >= b.LocalToGlobalX(0) && c.LocalToGlobalX(c.Width()) <= b.LocalToGlobalX(b.Width())
                                && c.LocalToGlobalY(c.Height()) <= b.LocalToGlobalY(b.Height()), c.GetType().Name + " outside " + b.GetType().Name + " at x " + b.LocalToGlobalX(0));
                    }
                    Inside(b);
                    right = b.LocalToGlobalX(0);
                }
            }
            SideBySide((Window)GameAtMap.Field(shop, typeof(CRegularShop), "m_ammoWindow"), cell => cell);

            DRADARIA_Player player = DRADARIA_Player.GetInstance();
            int money = player.GetMoney(), count = player.GetAvailableAmmo(ammo);
            Assert.True(money >= ammo.getPricePoints());
            game.Tap((Window)GameAtMap.Field(info, typeof(CShopItemInfoWindow), "m_buyButton"));
            Assert.Equal(money - ammo.getPricePoints(), player.GetMoney());
            Assert.Equal(count + ammo.getCountInPack(), player.GetAvailableAmmo(ammo));
            game.BackBuffer("ammo-bought");

            // The item window's back; every tab opens. The bank lists the store's offers: the store stand-in has
            // none (no LIVE account, unpaid), so no in-app offer is there and the credits stay as they were.
            int credits = player.GetCredits();
            CloseInfo(info);
            // Every tab's caption lies on the screen.
            CTabWindow tabs = (CTabWindow)GameAtMap.Field(shop, typeof(CShopWindow), "m_tab");
            for (int i = 0; i < 5; i++)
            {
                CRectangle c = tabs.GetCaptionRectangle(i);
                Assert.True(tabs.LocalToGlobalX(c.m_x) >= 0 && tabs.LocalToGlobalX(c.m_x + c.m_dx) <= 800 && tabs.LocalToGlobalY(c.m_y) >= 0, "tab " + i);
            }
            // So do the weapons tab's buttons (a cell each, the weapon's stats below it; the first cell blank), each with its name in one
            // line: every weapon's, inside the list beside the filter column; an unlocked one opens its window.
            Tab(shop, CShopWindow.ETab.TAB_WEAPONS);
            game.BackBuffer("shop-weapons");
            Window list = (Window)GameAtMap.Field(shop, typeof(CRegularShop), "m_weaponWindow");
            Window filters = GameAtMap.Find<CFilterButton>(list.Parent(), f => true).Parent();
            var listed = new System.Collections.Generic.List<CShopButtonWeapon>();
            SideBySide(list, cell =>
            {
                CShopButtonWeapon b = GameAtMap.Find<CShopButtonWeapon>(cell, w => true);
                if (b != null)
                {
                    Assert.Equal(((CFont)GameAtMap.Field(b, typeof(CShopItemButton), "m_pNameFont")).GetFontHeight(), ((Window)GameAtMap.Field(b, typeof(CShopItemButton), "m_nameTextWnd")).Height());
                    Assert.True(GameAtMap.Within(b, list) && b.LocalToGlobalX(0) >= filters.LocalToGlobalX(filters.Width()), "weapon " + b.GetId() + " at x " + b.LocalToGlobalX(0));
                    listed.Add(b);
                }
                return b;
            });
            Assert.Equal(App.WeaponsManager().getItemsCount(), listed.Count);
            foreach (CShopButtonWeapon b in listed)
                if (!b.IsLocked())
                {
                    game.Tap(b);
                    CloseInfo(Shown<CShopItemInfoWindow>(shop));
                }
            // The handgun filter lists the handguns alone; its second tap lists all again.
            CFilterButton handgun = GameAtMap.Find<CFilterButton>(filters, f => (int)f.GetCommandParam(0) == (int)CItem.EWeaponCategoryBit.BIT_HANDGUN);
            game.Tap(handgun);
            Assert.True(game.RunUntil(() => GameAtMap.Find<CShopButtonWeapon>(list, b => true) != null && GameAtMap.Find<CShopButtonWeapon>(list, b =>
                (App.WeaponsManager().getWeaponById(b.GetId()).GetCategory() & (int)CItem.EWeaponCategoryBit.BIT_HANDGUN) == 0) == null, 30));
            game.Tap(handgun);
            foreach (CShopWindow.ETab tab in new[] { CShopWindow.ETab.TAB_ENERGY, CShopWindow.ETab.TAB_MEDCITS, CShopWindow.ETab.TAB_CREDITS })
                Tab(shop, tab);
            game.RunUntil(() => false, 30);
            game.BackBuffer("shop-bank");
            Assert.Equal(0, App.IAPCurrencyManager().GetAvailableItemsCount());
            Assert.Equal(credits, player.GetCredits());
            Assert.Null(GameAtMap.Find<CShopItemButton>(shop, b => b.GetType() == (int)CItem.EItemTypes.TYPE_IAPCURRENCY));
            CloseShop(shop);
        }

        /// <summary>The shop, from the map's shop icon tapped where the map draws it.</summary>
        internal CRegularShop OpenShop()
        {
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 600));
            QuietMap();
            DRADARIA_GPSMap map = GameAtMap.TopMap();
            CVector<CGPSItem> items = (CVector<CGPSItem>)GameAtMap.Field(map, typeof(DRADARIA_GPSMap), "m_items");
            CGPSShop icon = null;
            for (int i = 0; i < items.Size(); i++) if (items.ElementAt(i) is CGPSShop s) icon = s;
            Assert.NotNull(icon);
            game.TapAt(map.LocalToGlobalX(map.GetX() + icon.GetX() + icon.GetWidth() / 2), map.LocalToGlobalY(map.GetY() + icon.GetY() + icon.GetHeight() / 2));
            return Shown<CRegularShop>(App.GameLayer());
        }

        /// <summary>The ammo tab, by its caption, then the ammo's button, which opens its item window.</summary>
        internal CShopItemInfoWindow OpenAmmo(CRegularShop shop, CAmmo ammo) => OpenItem(shop, CShopWindow.ETab.TAB_AMMO, CItem.EItemTypes.TYPE_AMMO, ammo.getId());

        /// <summary>A tab of the shop, by its caption, then the button of the item of that type and id, which opens its item window.</summary>
        internal CShopItemInfoWindow OpenItem(CRegularShop shop, CShopWindow.ETab tab, CItem.EItemTypes type, int id)
        {
            Tab(shop, tab);
            game.BackBuffer("shop-" + tab);
            CShopItemButton button = null;
            Assert.True(game.RunUntil(() => (button = GameAtMap.Find<CShopItemButton>(shop, b => b.GetType() == (int)type && b.GetId() == id)) != null, 30), type.ToString());
            // A later page's button, right of the screen, is brought in by a swipe to the left.
            for (int swipe = 0; swipe < 3 && button.LocalToGlobalX(0) >= 800; swipe++)
            {
                game.Drag(750, button.LocalToGlobalY(button.Height() / 2), 210, button.LocalToGlobalY(button.Height() / 2));
                game.RunUntil(() => false, 60);
            }
            game.Tap(button);
            return Shown<CShopItemInfoWindow>(shop);
        }

        /// <summary>
        /// After 2 s on the map, the map shows its one-time dialogs (what's new, the rocket launcher's introduction,
        /// whose one button opens the shop on it). A person answers them with their first button and goes on.
        /// </summary>
        internal void QuietMap()
        {
            for (int round = 0; round < 5; round++)
            {
                CDialogWindow dialog = null;
                if (!game.RunUntil(() => (dialog = GameAtMap.Find<CDialogWindow>(App.GameLayer(), d => true)) != null, 90)) return;
                Window ok = (Window)GameAtMap.Field(dialog, typeof(CDialogWindow), "m_positiveButton");
                Assert.True(game.RunUntil(() => !dialog.IsOpeningOrClosing() && !dialog.IsEasyRunning() && ok.Flag(Window.FLAG_VISIBLE), 300));
                game.Tap(ok);
                if (dialog is CIntroduceItemWindow)
                {
                    CloseInfo(Shown<CShopItemInfoWindow>(App.GameLayer()));
                    CloseShop(GameAtMap.Find<CRegularShop>(App.GameLayer(), w => true));
                }
                Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 300), GameAtMap.Chain(App.GameLayer()));
            }
        }

        /// <summary>A tab of the shop, tapped at its caption (CTabWindow keeps caption rects in its own coordinates).</summary>
        private void Tab(CRegularShop shop, CShopWindow.ETab tab)
        {
            CTabWindow tabs = (CTabWindow)GameAtMap.Field(shop, typeof(CShopWindow), "m_tab");
            CRectangle caption = tabs.GetCaptionRectangle((int)tab);
            game.TapAt(tabs.LocalToGlobalX(caption.m_x + caption.m_dx / 2), tabs.LocalToGlobalY(caption.m_y + caption.m_dy / 2));
            Assert.True(game.RunUntil(() => tabs.GetCurrTab() == (int)tab, 30), tab.ToString());
            Assert.True(game.RunUntil(() => { for (Window c = tabs.FrontChild(); c != null; c = c.Next()) if (c.IsOpening()) return false; return true; }, 300));
        }

        internal void CloseInfo(CShopItemInfoWindow info)
        {
            Window shop = info.Parent();
            game.Tap(GameAtMap.Find<CImageButton>(info, b => GameAtMap.Command(b) == EventIDs.EVENT_BACK));
            Assert.True(game.RunUntil(() => GameAtMap.Find<CShopItemInfoWindow>(shop, w => true) == null, 300), GameAtMap.Chain(App.GameLayer()));
        }

        internal void CloseShop(CRegularShop shop)
        {
            Assert.True(game.RunUntil(() => !shop.IsEasyRunning(), 300));
            game.Tap((Window)GameAtMap.Field(shop, typeof(CBaseScreen), "m_pBackButton"));
            Assert.True(game.RunUntil(() => GameAtMap.TopMap() != null, 300), GameAtMap.Chain(App.GameLayer()));
        }

        /// <summary>The first window of type T under w once it has come in (it takes no events while it slides in).</summary>
        private T Shown<T>(Window under) where T : Window
        {
            T w = null;
            Assert.True(game.RunUntil(() => (w = GameAtMap.Find<T>(under, t => t.IsEasyExist() && !t.IsEasyRunning() && !t.IsOpeningOrClosing())) != null, 300),
                typeof(T).Name + ": " + GameAtMap.Chain(App.GameLayer()));
            return w;
        }

        // A player who bought the rifle in the shop and then got the rocket launcher's introduction owns the
        // pistol, the rifle and the rocket launcher after the next start (a new game on the same data, which reads the saves
        // afresh), and the shop shows the rifle owned (no Buy in its window).
        [Fact]
        public void BoughtRifleAndIntroducedRocketLauncherOwnedAtTheNextStart()
        {
            // A player who has not bought the rifle yet (a test before may have).
            App.WeaponsManager().getWeaponById(0).setAvailable(false);
            CRegularShop shop = OpenShop();
            CShopItemInfoWindow info = OpenRifle(shop);
            Assert.NotNull(GameAtMap.Field(info, typeof(CShopItemInfoWindow), "m_buyButton"));
            game.Tap((Window)GameAtMap.Field(info, typeof(CShopItemInfoWindow), "m_buyButton"));
            Assert.True(App.WeaponsManager().getWeaponById(0).isAvailable());
            // The purchase closes the rifle's window and offers a slot for it: Back keeps the slots as they were.
            CEquipWeaponWindow equip = Shown<CEquipWeaponWindow>(shop);
            game.Tap(GameAtMap.Find<CImageButton>(equip, b => GameAtMap.Command(b) == 2164595508u));
            Assert.True(game.RunUntil(() => GameAtMap.Find<CEquipWeaponWindow>(shop, w => true) == null, 300));
            CloseShop(shop);
            GameAtMap.TopMap().GetType().GetField("m_needToShowRocketLauncherIntro", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(GameAtMap.TopMap(), true);
            QuietMap();

            // The next start, on the same data.
            game.NextStart();
            foreach (int wid in new[] { 1, 0, 28 }) Assert.True(App.WeaponsManager().getWeaponById(wid).isAvailable(), "weapon " + wid);
            info = OpenRifle(OpenShop());
            game.BackBuffer("rifle-owned");
            Assert.Null(GameAtMap.Field(info, typeof(CShopItemInfoWindow), "m_buyButton"));
            CloseInfo(info);
            CloseShop(GameAtMap.Find<CRegularShop>(App.GameLayer(), w => true));
        }

        /// <summary>The rifle's item window, from the weapons tab the shop opens on.</summary>
        private CShopItemInfoWindow OpenRifle(CRegularShop shop)
        {
            Assert.Equal((int)CShopWindow.ETab.TAB_WEAPONS, ((CTabWindow)GameAtMap.Field(shop, typeof(CShopWindow), "m_tab")).GetCurrTab());
            CShopItemButton button = null;
            Assert.True(game.RunUntil(() => (button = GameAtMap.Find<CShopItemButton>(shop, b => (int)GameAtMap.Field(b, typeof(CShopItemButton), "m_type") == (int)CItem.EItemTypes.TYPE_WEAPON
                && (int)GameAtMap.Field(b, typeof(CShopItemButton), "m_id") == 0)) != null, 30));
            game.Tap(button);
            return Shown<CShopItemInfoWindow>(shop);
        }

        // An energy refill, bought on the energy tab at its price in credits, raises the energy by its gain (for a
        // player who has spent energy: at full energy the game refuses the refill with a dialog).
        [Fact]
        public void EnergyRefillBoughtRaisesEnergyByItsGain()
        {
            DRADARIA_Player player = DRADARIA_Player.GetInstance();
            CEnergy refill = App.EnergyManager().getEnergyItem(0);
            player.ReduceEnergy(refill.GetEnergyGain());
            CRegularShop shop = OpenShop();
            CShopItemInfoWindow info = OpenItem(shop, CShopWindow.ETab.TAB_ENERGY, CItem.EItemTypes.TYPE_ENERGY, refill.getId());
            int energy = player.GetEnergy(), credits = player.GetCredits();
            Assert.True(credits >= refill.getPriceCredits() && refill.getPriceCredits() > 0);
            game.Tap((Window)GameAtMap.Field(info, typeof(CShopItemInfoWindow), "m_buyButton"));
            Assert.Equal(energy + refill.GetEnergyGain(), player.GetEnergy());
            Assert.Equal(credits - refill.getPriceCredits(), player.GetCredits());
            CloseShop(shop);
        }

        // Armour bought on the other tab, at its price in money, is worn into the next hunt: the HUD's armour bar,
        // under the health bar, shows its damage proof in the points the health shows (armors.xml's 50 of 50), and an enemy's
        // shot takes it first. The player's armour is taken off after (other hunts expect none).
        [Fact]
        public void ArmourBoughtIsWornIntoTheNextHunt()
        {
            DRADARIA_Player player = DRADARIA_Player.GetInstance();
            CArmor armour = App.ArmorManager().GetArmor(0);
            try
            {
                CRegularShop shop = OpenShop();
                CShopItemInfoWindow info = OpenItem(shop, CShopWindow.ETab.TAB_MEDCITS, CItem.EItemTypes.TYPE_ARMOR, armour.getId());
                int money = player.GetMoney();
                Assert.True(money >= armour.getPricePoints() && armour.getPricePoints() > 0);
                game.Tap((Window)GameAtMap.Field(info, typeof(CShopItemInfoWindow), "m_buyButton"));
                Assert.Equal(money - armour.getPricePoints(), player.GetMoney());
                CloseShop(shop);

                CSwerveGame hunt = new HuntTests(game).StartMission();
                GamePlayHUD hud = (GamePlayHUD)GameAtMap.Field(hunt, typeof(CSwerveGame), "m_gp_hud");
                DRADARIA_ProgressBar bar = (DRADARIA_ProgressBar)GameAtMap.Field(hud, typeof(GamePlayHUD), "m_pArmorBar");
                game.BackBuffer("hunt-armour");
                Assert.True(bar != null && bar.Flag(Window.FLAG_VISIBLE), "no armour bar");
                Assert.Equal((50, 50), (bar.GetCurrValue(), bar.GetMaxValue()));
                Window health = (Window)GameAtMap.Field(hud, typeof(GamePlayHUD), "m_pHealthBar");
                Assert.True(bar.LocalToGlobalY(0) >= health.LocalToGlobalY(health.Height()) && bar.LocalToGlobalY(bar.Height()) <= 480);
                // The alerted boss's shot (25 at level 1, less above) takes the armour first: the hit points stay full.
                int hp = player.GetHp();
                HuntTests hunts = new HuntTests(game);
                hunts.Alert(hunt);
                Assert.True(game.RunUntil(() => bar.GetCurrValue() < 50, 300), "no hit on the armour");
                Assert.Equal(hp, player.GetHp());
                hunts.ReturnToMap();
            }
            finally { player.SetArmor(0, 0); }
        }
    }
}
