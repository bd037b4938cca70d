/*
 * Keeps one selected index across a set of child buttons. Each added button gets its list position
 * as its window ID, and an input-action command passes its first parameter to SetValue, which
 * switches on only the button at that index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using com.zenmetor.shared;

public class CDH_RadioGroupWidget : Window
{
    private List<CDH_RadioButtonWidget> m_buttons = new List<CDH_RadioButtonWidget>();
    public int m_value;

    public CDH_RadioGroupWidget()
        : base(false)
    {
    }

    public void AddButton(CDH_RadioButtonWidget btn)
    {
        // The ID is taken before the add, so it equals the button's index in m_buttons, the index
        // SetValue compares against.
        btn.setWindowID(m_buttons.Count);
        m_buttons.Add(btn);
        AddToFront(btn);
    }

    public void SetValue(int value)
    {
        m_value = value;
        for (int i = 0; i < m_buttons.Count; ++i)
        {
            var btn = m_buttons[i];

            // An out-of-range value turns every button off but is still stored in m_value.
            btn.SetValue(i == value);
        }
    }

    public int GetValue()
    {
        return (m_value);
    }

    public override void OnCommand(ref Event e)
    {
        int value = e.ParamsUint(0);
        uint cmd = e.m_cmd;
        if (cmd == GlobalEventIds.EventId_InputAction)
        {
            SetValue(value);
            e.Clear();
        }
    }
};
