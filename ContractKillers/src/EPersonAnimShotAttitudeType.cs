/// <summary>
/// Shot stances: stand, crouch, wall right and wall left; the COUNT entry equals 4.
/// </summary>
public enum EPersonAnimShotAttitudeType
{
	PERSON_ANIM_SHOT_ATTITUDE_TYPE_STAND,
	PERSON_ANIM_SHOT_ATTITUDE_TYPE_CROUCH,
	PERSON_ANIM_SHOT_ATTITUDE_TYPE_WALL_RIGHT,
	PERSON_ANIM_SHOT_ATTITUDE_TYPE_WALL_LEFT,
	PERSON_ANIM_SHOT_ATTITUDE_TYPE_COUNT
}
