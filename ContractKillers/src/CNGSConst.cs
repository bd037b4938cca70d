/// <summary>
/// Holds the fixed values the NGS client code shares: timer periods in milliseconds, the message
/// priority that CNGSServerRequest passes when it queues and flushes requests, string keys for
/// request and response fields, index-parallel tables of social network names, and the message type
/// names used to register and query avatars, each with a paired uint key. As a static class it is
/// never instantiated, and every value is read directly by name.
/// </summary>
public static class CNGSConst
{
  //global timers
  public const int NGS_POLL_FOR_MESSAGES_PERIOD = 2 * 60 * 1000; //2 minute(s)
  /// <summary>
  /// 30 * 1000 = 30000 ms. CNGSServerRequest keeps its own kTimeout of 30000 and does not read this
  /// constant, so changing this value alone leaves that request timeout unchanged.
  /// </summary>
  public const int NGS_SERVER_TIMEOUT = 30*1000;

  /// <summary>
  /// CNGSServerRequest.Send passes this when queueing each request, and HandleUpdate passes it when
  /// flushing, so both steps work on the same priority level.
  /// </summary>
  public const int NGS_MESSAGE_PRIORITY = 4;

  public const string NGS_VERSION = "1.0";

  //tokens
  public const string NGS_APIKEY_TOKEN = "apiKey";
  /// <summary>
  /// Keys are case-sensitive strings. Most are lowercase, but a few, such as apiKey, secretKey,
  /// sessionId, intValue and stringValue, use camel case and must be written exactly so.
  /// </summary>
  public const string NGS_AVATAR_ATTRIBUTES_TOKEN = "avatarattributes";
  public const string NGS_CONTENT_TOKEN = "content";
  public const string NGS_CARRIER_TOKEN = "carrier";
  public const string NGS_COLLECTION_TOKEN = "collectiontype";
  public const string NGS_COUNT_TOKEN = "count";
  public const string NGS_DATA_TOKEN = "data";
  public const string NGS_DEMO_TOKEN = "demo";
  public const string NGS_DESCRIPTION_TOKEN = "description";
  public const string NGS_DEVICE_TOKEN = "device";
  public const string NGS_EMAIL_TOKEN = "email";
  public const string NGS_END_TIME_TOKEN = "endtime";
  public const string NGS_ERROR_CODE_TOKEN = "errorcode";
  /// <summary>
  /// Holds the same string as SocialNetworkIDNames[2], the Facebook entry, so either can be used
  /// for that key.
  /// </summary>
  public const string NGS_FACEBOOK_ID_TOKEN = "facebookid";
  public const string NGS_FILENAME_TOKEN = "filename";
  public const string NGS_GAME_TOKEN = "game";
  public const string NGS_GAME_ID_TOKEN = "gameid";
  public const string NGS_GAMERTAG_TOKEN = "gamertag";
  public const string NGS_HEADER_TOKEN = "header";
  public const string NGS_ID_TOKEN = "id";
  public const string NGS_AVATARID_TOKEN = "avatarid";
  public const string NGS_ITEMS_TOKEN = "items";
  public const string NGS_INTEGER_VALUE_TOKEN = "intValue";
  public const string NGS_JOINED_TOKEN = "joined";
  public const string NGS_LIST_TOKEN = "list";
  public const string NGS_LOCALE_TOKEN = "locale";
  public const string NGS_LONG_VALUE_TOKEN = "longValue";
  public const string NGS_LOWER_LIMIT_TOKEN = "lowerlimit";
  public const string NGS_MAC_TOKEN = "mac";
  public const string NGS_MAX_PLAYERS_TOKEN = "maxplayers";
  public const string NGS_MESSAGE_TOKEN = "message";
  public const string NGS_METHOD_TOKEN = "method";
  public const string NGS_MIN_PLAYERS_TOKEN = "minplayers";
  public const string NGS_NAME_TOKEN = "name";
  public const string NGS_PASSWORD_TOKEN = "password";
  public const string NGS_PATH_TOKEN = "path";
  public const string NGS_PROXY_DATA_TOKEN = "proxydata";
  public const string NGS_REGISTER_AVATAR_TOKEN = "registeravatar";
  public const string NGS_SECRET_KEY_TOKEN = "secretKey";
  public const string NGS_SESSION_ID_TOKEN = "sessionId";
  public const string NGS_SORT_ORDER_TOKEN = "sortorder";
  public const string NGS_START_TIME_TOKEN = "starttime";
  public const string NGS_STATUS_TOKEN = "status";
  public const string NGS_STRING_VALUE_TOKEN = "stringValue";
  public const string NGS_TOURNAMENT_TOKEN = "tournament";
  public const string NGS_TOURNAMENTS_TOKEN = "tournaments";
  public const string NGS_TOURNAMENT_TYPE_TOKEN = "tournamenttype";
  public const string NGS_TOURNAMENT_USERS_TOKEN = "tournamentusers";
  public const string NGS_TYPE_TOKEN = "type";
  public const string NGS_UPPER_LIMIT_TOKEN = "upperlimit";
  public const string NGS_USER_TOKEN = "user";
  public const string NGS_USERS_TOKEN = "users";
  public const string NGS_VERSION_TOKEN = "version";

