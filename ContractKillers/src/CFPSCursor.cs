/*
 * A first-person aiming cursor that keeps the aim point fixed at the screen centre and turns the
 * camera as the pointer drags. A tap, meaning a press and release with no move in between, queues
 * a shot when the settings turn the on-screen fire button off. UpdateImpl fires that queued shot
 * on its next run. The onPointer handlers and UpdateImpl share the pressed, moved and fire flags.
 * HandleShot swaps the crosshair presenter to its on-shot animation, and UpdateImpl restores the
 * normal animation once that one finishes.
 */
using System.Windows;
using com.zenmetor.shared;

public class CFPSCursor : DGCursor
{
    // members
    int m_screenCenterX;
    int m_screenCenterY;
    
    /// <summary>
    /// Crosshair animation, drawn at the aim point and advanced on every update.
    /// </summary>
    SG_Presenter m_pPresenterScopeOff;
    
    int m_pressedPosX;
    int m_pressedPosY;
    /// <summary>
    /// Camera angles read on press and read again on every move, so each move turns from the
    /// current angle.
    /// </summary>
    float m_pressedAngleV;
    float m_pressedAngleH;
    /// <summary>
    /// Set on press; the moved flag cancels a tap, and the fire flag holds a tap shot until
    /// UpdateImpl or HandleShot clears it.
    /// </summary>
    bool m_bIsPointerPressed;
    bool m_bIsPointerMoved;
    bool m_bIsFirePressed;
    
    /// <summary>
    /// True from a shot until the on-shot animation finishes.
    /// </summary>
    bool m_bIsShooting;
    
    bool m_bShowCross;
    //------------------------------------------

    // construction
    public CFPSCursor () 
    {
        m_pressedPosX = 0;
        m_pressedPosY = 0;
        m_pressedAngleV = 0.0f;
        m_pressedAngleH = 0.0f;
        m_bIsPointerPressed = false;
        m_bIsPointerMoved = false;
        m_bIsFirePressed = false;
        
        m_bIsShooting = false;
        
        m_bShowCross = true;
        //--------------------------
        
        m_pPresenterScopeOff = null;
        
        // The centre is computed only here, and GetAimX and GetAimY return these values.
        m_screenCenterX = App.DGH ().GetScreenWidth () / 2;
        m_screenCenterY = App.DGH ().GetScreenHeight () / 2;
        
        // The normal scope animation is the resting state, and UpdateImpl returns to it after each
        // shot.
        m_pPresenterScopeOff = new SG_Presenter ( AnimationConst.CIID.CID_PISTOLS, AnimationConst.ISID.ISID_SCOPE_OFF );
        m_pPresenterScopeOff.SetSGInstance ( App.SGInstance () );
        m_pPresenterScopeOff.m_pSGInstance.LoadArchetypeCharacter ( (int) AnimationConst.CIID.CID_PISTOLS, (int) AnimationConst.ISID.ISID_SCOPE_OFF );
        m_pPresenterScopeOff.SetAnimation ( AnimationConst.ANTIID.ANTID_SCOPE_OFF_NORMAL, true );
    }
    //------------------------------------------

    public override void Dispose ()
    {
        m_pPresenterScopeOff = null; // autodelete in framework
        base.Dispose ();
    }

    // overridden methods
    public override int GetAimX () 
    {
        return m_screenCenterX;
    }
    
    public override int GetAimY () 
    {
        return m_screenCenterY;
    }
    
    public override void ShowCross ( bool isEnable )
    {
        m_bShowCross = isEnable;
    }

    public override void onFire ()
    {
        HandleShot ();
    }

    public override void onPointerMove ( int x , int y , int dx , int dy ) 
    {
        // Set before the camera check, so even without a camera a drag keeps the release from
        // firing.
        m_bIsPointerMoved = true;
        
        DGCamera camera = App.DGH ().getCSwerveGame ().m_pCamera;
        if ( camera == null )
            return;

        float dxF = (float)  dx;
        float dyF = (float)  dy;

        m_pressedAngleV = camera.GetAngleV ();
        m_pressedAngleH = camera.GetAngleH ();
        
        // Deltas are scaled by 0.1, e.g. a drag with dx 20 lowers the horizontal angle by 2.
        float speedReduceCoeff = 0.1f;
    
        float vAngle = m_pressedAngleV - dyF * speedReduceCoeff;
        float hAngle = m_pressedAngleH - dxF * speedReduceCoeff;

        camera.SetAngleV ( vAngle, false );
        camera.SetAngleH ( hAngle, false );
    }

    public override void onPointerBreak () 
    {
        m_bIsPointerPressed = false;
        m_bIsPointerMoved = false;
        m_bIsFirePressed = false;
    }
    
