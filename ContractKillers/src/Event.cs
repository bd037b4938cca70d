/*
 * Holds one UI event for the window system: a type, a command id, three untyped parameters, the
 * target window, a flag to skip child windows and a link to the next event. An event can be
 * reused: Clear resets it, and Init or SetKey fills it again. The nested enums and constants
 * supply the type and command ids it carries.
 */
using System;
using com.zenmetor.shared;

public class Event
{
    public bool IsClear()
    {
        return m_type == EType.NOTHING;
    }

    public virtual void Clear()
    {
        m_type = EType.NOTHING;
        m_cmd = 0u;
        // Clear and SetKey set parameters to boxed zeros, while Init and the parameterised
        // constructor leave omitted ones null; ParamsUint reads both as 0.
        m_params[0] = (m_params[1] = (m_params[2] = 0));
        m_window = null;
        m_skipChildren = false;
    }

    public virtual void SetKey(EType type, int key)
    {
        m_type = type;
        m_cmd = (uint)key;
        // A key event stores the key code three times: as the command and as the first two
        // parameters.
        m_params[0] = (m_params[1] = key);
        m_params[2] = 0;
        m_window = null;
        m_skipChildren = false;
    }

    /// <summary>
    /// Converts a parameter to int. Null gives 0, a Window gives its _id, and anything else is
    /// parsed from its string form, so a non-numeric value makes Int32.Parse throw. An index
    /// outside 0 to 2 throws from the array.
    /// </summary>
    public int ParamsUint(int index)
    {
        if (m_params[index] == null)
        {
            return 0;
        }
        if (m_params[index] is Window)
        {
            return (int)(m_params[index] as Window)._id;
        }
        return Int32.Parse(m_params[index].ToString());
    }

    public Event()
    {
        m_type = EType.NOTHING;
        m_cmd = 0u;
        m_params[0] = 0;
        m_params[1] = 0;
        m_params[2] = 0;
        m_window = null;
        m_next = null;
        m_skipChildren = false;
    }

    public Event(EType type, uint cmd, object p0 = null, object p1 = null, object p2 = null)
    {
        m_type = type;
        m_cmd = cmd;
        m_params[0] = p0;
        m_params[1] = p1;
        m_params[2] = p2;
        m_window = null;
        m_next = null;
        m_skipChildren = false;
    }

    public virtual void Init(EType type, uint cmd, object p0 = null, object p1 = null, object p2 = null)
    {
        m_type = type;
        m_cmd = cmd;
        m_params[0] = p0;
        m_params[1] = p1;
        m_params[2] = p2;
        m_window = null;
        m_next = null;
        m_skipChildren = false;
    }

    /// <summary>
    /// Links events into a chain. Only the constructors and Init reset it; Clear and SetKey leave
    /// it as it is.
    /// </summary>
    public Event m_next;

    public EType m_type;

    public bool m_skipChildren;

    public uint m_cmd;

    public Window m_window;

    public object[] m_params = new object[3];

    /// <summary>
    /// Matches the length of m_params.
    /// </summary>
    public const int PARAMS_NUMBER = 3;

    public enum EType : uint
    {
        NOTHING = 0u,
        KEY_PRESSED = 3343010790u,
        KEY_RELEASED = 1134794776u,
        POINTER_PRESSED = 1134794777u,
        POINTER_DRAGGED = 1134794778u,
        POINTER_RELEASED = 1134794779u,
        COMMAND = 1134794780u,
        TUNNEL_COMMAND = 1134794781u,
        SYSTEM_COMMAND = 1134794782u,
        NOT_USED_VALUE = 1134794783u,
        POINTER_REPEATED = NOT_USED_VALUE + 1, // nothing raises it
    }

    /// <summary>
    /// Interrupt codes a state window ends with: 1 to go on, 2 to go back (as eNodeInterrupt).
    /// </summary>
    public enum EInterrupt { INTERRUPT_OK = 1, INTERRUPT_CANCEL = 2 }

    // Commands of the GPS map screen; nothing else uses these ids.
    public const uint BH_COMMAND_BUTTON_RETURN = 3424066383u, BH_COMMAND_EXIT_GAME = 3424066384u, BH_COMMAND_OPEN_MENU = 3424066385u;
    public const uint BH_COMMAND_CLOSE_MENU = 3424066386u, BH_COMMAND_OPEN_NETWORK_WINDOW = 3424066387u, BH_COMMAND_OPEN_HELP_SCREEN = 3424066388u;

    public enum ECommand : uint
    {
        SYS_COMMAND_DUMMY = 2147483547u,
        SYS_COMMAND_WAIT = 2147483548u,
        SYS_COMMAND_RECT_CHANGED = 2147483549u,
        SYS_COMMAND_STARTUP_EASY = 2147483550u,
        COMMAND_INPUT_UP = 1066869024u,
        COMMAND_INPUT_DOWN = 2535467201u,
        COMMAND_INPUT_LEFT = 2535498699u,
        COMMAND_INPUT_RIGHT = 1913978637u,
        COMMAND_INPUT_ACTION = 544526345u,
        COMMAND_INPUT_BACK = 2535475076u,
        COMMAND_INPUT_SK_ACTION = 1600235594u,
        COMMAND_INPUT_SK_BACK = 3563016926u,
    }
}
