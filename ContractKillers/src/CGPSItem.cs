/*
 * Clickable map icons with a position, a size taken from their image, and optional blinking and
 * pressed overlays. Positions are stored in logical units and multiplied by a per-resolution scale
 * when read, so GetRect, CheckHit and Paint all work in screen pixels. Surfaces come from the
 * surface manager, and each image setter releases the previous surface before creating the next;
 * Dispose releases whatever is still held. CGPSShop is one such icon: it loads its own images and
 * caption, starts blinking during the tutorial, and reports clicks to a listener.
 */
using System.Xml.Serialization;
using com.zenmetor.shared;


public abstract class CGPSItem
{
    [XmlElement("posX")]
    public int PosX;

    [XmlElement("posY")]
    public int PosY;    

    [XmlElement("image")]
    public string Image;

    protected int m_x;
    protected int m_y;
    protected int m_width;
    protected int m_height;
    protected float m_attractSpeed;
    protected bool m_isBlinking;
    protected bool m_isPressed;
    protected uint m_pressedTime;
    protected bool m_visible;
    private ICRenderSurface m_image;
    private ICRenderSurface m_blinkingImage;
    private ICRenderSurface m_pressImage;
    /// <summary>
    /// Multipliers from stored to screen coordinates: 2 for HD on XGA or VGA, 1 without HD.
    /// </summary>
    private float RES_SCALE_X;
    private float RES_SCALE_Y;

    public abstract void Update(int deltaMs);
    public abstract void Save(XDictionary root);
    public abstract void Load(XDictionary root);
    public abstract void OnClick();

    public virtual void Dispose()
    {
        if (m_image != null)
            App.SurfaceManager().ReleaseSurface(m_image);
        if (m_blinkingImage != null)
            App.SurfaceManager().ReleaseSurface(m_blinkingImage);
        if (m_pressImage != null)
            App.SurfaceManager().ReleaseSurface(m_pressImage);
    }

    public CGPSItem()
	{
		m_attractSpeed = 0.0f ;
        m_image = null;
        m_blinkingImage = null;
        m_pressImage = null;
        m_isBlinking = false;
        m_isPressed = false;
        m_visible = true;

        if (App.IsHD())
        {
            if (App.IsXGA() || App.IsVGA())
            {
                RES_SCALE_X = 2.0f;
                RES_SCALE_Y = 2.0f;
            }
        }
        else
        {
            RES_SCALE_X = RES_SCALE_Y = 1.0f;
        }
    }

    public virtual void SetBlinking(bool blink)
    { 
        m_isBlinking = blink; 
    }

    public bool GetPressed() 
    { 
        return m_isPressed; 
    }

    public virtual void SetPressed(bool press) 
    { 
        m_isPressed = press;
        m_pressedTime = ICStdUtil.GetUpTimeMS() ; 
    }

    public virtual void Paint(ref ICGraphics2d g, int sx = 0, int sy = 0)
    {
        if (m_isBlinking)
        {
            int BLINK_TICK = 800;
            // Triangle pulse with an 800 ms period: t % 800 minus 400, made absolute, divided by
            // 800, plus 0.5. This gives 1.0 at t=0, 0.5 at t=400 and 1.0 again at t=800.
            float scale = (MathLib.Abs((int)(ICStdUtil.GetUpTimeMS() % BLINK_TICK) - BLINK_TICK / 2) / (BLINK_TICK * 1.0f)) + 0.5f;
            App.DGH().DrawImage(m_blinkingImage, GetRect().GetCenterX() + sx, GetRect().GetCenterY() + sy, scale, 0, 0, 0.0f, 48);
        }

        if (m_isPressed && m_pressImage != null)
        {
            // The press overlay grows from scale 0 to 1 over the first 100 ms after SetPressed, so
            // 50 ms gives 0.5, and it stays at 1 afterwards.
            uint deltaTime = ICStdUtil.GetUpTimeMS() - m_pressedTime;
            float scale = (float)MathLib.Clamp(deltaTime / 100.0, 0.0, 1.0);
            App.DGH().DrawImage(m_pressImage, GetRect().GetCenterX() + sx, GetRect().GetCenterY() + sy, scale, 0, 0, 0.0f, 48);
        }
    }

    public virtual CRectangle GetRect()
    {
        // The position is scaled, but the width and height are the raw image size.
        return new CRectangle(GetX(), GetY(), m_width, m_height) ;
    }

    public virtual bool CheckHit(int x, int y, ref CGPSItem hittedItem)
    {
        if (!m_visible)
            return false;
        CRectangle rect = GetRect();
        // Strict comparisons leave the rectangle's border outside the hit area. On a miss
        // hittedItem is set to null, whereas a hidden item returns false before touching it.
        if (x > rect.m_x && x < rect.m_x + rect.m_dx && y > rect.m_y && y < rect.m_y + rect.m_dy)
        {
            hittedItem = this;
            return true;
        }
        hittedItem = null;
        return false;
    }

