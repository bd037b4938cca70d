/*
 * A checkbox widget built from stacked image layers: a background, a check mark shown while
 * checked, and a pressed overlay shown between pointer press and release. While active it clears
 * every pointer press, drag and release it receives. Each release flips the checked state,
 * refreshes the check mark and tunnels a selected or deselected command carrying the box's id.
 * SetChecked changes state without sending a command. Dispose releases the three surfaces by the
 * same names the constructor created them with.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using com.zenmetor.shared;

public class CCheckBox : Window
{
    public CCheckBox(int id)
        : base(false)
    {
        m_checked = false;
        m_isAcitve = true;
        
        m_id = id;

        SetWidthByContent(0, 0);
        SetHeightByContent(0, 0);
        {
            ImageWindow w = new ImageWindow();
            w.SetFillType(ImageWindow.EFillType.FT_SINGLE);
            w.SetImage(App.SurfaceManager().CreateSurface("IDB_CHECKBOX_BG_TRANSPARENT", true));
            AddToFront(w);
            w.setDebugBorders(true);
        }
        
        m_checkWindow = new ImageWindow();
        m_checkWindow.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        m_checkWindow.SetImage(App.SurfaceManager().CreateSurface("IDB_CHECKBOX_CHECK", true));
        // Hidden at start to match m_checked being false, since UpdateCheckStatus only runs on
        // later state changes.
        m_checkWindow.Hide();
        AddToFront(m_checkWindow);
        
        m_pressedCheckWindow = new ImageWindow();
        m_pressedCheckWindow.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        m_pressedCheckWindow.SetImage(App.SurfaceManager().CreateSurface("IDB_CHECKBOX_CHECK_PRESSED", true));
        m_pressedCheckWindow.Hide();
        AddToFront(m_pressedCheckWindow);
    }
    
    /// <summary>
    /// Each release uses the same resource name as one CreateSurface call in the constructor, so
    /// the three requests are balanced.
    /// </summary>
    public override void Dispose()
    {
        App.SurfaceManager().ReleaseSurface("IDB_CHECKBOX_BG_TRANSPARENT");
        App.SurfaceManager().ReleaseSurface("IDB_CHECKBOX_CHECK");
        App.SurfaceManager().ReleaseSurface("IDB_CHECKBOX_CHECK_PRESSED");
        base.Dispose();
    }
    
    public override void OnPointerEvent(ref Event e)
    {
        // When inactive the event is returned without Clear, and the check state cannot change.
        if (!m_isAcitve) return;
        
        switch (e.m_type)
        {
            // Drags are cleared but change nothing, so the state only flips on release.
            case Event.EType.POINTER_DRAGGED:
                 e.Clear();
                break;
            
            case Event.EType.POINTER_PRESSED:
                HandlePointerPressed();
                e.Clear();
                break;
            
            case Event.EType.POINTER_RELEASED:
                HandlePointerReleased();
                e.Clear();
                break;
        }
    }
    
    public bool IsCheched()
    {
        return m_checked;
    }
    
    public int GetId()
    {
        return m_id;
    }
    
    /// <summary>
    /// Updates the check mark but tunnels no command, unlike a pointer release.
    /// </summary>
    public void SetChecked(bool isChecked)
    {
        m_checked = isChecked;
        UpdateCheckStatus();
    }

    public void SetActive(bool isActive)
    {
        m_isAcitve = isActive;
    }

    void UpdateCheckStatus()
    {
        if (m_checked)
        {
            m_checkWindow.Show();
        }

        else
        {
            m_checkWindow.Hide();
        }
    }

    void HandlePointerPressed()
    {
        m_pressedCheckWindow.Show();
    }

    /// <summary>
    /// For example, releasing an unchecked box hides the pressed overlay, sets m_checked to true,
    /// shows the check mark and tunnels EventId_CheckBoxSelected with m_id.
    /// </summary>
    void HandlePointerReleased()
    {
        m_pressedCheckWindow.Hide();

        m_checked = !m_checked;

        UpdateCheckStatus();

        if (m_checked)
        {
            WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_CheckBoxSelected, m_id, null, null);
        }

        else
        {
            WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_CheckBoxDeselected, m_id, null, null);
        }
    }
    
    private ImageWindow m_checkWindow;
    private ImageWindow m_pressedCheckWindow;
    bool m_checked;
    int m_id;
    bool m_isAcitve;
};
