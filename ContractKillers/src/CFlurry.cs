/*
 * A static wrapper over the Flurry WP7 SDK Api for the app version, session continuation time,
 * session start and custom events. StartSession opens the Flurry session and registers a core
 * event listener once. It also keeps a session counter in isolated storage settings, logging the
 * stored count before it increases it. LogCustomEvent sends every event with info, value, time and
 * locale parameters. Events are sent only while SetEventLoggingEnabled has left logging on.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using Microsoft.Phone.Info;
using System.IO.IsolatedStorage;
using com.zenmetor.shared;

using FlurryWP7SDK;
using FlurryWP7SDK.Models;

public class CFlurry
{
	public static void SetAppVersion ( String version )
	{
        Api.SetVersion(version);
	}

	public static String GetFlurryAgentVersion ()
	{
        String version = "Unknown";
        return version;
	}

	public static void SetShowErrorInLogEnabled ( Boolean value )
	{
    }

	public static void SetDebugLogEnabled ( Boolean value )
	{
	}

	/// <summary>
	/// Created on the first RegisterEventHandler call; later calls only reset sessionStartTime.
	/// </summary>
	static CEventListener eventListener = null;
	static uint sessionStartTime = 0;
	static Boolean allowLogging = true;

    public static void SetSessionContinueSeconds ( int seconds )
	{
        Api.SetSessionContinueSeconds ( seconds );
	}

    public static void StartSession(String apiKey)
	{
        Api.StartSession(apiKey);

        RegisterEventHandler ();

        IsolatedStorageSettings isoSettings = IsolatedStorageSettings.ApplicationSettings;
        String key = "sessionNum";
		
		// On the first run no count is stored, so AppStart carries 0, the next run 1, and so on.
		int sessionNum = 0;
        if(isoSettings.Contains(key))
			sessionNum = (int)isoSettings[key];

        LogCustomEvent("AppStart" , "", sessionNum);
        LogCustomEvent("SessionStart");
		
		sessionNum++;
		// Writes the count for the next session; Add is used only for a new key, since adding an
		// existing key throws.
		if(isoSettings.Contains(key))
			isoSettings[key] = sessionNum;
		else
			isoSettings.Add(key, sessionNum);
	}
	
	public static void LogCustomEvent(String eventTypeId, String info = "", int eventValue = 0, int externalReference = 0)
	{
	    // While logging is off, events are dropped rather than queued.
	    if(allowLogging)
	    {
	        String strInfo = info;
		    String strEventValue = eventValue.ToString();
		    String locale = CultureInfo.CurrentCulture.Name;
		    // UTC time formatted with the current culture, so its text differs between locales.
		    String time = DateTime.UtcNow.ToString();
		   
		    List<Parameter> parameters = new List<Parameter>();
		    parameters.Add(new Parameter("info", strInfo));
		    parameters.Add(new Parameter("eventValue", strEventValue));
		    parameters.Add(new Parameter("Event time", time));
		    parameters.Add(new Parameter("Locale", locale));
		
		    Api.LogEvent(eventTypeId, parameters);
        }
	}
	
	public static void SetSessionReportsOnCloseEnabled ( Boolean sendSessionReportsOnClose )
	{
    }

	public static void SetSessionReportsOnPauseEnabled ( Boolean setSessionReportsOnPauseEnabled )
	{
    }

    public static void SetEventLoggingEnabled(Boolean value)
    {
        allowLogging = value;
    }

	static void RegisterEventHandler()
	{
		// Registers for minimize, maximize and exit once per process.
		if(eventListener == null)
		{
			eventListener = new CEventListener ();
			eventListener.Initialize ( CHandleFactory.CreateHashKey ( "Flurry") , null, new CEventListener.CEventListerner_EventHandler ( HandleEvent ) );
			eventListener.Register ( (uint)CBaseGameApp.CoreEvents.EventTypes.UIEvent_MinimizeApp );
			eventListener.Register ( (uint)CBaseGameApp.CoreEvents.EventTypes.UIEvent_MaximizeApp );
            eventListener.Register((uint)CBaseGameApp.CoreEvents.EventTypes.GameEvent_Exit);
		}
		
		sessionStartTime = ICStdUtil.GetTimeSeconds();
	}
	
	static bool HandleEvent ( CEvent Event, object data )
	{
		return true;
	}
}
