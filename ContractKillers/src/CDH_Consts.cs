/*
    Conventions for distances :
        inside level - 1 unit of distance = 1 meter in game life. (facts confirm that)
        outside level - 1 unit of distance = 1 km
 */

public class CDH_Consts
{
    /// <summary>
    /// File name for the saved quick-match data.
    /// </summary>
    public static string GPM_SAVE_FILENAME = "gpm_data.bin";

    /// <summary>
    /// Version number of the game.
    /// </summary>
    public static uint GAME_VERSION = 45;
    public static int CDH_HUNT_DAY_ANIMALS_TO_KILL_COUNT = 5;
}
