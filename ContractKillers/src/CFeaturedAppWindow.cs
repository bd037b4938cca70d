/*
 * Builds a dialog that advertises another app: a background image, then a cell grid holding a logo
 * row, a picture beside a description, and a row with Skip and Get It buttons. After construction,
 * callers fill it through SetDescriptionText, SetLogoImage and SetRedirectUrl. OnCommand closes it
 * when either button is pressed, and for Get It it also launches the stored redirect address. The
 * picture is drawn by ScaledURLImageWindow, which anchors the image by alignment bits and scales
 * it by the factor SetLogoImage picks from App.IsHD.
 */
using com.zenmetor.shared;


/** CFeaturedAppWindow
    *  A dialog that presents a featured app with skip and get-it buttons
    */
public class CFeaturedAppWindow
      : Window
    {
        public static SScreenAdaptingConstant EXTRA_IMAGE_X = new SScreenAdaptingConstant(20, 40);
        public static SScreenAdaptingConstant EXTRA_IMAGE_Y = new SScreenAdaptingConstant(20, 40);
        
        public static SScreenAdaptingConstant TITLE_TEXT_X = new SScreenAdaptingConstant(220, 380);
        public static SScreenAdaptingConstant TITLE_TEXT_Y = new SScreenAdaptingConstant(30, 50);
        
        public static SScreenAdaptingConstant TEXT_X = new SScreenAdaptingConstant(190, 320);
        public static SScreenAdaptingConstant TEXT_Y = new SScreenAdaptingConstant(80, 160);
        

        public CFeaturedAppWindow()
        :base(false)
        {
            surface = null;

            SetOutsetSpacing((int)new SScreenAdaptingConstant(38, 76, -1), 0, 0, 0);
            // The dialog sizes itself from its children in both directions, so its final size
            // follows the background image and the grid added at the end of the constructor.
            SetWidthByContent(0, 0);
            SetHeightByContent(0, 0);


            // Dialog window background surface
            ImageWindow winBackground = new ImageWindow();
            winBackground.SetFillType(ImageWindow.EFillType.FT_SINGLE);
            winBackground.SetImage(App.SurfaceManager().CreateSurface("IDB_DIALOG_WINDOW_BG", true));
            this.AddToFront(winBackground);

            // Background sceleton window transparent with 2 cols and 3 rows
            WindowTransparent winBackgroundSc = new WindowTransparent();
            // Children of this grid are placed with SetCellPos(column, row, columns spanned, rows
            // spanned). The logo spans both columns of row 0, the picture and the description
            // share row 1, and the button holder spans both columns of row 2.
            winBackgroundSc.SetLayoutType(ELayoutType.LT_CELL);

            // Top cell with logo image
            ImageWindow logoImageWindow = new ImageWindow();
            logoImageWindow.SetFillType(ImageWindow.EFillType.FT_SINGLE);
            logoImageWindow.SetImage(App.SurfaceManager().CreateSurface("IDB_CK_LOGO", true));
            logoImageWindow.SetCellPos(0, 0, 2, 1);
            // The logo's outset reuses the TITLE_TEXT_Y constant, so changing that constant also
            // moves the logo.
            logoImageWindow.SetOutsetSpacing((int)CFeaturedAppWindow.TITLE_TEXT_Y, 0, 0, 0);
            logoImageWindow.SetAlign(12);
            logoImageWindow.SetFlag(FLAG_USE_DISPLAY_CLIP_AREA,true);
            logoImageWindow.SetPercentHeight(30,0,0);
            winBackgroundSc.AddToFront(logoImageWindow);

            // First row contain of image and text
            // Image container that contain image
            WindowTransparent imgContainer = new WindowTransparent();
            imgContainer.SetPercentWidth(25,0,0);
            imgContainer.SetHeightByContent(0,0);
            // Despite its field name, m_logoImageWindow is the picture in row 1, not the logo of
            // row 0, and SetLogoImage replaces this picture. It starts with a default user picture
            // at scale 1.
            m_logoImageWindow = new ScaledURLImageWindow();
            m_logoImageWindow.SetScale(1);
            m_logoImageWindow.SetFillType(ImageWindow.EFillType.FT_SINGLE);
            m_logoImageWindow.SetImage(App.SurfaceManager().CreateSurface("IDB_USER_PIC", true));
            // Align 34 sets bits 2 and 32. ScaledURLImageWindow.Paint reads these as the right
            // edge and the vertical centre, so the picture's right edge sits on its window's right
            // edge and the picture is centred vertically.
            m_logoImageWindow.SetAlign(34);
            imgContainer.SetCellPos(0, 1, 1, 1);
            imgContainer.AddToFront(m_logoImageWindow);
            winBackgroundSc.AddToFront(imgContainer);
            
           
            // Description text container that contain string window
            WindowTransparent descrTextContainer = new WindowTransparent();
            // This text is only the initial content; SetDescriptionText replaces it using the same
            // font.
            m_descriptionTextWindow = new TextWindow((XString)"TESSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSST", CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            m_descriptionTextWindow.SetPercentWidth(80, 0, 0);
            m_descriptionTextWindow.SetPercentHeight(100, 0, 0);
            m_descriptionTextWindow.SetAlign(33);

            // The description cell is 60 percent wide and 35 percent high, and the text fills 80
            // percent of that width.
            descrTextContainer.SetPercentHeight(35,0,0);
            descrTextContainer.SetPercentWidth(60, 0, 0);
            descrTextContainer.AddToFront(m_descriptionTextWindow);
            descrTextContainer.SetCellPos(1, 1, 1, 1);
            winBackgroundSc.AddToFront(descrTextContainer);

            // Second row contain of 2 buttons
            // Left cell contain skip button
            Window skipButtonContainer = new Window(false);

            WindowTransparent skipButtonLeftContainer = new WindowTransparent();
            CImageButton skipButtonLeft = new CImageButton();

            skipButtonLeft.AddImage("IDB_SHOP_CARD_BUTTON", 0, 0);
            skipButtonLeft.SetText((XString)"SKIP", 12);
            skipButtonLeft.SetLayoutType(ELayoutType.LT_ALIGN);
            skipButtonLeft.SetAlign(18);
            skipButtonLeft.setCommand(GlobalEventIds.EventId_ButtonSkip, null, null, null);
            skipButtonLeft.SetFlag(FLAG_USE_DISPLAY_CLIP_AREA, true);

            skipButtonLeftContainer.SetPercentWidth(50,0,0);
            skipButtonLeftContainer.SetCellPos(0, 0, 1, 1);
            skipButtonLeftContainer.AddToFront(skipButtonLeft);
            skipButtonLeftContainer.SetOutsetSpacing(0, 0, (int)new SScreenAdaptingConstant(65, 130, -1), (int)new SScreenAdaptingConstant(40, 80, 80));
            skipButtonContainer.AddToFront(skipButtonLeftContainer);

            // Right cell contain get it button
            WindowTransparent skipButtonRightContainer = new WindowTransparent();
            CImageButton skipButtonRight = new CImageButton();

            skipButtonRight.AddImage("IDB_SHOP_CARD_BUTTON", 0, 0);
            skipButtonRight.SetText((XString)"GET IT!", 12);
            skipButtonRight.SetLayoutType(ELayoutType.LT_ALIGN);
            skipButtonRight.SetAlign(17);
            // Get It sends Eventid_ButtonClickHere, the only command for which OnCommand launches
            // m_redirectUrl.
            skipButtonRight.setCommand(GlobalEventIds.Eventid_ButtonClickHere, null, null, null);
            skipButtonRight.SetFlag(FLAG_USE_DISPLAY_CLIP_AREA, true);

            skipButtonRightContainer.SetPercentWidth(50,0,0);
            skipButtonRightContainer.SetCellPos(1, 0, 1, 1);
            skipButtonRightContainer.AddToFront(skipButtonRight);
            skipButtonRightContainer.SetOutsetSpacing(0, (int)new SScreenAdaptingConstant(40, 80, 80), (int)new SScreenAdaptingConstant(65, 130, -1), 0);
            skipButtonContainer.AddToFront(skipButtonRightContainer);

            skipButtonContainer.SetCellPos(0, 2, 2, 1);
            winBackgroundSc.AddToFront(skipButtonContainer);

            // The grid is added after the background image, so AddToFront puts it over that image.
            this.AddToFront(winBackgroundSc);
        }

        public override void Dispose()
        {
            // Surfaces are released under the same names the constructor loaded for the
            // background, the logo and the buttons, before base.Dispose is called.
            App.SurfaceManager().ReleaseSurface("IDB_DIALOG_WINDOW_BG");
            App.SurfaceManager().ReleaseSurface("IDB_CK_LOGO");
            App.SurfaceManager().ReleaseSurface("IDB_SHOP_CARD_BUTTON");

            surface = null;
            base.Dispose();
        }

        public void SetImageUrl(XString url)
        {
        }

        public void SetDescriptionText(XString text)
        {
            m_descriptionTextWindow.SetText((string)text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        }

        public void SetLogoImage( ICRenderSurface surface)
        {
            // HD screens draw the picture at twice its size. ScaledURLImageWindow multiplies the
            // image's width and height by this factor both when positioning and when drawing.
            if(App.IsHD())
            {
                m_logoImageWindow.SetScale(2.0f);
            }
            else
            {
                m_logoImageWindow.SetScale(1.0f);
            }

            m_logoImageWindow.SetImage(surface);
        }

        public void SetRedirectUrl(XString redirectURL)
        {
            // The address is only stored here and is read when Get It is pressed, so it must be
            // set before then to take effect.
            m_redirectUrl = redirectURL;
        }

        public override void Update()
        {
        }

        public override void OnCommand(ref Event e) 
        {
            switch (e.m_cmd)
            {
                case GlobalEventIds.Eventid_ButtonClickHere:
                    Close();
                    ICCore.GetInstance().LaunchURL(m_redirectUrl.ToChar());
                    e.Clear();
                    break;
                
                case GlobalEventIds.EventId_ButtonSkip:
                // This id closes the dialog exactly as Skip does, without launching anything.
                case 2535475076u:
                    Close();
                    e.Clear();
                    break;                 
            }
        }

        //============================================================
        // Private Section
        //============================================================
        private TextWindow m_descriptionTextWindow;
        private ScaledURLImageWindow m_logoImageWindow;

        private XString m_redirectUrl = new XString();

        private ICRenderSurface surface;

}

/// <summary>
/// An ImageWindow whose Paint draws its surface scaled by m_scale on both axes and positions it by
/// the window's alignment bits, without calling the base Paint.
/// </summary>
public class ScaledURLImageWindow : ImageWindow
{
    float m_scale;

    /// <summary>
    /// Turns the anchor point (ax, ay) into the image's top-left corner using the alignment bits
    /// and the scaled image size. It then draws inside a pushed transform, so the scale and
    /// translation end at PopTransform.
    /// </summary>
    private void DrawScaledImage(ref ICGraphics2d g, ICRenderSurface img, int ax, int ay, int align = 0, int transform = 0, float sx = 1, float sy = 1)
    {
        if (img != null)
        {
            // Bit 64 skips the anchoring adjustment, as do align 0 and align 9 (bits 1 and 8). In
            // those cases the anchor is already the top-left corner.
            if ((align & 64) == 0 && align != 0 && align != 9)
            {
                uint imgW, imgH;
                img.GetWidthAndHeight(out imgW, out imgH);
                // The offsets use the scaled size: a 64 by 64 image at scale 2 counts as 128 by
                // 128.
                imgW = (uint)((float)(imgW) * sx);
                imgH = (uint)((float)(imgH) * sy);
                
                // Horizontally, bit 4 centres the image by subtracting half its width, and bit 2
                // on its own right-aligns it by subtracting the full width. Bit 1, or bits 1 and 2
                // together, leave ax as the left edge.
                if ((align & 4) == 4)
                {
                    ax -= (int)(imgW / 2);
                }
                else
                {
                    if ((align & 3) != 3)
                    {
                        if ((align & 1) != 1)
                        {
                            if ((align & 2) == 2)
                            {
                                ax -= (int)imgW;
                            }
                        }
                    }
                }
                // Vertically the same pattern applies: bit 32 centres, bit 16 on its own puts the
                // anchor at the bottom, and bit 8 (alone or with 16) keeps it at the top.
                if ((align & 32) == 32)
                {
                    ay -= (int)(imgH / 2);
                }
                else
                {
                    if ((align & 24) != 24)
                    {
                        if ((align & 8) != 8)
                        {
                            if ((align & 16) == 16)
                            {
                                ay -= (int)imgH;
                            }
                        }
                    }
                }
            }

            g.PushTransform();
            // The clip is reset to a 10000 by 10000 area so that a scaled image is not cut by an
            // earlier, smaller clip.
            g.SetClip(0u, 0u, 10000u, 10000u);

            ICGraphics2d.Flip flip = ICGraphics2d.Flip.FLIP_NONE;
            // Paint always passes transform 0, which matches no case, so the image is drawn
            // unflipped and unrotated. Values 1 to 7 pick a flip, a rotation, or both.
            switch (transform)
            {
                case 5:
                    g.Rotate(CMathFixed.Int32ToFixed(90));
                    break;
                case 3:
                    flip = ICGraphics2d.Flip.FLIP_BOTH;
                    break;
                case 6:
                    g.Rotate(CMathFixed.Int32ToFixed(270));
                    break;
                case 2:
                    flip = ICGraphics2d.Flip.FLIP_HORIZONTAL;
                    break;
                case 7:
                    flip = ICGraphics2d.Flip.FLIP_HORIZONTAL;
                    g.Rotate(CMathFixed.Int32ToFixed(90));
                    break;
                case 1:
                    flip = ICGraphics2d.Flip.FLIP_VERTICAL;
                    break;
                case 4:
                    flip = ICGraphics2d.Flip.FLIP_HORIZONTAL;
                    g.Rotate(CMathFixed.Int32ToFixed(270));
                    break;
            }

            // Scale is applied before Translate, so the translation is in scaled units; dividing
            // by the factor here lands the image on the pixel position computed above. Example: a
            // 200 by 100 window, a 64 by 64 image, scale 2 and align 34 give ax = 200 - 128 = 72
            // and ay = 50 - 64 = -14. These become 36 and -7, and scaling by 2 brings them back to
            // 72 and -14. The cast truncates, so an odd offset can shift by one pixel.
            ax = (int)((float)ax / sx);
            ay = (int)((float)ay / sy);

            g.Scale(CMathFixed.FloatToFixed(sx), CMathFixed.FloatToFixed(sy));
            g.Translate(CMathFixed.Int32ToFixed(ax), CMathFixed.Int32ToFixed(ay));
            g.Draw(img, flip);
            g.PopTransform();
        }
    }

    public void SetScale(float scale)
    {
        m_scale = scale;
    }

    /// <summary>
    /// Picks the anchor point inside the window from the alignment bits. When no side bit is given
    /// it adds the centre bit, so DrawScaledImage always receives one horizontal and one vertical
    /// choice.
    /// </summary>
    public override void Paint(ref ICGraphics2d g)
    {
        int align = Align();

        int px;
        if ((align & 1) != 0)
        {
            px = 0;
        }
        else if ((align & 2) != 0)
        {
            px = Width();
        }
        else
        {
            align |= 4;
            px = Width() / 2;
        }

        int py;
        if ((align & 8) != 0)
        {
            py = 0;
        }
        else if ((align & 16) != 0)
        {
            py = Height();
        }
        else
        {
            align |= 32;
            py = Height() / 2;
        }

        // Nothing is drawn until an image surface has been set.
        if (m_imageSurface != null)
        {
            DrawScaledImage(ref g,  m_imageSurface, px, py, align, 0, m_scale, m_scale);
        }
    }
}
