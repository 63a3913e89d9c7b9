/*
 * Keeps one static analytics session and, on Android only, forwards session starts, ends and
 * events to a Java class through JNI. On other platforms only the stored session flag and ID
 * change.
 */
using UnityEngine;

public class CapeAnalytics {
	
	private static AndroidJavaClass _flurryAgentClass = null;
	private static string sessionID = string.Empty;
	
	private static AndroidJavaClass flurryAgentClass {
		get {
			// The Java class is created lazily on first use, and every caller reaches this only on
			// Android.
			if (_flurryAgentClass == null) {
				_flurryAgentClass = new AndroidJavaClass("net.cape.CapeFlurryAnalytics");
			}
			return _flurryAgentClass;
		}
	}

	private static bool hasSession = false;
	
	public static bool SessionStarted() {
		return hasSession;
	}

	public static string GetSessionID
    {
        get
        {
            return CapeAnalytics.sessionID;
        }
    }

	public static void StartSession(string _sessionID) {
		
		// Bail if we're already in a session
		if (_sessionID == sessionID && hasSession == true) {
			return;
		}
		
		// A different ID while a session is active starts a new one without ending the old.
		sessionID = _sessionID;
		
		if (Application.platform == RuntimePlatform.Android) {
			flurryAgentClass.CallStatic("init", _sessionID, true);
            		flurryAgentClass.CallStatic("onStartSession");
		}
		
		hasSession = true;
        }
    public static void OnAppPause() {
        // Acts as a toggle: one pause ends the session, and the next call restarts it with the
        // stored ID.
        if (hasSession)
            EndSession();
        else
            StartSession(sessionID);
    }
	public static void EndSession() {
		
		if (Application.platform == RuntimePlatform.Android) {
            flurryAgentClass.CallStatic("onEndSession");
		}
		Debug.Log("CapeAnalytics::EndSession");
		hasSession = false;
	}
	
	public static void LogEvent(string eventDescription) {
		if (Application.platform == RuntimePlatform.Android) {
			flurryAgentClass.CallStatic("logEvent", eventDescription);
		}
	}
    

}
