/// <summary>
/// Tags an avatar value as integer, long or string, 0 to 2.
/// </summary>
public enum eAvatarValueType : int
{
	AVATAR_VALUE_INTEGER,
	AVATAR_VALUE_LONG,
	AVATAR_VALUE_STRING
};