    public override void onPointerPressed ( int x , int y ) 
    {
        m_bIsPointerPressed = true;
        
        m_pressedPosX = x;
        m_pressedPosY = y;
        
        DGCamera camera = App.DGH ().getCSwerveGame ().m_pCamera;
        if ( camera == null )
            return;

        m_pressedAngleV = camera.GetAngleV ();
        m_pressedAngleH = camera.GetAngleH ();
    }

    public override void onPointerReleased () 
    {
        // A tap fires only when the fire button is off, the pointer went down on this cursor and
        // did not move; any other release clears a pending tap.
        if ( !App.Settings().IsFireButtonEnabled() 
            && m_bIsPointerPressed 
             && !m_bIsPointerMoved )
            m_bIsFirePressed = true;
        else
            m_bIsFirePressed = false;

        m_bIsPointerPressed = false;
        m_bIsPointerMoved = false;
    }
    
    public override void DrawImpl ()
    {
        DrawCross ();
        // The reloading text is drawn only on low-end devices.
        if ( App.IsLowEnd () ) 
            DrawReloadingMessage ();
    }
    
    public override void UpdateImpl ( int timeElapsedMS )
    {
        // A queued tap shoots only while the player instance reports IsNeedHide and not
        // IsInProgress; otherwise the tap is dropped rather than kept.
        if ( m_bIsFirePressed && !App.Settings().IsFireButtonEnabled() )
        {
            if ( DRADARIA_Player.GetInstance().IsNeedHide() && !DRADARIA_Player.GetInstance().IsInProgress() )
                HandleShot ();
            else
                m_bIsFirePressed = false;
        }

        // Once the on-shot animation ends, the resting animation returns so the next shot can
        // start it again.
        if ( m_bIsShooting && m_pPresenterScopeOff.HasFinished () )
        {
            m_pPresenterScopeOff.SetAnimation ( AnimationConst.ANTIID.ANTID_SCOPE_OFF_NORMAL, true );
            m_bIsShooting = false;
        }
        
        // The presenter advances by WindowApp.DeltaTimeMS(), not by the timeElapsedMS argument.
        m_pPresenterScopeOff.Update ( WindowApp.DeltaTimeMS () );
    }
    
    public override void InitImpl () 
    {
        // Camera wandering is set from the active weapon here and again on each weapon switch.
        App.DGH ().getCSwerveGame ().m_pCamera.SetWanderngByActiveWeapon ();
    }
    
    public override void DeInitImpl () 
    {
    }

    public override void onWeaponSwitch ()
    {
        App.DGH ().getCSwerveGame ().m_pCamera.SetWanderngByActiveWeapon ();
    }
    
    // private methods    
    void HandleShot () 
    {
        // Takes the shot at the screen centre only when the active weapon is ready and has bullets
        // left.
        CDH_Weapon weapon = App.DGH ().GetGamePlayManager ().GetActiveWeapon ();
        if ( !GlobalFunctions.CHECK ( weapon != null, "Invlid pointer to current weapon" ) )
            return;
            
        if ( weapon.IsReadyForUse () && App.DGH ().GetGamePlayManager ().GetActiveWeapon ().bulletsLeft () > 0 )
        {
            App.DGH ().getCSwerveGame ().Shot ( GetAimX () , GetAimY () );
            
            m_pPresenterScopeOff.SetAnimation ( AnimationConst.ANTIID.ANTID_SCOPE_OFF_ON_SHOT, false );
            
            m_bIsShooting = true;
        }
        
        // Cleared whether or not a shot was taken, so a tap that cannot fire is discarded rather
        // than retried.
        m_bIsFirePressed = false;
    }
    
    void DrawCross () 
    {
        if ( !m_bShowCross )
            return;

        m_pPresenterScopeOff.Draw ( GetAimX (), GetAimY () );
    }

    void DrawReloadingMessage () 
    {
        CDH_Weapon weapon = App.DGH ().GetGamePlayManager ().GetActiveWeapon ();
        if ( !GlobalFunctions.CHECK ( weapon != null, "Invlid pointer to current weapon" ) )
            return;
            
        if ( !weapon.DoesShowReloadingMessage () )
            return;
        
        CFont font = CFontMgr.GetInstance ().GetFont ( eGameFont.FONT_TEXT );
        if ( !GlobalFunctions.CHECK ( font != null, "Invalid pointer to font" ) )
            return;
            
        CStrWChar ws = (CStrWChar) CUtility.GetString ( "IDS_RELOADING" );
        
        int posX = GetAimX ();
        int posY = GetAimY ();
      
        // Centres the text on the aim point by moving left half its width and up half the font
        // height.
        font.PaintText ( ws.ToString () , ws.GetLength () ,  posX - font.MeasureTextWidth ( ws.ToString () ) / 2, posY - font.GetFontHeight () / 2 );
    }
    //------------------------------------------
}
