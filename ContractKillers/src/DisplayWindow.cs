using System;
using System.Linq;
using com.zenmetor.shared;

/// <summary>
/// Serves as the opaque black root display (alpha 0xff, RGB zero) and handles app-wide commands.
/// The GServe handler sees each command first and consumes it by returning true. Other commands
/// show dialogs, grant friend incentives, restart, exit or launch the store. Several dialogs chain
/// their OK button to another command this window handles, and every command it does not consume
/// ends in the base handler.
/// </summary>
public class DisplayWindow : WindowColor {
	private WindowColor			m_base;

	public DisplayWindow() : base( new Color_A8R8G8B8( 0xff, 0x0, 0x0, 0x0 ) ) {}

	public override void OnCommand( ref Event e ) {
		// A command the GServe handler accepts returns at once, skipping base.OnCommand as well.
		if (App.GServeHandler().OnCommand(e))
		{
			return;
		}

		uint cmd = e.m_cmd;

		switch(cmd)
		{
			//
			//	handle games going live notifications
			//

			case GlobalEventIds.EventId_GServeGetIncentive:	//GCNetworking.UNCONSUMED_INCENTIVES_COMMAND GoneLive notification
			{
				COfferManager offMan = COfferManager.GetInstance();
				// The first event parameter gives how many unconsumed incentives to walk by index.
				int count = (int)e.m_params[0];
				for(int i=0; i<count; ++i)
				{
					CStrWChar friendName = offMan.getUnconsumedIncentiveFriendIdentifier(i);
					int quantity = offMan.getUnconsumedIncentiveQuantity(i);
					CStrWChar unit = offMan.getUnconsumedIncentiveUnit(i);
					int offerCategoryId = offMan.getUnconsumedIncentiveOfferCategoryId(i);
					// Category 2 shows a dialog, calls AddCredits with the quantity, logs
					// analytics and posts a news item; category 1 adds money only when the
					// quantity is positive; any other category is just queued as rewarded.
					if (offerCategoryId == 2)
					{
						CDialogWindow d = new CDialogWindow(true);
						d.SetButtons( CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE );
						XString msg = XString.Format(ResString("IDS_FRIEND_JOINED_GAME_POPUP"), ((CStrChar)friendName).ToString());
						XString reward = "";
						if (quantity > 0)
						{
							reward = XString.Format(ResString("IDS_FRIEND_JOINED_GAME_POPUP_RECEIVE"), quantity.ToString(), ((CStrChar)unit).ToString());
						}
						d.SetMessageText(msg + reward, null);
						App.GameLayer().AddModal(d);
						DRADARIA_Player.GetInstance().AddCredits(quantity);
						CGameAnalytics.logFriendAccepted(new XString(((CStrChar)friendName).ToString()), quantity);
						App.NewsFeedManager().AddFriendJoinedGame(friendName);
					}
					else if (offerCategoryId == 1)
					{
						if (quantity > 0)
						{
							DRADARIA_Player.GetInstance().AddMoney(quantity);
						}
						App.NewsFeedManager().AddFriendInvitedToGame(friendName);
					}

					offMan.queueUnconsumedIncentiveRewarded(i);
				}
				// If the offer manager still reports unconsumed incentives after the loop, all are
				// marked rewarded.
				if (offMan.getUnconsumedIncentivesCount() > 0)
				{
					offMan.allUnconsumedIncentivesRewarded();
				}
			}
			break;
			case 41302003:	// GServe appstore button
			{
				// Launches an external store page; the version-change dialog's OK button sends
				// this command.
				ICCore.GetInstance().LaunchURL("http://store.example/iphone/iphone.jsp?t=bounty&src=bounty&p=iphone");
				break;
			}
			case 1343802645:
			{
				CDialogWindow dialog2 = new CDialogWindow(true);

				dialog2.SetTitleText("IDS_ACCOUNT_CHANGE_TITLE");
				dialog2.SetMessageText(ResString("IDS_ACCOUNT_CHANGE_DESC"), null);

				dialog2.SetButtons( CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE );
				// OK sends 310137888, handled below by exiting; the other two button slots get
				// UInt32.MaxValue.
				dialog2.SetButtonsCommands(310137888, UInt32.MaxValue, UInt32.MaxValue);
				WindowApp.Display().AddModal(dialog2);

				// Time speed 0 also makes CGameScreen ignore pause requests during a hunt.
				App.SetTimeSpeed(0);
				break;
			}

			case 746628749:
			{
				CDialogWindow dialog5 = new CDialogWindow(true);

				dialog5.SetTitleText("IDS_SESSION_CHANGE_TITLE");
				dialog5.SetMessageText(ResString("IDS_SESSION_CHANGE_DESC"), null);

				dialog5.SetButtons( CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE );
				dialog5.SetButtonsCommands(310137888, UInt32.MaxValue, UInt32.MaxValue);
				WindowApp.Display().AddModal(dialog5);

				App.SetTimeSpeed(0);
				break;
			}

			case 1683552924:	//Version change
			{
				CDialogWindow dialog1 = new CDialogWindow(true);
				dialog1.SetButtons( CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE );
				dialog1.SetTitleText("IDS_VERSION_CHANGE_TITLE");
				dialog1.SetMessageText(ResString("IDS_VERSION_CHANGE_DESC"), null);

				// OK sends the store-launch command handled above.
				dialog1.SetButtonsCommands(41302003, UInt32.MaxValue, UInt32.MaxValue);
				AddToFront(dialog1);

				App.SetTimeSpeed(0);

				break;
			}

			case 914112787:		//Game level restart desired
			{
				CDialogWindow dialog = new CDialogWindow(true);
				dialog.SetButtons( CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE );
				dialog.SetMessageText("Application will restart", null);
				dialog.SetTitleText("Restart");
				// OK sends 1113917746, which resets the login flow and restarts the application.
				dialog.SetButtonsCommands( 1113917746, UInt32.MaxValue, UInt32.MaxValue );
				AddToFront( dialog );

				App.SetTimeSpeed( 0 );

				break;
			}

			case 1113917746:
			{
				CNGSLoginFlow.GetInstance().Reset();

				WindowApp.Instance().InitializeRestartApplication();
				e.Clear();
				break;
			}

			case 854460016:	//kLEVEL_RESTART_EXIT_COMMAND
			{
				ICCore.GetInstance().ExitApp();
				e.Clear();
				break;
			}

			case GlobalEventIds.EventId_MainMenuExitSK:
			{
				// Reposts as command 2535475076, one of the ids CGameScreen.OnCommand treats as a
				// pause request.
				WindowApp.PutEvent(Event.EType.COMMAND, 2535475076, null, null, null);
				e.Clear();
				break;
			}

			case 1169847609:	//Demo upgrade required
			{
				CDemoMgr.GetInstance().LaunchUpgrade();
				e.Clear();
				break;
			}

			case GlobalEventIds.EventId_GServePrimaryUserChanged:
			{
				App.Instance().StartLogin(App.EGServeLoginType.Gserve_LoginType_ForceReload, true);

				//already handle the command so no need to pass it on to the App function
				e.Clear();
				break;
			}

			//when the device is in offline mode, you must show this modal to have the sound play through.. shouldn't hurt anything
			case GlobalEventIds.EventId_ContinueFromNoSpaceDialog:
			{
				App.GameLayer().AddModal(new GameStartSoundDialog());

				//already handle the command so no need to pass it on to the App function
				e.Clear();
				break;
			}

			//	show dialog window for awards from server
			case 1844663135:
			{
				CServerGiftNotifierDialog dialog = new CServerGiftNotifierDialog();
				dialog.SetButtons( CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE );
				dialog.SetTitleText( "IDS_AWARD_FROM_SERVER_TITLE" );
				dialog.SetMessageText( ResString("IDS_AWARD_FROM_SERVER_NOTIFIER"), null );
				AddToFront( dialog );
				break;
			}

			case 310137888:
			{
				ICCore.GetInstance().ExitApp();
				break;
			}
		}

		// Cleared events are still passed to the base handler.
		base.OnCommand(ref e);
	}
}
