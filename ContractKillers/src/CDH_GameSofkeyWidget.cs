/// <summary>
/// A HUD button that shows the pause image and sizes itself to that image. A pointer press sends
/// the pause command through WindowApp.HandleEvent and then clears the press. GetPauseButtonHeight
/// reads the same image so layout code can reserve room without building the widget.
/// </summary>
public class CDH_GameSofkeyWidget : ButtonWindow {
    private const uint CMD_GAME_PAUSE = GlobalEventIds.EventId_WidgetPause;    // the pause command CGameScreen takes
    
    public CDH_GameSofkeyWidget() {
        ImageRes pauseButtonImage = new ImageRes("SUR_HUD_PAUSE_BUTTON");
        SetImage(ref pauseButtonImage);
        SetDesiredWidth(Window.ImageWidth(pauseButtonImage));
        SetDesiredHeight(Window.ImageHeight(pauseButtonImage));
    }
	
	public static int GetPauseButtonHeight() {
		ImageRes pauseButtonImage = new ImageRes("SUR_HUD_PAUSE_BUTTON");
		return Window.ImageHeight(pauseButtonImage);
	}

    public override void OnPointerEvent(ref Event e)
    {
        switch (e.m_type) {
            case Event.EType.POINTER_PRESSED:
                WindowApp.HandleEvent(Event.EType.COMMAND, CMD_GAME_PAUSE, null, null, null);
                // Clearing the event marks the press as consumed once the pause command has been
                // sent.
                e.Clear();
                break;
            default:
                break;
        }
    }
}
