/*
 * Shows a level-up dialog with the new level, the XP left until the next level and the skill
 * points gained, closed by a single Done button. Init also adds the per-level skill points to the
 * player data, so each call to Init awards them again. The content is built and placed in the
 * center slot before base.Init runs, which lets the inherited Init read the caption and button
 * texts set at its start. On startup the dialog grows from a 150 by 100 box at its center, over
 * 0.2 seconds.
 */
using ContractKillers;
using Microsoft.Xna.Framework;
using com.zenmetor.shared;

namespace ContractKillers
{
    public class CDH_LevelUpScreen : CDH_BaseScreen
    {
        public static float MOVE_TIME_SEC = 0.2f;

        public static int INIT_WIDTH = 150;
        public static int INIT_HEIGHT = 100;

        public CDH_LevelUpScreen()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Init()
        {
            // The caption and buttons are set before base.Init, because CDH_WidgetScreen and
            // CDH_BaseScreen read them there. The null left ID leaves only the right Done button.
            this.SetOutsetSpacing(-16);
            this.setCaptionText("", false);
            this.setButtons(null, "IDS_BTN_DONE");

            com.zenmetor.shared.CFont fontItemName = CFontMgr.GetInstance().GetFont(eGameFont.FONT_YELLOW);

            Window m_widget = new Window(false);
            m_widget.SetAlign(ICGraphics2dConstants.POS_LEFT);
            m_widget.SetDesiredWidth(300);
            m_widget.SetHeightByContent(0, 0);

            int level = (int)App.DGH().GetGamePlayManager().GetLevel();
            int xpRemaining = (int)App.DGH().GetGamePlayManager().GetXPRemaining();
            int skillPointsPerLevel = App.DGH().GetPlayerData().GetSkillPointsPerLevel();
            // Awards the skill points here, and the same number is shown below in the currency
            // widget, so the amount shown matches the amount awarded.
            App.DGH().GetPlayerData().changeSkillPoints(skillPointsPerLevel);

            Window vContainer;
            int row = 0;

            vContainer = new Window(false);
            vContainer.SetHeightByContent(0, 0);
            m_widget.AddToFront(vContainer, 0, row++);

            TextWindow tw = new TextWindow(string.Format("Level {0} Achived", level), fontItemName);
            tw.SetAlign(ICGraphics2dConstants.POS_TOP | ICGraphics2dConstants.POS_HCENTER);
            vContainer.AddToFront(tw);

            // Rows go down column 0 in order: heading, selector strip, XP text, skill-points
            // widget.
            m_widget.AddToFront(createLineSelector(0, row++));

            vContainer = new Window(false);
            vContainer.SetHeightByContent(0, 0);
            m_widget.AddToFront(vContainer, 0, row++);

            tw = new TextWindow(string.Format("{0} XP remaining until the next level", xpRemaining), CFontMgr.GetInstance().GetFont(eGameFont.FONT_WHITE));
            tw.SetAlign(ICGraphics2dConstants.POS_CENTER);
            tw.SetPercentWidth(100, 0, 0);
            vContainer.AddToFront(tw);

            vContainer = new Window(false);
            vContainer.SetHeightByContent(0, 0);
            m_widget.AddToFront(vContainer, 0, row++);

            CDH_CurrencyWidget w = new CDH_CurrencyWidget(CDH_CurrencyWidget.eValueType.VT_SKILL_POINTS);
            w.setText(new XString("Skill points gained: %d"));
            // The widget first reads the player's total, then setText and setValue replace both
            // the format and the number. It therefore shows the points gained at this level, not
            // the total.
            w.setValue(skillPointsPerLevel);
            w.SetAlign(ICGraphics2dConstants.POS_CENTER);
            vContainer.AddToFront(w);

            setLayoutWidget(m_widget, eLayoutPosition.LAYOUT_CENTER);

            base.Init();
        }

        /// <summary>
        /// Both soft buttons close the dialog with the same CANCELED result.
        /// </summary>
        public override void OnCommand(ref Event e)
        {
            switch (e.m_cmd)
            {
                case ButtonMappingHelper.RightButton:
                case ButtonMappingHelper.LeftButton:		
		    SetInterrupt(IResult.CANCELED);		
                    e.Clear();
                    break;
            }
        }

        public override void OnStartupEasy()
        {
            EasyParams easyStartupParams = new EasyParams(this, EasyLib.EMethod.OUT_CIRC);
            easyStartupParams.SetFullTimes(MOVE_TIME_SEC, MOVE_TIME_SEC);
            // The bubble is centered on the final rectangle. For example, Left 100, Width 400, Top
            // 50 and Height 300 give x = 100 + 200 - 75 = 225 and y = 50 + 150 - 50 = 150, with a
            // size of 150 by 100.
            easyStartupParams.SetBubble(
                    Left() + (Width() / 2) - (INIT_WIDTH / 2),
                    Top() + (Height() / 2) - (INIT_HEIGHT / 2),
                    INIT_WIDTH,
                    INIT_HEIGHT
            );
            easyStartupParams.clearFlags[EasyParams.POSITION_OPEN] = FLAG_CHILD_VISIBLE;
            easyStartupParams.setFlags[EasyParams.POSITION_CLOSE] = FLAG_CHILD_VISIBLE;
            StartEasy(ref easyStartupParams, FLAG_OPENING);
        }
    }
}
