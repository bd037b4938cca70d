/// <summary>
/// Weapon kinds for person animations; the COUNT entry after them equals 4.
/// </summary>
public enum EPersonAnimWeaponType
{
	PERSON_ANIM_WEAPON_TYPE_PISTOL,
	PERSON_ANIM_WEAPON_TYPE_RIFLE,
	PERSON_ANIM_WEAPON_TYPE_SHOTGUN,
	PERSON_ANIM_WEAPON_TYPE_MACHINEGUN,
	PERSON_ANIM_WEAPON_TYPE_COUNT
}
