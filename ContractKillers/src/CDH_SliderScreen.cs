/// <summary>
/// Screen holding a fixed array of slider widgets, created through createOption with sequential
/// ids. The user leaves by Advance or Back, either by raising interrupt 1 or 2 or by closing and
/// flagging the calling screen. While a slide is in progress, the left and right buttons are
/// disabled. When uniqueness checking is on, a finished slide that collides with another slider's
/// value is nudged one step and the buttons stay disabled. InitArrays must be called before
/// createOption or the uniqueness check.
/// </summary>
public class CDH_SliderScreen : CDH_BaseScreen
{
    public CDH_SliderWidget[] m_sliderWidgets;
    /// <summary>
    /// When false, Advance and Back close the screen directly instead of raising an interrupt for
    /// the parent.
    /// </summary>
    protected bool m_enableInterrupt;
    protected CDH_BaseScreen m_callScreen;
    public int m_optionCounts;
    protected bool m_checkUniq;
    /// <summary>
    /// Id handed to the next createOption. It doubles as the widget's index in m_sliderWidgets.
    /// </summary>
    protected int m_curOptionID;

    public CDH_SliderScreen()
    {
        m_callScreen = null;
        m_enableInterrupt = true;
        m_checkUniq = false;
        m_curOptionID = 0;
        m_optionCounts = 0;
    }

    public override void Dispose()
    {
        m_sliderWidgets = null;
        base.Dispose();
    }

    /// <summary>
    /// Ids run 0, 1, 2 and so on. Calling this more times than InitArrays' size throws
    /// IndexOutOfRangeException.
    /// </summary>
    public Window createOption(int width, int height)
    {
        int id = m_curOptionID;
        m_curOptionID++;
        m_sliderWidgets[id] = new CDH_SliderWidget(id, width, height);
        return m_sliderWidgets[id];
    }

    /// <summary>
    /// Only the first other slider with the same value is handled, and the value moves just one
    /// step, so the result may still collide. For example, with dir -1 and value 0, the value
    /// becomes 1. With dir +1 and value at getMaxValue() - 1, it becomes value - 1.
    /// </summary>
    public bool checkSelectedOptionUniq(int optionID, int dir)
    {
        int value = m_sliderWidgets[optionID].getSelectedValue();
        for (int i = 0; i < m_optionCounts; i++)
        {
            if (i != optionID && m_sliderWidgets[i].getSelectedValue() == value)
            {
                if (dir < 0)
                {
                    if (value > 0)
                    {
                        m_sliderWidgets[optionID].setSelectedValue(value - 1, false);
                    }
                    else
                    {
                        m_sliderWidgets[optionID].setSelectedValue(value + 1, false);
                    }
                }
                else if (value < m_sliderWidgets[optionID].getMaxValue() - 1)
                {
                    m_sliderWidgets[optionID].setSelectedValue(value + 1, false);
                }
                else
                {
                    m_sliderWidgets[optionID].setSelectedValue(value - 1, false);
                }
                // Returning false tells OnCommand to leave the navigation buttons disabled.
                return false;
            }
        }
        return true;
    }

    public void setCheckUniq(bool checkUniq)
    {
        m_checkUniq = checkUniq;
    }

    public virtual void onAdvance()
    {
    }

    /// <summary>
    /// Resets the array to new empty slots but does not reset m_curOptionID.
    /// </summary>
    public void InitArrays(int size)
    {
        m_optionCounts = size;
        m_sliderWidgets = new CDH_SliderWidget[size];
    }

    public void DisableCrapointerrupt()
    {
        m_enableInterrupt = false;
    }

    public void setCallScreen(CDH_BaseScreen callScreen)
    {
        m_callScreen = callScreen;
    }

    public override void Init()
    {
        base.Init();
    }

    public override void OnCommand(ref Event e)
    {
        e.ParamsUint(0);
        switch (e.m_cmd)
        {
            // The onAdvance hook runs before the screen hands control back, whichever exit path is
            // taken.
            case GlobalEventIds.EventId_WidgetAdvance: // Advance
                onAdvance();
                if (m_enableInterrupt)
                {
                    SetInterrupt(1);
                }
                else
                {
                    if (m_callScreen != null)
                    {
                        // Flags the calling screen before this one closes itself, since no
                        // interrupt is raised on this path.
                        m_callScreen.SetFlags(1);
                    }
                    Close();
                }
                e.Clear();
                break;
            case 555763780: // Back
                if (m_enableInterrupt)
                {
                    SetInterrupt(2);
                }
                else
                {
                    if (m_callScreen != null)
                    {
                        m_callScreen.SetFlags(1);
                    }
                    Close();
                }
                e.Clear();
                break;
            case GlobalEventIds.EventId_FinishSlide:
                {
                    // params[0] is the slider that moved and params[1] is its direction; a
                    // negative direction means down.
                    CDH_SliderWidget sliderWidget = (CDH_SliderWidget)e.m_params[0];
                    if (m_checkUniq && !checkSelectedOptionUniq(sliderWidget.getWindowID(), (int)e.ParamsUint(1)))
                    {
                        break;
                    }
                    getLeftButton().SetEnable(true);
                    getRightButton().SetEnable(true);
                    break;
                }
            // Buttons stay disabled from here until a FinishSlide that passes the uniqueness
            // check.
            case GlobalEventIds.EventId_StartSlide:
                getLeftButton().SetEnable(false);
                getRightButton().SetEnable(false);
                break;
        }
    }
}
