/*
 * Holds four public static boolean switches, each true by default; the class has no behavior.
 */
using com.zenmetor.shared;

public class CDH_Cheats {
	
	public static bool CHEAT_SHOW_WEAPON = true;
	public static bool CHEAT_SHOW_ANIMALS = true;
	public static bool CHEAT_SHOW_TREES = true;
	public static bool CHEAT_SHOW_GROUND = true;

	public CDH_Cheats () {
	}
}
