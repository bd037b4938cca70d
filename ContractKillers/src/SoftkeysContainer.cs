/*
 * Provides an invisible softkeys window that may be tied to an owner window. Once the owner is no
 * longer a child of this window's parent, it closes itself, checked on each Update and on one
 * command. A second command sets a flag group when the event names this container and clears it
 * otherwise. Init, OnClosed and Shutdown only defer to the base class.
 */
using com.zenmetor.shared;

public class SoftkeysContainer : WindowTransparent
{
    protected Window owner;
    protected bool updateAppSKOnClose;

    public SoftkeysContainer( Window p_owner = null )
    {
        ClearFlags(96);
        SetFlags(24);
        SetLayoutType(ELayoutType.LT_ALIGN);
        SetAlign(64);

        owner = p_owner;
        updateAppSKOnClose = true;
    }

    public override void Init() 
    {
        base.Init();
    }

    public override void OnClosed() 
    {
        base.OnClosed();
    }

    public override void Shutdown() 
    {
        base.Shutdown();
    }

    public override void Update() 
    {
        if ( owner != null && !Parent().IsChildExisting( owner ) )
        {
            Close();
        }
    }

    public override void OnCommand( ref Event e ) 
    {
        switch ( e.m_cmd )
        {
        // If the owner is gone, the window closes without updating the app softkeys; otherwise the
        // event is cleared.
        case 1687787964:
        {
            if ( owner != null && !Parent().IsChildExisting( owner ) )
            {
                updateAppSKOnClose = false;
                Close();
            }
            else
                e.Clear();
            return;
        }
        case 2117942465:
        {
            if ( e.m_params[0] == (object)this )
                SetFlags( 540672 );
            else
                ClearFlags( 540672 );
        }
        return;
        }
    }

    /// <summary>
    /// Draws nothing itself.
    /// </summary>
    public override void Paint( ref ICGraphics2d g ) {}    
};
