/*
 * A close button sized to its own image. When pressed, it dispatches a back command through
 * WindowApp and clears the pressing event; other pointer events are left untouched.
 */
using com.zenmetor.shared;

public class CDH_CloseButtonWindow : ButtonWindow
{
    public CDH_CloseButtonWindow()
    {
        ImageRes image = new ImageRes("SUR_BUTTON_CLOSE");
        SetImage(ref image);
        SetDesiredWidth(ImageWidth(image));
        SetDesiredHeight(ImageHeight(image));
    }

    public override void OnPointerEvent(ref Event e)
    {
        switch (e.m_type)
        {
            case Event.EType.POINTER_PRESSED:
                WindowApp.HandleEvent(Event.EType.COMMAND, Commands.CMD_BACK, null, null, null);
                e.Clear();
                break;
        }
    }
}
