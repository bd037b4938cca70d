/// <summary>
/// A login state of CGServeHandler (its GSERVE_* numbers, kept in m_status).
/// </summary>
public struct GServeStates
{
    private uint m_state;

    public static implicit operator GServeStates(uint state)
    {
        GServeStates s;
        s.m_state = state;
        return s;
    }
}
