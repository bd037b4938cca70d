/*
 * Holds the game's user settings (sound, music, vibration, volume, control toggles, theme unlocks,
 * demo counters, saved game time and social login strings) and stores them as a keyed dictionary
 * file. The constructor sets defaults and then tries Load. If the file is missing, comes from
 * another project, has a different major version or is out of range, Reset and Save write a fresh
 * file. Setters change fields in memory only, some also stopping audio or logging analytics;
 * nothing here reaches storage until Save runs, as Dispose does after clearing the first-launch
 * flag. LoadModel is a separate helper that takes a named group out of a scene graph.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using com.zenmetor.m3g;
using com.zenmetor.shared;

public class AppSettings
{
	/// <summary>
	/// THEME_COUNT is not a theme but the length of themeEnabled; the loops and range checks below
	/// use it as the upper bound, so new themes must go before it.
	/// </summary>
	public enum EGameTheme
	{
		THEME_TIKI = 0,
		THEME_SKY,
		THEME_WINTER,
		THEME_COUNT
	}

	public enum EItemStatus
	{
		ITEM_STATUS_LOCKED = 0,
		ITEM_STATUS_PURCHASED,
		ITEM_STATUS_EQUIPED,
		ITEM_STATUS_COUNT
	}

	public const int MAX_MEDIA_VOLUME = 10;
	public const string SAVE_FILE_PROJECT_NAME = "playadv";

	public const int SAVE_FILE_MAJOR_VERSION = 1;
	public const int SAVE_FILE_MINOR_VERSION = 1;

	public const string SETTINGS_FILENAME = "gameset.dat";
	public static float SAVE_COUNT = 1;
	/// <summary>
	/// Static, so every AppSettings instance shares it; here it is just carried through the
	/// settings file round trip.
	/// </summary>
	protected static string settingsMarkStr;

	protected bool cheatsEnabled = false;
	protected int locateNum;
	protected int demoPlays = 0;
	protected TimeValue demoTime = new TimeValue();

	protected int volume = MAX_MEDIA_VOLUME;
	protected bool isSoundEnabled = true;
	protected bool isMusicEnabled = true;
	protected bool isVibrationEnabled = false;
	protected bool isFireButtonEnabled = true;
	protected bool isAccelerationEnabled = false;
	protected bool isLocalPushEnabled = true;
	protected bool m_bIsHUDButtonEnabled = true;

	protected string fb_UID = "";
	protected string fb_sessionKey = "";
	protected string fb_sessionSecret = "";
	protected string fb_expirationDate = "";

	protected bool m_bFirstTimeGameLaunch = true;

	/// <summary>
	/// Indexed by EGameTheme; the constructor and Reset leave only THEME_TIKI on, so a first run
	/// has exactly one theme available.
	/// </summary>
	protected bool[] themeEnabled = new bool[(int)EGameTheme.THEME_COUNT];
	protected float gameTimeSec;

	public AppSettings()
	{
		fb_UID = fb_sessionKey = fb_sessionSecret = fb_expirationDate = "";
		m_bFirstTimeGameLaunch = true;

		demoPlays = 0;
		volume = MAX_MEDIA_VOLUME;
		isSoundEnabled = isMusicEnabled = true;
		isVibrationEnabled = false;
		isFireButtonEnabled = true;
		isAccelerationEnabled = false;
		isLocalPushEnabled = true;
		m_bIsHUDButtonEnabled = true;

		cheatsEnabled = false;
		locateNum = -1;
		for (int i = 0; i < (int)EGameTheme.THEME_COUNT; ++i)
		{
			themeEnabled[i] = false;
		}
		themeEnabled[(int)EGameTheme.THEME_TIKI] = true;
		gameTimeSec = 0;
		// When Load returns false, Reset and Save write a fresh file right away so the next launch
		// has a valid file to load.
		if(!Load())
		{
			Reset();
			Save();
		}
		
		// The demo timer starts paused and counts only after ResumeDemoTime is called.
		demoTime.Pause();
	}                        

	public void Dispose()
	{
		// Clearing the flag before saving means isFirstTimeGameLaunch returns false on every later
		// launch that loads this file.
		m_bFirstTimeGameLaunch = false;
		Save();
	}

	public void Reset()
	{
		// Reset touches only the locale number, theme unlocks and saved game time; audio, control,
		// demo and social fields keep their current values.
		locateNum = -1;
		for (int i = 0; i < (int)EGameTheme.THEME_COUNT; ++i)
		{
			themeEnabled[i] = false;
		}
		themeEnabled[(int)EGameTheme.THEME_TIKI] = true;
		gameTimeSec = 0;
	}

	//==================================//
	// Serializing and Unserializing
	//==================================//
	protected XDictionary Serialize()
	{
		// Indexer assignments replace earlier values, so each key holds one item. The project name
		// and versions go first so UnSerialize can reject a foreign file. Theme flags use keys
		// numbered by enum value, themeEnabled0 to themeEnabled2.
		XDictionary dict = new XDictionary();

		dict["projectName"] = AppSettings.SAVE_FILE_PROJECT_NAME;
		dict["majorVersion"] = AppSettings.SAVE_FILE_MAJOR_VERSION;
		dict["minorVersion"] = AppSettings.SAVE_FILE_MINOR_VERSION;

		dict["demoPlays"] = this.demoPlays;
		dict["demoTimeSec"] = this.demoTime.TimeSec();
		dict["volume"] = this.volume;
		dict["soundEnabled"] = this.isSoundEnabled;
		dict["musicEnabled"] = this.isMusicEnabled;
		dict["vibrationEnabled"] = this.isVibrationEnabled;

		dict["locateNum"] = locateNum;
		dict["gameTimeSec"] = gameTimeSec;
		dict["settingsMarkStr"] = settingsMarkStr;
		dict["cheatsEnabled"] = cheatsEnabled;
		dict["volume"] = volume;
		dict["isFireButtonEnabled"] = isFireButtonEnabled;
		dict["isAccelerationEnabled"] = isAccelerationEnabled;
		dict["isLocalPushEnabled"] = isLocalPushEnabled;
		dict["fb_UID"] = fb_UID;
		dict["fb_sessionKey"] = fb_sessionKey;
		dict["fb_sessionSecret"] = fb_sessionSecret;
		dict["fb_expirationDate"] = fb_expirationDate;
		dict["m_bFirstTimeGameLaunch"] = m_bFirstTimeGameLaunch;
		for(int i = 0; i < (int)EGameTheme.THEME_COUNT; ++i)
		{
			dict["themeEnabled" + i] = themeEnabled[i];
		}

		return dict;
	}

	protected bool UnSerialize( XDictionary dict )
	{
		// A file from another project or with a different major version is rejected before any
		// field changes. The minor version is written but not compared, so 1.x files load whatever
		// their minor number.
		string projectName = (string)dict["projectName"] ;
		string majorVersion = dict["majorVersion"].ToString();

		if ( !projectName.Equals( AppSettings.SAVE_FILE_PROJECT_NAME ) ||
			!majorVersion.Equals( AppSettings.SAVE_FILE_MAJOR_VERSION.ToString() ) )
			return false;

		demoPlays		= dict.Int( "demoPlays" );
		demoTime.SetTimeSec( dict.Float( "demoTimeSec" ) );
		volume			= dict.Int( "volume" );
		// A negative play count or a volume outside 0 to MAX_MEDIA_VOLUME rejects the whole file;
		// for example, volume 11 returns false, and the constructor then resets and rewrites the
		// settings.
		if (demoPlays < 0 || volume < 0 || volume > MAX_MEDIA_VOLUME)
			return false;
		isSoundEnabled	= dict.Bool( "soundEnabled" );
		isMusicEnabled	= dict.Bool( "musicEnabled" );
		isVibrationEnabled = dict.Bool("vibrationEnabled");

		locateNum = dict.Int("locateNum");
		gameTimeSec = dict.Float("gameTimeSec");
		settingsMarkStr = dict.String("settingsMarkStr");
		cheatsEnabled = dict.Bool("cheatsEnabled");
		volume = dict.Int("volume");
		isFireButtonEnabled = dict.Bool("isFireButtonEnabled");
		isAccelerationEnabled = dict.Bool("isAccelerationEnabled");
		isLocalPushEnabled = dict.Bool("isLocalPushEnabled");
		fb_UID = dict.String("fb_UID");
		fb_sessionKey = dict.String("fb_sessionKey");
		fb_sessionSecret = dict.String("fb_sessionSecret");
		fb_expirationDate = dict.String("fb_expirationDate");
		m_bFirstTimeGameLaunch = dict.Bool("m_bFirstTimeGameLaunch");
		// A fresh array always has THEME_COUNT entries; a theme key missing from the file reads as
		// false through Bool's default.
		themeEnabled = new bool[(int)EGameTheme.THEME_COUNT];
		for(int i = 0; i < (int)EGameTheme.THEME_COUNT; ++i)
		{
			themeEnabled[i] = dict.Bool( "themeEnabled" + i );
		}

		return true;
	}

	//==================================//
	// Load and Save
	//==================================//
	public bool Load()
	{
		// A null result means no stored settings could be read, which counts as a failed load.
		XDictionary dict = DataLoader.Instance.LoadFromIsolatedStorage( SETTINGS_FILENAME, "settings" );

		if (dict == null)
			return false;

		return UnSerialize(dict);
	}

	public bool Save()
	{
		XDictionary dict = Serialize();

		if ( !dict.IsAllocated() )
			return false;

		// Written under the same file name and root name that Load reads back.
		return XmlParser.SaveDictToTextFile( SETTINGS_FILENAME, dict, "settings" );
	}

	//==================================//
	// Game time
	//==================================//
	public bool IsGameSaved()
	{
		// Zero, the value Reset sets, means no game in progress; any positive elapsed time counts
		// as a saved game.
		return gameTimeSec > 0;
	}

	public float GameTimeSec()
	{
		return gameTimeSec;
	}

	public void SetGameTimeSec(float value)
	{
		gameTimeSec = value;
	}

	//==================================//
	// Locale
	//==================================//
	public float Locale()
	{
		return (float) CGameApp.GetInstance().m_curLocale;
	}

	public void SetLocale(CGameApp.localeType value)
	{
		((CGameApp)CApp.Instance).m_curLocale = value;
	}

	//==================================//
	// Sound
	//==================================//
	public bool IsSoundEnabled()
	{
		return isSoundEnabled;
	}

	public void SetSoundEnabled(bool value)
	{
		isSoundEnabled = value;

		// Turning sound off stops what is playing now; turning it on starts nothing. The switch is
		// logged either way.
		if (!isSoundEnabled) 
		{
			App.SoundManager().StopAllSounds();
		}

		CGameAnalytics.logSoundSwitch(value);
	}

	//==================================//
	// Music
	//==================================//
	public bool IsMusicEnabled()
	{
		return isMusicEnabled;
	}

	public void SetMusicEnabled(bool value)
	{
		isMusicEnabled = value;
		// Same pattern as sound: only the off case touches the sound manager.
		if (!isMusicEnabled)
		{
			App.SoundManager().StopAllMusic();
		}

		CGameAnalytics.logMusicSwitch(value);
	}

	//==================================//
	// Vibration
	//==================================//
	public bool IsVibrationEnabled()
	{
		return isVibrationEnabled;
	}

	public void SetVibrationEnabled(bool value)
	{
		isVibrationEnabled = value;
	}

	//==================================//
	// Fire button
	//==================================//
	public bool IsFireButtonEnabled()
	{
		return isFireButtonEnabled;
	}

	public void SetFireButtonEnabled(bool value)
	{
		isFireButtonEnabled = value;
		CGameAnalytics.logFireButtonSwitch(value);
	}

	//==================================//
	// Acceleration
	//==================================//
	public bool IsAccelerationEnabled()
	{
		return isAccelerationEnabled;
	}

	public void SetAccelerationEnabled(bool value)
	{
		isAccelerationEnabled = value;
	}

	//==================================//
	// Local push
	//==================================//
	public bool IsLocalPushEnabled()
	{
		return isLocalPushEnabled;
	}

	public void SetLocalPushEnabled(bool value)
	{
		isLocalPushEnabled = value;
	}

	//==================================//
	// HUD Button
	//==================================//
	public bool IsHUDButtonEnabled()
	{
		return this.m_bIsHUDButtonEnabled;
	}

	public void SetHUDButtonEnabled(bool bEnabled)
	{
		this.m_bIsHUDButtonEnabled = bEnabled;
	}

	//==================================//
	// Volume
	//==================================//
	public int Volume()
	{
		return volume;
	}

	public void SetVolume(int value)
	{
		// Out-of-range values are clamped, not rejected: 15 becomes 10 and -3 becomes 0. The clamp
		// runs only when the value differs from the stored one.
		if (volume != value)
		{
			volume = value;
			if (volume < 0)
			{
				volume = 0;
			}
			else if (volume > MAX_MEDIA_VOLUME)
			{
				volume = MAX_MEDIA_VOLUME;
			}
		}
	}

	//==================================//
	// Demo parameters
	//==================================//
	public float DemoPlays()
	{
		return demoPlays;
	}

	public void SetDemoPlays(int value)
	{
		demoPlays = value;
		// Negative counts are raised to 0, matching the check UnSerialize applies to loaded files.
		if (demoPlays < 0)
		{
			demoPlays = 0;
		}
	}

	public bool IsDemo()
	{
		return CDemoMgr.GetInstance().IsDemo();
	}

	public float DemoTimeSec()
	{
		return demoTime.TimeSec();
	}

	public void PauseDemoTime()
	{
		demoTime.Pause();
	}

	public void ResumeDemoTime()
	{
		demoTime.Resume();
	}

	//==================================//
	// Game theme
	//==================================//
	public bool ThemeEnabled(EGameTheme themeNum)
	{
		// Bounds are checked before indexing, so an out-of-range theme reads as locked instead of
		// throwing.
		return themeNum >= 0 && (int)themeNum < (int)EGameTheme.THEME_COUNT && themeEnabled[(int)themeNum];
	}

	public void SetThemeEnabled(EGameTheme themeNum, bool value)
	{
		// Out-of-range themes are ignored without any signal.
		if (themeNum >= 0 && (int)themeNum < (int)EGameTheme.THEME_COUNT)
		{
			themeEnabled[(int)themeNum] = value;
		}
	}

	public void UnlockTheme(int i)
	{
		// Takes a raw index instead of the enum and can only turn a theme on; a negative index or
		// one of 3 or more is ignored.
		if( i >= 0 && i < (int)EGameTheme.THEME_COUNT )
			themeEnabled[i] = true;
	}

	//==================================//
	// Cheats
	//==================================//
	public bool CheatsEnabled()
	{
		return cheatsEnabled;
	}

	public void SetCheatsEnabled(bool value)
	{
		cheatsEnabled = value;
	}

	//==================================//
	// Facebook Current Values
	//==================================//
	public string FBUID() { return fb_UID; }
	public void SetFBUID(string value) { fb_UID = value; }

	public string FBSessionKey() { return fb_sessionKey; }
	public void SetFBSessionKey(string value) { fb_sessionKey = value; }

	public string FBSessionSecret() { return fb_sessionSecret; }
	public void SetFBSessionSecret(string value) { fb_sessionSecret = value; }

	public string FBExpirationDate() { return fb_expirationDate; }
	public void SetFBExpirationDate(string value) { fb_expirationDate = value; }

	public bool isFirstTimeGameLaunch() { return m_bFirstTimeGameLaunch; }

	public Group LoadModel(ref Group root, string name, bool allowScale)
	{
		// A name not found under root returns null; the root reference itself is never reassigned.
		Group result = (Group)root.find(SwerveHelper.Id(name));
		if (result != null)
		{
			Mat4x4 m = new Mat4x4(1.0f);
			Transform t = SwerveHelper.NewTransform ();					
			// Without scaling, the node's composite transform is reset and the node itself is
			// returned.
			if (!allowScale) 
			{
				SwerveHelper.ResetCompositeTransform (result);
			} else {
				// The transform is captured before the reset and then reapplied through SetMatrix
				// with translation set to zero. The node is then joined to a new group by
				// SetParent, and that new group is returned instead of the node.
				result.getCompositeTransform (t);
				SwerveHelper.ResetCompositeTransform (result);
				SwerveHelper.SetMatrix (ref m, ref t).SetTranslation (new vec3 (0, 0, 0));
				SwerveHelper.SetTransform(result, t, m);
				Group extra  = SwerveHelper.NewGroup();
				SwerveHelper.SetParent(result, extra);
				return extra;
			}
		}
		return result;
	}
}
