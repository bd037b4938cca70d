/*
 * Offers the player a reward-credit prompt as a modal text dialog, or an error dialog when there
 * is no reward to offer, and reacts to the dialog's button commands. The constructor builds the
 * dialog and queues it with the game layer, giving its OK and cancel buttons the accept and
 * decline command values that OnCommand switches on. An optional checkbox row lets the player ask
 * for the featured-install prompt to be turned off. If the box is ticked, pressing either button
 * sends one tunnel command. Closing is deferred: Close only raises a flag, and Update performs the
 * real close on its next pass.
 */
using com.zenmetor.shared;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;



public class CAdColonyWindow : Window
{
    /// <summary>
    /// Command values carried by the dialog buttons and matched in OnCommand.
    /// </summary>
    private const uint ACCEPT_BUTTON_PRESSED = 4270795148u;
    private const uint DECLINE_BUTTON_PRESSED = 2827461516u;
    private const uint CANCEL_BUTTON_PRESSED = 2535475076u;
    /// <summary>
    /// Tunnelled to the application when the disable checkbox is ticked.
    /// </summary>
    private const uint ADCOLONY_FEARURED_INSTALLED = 5447855u;

    private int m_rewardCredits = 0;
    /// <summary>
    /// Stays null unless the constructor was called with showCheckBox true, so OnCommand checks for
    /// null before reading it.
    /// </summary>
    private CCheckBox m_cbDisableFeaturedInstall = null;

    private bool m_soundWasEnabled;
    private bool m_musicWasEnabled;

    /// <summary>
    /// Raised by Close and consumed by Update.
    /// </summary>
    private bool m_needToClose;
  
    public CAdColonyWindow( bool showCheckBox = false )
    {
        m_needToClose = false;

        m_rewardCredits = 0;

        // With the count set to zero just above, this check takes the error branch: the error
        // dialog is queued and the window marks itself for closing before any prompt is built.
        if( m_rewardCredits <= 0 )
        {
            ShowErrorDialog();
            return;
        }


        CTextDialog dlg = new CTextDialog();

        if ( showCheckBox )
        {
            dlg.SetTitleText("IDS_ADCOLONY_FEATURED_INSTALL_TITLE");
        }
        else
        {
            dlg.SetTitleText( "IDS_ADCOLONY_SHOW_VIDEO_DIALOG_TITLE" );
        }

        XString txt = new XString("");
        // A count above one picks the plural text, otherwise the single-credit text; the checkbox
        // flag picks the featured-install wording over the video wording.
        if ( m_rewardCredits > 1 )
        {
            if ( showCheckBox )
            {
                txt = ResString( "IDS_ADCOLONY_FEATURED_INSTALL_TEXT" );
            }
            else
            {
                txt = ResString( "IDS_ADCOLONY_SHOW_VIDEO_DIALOG_TEXT" );
            }
        }
        else
        {
            if ( showCheckBox )
            {
                txt = ResString( "IDS_ADCOLONY_FEATURED_INSTALL_ONE_CREDIT_TEXT" );
            }
            else
            {
                txt = ResString( "IDS_ADCOLONY_EARN_ONE_CREDIT" );
            }
        }

        // The credit count is passed as the first format argument, so for 3 credits a {0} in the
        // resource text becomes 3.
        dlg.SetMessageText( new XString( string.Format( txt, m_rewardCredits ) ), null );
        dlg.SetButtons( CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.BUTTON_NONE );
        // The third slot has no button, so it gets uint.MaxValue rather than a command OnCommand
        // handles.
        dlg.SetButtonsCommands( ACCEPT_BUTTON_PRESSED, DECLINE_BUTTON_PRESSED, uint.MaxValue );

        if ( showCheckBox )
        {
            Window checkBoxWnd = new Window();
            checkBoxWnd.SetPercentHeight( 10 );
            checkBoxWnd.SetPercentWidth( 50 );
            checkBoxWnd.SetOutsetSpacing( 0, 0, 0, (int)new SScreenAdaptingConstant( 50, 100, -1 ) );

            TextWindow txtWnd = new TextWindow( ResString( "IDS_ADCOLONY_CHECKBOX_DISABLE_FEATURED_INSTALL" ), CFontMgr.GetInstance().GetFont( eGameFont.FONT_ITEMS_22_WHITE ) );
            txtWnd.SetOutsetSpacing( (int)new SScreenAdaptingConstant(5, 10, -1), 0, 0, 0 );
            // The label goes in cell column 1 and the checkbox in column 0, which puts the box to
            // the left of its label.
            checkBoxWnd.AddToFront( txtWnd, 1, 0 );

            m_cbDisableFeaturedInstall = new CCheckBox( 0 );
            checkBoxWnd.AddToFront( m_cbDisableFeaturedInstall, 0, 0 );


            checkBoxWnd.SetLayoutType( ELayoutType.LT_ALIGN );
            checkBoxWnd.SetAlign( Window.LEFT | Window.TOP );

            dlg.AddToFront( checkBoxWnd );
        }

        App.GameLayer().AddModal ( dlg );
        
    }

