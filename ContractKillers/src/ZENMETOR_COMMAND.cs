/// <summary>
/// A window command id (a uint), as the shop's custom buttons take it.
/// </summary>
public struct ZENMETOR_COMMAND
{
    private uint m_id;

    public static implicit operator ZENMETOR_COMMAND(uint id)
    {
        ZENMETOR_COMMAND command;
        command.m_id = id;
        return command;
    }

    public static implicit operator ZENMETOR_COMMAND(int id)
    {
        return (uint)id;
    }

    public static implicit operator uint(ZENMETOR_COMMAND command)
    {
        return command.m_id;
    }
}
