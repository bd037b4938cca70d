/*
 * Builds a horizontal option picker that slides between options. Each call to addValue appends a
 * three-cell strip to an inner window: a left arrow or spacer, the content, then a right arrow or
 * spacer. setSelectedValue clamps the index and sets a target offset of minus one option width per
 * index. Update eases the inner window's corner toward that target over TRANSITION_TIME
 * milliseconds and posts a finish-slide event on arrival. Pointer drags step the selection by one,
 * and new selections are ignored while a slide is still running.
 */
using System;
using System.Collections.Generic;

using com.zenmetor.shared;
public class CDH_SliderWidget : Window
{
    public const int ARROW_BUTTON_WIDTH = 20;
    public const int TRANSITION_TIME = 1000;

    public CDH_SliderWidget(int id, int width, int height)
        : base(false)
    {
        m_selectedOption = 0;
        m_curOptionShift = 0;
        m_targetOptionShift = 0;
        m_countOptionValue = 0;

        SetAlign(12);
        SetDesiredWidth(width);
        SetDesiredHeight(height);
        setWindowID(id);

        m_optionWindow = new Window(false);

        m_valueWidth = width;
        m_optionWindow.SetLayoutType(ELayoutType.LT_SIMPLE);
        m_optionWindow.SetAlign(9);
        m_optionWindow.SetWidthByContent(0, 0);
        m_optionWindow.SetDesiredHeight(height);

        this.AddToFront(m_optionWindow);
    }


    public int getMaxValue()
    {
        return m_countOptionValue;
    }

    public int getSelectedValue()
    {
        return m_selectedOption;
    }

    public int getSelectedData()
    {
        return m_optionsData[m_selectedOption];
    }

    protected void addValue(Window wndContent, bool lastValue, int data)
    {
        Window wndArrow;
        // Each option uses three cells, so the third option (count 2) starts at cell 6.
        int cellPos = m_countOptionValue * 3;
        // The first option gets a spacer instead of a left arrow, and the last one gets a spacer
        // instead of a right arrow.
        if (m_countOptionValue > 0)
        {
            wndArrow = App.NewButton(GlobalEventIds.EventId_InputLeft, "SUR_ARROW_LEFT", 0, ARROW_BUTTON_WIDTH);
        }
        else
        {
            wndArrow = new CDH_SpacerWidget(ARROW_BUTTON_WIDTH, 1);
        }
        wndArrow.SetCellPos(cellPos++, 0, 1, 1);
        wndArrow.SetAlign(33);
        m_optionWindow.AddToFront(wndArrow);

        wndContent.SetCellPos(cellPos++, 0, 1, 1);
        wndContent.SetAlign(36);
        // Content plus two arrow cells fills exactly m_valueWidth. With width 200 the content is
        // 160, so each option is one width apart, matching the shift used in setSelectedValue.
        wndContent.SetDesiredWidth(m_valueWidth - ARROW_BUTTON_WIDTH * 2);
        wndContent.SetHeightByContent(0, 0);
        m_optionWindow.AddToFront(wndContent);

        if (!lastValue)
        {
            wndArrow = App.NewButton(GlobalEventIds.EventId_InputRight, "SUR_ARROW_RIGHT", 0, ARROW_BUTTON_WIDTH);
        }
        else
        {
            wndArrow = new CDH_SpacerWidget(ARROW_BUTTON_WIDTH, 1);
        }
        wndArrow.SetCellPos(cellPos++, 0, 1, 1);
        wndArrow.SetAlign(34);
        m_optionWindow.AddToFront(wndArrow);

        // m_optionsData is appended in the same order as the options, so getSelectedData reads the
        // data for the selected index.
        m_optionsData.Add(data);
        m_countOptionValue++;
    }

    public void setSelectedValue(int value, bool instant = false)
    {
        // Current and target offsets differ only during a slide, so any request made mid-slide is
        // dropped.
        if (m_targetOptionShift == m_curOptionShift)
        {
            if (value < 0)
            {
                value = 0;
            }
            else if (value >= m_countOptionValue)
            {
                value = m_countOptionValue - 1;
            }

            // For example, width 200 and value 2 give a target of -400, moving the strip left by
            // two options.
            m_targetOptionShift = (-m_valueWidth) * value;
            m_selectedOption = value;

            if (instant)
            {
                m_curOptionShift = m_targetOptionShift;
                m_optionWindow.SetCorner(m_curOptionShift, 0);
            }
            else if (m_curOptionShift != m_targetOptionShift) // need shift animation
            {
                WindowApp.PutEvent(Event.EType.COMMAND, GlobalEventIds.EventId_StartSlide, Int32.MaxValue, null, null);
            }

            // Resetting the timer makes a new slide start its easing from zero.
            m_transitionTime = 0;
        }
    }

    public override void Update()
    {
        int deltaTime = WindowApp.DeltaTimeMS();

        if (m_curOptionShift != m_targetOptionShift)
        {
            // This is the distance still left before this frame's step. It is positive when
            // sliding toward a higher index and is sent with the finish event.
            int backward = -(m_targetOptionShift - m_curOptionShift);

            m_transitionTime += deltaTime;
            if (m_transitionTime >= TRANSITION_TIME)
            {
                m_transitionTime = 0;
                m_curOptionShift = m_targetOptionShift;
            }
            else
            {
                // The fixed-point elapsed time divided by TRANSITION_TIME gives a 0 to 1 fraction,
                // which is then eased. Each frame lerps from the current offset, not the slide's
                // start, so the step applies to the remaining distance. After 1000 ms the offset
                // snaps to the target.
                int time = CMathFixed.EaseInOut(CMathFixed.Int32ToFixed(m_transitionTime) / TRANSITION_TIME);
                int a = CMathFixed.Int32ToFixed(m_curOptionShift);
                int b = CMathFixed.Int32ToFixed(m_targetOptionShift);

                m_curOptionShift = CMathFixed.FixedToInt32(CMathFixed.Lerp(a, b, time));
            }

            m_optionWindow.SetCorner(m_curOptionShift, 0);

            if (m_curOptionShift == m_targetOptionShift)
            {
                WindowApp.PutEvent(Event.EType.COMMAND, GlobalEventIds.EventId_FinishSlide, this, backward, null);
            }
        }
    }


    //
    // Events
    //
    public override void OnPointerPressed(ref Event e)
    {
        m_DragX = e.ParamsUint(0);
        m_DragY = e.ParamsUint(1);
        e.Clear();
    }

    public override void OnPointerDragged(ref Event e)
    {
        // Drag coordinates are tested against the widget's own width and height.
        bool bInRect = (e.ParamsUint(0) >= 0) && (e.ParamsUint(0) < Width()) &&
                        (e.ParamsUint(1) >= 0) && (e.ParamsUint(1) < Height());

        if (bInRect)
        {
            // m_DragX is only set on press, so every drag event inside the widget requests a step.
            // Moving left of the press point selects the next option, and moving right selects the
            // previous one.
            if (m_DragX > e.ParamsUint(0))
            {
                setSelectedValue(m_selectedOption + 1);
            }
            else
            {
                setSelectedValue(m_selectedOption - 1);
            }
        }
        e.Clear();

    }

    int m_countOptionValue;
    int m_targetOptionShift;
    int m_curOptionShift;
    int m_transitionTime;
    int m_valueWidth;

    Window m_optionWindow;
    List<int> m_optionsData = new List<int>();

    private int m_DragX;
    private int m_DragY;

    private int m_selectedOption;

};
