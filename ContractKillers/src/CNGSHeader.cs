/*
 * Gathers device, game and local-user details once when a header is built, then turns them into
 * nested key/value maps for request headers. Two shapes exist: the current one has device, game
 * and an optional user block, and the legacy one uses other keys for device and game. Each create
 * call reads the public fields as they stand at that moment, so a caller may change them after
 * construction. The static checkResponseOk reads a response's "content" object, returns its
 * success flag, and on failure appends the server message to the caller's string.
 */
using com.zenmetor.shared;

public class CNGSHeader
{
	/// <summary>
	/// Carrier and push token are never assigned by the load methods, so they stay empty unless a
	/// caller sets them.
	/// </summary>
	public CStrWChar deviceCarrier;
	public CStrWChar deviceCountryCode;
	public CStrWChar deviceLocale;
	
	public CStrWChar devicePlatformName;
	public CStrWChar devicePlatformVersion;
	public CStrWChar deviceMake;
	public CStrWChar deviceModel;
	public CStrWChar devicePushToken;
	public CStrWChar deviceUDID;

	/// <summary>
	/// Demo type and bundle version appear only in the legacy game block; the current game block
	/// leaves them out.
	/// </summary>
	public CStrWChar gameDemoType;
	public int gameId;
	public CStrWChar gameVersion;
	public CStrWChar gameBundleIdentifier;
	public CStrWChar gameBundleVersion;	
	public int userId;
	public int userAvatarId;
	
	/// <summary>
	/// Every string field starts empty, so a field that no loader sets still holds a value when the
	/// blocks are built.
	/// </summary>
	public CNGSHeader()
	{
		deviceCarrier = "";
		deviceUDID = "";
		devicePlatformName = "";
		devicePlatformVersion = "";
		deviceMake = "";
		deviceModel = "";
		devicePushToken = "";
		deviceLocale = "";
		deviceCountryCode = "";
		
		gameDemoType = "";
		// -1 marks an id not yet loaded; the load calls below overwrite it.
		gameId = -1;
		gameVersion = "";
		gameBundleIdentifier = "";
		gameBundleVersion = "";	
		userId = -1;
		userAvatarId = -1;
		
		// Device, game and user info are read once here, so later changes are not seen until a new
		// header is built.
		loadDeviceInfo();
		loadGameInfo();
		loadUserInfo();
	}
	
	/// <summary>
	/// make is a fixed literal, while the other device values come from ICCore.
	/// </summary>
	private void loadDeviceInfo()
	{
		deviceUDID = ICCore.GetDeviceIdentifier();
		devicePlatformName = ICCore.GetPlatformName();
		devicePlatformVersion = ICCore.GetPlatformVersion();
		deviceMake = "winmobile";
		deviceModel = ICCore.GetPlatformIdentifier();
		
		string locale = "";
		// Each detect call's answer is kept in the same string and then copied into its field.
		locale = ICCore.GetInstance().DetectLanguage(locale);
		deviceLocale = (CStrWChar)locale;
		// This call receives the language result from the line above as its argument, not an empty
		// string.
		locale = ICCore.GetInstance().DetectLocale(locale);
		deviceCountryCode = (CStrWChar)locale;
	}
	
	private void loadGameInfo()
	{
		// Id and version come from the same CNGS instance that loadUserInfo asks for the local
		// user.
		gameId = CNGS.GetInstance().GetGameId();
		gameVersion = CNGS.GetInstance().getVersionString();
		// The out parameters write straight into the fields.
		BundleInterface.BundleIdentifierString(out gameBundleIdentifier);
		BundleInterface.BundleVersionString(out gameBundleVersion);
	}
	
	private void loadUserInfo()
	{		
		// The local user and its credentials are used without a null check.
		CNGSLocalUser user = CNGS.GetInstance().GetLocalUser();				
		userId = user.GetCredentials().m_clientID;
		userAvatarId = user.GetCredentials().m_avatarId;
	}
	
	/// <summary>
	/// Passing false leaves out the "user" block, for requests sent before a player is signed in.
	/// </summary>
	public CObjectMapObject createObjectRepresentation(bool includeUserBlock = true)
	{
		CObjectMapObject objReq = new CObjectMapObject();
		CObjectMapObject objDevice = null;
		CObjectMapObject objGame = null;
		CObjectMapObject objUser = null;
		
		objDevice = createDeviceObject();		
		objReq.addEntry(new CStrWChar("device"), objDevice);
		
		objGame = createGameObject();
		objReq.addEntry(new CStrWChar("game"), objGame);
		
		// The user block is added last, after device and game.
		if (includeUserBlock)
		{
			objUser = createUserObject();
			objReq.addEntry(new CStrWChar("user"), objUser);
		}

		return objReq;
	}
	
	/// <summary>
	/// messageType is not used; the legacy form uses other key names and never has a user block.
	/// </summary>
	public CObjectMapObject createObjectRepresentationLegacy(CStrWChar messageType)
	{
		CObjectMapObject objReq = new CObjectMapObject();
		CObjectMapObject objDevice = null;
		CObjectMapObject objGame = null;
		
		objDevice = createDeviceObjectLegacy();
		objGame = createGameObjectLegacy();

		objReq.addEntry(new CStrWChar("device"), objDevice);
		objReq.addEntry(new CStrWChar("game"), objGame);

		return objReq;
	}