    public virtual void SetPos(int x, int y)
    {
        m_x = x;
        m_y = y;
    }

    public virtual void SetScaledPos(int x, int y)
    {
        // Converts screen units to stored units with truncation: x=41 at scale 2 stores 20, which
        // GetX later reports as 40.
        m_x = (int)(x / RES_SCALE_X);
        m_y = (int)(y / RES_SCALE_Y);
    }

    public virtual void SetSize(int width, int height)
    {
        m_width = width;
        m_height = height;
    }

    public virtual int GetX() { return (int)(m_x * RES_SCALE_X); }
    public virtual int GetY() { return (int)(m_y * RES_SCALE_Y); }
    public virtual int GetWidth() { return (int)(m_width); }
    public virtual int GetHeight() { return (int)(m_height); }

    public virtual void SetImage(string imageId)
    {
        if (m_image != null)
            App.SurfaceManager().ReleaseSurface(m_image);

        m_image = App.SurfaceManager().CreateSurface(imageId, true);

        // The item's size is reset to the new image's dimensions, so SetImage overrides any
        // earlier SetSize.
        uint wd = 0, hg = 0; 
        m_image.GetWidthAndHeight(out wd, out hg);
        SetSize((int)wd, (int)hg);
    }

    public virtual void SetBlinkingImage(string imageId)
    {
        if (m_blinkingImage != null)
            App.SurfaceManager().ReleaseSurface(m_blinkingImage);

        m_blinkingImage = App.SurfaceManager().CreateSurface(imageId, true);
    }

    public virtual void SetPressImage(string imageId)
    {
        if (m_pressImage != null)
            App.SurfaceManager().ReleaseSurface(m_pressImage);

        m_pressImage = App.SurfaceManager().CreateSurface(imageId, true);
    }
    
    public virtual ICRenderSurface GetImage() { return m_image; }
	public virtual float AttractSpeed() { return m_attractSpeed; }
    public virtual void SetAttractSpeed(float speed) { m_attractSpeed = speed; }
    public virtual void UpdateState() { }

    public virtual void SetVisible(bool visible)
    {
        m_visible = visible;
    }

};

public class CGPSShop : CGPSItem
{
    private CGPSShopListener m_listener;
    private CFont m_pFont;
    private int m_captionWidth;
    private XString m_caption = new XString();

    public CGPSShop()
    {
        m_listener = null;
        SetImage("IDB_SHOP");
        m_pFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        m_caption = (XString)CUtility.GetString("IDS_MENU_STORE");
        m_captionWidth = App.DGH().GetTextWidth(m_caption.ToChar(), m_pFont);
        SetPressImage("IDB_GPS_ROUND_ICON_ANIM");
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public override void Update(int deltaMs)
    {
        // This only turns blinking on; nothing here turns it off once the tutorial's shop blink
        // ends.
        if (App.TutorialManager().IsPlayerInTutorial())
        {
            if (App.TutorialManager().IsMapShopBlink())
                SetBlinking(true);
        }
    }

    public override void Save(XDictionary root)
    {
    }

    public override void OnClick()
    {
        // Clicks are ignored when no listener has been set.
        if (m_listener != null)
            m_listener.OnShopItemSelected(this);
    }

    public override void Paint(ref ICGraphics2d g, int sx = 0, int sy = 0)
    {
        // Draws the base image at the top-left, then the base class overlays the centred blink and
        // press images, then the caption.
        App.DGH().DrawImage(GetImage(), GetX() + sx, GetY() + sy, 1.0f, 0, 0, 0.0f, 0);
        base.Paint(ref g, sx, sy);

        // The caption is centred under the icon: X=100, width 80 and caption width 40 give
        // 100+40-20=120.
        m_pFont.PaintText((string)m_caption, -1, (GetX()) + (GetWidth() / 2) - (m_captionWidth / 2) + sx, GetY() + GetHeight() + sy);
    }


    public override void Load(XDictionary root)
    {
    }

    public override void SetBlinking(bool blink)
    {
        // Skipping an unchanged state avoids recreating the blink surface on every Update call
        // during the tutorial.
        if (m_isBlinking == blink)
            return;

        m_isBlinking = blink;

        if (blink)
        {
            SetBlinkingImage("IDB_GPS_ROUND_ICON_ANIM_TUTORIAL");
        }
    }

    public void SetListener(CGPSShopListener listener)
    {
        m_listener = listener;
    }
}
