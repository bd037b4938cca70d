/// <summary>
/// Holds compile-time integer indices for resources. Each value is a position inside its own parent
/// group, so equal numbers in different groups refer to different items. The names nest in three
/// levels: ARCHETYPE constants index archetypes within a resource group, CHARACTER constants index
/// characters within an archetype, and ANIMATION constants index animations within a character. The
/// HVGA, VGA and XGA groups of a resource use the same numbering, so switching variant leaves an
/// index unchanged. Because these are const fields, C# copies their values into each caller at
/// compile time, so changing a value means recompiling every user.
/// </summary>
public static class SG_Generated
{
	/// <summary>
	/// Bounty hunter map has HVGA and VGA entries, and each is the single archetype at index 0 of
	/// its group.
	/// </summary>
	public const int ARCHETYPE___BOUNTY_HUNTER_HVGA_map = 0;
	public const int ARCHETYPE___BOUNTY_HUNTER_VGA_map = 0;
	/// <summary>
	/// The SIGHT HVGA group holds ten archetypes in this order: scope at 0, scope_sight_1 to
	/// scope_sight_8 at 1 to 8, and sight at 9, so scope_sight_N equals N.
	/// </summary>
	public const int ARCHETYPE___SIGHT_HVGA_scope = 0;
	public const int ARCHETYPE___SIGHT_HVGA_scope_sight_1 = 1;
	public const int ARCHETYPE___SIGHT_HVGA_scope_sight_2 = 2;
	public const int ARCHETYPE___SIGHT_HVGA_scope_sight_3 = 3;
	public const int ARCHETYPE___SIGHT_HVGA_scope_sight_4 = 4;
	public const int ARCHETYPE___SIGHT_HVGA_scope_sight_5 = 5;
	public const int ARCHETYPE___SIGHT_HVGA_scope_sight_6 = 6;
	public const int ARCHETYPE___SIGHT_HVGA_scope_sight_7 = 7;
	public const int ARCHETYPE___SIGHT_HVGA_scope_sight_8 = 8;
	/// <summary>
	/// sight comes after all eight numbered scope sights, which is why it is 9 rather than 1.
	/// </summary>
	public const int ARCHETYPE___SIGHT_HVGA_sight = 9;
	/// <summary>
	/// The VGA sight group repeats the HVGA numbering exactly; for example, scope_sight_5 is 5 in
	/// both.
	/// </summary>
	public const int ARCHETYPE___SIGHT_VGA_scope = 0;
	public const int ARCHETYPE___SIGHT_VGA_scope_sight_1 = 1;
	public const int ARCHETYPE___SIGHT_VGA_scope_sight_2 = 2;
	public const int ARCHETYPE___SIGHT_VGA_scope_sight_3 = 3;
	public const int ARCHETYPE___SIGHT_VGA_scope_sight_4 = 4;
	public const int ARCHETYPE___SIGHT_VGA_scope_sight_5 = 5;
	public const int ARCHETYPE___SIGHT_VGA_scope_sight_6 = 6;
	public const int ARCHETYPE___SIGHT_VGA_scope_sight_7 = 7;
	public const int ARCHETYPE___SIGHT_VGA_scope_sight_8 = 8;
	public const int ARCHETYPE___SIGHT_VGA_sight = 9;
	/// <summary>
	/// XGA uses the same ten-slot layout again, so an index taken from any of the three SIGHT
	/// groups picks the matching archetype in the other two.
	/// </summary>
	public const int ARCHETYPE___SIGHT_XGA_scope = 0;
	public const int ARCHETYPE___SIGHT_XGA_scope_sight_1 = 1;
	public const int ARCHETYPE___SIGHT_XGA_scope_sight_2 = 2;
	public const int ARCHETYPE___SIGHT_XGA_scope_sight_3 = 3;
	public const int ARCHETYPE___SIGHT_XGA_scope_sight_4 = 4;
	public const int ARCHETYPE___SIGHT_XGA_scope_sight_5 = 5;
	public const int ARCHETYPE___SIGHT_XGA_scope_sight_6 = 6;
	public const int ARCHETYPE___SIGHT_XGA_scope_sight_7 = 7;
	public const int ARCHETYPE___SIGHT_XGA_scope_sight_8 = 8;
	public const int ARCHETYPE___SIGHT_XGA_sight = 9;
	/// <summary>
	/// Each level-up group holds a single archetype, so all three level-up constants are 0.
	/// </summary>
	public const int ARCHETYPE___LEVEL_UP_HVGA_level_up = 0;
	public const int ARCHETYPE___LEVEL_UP_VGA_level_up = 0;
	public const int ARCHETYPE___LEVEL_UP_XGA_level_up = 0;
	/// <summary>
	/// Stamps groups likewise hold one archetype each, at index 0.
	/// </summary>
	public const int ARCHETYPE___STAMPS_HVGA_stamps = 0;
	public const int ARCHETYPE___STAMPS_VGA_stamps = 0;
	public const int ARCHETYPE___STAMPS_XGA_stamps = 0;

