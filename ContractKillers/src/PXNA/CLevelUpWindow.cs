/*
 * A level-up dialog built on CTextDialog. The constructor lays out a background image, a centred
 * message, an optional share area and a bottom row with OK and an optional share button. The
 * dialog slides up from below its parent with a fade-in, and the level-up sound starts when that
 * easing ends. Closing slides it back down with a fade-out. OnCommand turns OK into an optional
 * forwarded command, a sound stop and Close. Share posts a message event and closes. A
 * mission-final OK is consumed and opens the result screen.
 */
using com.zenmetor.shared;

namespace PXNA
{
    public class CLevelUpWindow : CTextDialog
    {
        /// <summary>
        /// Used for both the open and close animations. Closing also waits this long first, so it
        /// ends 1.4 s after EasyClose starts.
        /// </summary>
        public const float          DLG_MOVE_TIME_SEC = 0.7f;

        /// <summary>
        /// Zero means nothing to forward. A non-zero value set through SetCommand is sent as a
        /// tunnel command when OK is pressed.
        /// </summary>
        uint                        m_command;


        Window CreateButtons(bool share_btn)
        {
            Window buttonsW = new Window(false);

            Window okW = CreateButton(null, Window.ResString("IDS_SK_OK"), (uint)Widget_command.CMD_CLOSE_ACK_DIALOG);
            okW.setDebugBorders(true);
            // OK sits at row 0. The share button, when asked for, goes to row 1 below it.
            buttonsW.AddToFront(okW, 0, 0);

            if (share_btn)
            {
                uint command = 0;
                command = (uint)(Widget_command.CMD_FB_PUSH_LEVEL_UP);
                Window shareW = CreateButton("IDB_FACEBOOK_ICON", Window.ResString("IDS_DIALOG_BUTTON_FB_SHARE"), command);

                buttonsW.AddToFront(shareW, 1, 0);
            }
			
			return buttonsW;
        }

        Window CreateButton(string imageId, string caption, uint command)
        {
            Window buttonW = new Window(false);

            // With an icon, the button's own text is left empty and the caption is drawn by the
            // LabelWithIcon added below, so the text does not appear twice.
            string showingText = imageId == null ? caption : "";

            Window caption_container = new Window(false);
            caption_container.SetWidthByContent(0,0);
            caption_container.SetHeightByContent(0,0);
            caption_container.setDebugBorders(true);
            caption_container.SetLayoutType(ELayoutType.LT_ALIGN);
            caption_container.SetAlign((int)(Window.EAlign.ALIGN_CENTER));

            StretchImageButton bgW = new StretchImageButton(showingText,
                "IDB_HUD_TRANSPARENT_BLACK_LEFT", "IDB_HUD_TRANSPARENT_BLACK_TILE", "IDB_HUD_TRANSPARENT_BLACK_RIGHT");

            bgW.setCommand(command);
            // Fixed screen-adapting width, so every button of this kind is the same width whatever
            // its caption.
            bgW.ForceSetWidth((int)new SScreenAdaptingConstant(75, 150, -1));
            caption_container.AddToFront(bgW);

            buttonW.AddToFront(caption_container);

            if (imageId != null)
            {
                LabelWithIcon captionW = new LabelWithIcon(imageId, caption,
                    false
                    , CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE), 0);

                captionW.SetPercentHeight(80, 0, 0);
                captionW.SetPercentWidth(73, 0, 0);

                captionW.SetLayoutType(ELayoutType.LT_ALIGN);
                captionW.SetAlign((int)(EAlign.ALIGN_VCENTER | EAlign.ALIGN_LEFT));

                bgW.AddToFront(captionW); // must call here because captionW need to know the size of image to calculate size and position
            }
            return buttonW;
        }

        /// <summary>
        /// Variant that uses the shop money button image, with the caption centred on it.
        /// </summary>
        Window CreateButton(ref XString caption, uint command)
        {
            Window buttonW = new Window(false);

            CImageButton btnW = new CImageButton();

            btnW.AddImage("IDB_SHOP_MONEY_BUTTON", 0, 0);
            btnW.setCommand(command);

            btnW.SetLayoutType(Window.ELayoutType.LT_ALIGN);
            btnW.SetAlign((int)(EAlign.ALIGN_CENTER));

            btnW.SetText(caption);

            buttonW.AddToFront(btnW);
            return buttonW;
        }

        public override void OnStartupEasy()
        {
            EasyParams y = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
            // Starts at the parent's bottom edge in the same column, moves to the current position
            // and fades from 0 to 1 after a 0.1 s delay.
            y.SetMoving(Left(), Parent().Height(), Left(), Top());
            y.SetFullTime(DLG_MOVE_TIME_SEC);
            y.SetDelayTime(0.1f);
            y.SetOpacity(0, 1);
            StartEasy(ref y, FLAG_OPENING);
        }

