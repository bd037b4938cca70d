/// <summary>
/// Command ids of the friend list.
/// </summary>
public static class CommandTypes
{
    public const uint Back = Commands.Back;
}