	/// <summary>
	/// Every listed archetype has one character, named Default, so all CHARACTER constants are 0
	/// and each selects the first character of its archetype.
	/// </summary>
	public const int CHARACTER___BOUNTY_HUNTER_HVGA_map__Default = 0;
	public const int CHARACTER___BOUNTY_HUNTER_VGA_map__Default = 0;
	/// <summary>
	/// Even scope_sight_8, which is archetype 8, has its Default character at 0, because character
	/// indices restart inside each archetype.
	/// </summary>
	public const int CHARACTER___SIGHT_HVGA_scope__Default = 0;
	public const int CHARACTER___SIGHT_HVGA_scope_sight_1__Default = 0;
	public const int CHARACTER___SIGHT_HVGA_scope_sight_2__Default = 0;
	public const int CHARACTER___SIGHT_HVGA_scope_sight_3__Default = 0;
	public const int CHARACTER___SIGHT_HVGA_scope_sight_4__Default = 0;
	public const int CHARACTER___SIGHT_HVGA_scope_sight_5__Default = 0;
	public const int CHARACTER___SIGHT_HVGA_scope_sight_6__Default = 0;
	public const int CHARACTER___SIGHT_HVGA_scope_sight_7__Default = 0;
	public const int CHARACTER___SIGHT_HVGA_scope_sight_8__Default = 0;
	public const int CHARACTER___SIGHT_HVGA_sight__Default = 0;
	public const int CHARACTER___SIGHT_VGA_scope__Default = 0;
	public const int CHARACTER___SIGHT_VGA_scope_sight_1__Default = 0;
	public const int CHARACTER___SIGHT_VGA_scope_sight_2__Default = 0;
	public const int CHARACTER___SIGHT_VGA_scope_sight_3__Default = 0;
	public const int CHARACTER___SIGHT_VGA_scope_sight_4__Default = 0;
	public const int CHARACTER___SIGHT_VGA_scope_sight_5__Default = 0;
	public const int CHARACTER___SIGHT_VGA_scope_sight_6__Default = 0;
	public const int CHARACTER___SIGHT_VGA_scope_sight_7__Default = 0;
	public const int CHARACTER___SIGHT_VGA_scope_sight_8__Default = 0;
	public const int CHARACTER___SIGHT_VGA_sight__Default = 0;
	public const int CHARACTER___SIGHT_XGA_scope__Default = 0;
	public const int CHARACTER___SIGHT_XGA_scope_sight_1__Default = 0;
	public const int CHARACTER___SIGHT_XGA_scope_sight_2__Default = 0;
	public const int CHARACTER___SIGHT_XGA_scope_sight_3__Default = 0;
	public const int CHARACTER___SIGHT_XGA_scope_sight_4__Default = 0;
	public const int CHARACTER___SIGHT_XGA_scope_sight_5__Default = 0;
	public const int CHARACTER___SIGHT_XGA_scope_sight_6__Default = 0;
	public const int CHARACTER___SIGHT_XGA_scope_sight_7__Default = 0;
	public const int CHARACTER___SIGHT_XGA_scope_sight_8__Default = 0;
	public const int CHARACTER___SIGHT_XGA_sight__Default = 0;
	/// <summary>
	/// The level-up and stamps characters follow the same rule, one Default character at 0 per
	/// archetype.
	/// </summary>
	public const int CHARACTER___LEVEL_UP_HVGA_level_up__Default = 0;
	public const int CHARACTER___LEVEL_UP_VGA_level_up__Default = 0;
	public const int CHARACTER___LEVEL_UP_XGA_level_up__Default = 0;
	public const int CHARACTER___STAMPS_HVGA_stamps__Default = 0;
	public const int CHARACTER___STAMPS_VGA_stamps__Default = 0;
	public const int CHARACTER___STAMPS_XGA_stamps__Default = 0;