  public const string NGS_USERATTRIBUTE_TOKEN = "userattribute";
  public const string NGS_USERATTRIBUTES_TOKEN = "userattributes";
  public const string NGS_ATTRIBUTENAME_TOKEN = "attributeName";
  /// <summary>
  /// Holds the same string as NGS_STRING_VALUE_TOKEN, so the two names are interchangeable.
  /// </summary>
  public const string NGS_STRINGVALUE_TOKEN = "stringValue";

  public const string NGS_TARGET_ID = "targetId";
  
  //used when searching for avatars registered under the social network
  public static readonly string[] SocialNetworkTypeStrings = { "Zenmetor Network",  "Game Center",  "Facebook",  "Twitter",  "MySpace",  "OpenFeint",  "Xbox Live" };

  /// <summary>
  /// Parallel to SocialNetworkTypeStrings: entry i names the ID field of network i, so index 2
  /// pairs "Facebook" with "facebookid". All seven of these tables keep the same order and a length
  /// of seven.
  /// </summary>
  public static readonly string[] SocialNetworkIDNames = { "gluid", "gamecenterid", "facebookid", "twitterid", "myspaceid", "openfeintid", "xboxliveid" };

  /// <summary>
  /// Alias field names in the same index order; index 6, for example, is xboxliveAlias for Xbox
  /// Live.
  /// </summary>
  public static readonly string[] SocialNetworkAliasNames = { "zenmetorAlias", "gamecenterAlias", "facebookAlias", "twitterAlias", "myspaceAlias", "openfeintAlias", "xboxliveAlias" };

  /// <summary>
  /// Upper-case forms of the ID keys in the same order. Unlike the readonly tables above, this
  /// field and the next can be reassigned as well as edited.
  /// </summary>
  public static string[] SocialNetwork_NGS_ID_TOKEN = {"GLUSOCIALID",    "GAMECENTERID",    "FACEBOOKID",    "TWITTERID",    "MYSPACEID", "OPENFEINTID", "XBOXLIVEID" };
  public static string[] SocialNetwork_NGS_ALIAS_TOKEN = {"GLUSOCIALALIAS",  "GAMECENTERALIAS",  "FACEBOOKALIAS",  "TWITTERALIAS",  "MYSPACEALIAS",  "OPENFEINTALIAS",  "XBOXLIVEALIAS" };

  //just some test values
  public static readonly string[] TestSocialNetworkIDs = { "test zenmetor ID", "test game center ID", "test facebook ID", "test twitter ID", "test myspace ID", "test openfeint ID", "test xbox live ID" };

	// Get Users
	public static readonly string[] OperationTypeStrings = { "undefined", "query", "add", "remove", "removeAll" };

	// Names used to register/query avatars
	public const string NGS_MESSAGE_TYPE_AVATAR_REGISTER = "ngs.avatar.register";
	/// <summary>
	/// Each message type name is paired with the fixed uint key declared right after it, so keep
	/// the two together when adding or renaming a type.
	/// </summary>
	public const uint NGS_MESSAGE_TYPE_AVATAR_REGISTER_HASHKEY = 3306765354;

	public const string NGS_MESSAGE_TYPE_AVATAR_QUERY = "ngs.avatar.query";
	public const uint NGS_MESSAGE_TYPE_AVATAR_QUERY_HASHKEY = 3767423533;
	public const string NGS_MESSAGE_TYPE_AVATAR_UPDATE_ITEM_STATS = "ngs.avatar.update.item.stats";
	public const uint NGS_MESSAGE_TYPE_AVATAR_UPDATE_ITEM_STATS_HASHKEY = 3180248667;

	public const string NGS_MESSAGE_TYPE_AVATAR_QUERY_ATTRIBUTES = "ngs.avatar.query.attributes";
	public const uint NGS_MESSAGE_TYPE_AVATAR_QUERY_ATTRIBUTES_HASHKEY = 3520554056;

	public const string NGS_MESSAGE_TYPE_AVATAR_REMOVE_ITEM = "ngs.avatar.remove.item";
	public const uint NGS_MESSAGE_TYPE_AVATAR_REMOVE_ITEM_HASHKEY = 4070076006;

  public const string NGS_MESSAGE_TYPE_AVATAR_HIGH_SCORE = "ngs.avatar.high.score";
  public const uint NGS_MESSAGE_TYPE_AVATAR_HIGH_SCORE_HASHKEY = 2643153196;

  public const string NGS_MESSAGE_TYPE_AVATAR_HIGH_SCORE_FRIENDS = "ngs.avatar.high.score.friends";
  public const uint NGS_MESSAGE_TYPE_AVATAR_HIGH_SCORE_FRIENDS_HASHKEY = 2621729053;
  
  /// <summary>
  /// Upper bound of 128 on a file name length, held as a uint so it compares with unsigned lengths
  /// without a cast.
  /// </summary>
  public const uint GSERVE_FILE_NAME_MAX = 128;
};
