/*
 * Represents a haunt on the GPS map: a positioned icon that owns cameras built from the same data
 * node. The constructor parses the name, info and cameras, takes the lowest camera unlock level as
 * the haunt's own, measures the caption and calls UpdateState. UpdateState picks one of three
 * states from the tutorial and the player level, then passes the update to each camera. Paint,
 * CheckHit and OnClick act on that state. Save writes the name and each camera under a gps_haunt
 * node, and Load passes nodes with a matching name to the cameras.
 */
using System;
using System.Linq;
using com.zenmetor.shared;
using System.Xml.Serialization;

public class CGPSHaunt : CGPSItem
{
    public CGPSHaunt(XDictionary node)
    {
        m_listener = null;

        ParseNode(node);

        // Starting at ushort.MaxValue lets the loop keep the smallest camera unlock level. With no
        // cameras the value stays 65535, so the level difference in UpdateState is negative for
        // any level below that.
        m_unlockLvl = ushort.MaxValue;
        for (int i = 0; i < m_cameras.Size(); ++i)
        {
            if (m_cameras[i].GetUnlockLvl() < m_unlockLvl)
            {
                m_unlockLvl = m_cameras[i].GetUnlockLvl();
            }
        }

        m_pFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        m_lockedCaptionWidth = App.DGH().GetTextWidth(m_lockedCaption.ToChar(), m_pFont);

        // The name width is measured once here so Paint can center the caption under the icon
        // without measuring it again each frame.
        m_nameCaption = m_screenName;
        m_nameCaptionWidth = App.DGH().GetTextWidth(m_nameCaption.ToChar(), m_pFont);

        SetPressImage("IDB_GPS_ROUND_ICON_ANIM");
        UpdateState();
    }
    public override void Dispose()
    {
        DGHelper.SAFE_DELETE_VECTOR<CGPSHauntCamera>(ref m_cameras);

        base.Dispose();
    }

    public override void OnClick()
    {
        if (m_listener != null)
        {
            m_listener.OnHauntSelected(this);
        }
    }
    public override void Update(int deltaMs)
    {
        for (int i = 0; i < m_cameras.Size(); ++i)
        {
            m_cameras.ElementAt(i).Update(deltaMs);
        }
    }
    public override void Paint(ref ICGraphics2d g, int sx = 0, int sy = 0)
    {
        if (m_state != EHauntState.STATE_LOCKED_INVISIBLE)
        {
            if (m_state == EHauntState.STATE_UNLOCKED || m_state == EHauntState.STATE_LOCKED_VISIBLE)
            {
                App.DGH().DrawImage(GetImage(), GetX() + sx, GetY() + sy, 1.0f, 0, 0, 0.0f, 0);

                // Centers the caption horizontally on the icon and places it below the icon, using
                // GetWidth as the vertical offset as well.
                m_pFont.PaintText(m_nameCaption, -1, GetX() + GetWidth() / 2 - m_nameCaptionWidth / 2 + sx, GetY() + GetWidth() + sy);
            }
            base.Paint(ref g, sx, sy);
        }

        // Cameras are painted even when the haunt itself is locked and invisible.
        for (int i = 0; i < m_cameras.Size(); ++i)
        {
            m_cameras.ElementAt(i).Paint(ref g, sx, sy);
        }
    }

    /// <summary>
    /// Cameras get the first chance at the hit, in list order, even when the haunt is hidden. The
    /// haunt's own icon answers only when it is not locked and invisible.
    /// </summary>
    public override bool CheckHit(Int32 x, Int32 y, ref CGPSItem hittedItem)
    {
        for (int i = 0; i < m_cameras.Size(); ++i)
        {
            CGPSHauntCamera camera = m_cameras.ElementAt(i);
            if (camera.CheckHit(x, y, ref hittedItem))
            {
                return true;
            }
        }

        if (m_state == EHauntState.STATE_LOCKED_INVISIBLE)
        {
            return false;
        }

        return base.CheckHit(x, y, ref hittedItem);
    }
    public void SetHauntListener(CGPSHauntListener pListener)
    {
        m_listener = pListener;
    }

    public int GetCameraCount()
    {
        return m_cameras.Size();
    }
    public CVector<CGPSHauntCamera> GetCameras()
    {
        return m_cameras;
    }
    public CGPSHauntCamera GetCameraById(int id)
    {
        for (int i = 0; i < m_cameras.Size(); ++i)
        {
            if (m_cameras[i].GetUniqueId() == id)
            {
                return m_cameras[i];
            }
        }

        return null;
    }

    public override void Save(XDictionary root)
    {
        XDictionary node = new XDictionary();

        // Only the name and the camera data are stored, and Load recomputes the state from the
        // player level.
        node.Add("name", m_name.ToChar());

        for (int i = 0; i < m_cameras.Size(); ++i)
        {
            m_cameras.ElementAt(i).Save(node);
        }

        root.Add("gps_haunt", node);
    }

    public XString GetName()
    {
        return m_name;
    }
    public XString GetScreenName()
    {
        return m_screenName;
    }
    public XString GetDescription()
    {
        return m_description;
    }