	/// <summary>
	/// Bounty hunter map characters have a single scan animation at index 0.
	/// </summary>
	public const int ANIMATION___BOUNTY_HUNTER_HVGA_map__scan = 0;
	public const int ANIMATION___BOUNTY_HUNTER_VGA_map__scan = 0;
	/// <summary>
	/// The scope character holds eleven animations: scope1_shoot first at 0, then scope_zoom_1 to
	/// scope_zoom_10 at 1 to 10, so scope_zoom_N maps to index N.
	/// </summary>
	public const int ANIMATION___SIGHT_HVGA_scope__scope1_shoot = 0;
	public const int ANIMATION___SIGHT_HVGA_scope__scope_zoom_1 = 1;
	public const int ANIMATION___SIGHT_HVGA_scope__scope_zoom_2 = 2;
	public const int ANIMATION___SIGHT_HVGA_scope__scope_zoom_3 = 3;
	public const int ANIMATION___SIGHT_HVGA_scope__scope_zoom_4 = 4;
	public const int ANIMATION___SIGHT_HVGA_scope__scope_zoom_5 = 5;
	public const int ANIMATION___SIGHT_HVGA_scope__scope_zoom_6 = 6;
	public const int ANIMATION___SIGHT_HVGA_scope__scope_zoom_7 = 7;
	public const int ANIMATION___SIGHT_HVGA_scope__scope_zoom_8 = 8;
	public const int ANIMATION___SIGHT_HVGA_scope__scope_zoom_9 = 9;
	public const int ANIMATION___SIGHT_HVGA_scope__scope_zoom_10 = 10;
	/// <summary>
	/// Each numbered scope sight has two animations, idle at 0 and shoot at 1. For example,
	/// scope1_shoot is index 1 here but index 0 in the scope character above, so the group prefix
	/// matters.
	/// </summary>
	public const int ANIMATION___SIGHT_HVGA_scope_sight_1__scope1_idle = 0;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_1__scope1_shoot = 1;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_2__scope2_idle = 0;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_2__scope2_shoot = 1;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_3__scope3_idle = 0;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_3__scope3_shoot = 1;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_4__scope4_idle = 0;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_4__scope4_shoot = 1;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_5__scope5_idle = 0;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_5__scope5_shoot = 1;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_6__scope6_idle = 0;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_6__scope6_shoot = 1;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_7__scope7_idle = 0;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_7__scope7_shoot = 1;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_8__scope8_idle = 0;
	public const int ANIMATION___SIGHT_HVGA_scope_sight_8__scope8_shoot = 1;
	/// <summary>
	/// The plain sight character follows the same pattern, with idle at 0 and shoot at 1.
	/// </summary>
	public const int ANIMATION___SIGHT_HVGA_sight__sight_idle = 0;
	public const int ANIMATION___SIGHT_HVGA_sight__sight_shoot = 1;
	/// <summary>
	/// The VGA animation block mirrors the HVGA block value for value, including the eleven scope
	/// animations.
	/// </summary>
	public const int ANIMATION___SIGHT_VGA_scope__scope1_shoot = 0;
	public const int ANIMATION___SIGHT_VGA_scope__scope_zoom_1 = 1;
	public const int ANIMATION___SIGHT_VGA_scope__scope_zoom_2 = 2;
	public const int ANIMATION___SIGHT_VGA_scope__scope_zoom_3 = 3;
	public const int ANIMATION___SIGHT_VGA_scope__scope_zoom_4 = 4;
	public const int ANIMATION___SIGHT_VGA_scope__scope_zoom_5 = 5;
	public const int ANIMATION___SIGHT_VGA_scope__scope_zoom_6 = 6;
	public const int ANIMATION___SIGHT_VGA_scope__scope_zoom_7 = 7;
	public const int ANIMATION___SIGHT_VGA_scope__scope_zoom_8 = 8;
	public const int ANIMATION___SIGHT_VGA_scope__scope_zoom_9 = 9;
	public const int ANIMATION___SIGHT_VGA_scope__scope_zoom_10 = 10;
	public const int ANIMATION___SIGHT_VGA_scope_sight_1__scope1_idle = 0;
	public const int ANIMATION___SIGHT_VGA_scope_sight_1__scope1_shoot = 1;
	public const int ANIMATION___SIGHT_VGA_scope_sight_2__scope2_idle = 0;
	public const int ANIMATION___SIGHT_VGA_scope_sight_2__scope2_shoot = 1;
	public const int ANIMATION___SIGHT_VGA_scope_sight_3__scope3_idle = 0;
	public const int ANIMATION___SIGHT_VGA_scope_sight_3__scope3_shoot = 1;
	public const int ANIMATION___SIGHT_VGA_scope_sight_4__scope4_idle = 0;
	public const int ANIMATION___SIGHT_VGA_scope_sight_4__scope4_shoot = 1;
	public const int ANIMATION___SIGHT_VGA_scope_sight_5__scope5_idle = 0;
	public const int ANIMATION___SIGHT_VGA_scope_sight_5__scope5_shoot = 1;
	public const int ANIMATION___SIGHT_VGA_scope_sight_6__scope6_idle = 0;
	public const int ANIMATION___SIGHT_VGA_scope_sight_6__scope6_shoot = 1;
	public const int ANIMATION___SIGHT_VGA_scope_sight_7__scope7_idle = 0;
	public const int ANIMATION___SIGHT_VGA_scope_sight_7__scope7_shoot = 1;
	public const int ANIMATION___SIGHT_VGA_scope_sight_8__scope8_idle = 0;
	public const int ANIMATION___SIGHT_VGA_scope_sight_8__scope8_shoot = 1;
	public const int ANIMATION___SIGHT_VGA_sight__sight_idle = 0;
	public const int ANIMATION___SIGHT_VGA_sight__sight_shoot = 1;
	/// <summary>
	/// The XGA animation block again mirrors HVGA, so animation indices agree across all three
	/// sight variants.
	/// </summary>
	public const int ANIMATION___SIGHT_XGA_scope__scope1_shoot = 0;
	public const int ANIMATION___SIGHT_XGA_scope__scope_zoom_1 = 1;
	public const int ANIMATION___SIGHT_XGA_scope__scope_zoom_2 = 2;
	public const int ANIMATION___SIGHT_XGA_scope__scope_zoom_3 = 3;
	public const int ANIMATION___SIGHT_XGA_scope__scope_zoom_4 = 4;
	public const int ANIMATION___SIGHT_XGA_scope__scope_zoom_5 = 5;
	public const int ANIMATION___SIGHT_XGA_scope__scope_zoom_6 = 6;
	public const int ANIMATION___SIGHT_XGA_scope__scope_zoom_7 = 7;
	public const int ANIMATION___SIGHT_XGA_scope__scope_zoom_8 = 8;
	public const int ANIMATION___SIGHT_XGA_scope__scope_zoom_9 = 9;
	public const int ANIMATION___SIGHT_XGA_scope__scope_zoom_10 = 10;
	public const int ANIMATION___SIGHT_XGA_scope_sight_1__scope1_idle = 0;
	public const int ANIMATION___SIGHT_XGA_scope_sight_1__scope1_shoot = 1;
	public const int ANIMATION___SIGHT_XGA_scope_sight_2__scope2_idle = 0;
	public const int ANIMATION___SIGHT_XGA_scope_sight_2__scope2_shoot = 1;
	public const int ANIMATION___SIGHT_XGA_scope_sight_3__scope3_idle = 0;
	public const int ANIMATION___SIGHT_XGA_scope_sight_3__scope3_shoot = 1;
	public const int ANIMATION___SIGHT_XGA_scope_sight_4__scope4_idle = 0;
	public const int ANIMATION___SIGHT_XGA_scope_sight_4__scope4_shoot = 1;
	public const int ANIMATION___SIGHT_XGA_scope_sight_5__scope5_idle = 0;
	public const int ANIMATION___SIGHT_XGA_scope_sight_5__scope5_shoot = 1;
	public const int ANIMATION___SIGHT_XGA_scope_sight_6__scope6_idle = 0;
	public const int ANIMATION___SIGHT_XGA_scope_sight_6__scope6_shoot = 1;
	public const int ANIMATION___SIGHT_XGA_scope_sight_7__scope7_idle = 0;
	public const int ANIMATION___SIGHT_XGA_scope_sight_7__scope7_shoot = 1;
	public const int ANIMATION___SIGHT_XGA_scope_sight_8__scope8_idle = 0;
	public const int ANIMATION___SIGHT_XGA_scope_sight_8__scope8_shoot = 1;
	public const int ANIMATION___SIGHT_XGA_sight__sight_idle = 0;
	public const int ANIMATION___SIGHT_XGA_sight__sight_shoot = 1;
	/// <summary>
	/// Level-up characters carry one animation, level_up_anim_01, at 0 in all three variants.
	/// </summary>
	public const int ANIMATION___LEVEL_UP_HVGA_level_up__level_up_anim_01 = 0;
	public const int ANIMATION___LEVEL_UP_VGA_level_up__level_up_anim_01 = 0;
	public const int ANIMATION___LEVEL_UP_XGA_level_up__level_up_anim_01 = 0;
	/// <summary>
	/// Stamp animations are numbered in listed order, not grouped by stamp: stamp_01_anim_01 is 0,
	/// stamp_02_anim_01 is 1, and stamp_01's second animation, stamp_01_anim_2, is 2.
	/// </summary>
	public const int ANIMATION___STAMPS_HVGA_stamps__stamp_01_anim_01 = 0;
	public const int ANIMATION___STAMPS_HVGA_stamps__stamp_02_anim_01 = 1;
	public const int ANIMATION___STAMPS_HVGA_stamps__stamp_01_anim_2 = 2;
	/// <summary>
	/// The VGA stamps use the same 0, 1, 2 order as HVGA.
	/// </summary>
	public const int ANIMATION___STAMPS_VGA_stamps__stamp_01_anim_01 = 0;
	public const int ANIMATION___STAMPS_VGA_stamps__stamp_02_anim_01 = 1;
	public const int ANIMATION___STAMPS_VGA_stamps__stamp_01_anim_2 = 2;
	/// <summary>
	/// The XGA stamps repeat that order too, so a stamp animation index carries across variants.
	/// </summary>
	public const int ANIMATION___STAMPS_XGA_stamps__stamp_01_anim_01 = 0;
	public const int ANIMATION___STAMPS_XGA_stamps__stamp_02_anim_01 = 1;
	public const int ANIMATION___STAMPS_XGA_stamps__stamp_01_anim_2 = 2;
}
