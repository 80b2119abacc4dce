/*
 * Wraps one Java adapter object and calls its static methods by name through Unity's
 * AndroidJavaObject bridge. Every method first checks joEPlayAdapter, so calls before Init, or
 * after a failed Init, do nothing. In that case the queries return false, "{}" or an empty string.
 * Methods that take a callback reduce the MonoBehaviour and delegate to two strings: the
 * GameObject's name and the delegate method's name. Getters drop the request when either is
 * missing, while the setters SetSelfInfo, SetMyRankScore and SaveData still send it with null
 * names.
 */
using UnityEngine;
using LitJson;

public class EPlayAndroid
{				
    /// <summary>
    /// Null until Init succeeds; public and static, so all callers share one adapter.
    /// </summary>
    public static AndroidJavaObject joEPlayAdapter;
	
	public static void Init()
	{
		// Only this object is created; every later call uses CallStatic on it, which invokes
		// static methods of the Java class.
		joEPlayAdapter = new AndroidJavaObject("com.zenvalor.eplay.open.EPlayAdapterUnity");
	}
	
	//---------------------------------------------------------------------------------------
	public static void Login(string account)
	{
		if(joEPlayAdapter != null)
			joEPlayAdapter.CallStatic("login", account);
	}

	//---------------------------------------------------------------------------------------
	public static void Show(int page)
	{
		if(joEPlayAdapter != null)
			joEPlayAdapter.CallStatic("show", page);
	}
	
	public static void Dismiss()
	{
		if(joEPlayAdapter != null)
			joEPlayAdapter.CallStatic("dismiss");
	}
	
	public static bool IsEnable()
	{
		// The && short-circuits, so no Java call is made and false is returned when the adapter is
		// missing.
		return joEPlayAdapter != null && joEPlayAdapter.CallStatic<bool>("isEnable");
	}
	
	public static bool IsActive()
	{
		// Same short-circuit as IsEnable: false without a Java call when the adapter is missing.
		return joEPlayAdapter != null && joEPlayAdapter.CallStatic<bool>("isActive");
	}
	
	//---------------------------------------------------------------------------------------
	public static void GetFriendList(MonoBehaviour obj, EPlay.Callback callbackMethod)
	{
		// All three are required; if obj or callbackMethod is null the request is dropped silently
		// and no reply will come.
		if(joEPlayAdapter != null && obj != null && callbackMethod != null)
		{
			GameObject objCallback = obj.gameObject;
			if(objCallback != null)
			{
				// Only the method name is sent, so the reply target is whatever method of that
				// name the native side reaches on the named GameObject.
				string strCallbackMethod = callbackMethod.Method.Name;
				if(strCallbackMethod != null)
					joEPlayAdapter.CallStatic("GetFriendList", objCallback.name, strCallbackMethod);
			}
		}
	}
	
	public static void GetUserInfo(int userID, MonoBehaviour obj, EPlay.Callback callbackMethod)
	{
		// Same rule as GetFriendList: without obj and a callback nothing is sent.
		if(joEPlayAdapter != null && obj != null && callbackMethod != null)
		{
			GameObject objCallback = obj.gameObject;
			if(objCallback != null)
			{
				string strCallbackMethod = callbackMethod.Method.Name;
				if(strCallbackMethod != null)
					joEPlayAdapter.CallStatic("GetUserInfo", userID, objCallback.name, strCallbackMethod);
			}
		}
	}
	
	public static void SetSelfInfo(string name, string photo, int sex, MonoBehaviour obj, EPlay.Callback callbackMethod)
	{
		if(joEPlayAdapter != null)
		{
			// Unlike the getters, a missing callback does not cancel the update.
			if(obj != null && callbackMethod != null)
			{
				GameObject objCallback = obj.gameObject;
				if(objCallback != null)
				{
					string strCallbackMethod = callbackMethod.Method.Name;
					if(strCallbackMethod != null)
						joEPlayAdapter.CallStatic("SetSelfInfo", name, photo, sex, objCallback.name, strCallbackMethod);
				}
			}
			else
			{
				// Without a callback the update is still sent, with null for both the object name
				// and the method name.
				joEPlayAdapter.CallStatic("SetSelfInfo", name, photo, sex, null, null);
			}
		}
	}
	
	//---------------------------------------------------------------------------------------
	public static void ShareWithEplay(bool isSilentSend, int postType, bool needCaptureScreen, string imagePath, string content)
	{
		if(joEPlayAdapter != null)
			joEPlayAdapter.CallStatic("ShareWithEplay", isSilentSend, postType, needCaptureScreen, imagePath, content);
	}
	
	//---------------------------------------------------------------------------------------
	public static void SetEplayNotificationCallback(MonoBehaviour obj, EPlay.Callback callbackMethod)
	{
		// obj is required, but callbackMethod may be null; then a null method name is sent for the
		// registration.
		if(joEPlayAdapter != null && obj != null)
		{
			GameObject objCallback = obj.gameObject;
			if(objCallback != null)
			{
				string strCallbackMethod = null;
				if(callbackMethod != null)
					strCallbackMethod = callbackMethod.Method.Name;
				
				joEPlayAdapter.CallStatic("SetEplayNotificationCallback", objCallback.name, strCallbackMethod);
			}
		}
	}
	