    /// <summary>
    /// The tutorial check comes first, and its early return leaves the cameras' states untouched.
    /// Outside the tutorial, the player level minus the unlock level chooses the state. For
    /// example, with a config value of 2 and an unlock level of 10: level 10 or more is unlocked,
    /// level 8 or 9 is locked but visible, and level 7 or less is hidden.
    /// </summary>
    public override void UpdateState()
    {
        if (App.TutorialManager().IsPlayerInTutorial() && !App.TutorialManager().IsHauntVisible(ref m_name))
        {
            m_state = EHauntState.STATE_LOCKED_INVISIBLE;
            m_visible = false;
            return;
        }

        m_visible = true;

        int playerLvl = DRADARIA_Player.GetInstance().GetLvl() - m_unlockLvl;

        if (playerLvl >= 0)
        {
            m_state = EHauntState.STATE_UNLOCKED;
        }
        else if (playerLvl < 0 && playerLvl >= -App.DGH().GetGameConfig().GetIntegerValueByToken("LEVEL_DIFF_HAUNT_BECOME_VISIBLE", true))
        {
            m_state = EHauntState.STATE_LOCKED_VISIBLE;
        }
        else
        {
            m_state = EHauntState.STATE_LOCKED_INVISIBLE;
            m_visible = false;
        }

        for (int i = 0; i < m_cameras.Size(); ++i)
        {
            m_cameras.ElementAt(i).UpdateState();
        }
    }

    public override void Load(XDictionary root)
    {
        // Every gps_haunt entry whose name matches is loaded into the cameras in order, so with
        // duplicates the later entries are applied last.
        for (int i = 0, icount = root.ItemCount("gps_haunt"); i < icount; ++i)
        {
            XDictionary node = root.GetListItem("gps_haunt", i);

            XString name = CXmlHelper.GetAttributeValue(node, "name");

            if (name == m_name)
            {
                LoadCameras(node);
            }
        }

        UpdateState();
    }

    public bool IsUnlocked()
    {
        if (m_state == EHauntState.STATE_UNLOCKED)
        {
            return true;
        }
        return false;
    }

    private void ParseNode(XDictionary node)
    {

        m_name = CXmlHelper.GetAttributeValue(node, "name");
        m_screenName = Window.ResString(CXmlHelper.GetAttributeValue(node, "screenName"));
        XDictionary info = node.Dict("info");
        ParseInfo(info);
        for (int i = 0, icount = node.ItemCount("camera"); i < icount; ++i)
        {
            XDictionary cameraNode = node.GetListItem("camera", i);
            // Each camera receives the haunt's name along with its own node.
            CGPSHauntCamera camera = new CGPSHauntCamera((String)m_name, cameraNode);
            m_cameras.AddElement(camera);
        }
    }

    private void ParseInfo(XDictionary info)
    {
        XString resId = CXmlHelper.GetAttributeValue(info, "image");
        SetImage(resId.ToChar());

        int posX = CXmlHelper.GetAttributeValue(info, "posX").ToInt();
        int posY = CXmlHelper.GetAttributeValue(info, "posY").ToInt();
        m_description = Window.ResString(CXmlHelper.GetAttributeValue(info, "description"));

        SetPos(posX, posY);
    }


    private void LoadCameras(XDictionary root)
    {
        for (int i = 0; i < m_cameras.Size(); ++i)
        {
            m_cameras.ElementAt(i).Load(root);
        }
    }

    private enum EHauntState
    {
        STATE_LOCKED_INVISIBLE = 0,
        STATE_LOCKED_VISIBLE,
        STATE_UNLOCKED
    }

    XString m_name = new XString();
    XString m_screenName = new XString();
    XString m_description = new XString();


    CVector<CGPSHauntCamera> m_cameras = new CVector<CGPSHauntCamera>();
    XString m_lockedCaption = new XString();
    XString m_nameCaption = new XString();
    private CGPSHauntListener m_listener;

    EHauntState m_state;

    int m_unlockLvl;
    int m_lockedCaptionWidth;
    int m_nameCaptionWidth;

    CFont m_pFont;

    /// <summary>
    /// Description and Cameras expose the same fields to XmlSerializer for Deserialize. The Cameras
    /// setter replaces the vector with one built from the given array.
    /// </summary>
    [XmlElement("description")]
    public String Description
    {
        get
        {
            return m_description;
        }
        set
        {
            m_description = (XString)value;
        }
    }

    [XmlArray("cameras")]
    public CGPSHauntCamera[] Cameras
    {
        get
        {
            return m_cameras.GetArrayPtr();
        }
        set
        {
            m_cameras = new CVector<CGPSHauntCamera>(value.Length, value);
        }
    }

    /// <summary>
    /// Reads a haunt from an XML stream with XmlSerializer. The as cast yields null instead of
    /// throwing if the result is not a CGPSHaunt.
    /// </summary>
    public static CGPSHaunt Deserialize(System.IO.FileStream fs)
    {
        var serializer = new XmlSerializer(typeof(CGPSHaunt));
        var res = serializer.Deserialize(fs);
        var dataPainSold = res as CGPSHaunt;
        return dataPainSold;
    }
}
