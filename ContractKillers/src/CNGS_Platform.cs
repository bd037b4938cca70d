/*
 * Provides one shared platform object, created on first use by GetInstance, which owns an Xbox
 * Live social interface and reports the display size. Its dialog and Game Center hooks do nothing
 * here and are virtual so they can be overridden.
 */
using System;
using System.Windows;

using com.zenmetor.shared;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Info;

public class CNGS_Platform : com.zenmetor.shared.CSingleton
{
    private const uint ClassId_CNGS_Platform = 0xeaf5aa27;//CRCClassId("CNGS_Platform");

    /// <summary>
    /// Created by init, so it is set after construction and after Reset, and getSocialInterface
    /// hands out this same object.
    /// </summary>
    private CXboxLiveInterface m_xboxLiveInterface;
    public CNGS_Platform() : base(ClassId_CNGS_Platform)
    {
        init();
    }

    public void Dispose()
    {
        destroy();
    }

    private static CSingleton mInstance = null;

    /// <summary>
    /// The first call builds the instance and later calls return the cached one. The field is typed
    /// CSingleton, so the as cast restores the concrete type.
    /// </summary>
    public static CNGS_Platform GetInstance()
    {
        if (mInstance == null)
            mInstance = new CNGS_Platform();

        return mInstance as CNGS_Platform;
    }

    public virtual void showPromptMessageDialog(CStrWChar message, CNGSMessagePrompt pPromptMessage, CVector<CStrWChar> pButtonLabels = null, bool bVertical = true) { }
    public virtual void showGenericTextEntryDialog(CStrWChar message, CDialogFunctor pCallbackFunctor, CVector2d fieldSize, String[] ppText ) { }
    public virtual void showGenericAlertPopup(CStrWChar alertMessage) { }
    public virtual bool isGameCenterAvailable() { return false; }

    /// <summary>
    /// Reads the default adapter's current display mode, so the size reflects the mode at the
    /// moment of the call.
    /// </summary>
    public void GetDeviceScreen(out int w, out int h)
    {
        w = Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
        h = Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
    }

    /// <summary>
    /// Replaces m_xboxLiveInterface with a new object, so callers still holding the old interface
    /// keep using the old one.
    /// </summary>
    public void Reset()
    {
        destroy();
        init();
    }

    /// <summary>
    /// Only the Xbox Live network type yields an interface, and any other value gives null.
    /// </summary>
    public virtual CNGSSocialInterface getSocialInterface( Int32 type )
    {
        CNGSSocialInterface pInterface = null;
        eSocialNetworkType eType = (eSocialNetworkType)type;
        if ( eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE == eType )
        {
            pInterface = m_xboxLiveInterface;
        }
        return pInterface;
    }

    private void init()
    {
        m_xboxLiveInterface = new CXboxLiveInterface();
    }

    private void destroy()
    {
    }
}
