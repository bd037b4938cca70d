/// <summary>
/// Loading state of the game data (App.m_gameLoaded; 0 means not loaded yet).
/// </summary>
public static class CNGS_Mango
{
    public enum LOADING_ID
    {
        READY = 1
    }
}
