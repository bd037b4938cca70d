/*
 * Tries to buy ammo with an empty wallet through the shop UI. It checks that the low-money dialog
 * opens, that nothing is charged, that both dialog buttons lie horizontally within it and that
 * cancel closes it. The balance is zeroed first and refunded after, and the shop windows are
 * closed through ShopTests.
 */
using com.zenmetor.shared;
using ContractKillers;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// xUnit runs the classes of the "Game" collection one after another, not in parallel, so the
    /// next test sees any state left here.
    /// </summary>
    [Collection("Game")]
    public sealed class ChallengesTests
    {
        private readonly GameAtMap game;

        public ChallengesTests(GameAtMap game) { this.game = game; }

        [Fact]
        public void ShopBuyWithTooLittleMoneyOpensLowMoneyDialog()
        {
            ShopTests shopTests = new ShopTests(game);
            CRegularShop shop = shopTests.OpenShop();
            CShopItemInfoWindow info = shopTests.OpenAmmo(shop, App.AmmoManager().GetAmmoByType(new XString("pistol")));

            DRADARIA_Player player = DRADARIA_Player.GetInstance();
            int money = player.GetMoney();
            // Empties the wallet; money keeps the old balance for the refund at the end.
            player.ReduceMoney(money);
            game.Tap((Window)GameAtMap.Field(info, typeof(CShopItemInfoWindow), "m_buyButton"));
            CDialogWindow dialog = null;
            // The dialog is picked out from any others by its m_messageTextWindow text, which must
            // equal the IDS_MENU_LOW_MONEY_DIALOG resource string. On timeout, the window chain is
            // the failure message.
            Assert.True(game.RunUntil(() => (dialog = GameAtMap.Find<CDialogWindow>(App.GameLayer(), d => (string)((TextWindow)GameAtMap.Field(d, typeof(CDialogWindow), "m_messageTextWindow")).Text() == Window.ResString("IDS_MENU_LOW_MONEY_DIALOG"))) != null, 30),
                GameAtMap.Chain(App.GameLayer()));
            Assert.Equal(0, player.GetMoney());
            // Its result is not asserted; the wait only lets the dialog finish opening before the
            // screenshot and the position checks.
            game.RunUntil(() => !dialog.IsOpeningOrClosing(), 300);
            game.BackBuffer("low-money");
            // Its buttons lie inside it.
            foreach (string name in new[] { "m_positiveButton", "m_negativeButton" })
            {
                Window b = (Window)GameAtMap.Field(dialog, typeof(CDialogWindow), name);
                // Only x is compared: the button's global left edge must be at or right of the
                // dialog's, and its right edge, converted from its width, at or left of the
                // dialog's.
                Assert.True(b.LocalToGlobalX(0) >= dialog.LocalToGlobalX(0) && b.LocalToGlobalX(b.Width()) <= dialog.LocalToGlobalX(dialog.Width()),
                    name + " at x " + b.LocalToGlobalX(0) + ".." + b.LocalToGlobalX(b.Width()) + " in the dialog at " + dialog.LocalToGlobalX(0) + ".." + dialog.LocalToGlobalX(dialog.Width()));
            }

            // Cancel closes it; the money comes back for the other tests.
            game.Tap((Window)GameAtMap.Field(dialog, typeof(CDialogWindow), "m_negativeButton"));
            Assert.True(game.RunUntil(() => GameAtMap.Find<CDialogWindow>(App.GameLayer(), d => d == dialog) == null, 300));
            player.AddMoney(money);
            shopTests.CloseInfo(info);
            shopTests.CloseShop(shop);
        }
    }
}