        public override void EasyClose()
        {
            EasyParams y = new EasyParams(this, EasyLib.EMethod.IN_BACK);
            // Mirror of the opening move: from the current position down to the parent's bottom
            // edge, fading from 1 to 0.
            y.SetMoving(Left(), Top(), Left(), Parent().Height());
            y.SetFullTime(DLG_MOVE_TIME_SEC);
            y.SetDelayTime(DLG_MOVE_TIME_SEC);
            y.SetOpacity(1, 0);
            StartEasy(ref y, FLAG_OPENING);
        }

        public override void OnCommand(ref Event e)
        {
            uint cmd1 = e.m_cmd;

            switch(cmd1)
            {
                case (uint)Widget_command.CMD_CLOSE_ACK_DIALOG:
                // A second command id takes the same close path.
                case 2535475076u:
                {
                    // The caller's command is sent before Close, and the sound started in
                    // OnEasyFinished is stopped here.
                    if (m_command > 0)
                    {
                        WindowApp.HandleTunnelCommand(m_command);
                    }
                        App.SoundManager().Stop("IDM_LEVEL_UP");
                    Close();
                }
                    break;

                case GlobalEventIds.EventId_MissionFinalDialogOk:
                {
                    // Clearing the event marks it as handled. This branch does not close the
                    // dialog.
                    e.Clear(); //consumed
                    App.DGH().getCSwerveGame().ShowResultScreen(true);
                }
                    break;

                case (uint)Widget_command.CMD_FB_PUSH_LEVEL_UP:
                {
                    WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeFacebookPostMessage);
                    Close();
                }
                    break;
            }
        }

        public override void OnEasyFinished()
        {
            // This is the sound that the OK branch of OnCommand stops.
            App.SoundManager().PlaySound("IDM_LEVEL_UP", false, false);
        }

        public CLevelUpWindow(XString msg, bool share_btn)
        {
            // Nothing is forwarded until SetCommand gives a non-zero value.
            m_command = 0;

            SetTitleText("");

            Window pnChild = new Window(false);
            pnChild.SetPercentWidth(100, 0, 0);
            pnChild.SetPercentHeight(100, 0, 0);

            AddToFront(pnChild);

            ImageWindow w1 = new ImageWindow();
            w1.SetFillType(ImageWindow.EFillType.FT_SINGLE);
            w1.SetImageById("IDB_SHOP_BACKGROUND");
            w1.SetLayoutType(Window.ELayoutType.LT_ALIGN);
            w1.SetAlign((int)Window.EAlign.ALIGN_CENTER);

            w1.SetOutsetSpacing((int)new SScreenAdaptingConstant(-50,
                                                                            -100,
                                                                            -1),
                                 0,
                                 0,
                                 0);
                        
            // The image goes into the dialog's background layer, behind the message and buttons.
            GetBackgroundImage().AddToFront(w1);                        

            // Centred message that takes 80% of the width and 50% of the height.
            TextWindow txtMsg = new TextWindow(msg, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));

            txtMsg.SetLayoutType(Window.ELayoutType.LT_ALIGN);
            txtMsg.SetAlign((int)Window.EAlign.ALIGN_CENTER);

            txtMsg.SetPercentWidth(80, 0, 0);
            txtMsg.SetPercentHeight(50, 0, 0);

            txtMsg.SetOutsetSpacing((int)new SScreenAdaptingConstant(-20,
                                                                            -40,
                                                                            -1),
                                 0,
                                 0,
                                 0);

            AddToFront(txtMsg);

            if (share_btn)
            {
                // Transparent frame holding a single-space text, which reserves room beside the
                // share button.
                WindowTransparent pnImageFrame = new WindowTransparent();
                pnImageFrame.SetCellPos(0, 1, 1, 1);

                TextWindow txt_free_theme = new TextWindow(" ", CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_GREEN));
                txt_free_theme.SetCellPos(0, 1, 1, 1);
                txt_free_theme.SetAlign((int)Window.EAlign.ALIGN_CENTER);

                pnImageFrame.AddToFront(txt_free_theme);

                pnImageFrame.SetOutsetSpacing(0,
                                               (int)new SScreenAdaptingConstant(90, 180, -1),
                                               (int)new SScreenAdaptingConstant(70, 140, -1),
                                               0);

                AddToFront(pnImageFrame);
            }

            // The button row is bottom-aligned at 40% by 20% and added to the full-size child
            // panel, so its percentages are measured against that panel.
            Window btnW = CreateButtons(share_btn);

            btnW.SetPercentHeight(20, 0, 0);
            btnW.SetPercentWidth(40, 0, 0);
            btnW.SetLayoutType(Window.ELayoutType.LT_ALIGN);
			btnW.SetAlign((int)Window.EAlign.ALIGN_BOTTOM);           
            btnW.SetOutsetSpacing(0, 0,
                                   (int)new SScreenAdaptingConstant(40,
                                   (int)80,
                                   -1),
                                   0);

            pnChild.AddToFront(btnW);
        }

        /// <summary>
        /// Call this before the user presses OK. Passing 0 turns forwarding off.
        /// </summary>
        public void SetCommand(uint command)
        {
            m_command = command;
        }
    }
}
