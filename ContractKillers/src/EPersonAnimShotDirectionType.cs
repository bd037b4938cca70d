/// <summary>
/// Shot directions, up or front; the COUNT entry after them equals 2.
/// </summary>
public enum EPersonAnimShotDirectionType
{
	PERSON_ANIM_SHOT_DIRECTION_TYPE_UP,
	PERSON_ANIM_SHOT_DIRECTION_TYPE_FRONT,
	PERSON_ANIM_SHOT_DIRECTION_TYPE_COUNT
}