	public static void SetEplayShowCallback(MonoBehaviour obj, EPlay.Callback callbackMethod)
	{
		// Same pattern as the notification registration: obj is required, and a null callback
		// sends a null method name.
		if(joEPlayAdapter != null && obj != null)
		{
			GameObject objCallback = obj.gameObject;
			if(objCallback != null)
			{
				string strCallbackMethod = null;
				if(callbackMethod != null)
					strCallbackMethod = callbackMethod.Method.Name;
				
				joEPlayAdapter.CallStatic("SetEplayShowCallback", objCallback.name, strCallbackMethod);
			}
		}
	}
	
	public static void SetEplayDismissCallback(MonoBehaviour obj, EPlay.Callback callbackMethod)
	{
		// Same pattern again: obj is required, and a null callback sends a null method name.
		if(joEPlayAdapter != null && obj != null)
		{
			GameObject objCallback = obj.gameObject;
			if(objCallback != null)
			{
				string strCallbackMethod = null;
				if(callbackMethod != null)
					strCallbackMethod = callbackMethod.Method.Name;
				
				joEPlayAdapter.CallStatic("SetEplayDismissCallback", objCallback.name, strCallbackMethod);
			}
		}
	}
	
	//---------------------------------------------------------------------------------------
	public static string GetDeviceInfo()
	{
		if (joEPlayAdapter != null)
		{
			return joEPlayAdapter.CallStatic<string>("GetDeviceInfo");
		}
		// An empty JSON object is returned, so callers that parse the result still get valid JSON.
		return "{}";
	}
	
	public static void GetWholeRank(int rankID, int zoneID, int begin, int length, MonoBehaviour obj, EPlay.Callback callbackMethod)
	{
		// begin and length are passed on unchecked; the range rules belong to the native side.
		if(joEPlayAdapter != null && obj != null && callbackMethod != null)
		{
			GameObject objCallback = obj.gameObject;
			if(objCallback != null)
			{
				string rankCallbackMethod = callbackMethod.Method.Name;
				if(rankCallbackMethod != null)
					joEPlayAdapter.CallStatic("GetWholeRank", rankID, zoneID, begin, length, objCallback.name, rankCallbackMethod);
			}
		}
	}
	
	public static void GetMyRank(int rankID, int zoneID, int length, MonoBehaviour obj, EPlay.Callback callbackMethod)
	{
		// Requires a callback like GetWholeRank; without one nothing is sent.
		if(joEPlayAdapter != null && obj != null && callbackMethod != null)
		{
			GameObject objCallback = obj.gameObject;
			if(objCallback != null)
			{
				string rankCallbackMethod = callbackMethod.Method.Name;
				if(rankCallbackMethod != null)
					joEPlayAdapter.CallStatic("GetMyRank", rankID, zoneID, length, objCallback.name, rankCallbackMethod);
			}
		}
	}
	
	public static void SetMyRankScore(int rankID, int zoneID, int score, MonoBehaviour obj, EPlay.Callback callbackMethod)
	{
		if(joEPlayAdapter != null)
		{
			// Same fire-and-forget fallback as SetSelfInfo: a missing callback still submits the
			// score.
			if(obj != null && callbackMethod != null)
			{
				GameObject objCallback = obj.gameObject;
				if(objCallback != null)
				{
					string rankCallbackMethod = callbackMethod.Method.Name;
					if(rankCallbackMethod != null)
						joEPlayAdapter.CallStatic("SetMyRankScore", rankID, zoneID, score, objCallback.name, rankCallbackMethod);
				}
			}
			else
			{
				joEPlayAdapter.CallStatic("SetMyRankScore", rankID, zoneID, score, null, null);
			}
		}
	}
	
	public static void SaveData(string data, MonoBehaviour obj, EPlay.Callback callbackMethod)
	{
		if(joEPlayAdapter != null)
		{
			// A missing callback still saves the data, with null names, as in SetSelfInfo.
			if(obj != null && callbackMethod != null)
			{
				GameObject objCallback = obj.gameObject;
				if(objCallback != null)
				{
					string saveCallbackMethod = callbackMethod.Method.Name;
					if(saveCallbackMethod != null)
						joEPlayAdapter.CallStatic("SaveData", data, objCallback.name, saveCallbackMethod);
				}
			}
			else
			{
				joEPlayAdapter.CallStatic("SaveData", data, null, null);
			}
		}
	}
	
	public static void RestoreData(MonoBehaviour obj, EPlay.Callback callbackMethod)
	{
		// Requires a callback, because the restored data only comes back through the reply.
		if(joEPlayAdapter != null && obj != null && callbackMethod != null)
		{
			GameObject objCallback = obj.gameObject;
			if(objCallback != null)
			{
				string rankCallbackMethod = callbackMethod.Method.Name;
				if(rankCallbackMethod != null)
					joEPlayAdapter.CallStatic("RestoreData", objCallback.name, rankCallbackMethod);
			}
		}
	}
	
	public static string GetAccountInfo()
	{
		if (joEPlayAdapter != null)
		{
			return joEPlayAdapter.CallStatic<string>("GetAccountInfo");
		}
		// An empty string, unlike the "{}" fallback of GetDeviceInfo.
		return string.Empty;
	}
}
