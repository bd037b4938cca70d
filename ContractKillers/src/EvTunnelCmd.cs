/// <summary>
/// Tunnel command the server gift dialog sends after it has added experience.
/// </summary>
public static class EvTunnelCmd
{
    public const uint TLM_HIDE_XP_SCREEN = 3613728012u;
}