    /// <summary>
    /// The choice of text depends on creditsEarned, while the formatted count comes from
    /// m_rewardCredits; queues an OK-only dialog and then marks this window for closing.
    /// </summary>
    private void ShowCreditsEarnedDialog(int creditsEarned)
    {
        CTextDialog dlg = new CTextDialog();
        dlg.SetTitleText("IDS_ADCOLONY_VIDEO_SHOWED_TITLE");        

        XString creditsText = new XString();

        if (creditsEarned > 1)
        {            
            creditsText = ResString("IDS_ADCOLONY_VIDEO_SHOWED_TEXT");
        }
        else
        {
            creditsText = ResString("IDS_ADCOLONY_ONE_CREDIT_EARNED_TEXT");
        }
        
        dlg.SetMessageText(XString.Format( creditsText, m_rewardCredits ), null);
        dlg.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);

        App.GameLayer().AddModal(dlg);

        Close();
    }
    /// <summary>
    /// Queues an OK-only error dialog and marks this window for closing; the constructor takes this
    /// path when there are no reward credits.
    /// </summary>
    private void ShowErrorDialog()
    {
        CTextDialog dlg = new CTextDialog();
        dlg.SetTitleText( "IDS_ADCOLONY_ERROR_TITLE" );
        dlg.SetMessageText( ResString("IDS_ADCOLONY_ERROR_TEXT"), null );
        dlg.SetButtons( CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE );

        App.GameLayer().AddModal ( dlg );

        Close();
    }

    
    public override void OnCommand(ref Event e)
    {
        switch (e.m_cmd)
        {
               
            case ACCEPT_BUTTON_PRESSED:

                // Remembers the sound and music settings as they were when the offer was accepted.
                m_soundWasEnabled = App.Settings().IsSoundEnabled();
                m_musicWasEnabled = App.Settings().IsMusicEnabled();                
                
                // A ticked box sends the featured-install command on accept as well as on decline;
                // unlike decline, this branch leaves the window open.
                if ( m_cbDisableFeaturedInstall != null && m_cbDisableFeaturedInstall.IsCheched() )
                {
                    WindowApp.HandleTunnelCommand( ADCOLONY_FEARURED_INSTALLED, null, null, null );                        
                }

                break;

            // Cancel and decline share one path: the optional tunnel command, then close.
            case CANCEL_BUTTON_PRESSED:
            case DECLINE_BUTTON_PRESSED:
                
                
                if ( m_cbDisableFeaturedInstall != null && m_cbDisableFeaturedInstall.IsCheched() )
                {
                   
                    WindowApp.HandleTunnelCommand( ADCOLONY_FEARURED_INSTALLED, null, null, null );
                }
                
                Close();
                break;

        }
        return;
    }


    /// <summary>
    /// Only raises the flag; base.Close runs in Update, so calling this from the constructor,
    /// ShowErrorDialog or OnCommand closes the window on the next Update rather than inside that
    /// call.
    /// </summary>
    public override void Close()
    {              
       m_needToClose = true;
    }

    public override void Update()
    {
        base.Update();

        // The deferred close runs after the base update has finished.
        if( m_needToClose )
            base.Close();
    }
}