	/// <summary>
	/// Current-form keys: the same fields as the legacy device block, under other names, plus a
	/// "make" key.
	/// </summary>
	private CObjectMapObject createDeviceObject()
	{
		CObjectMapObject obj = new CObjectMapObject();
		
		obj.addEntry(new CStrWChar("carrier"), new CObjectMapString(deviceCarrier));
		obj.addEntry(new CStrWChar("country"), new CObjectMapString(deviceCountryCode));
		obj.addEntry(new CStrWChar("language"), new CObjectMapString(deviceLocale));
		obj.addEntry(new CStrWChar("make"), new CObjectMapString(deviceMake));
		obj.addEntry(new CStrWChar("model"), new CObjectMapString(deviceModel));
		obj.addEntry(new CStrWChar("platformName"), new CObjectMapString(devicePlatformName));
		obj.addEntry(new CStrWChar("platformVersion"), new CObjectMapString(devicePlatformVersion));
		obj.addEntry(new CStrWChar("pushToken"), new CObjectMapString(devicePushToken));
		obj.addEntry(new CStrWChar("udid"), new CObjectMapString(deviceUDID));
		return obj;
	}
	
	/// <summary>
	/// Legacy keys map the same fields under other names: "id" holds the UDID, "deviceName" the
	/// make and "hardwareVersion" the model.
	/// </summary>
	private CObjectMapObject createDeviceObjectLegacy()
	{
		CObjectMapObject obj = new CObjectMapObject();
		
		obj.addEntry(new CStrWChar("carrier"), new CObjectMapString(deviceCarrier));
		obj.addEntry(new CStrWChar("id"), new CObjectMapString(deviceUDID));
		obj.addEntry(new CStrWChar("platformCode"), new CObjectMapString(devicePlatformName));
		obj.addEntry(new CStrWChar("deviceName"), new CObjectMapString(deviceMake));
		obj.addEntry(new CStrWChar("hardwareVersion"), new CObjectMapString(deviceModel));
		obj.addEntry(new CStrWChar("platformVersion"), new CObjectMapString(devicePlatformVersion));
		obj.addEntry(new CStrWChar("devicetoken"), new CObjectMapString(devicePushToken));
		obj.addEntry(new CStrWChar("locale"), new CObjectMapString(deviceLocale));
		obj.addEntry(new CStrWChar("countryCode"), new CObjectMapString(deviceCountryCode));
		return obj;
	}	
	
	/// <summary>
	/// "sku" carries the bundle identifier, and the id is written as an int, so the default of -1
	/// would go out as a number.
	/// </summary>
	private CObjectMapObject createGameObject()
	{
		CObjectMapObject obj = new CObjectMapObject();
		
		obj.addEntry(new CStrWChar("id"), new CObjectMapInt(gameId));
		obj.addEntry(new CStrWChar("sku"), new CObjectMapString(gameBundleIdentifier));
		obj.addEntry(new CStrWChar("version"), new CObjectMapString(gameVersion));
		return obj;
	}
	
	private CObjectMapObject createGameObjectLegacy()
	{
		CObjectMapObject obj = new CObjectMapObject();
		
		obj.addEntry(new CStrWChar("demo"), new CObjectMapString(gameDemoType));
		obj.addEntry(new CStrWChar("id"), new CObjectMapInt(gameId));
		obj.addEntry(new CStrWChar("version"), new CObjectMapString(gameVersion));
		
		obj.addEntry(new CStrWChar("bundleIdentifier"), new CObjectMapString(gameBundleIdentifier));
		obj.addEntry(new CStrWChar("bundleVersion"), new CObjectMapString(gameBundleVersion));
		return obj;
	}
	
	private CObjectMapObject createUserObject()
	{
		CObjectMapObject obj = new CObjectMapObject();
		
		obj.addEntry(new CStrWChar("id"), new CObjectMapInt(userId));
		obj.addEntry(new CStrWChar("avatarId"), new CObjectMapInt(userAvatarId));
		return obj;
	}
	
	/// <summary>
	/// Returns false with failureMsg unchanged when the response is null or has no "content". For
	/// example, content {success:false, errorcode:5, message:"Bad"} with failureMsg "Login failed"
	/// returns false and leaves "Login failed Bad".
	/// </summary>
	public static bool checkResponseOk(CObjectMap pResponseMessage, ref CStrWChar failureMsg)
	{		
		bool success = false;
		if (pResponseMessage != null)
		{
			CObjectMapValue responseContent = pResponseMessage.getDataAt(new CStrWChar("content"));
			if (responseContent != null)
			{					
				CObjectMapValue successBoolObj = (responseContent as CObjectMapObject).getEntry("success");
				// A "content" object is assumed to have a boolean "success" entry.
				success = (successBoolObj as CObjectMapBool).get();
				if (!success)
				{
					// The error code is only tested for presence; its value is never read.
					CObjectMapValue errorCodeObj = (responseContent as CObjectMapObject).getEntry("errorcode");
					CObjectMapValue messageObj = (responseContent as CObjectMapObject).getEntry("message");						
					// The server message is appended only when both an error code and a message
					// are present; failureMsg keeps what the caller put in it.
					if (errorCodeObj != null && messageObj != null)
					{
						CStrWChar msg = (messageObj as CObjectMapString).get();
						// The space separates the caller's text from the server message.
						failureMsg += new CStrWChar(" ");
						failureMsg += new CStrWChar(msg.ToString());						
					}
				}
			}
		}
		return success;
	}
	
	/// <summary>
	/// Builds both forms, including the user block, and passes each to the JSON encoder; the legacy
	/// call's argument text has no effect on what is built.
	/// </summary>
	public void debugPrint()
	{
		CObjectMapObject objReq = createObjectRepresentation();
		CNGSJSONParser.encodeValue(objReq);

		objReq = createObjectRepresentationLegacy(new CStrWChar("dummy"));
		CNGSJSONParser.encodeValue(objReq);
	}
}
