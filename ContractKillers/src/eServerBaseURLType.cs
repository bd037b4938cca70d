/// <summary>
/// Base URL kinds; undefined is -1, and SERVER_BASEURL_COUNT equals 3 real kinds.
/// </summary>
public enum eServerBaseURLType : int
{
	SERVER_BASEURL_UNDEFINED = -1,
	SERVER_BASEURL_GOFFER = 0,
	SERVER_BASEURL_NGS,
	SERVER_BASEURL_LEADERBOARD,
	SERVER_BASEURL_COUNT
};
