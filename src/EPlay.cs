/*
 * Static facade that forwards each call to EPlayAndroid, which calls the native Android adapter.
 * Awake keeps the host object alive across scene loads and initialises the adapter, logging rather
 * than throwing if that fails. It then schedules a login with an empty account 1.5 seconds later.
 * Methods that take a MonoBehaviour and a Callback pass both straight through, and EPlayAndroid
 * turns them into names.
 */
using UnityEngine;
using System;
using System.IO;
using LitJson;



public class EPlay : MonoBehaviour
{
	/// <summary>
	/// Static, so every EPlay instance shares it; ShareWithEplay sets it to true when it switches
	/// the image path to the screenshot file.
	/// </summary>
	private static bool mNeedCaptureScreen = false;
	
    /// <summary>
    /// Only the target method's name and its GameObject's name reach the native side, so replies
    /// are addressed by name, not through this delegate instance.
    /// </summary>
    public delegate void Callback(string s);
	
	public void Awake()
	{
		// Keeps this component's GameObject across scene changes, so the delayed LateLogin still
		// runs after a scene switch.
		DontDestroyOnLoad(this);
		
		try
		{
			Debug.Log("Eplay Init!");
			// If creating the adapter throws, joEPlayAdapter stays unassigned, and every later
			// EPlayAndroid call does nothing or returns its fallback value.
			EPlayAndroid.Init();
		}
		catch(Exception)
		{
			Debug.Log ("EPlay init failed");
		}
		
		// Invoke looks the method up by its string name, so renaming LateLogin requires changing
		// this string too.
		Invoke("LateLogin", 1.5f);
	}
	
	void LateLogin()
	{
		Debug.Log ("Eplay Login.");
		Login(string.Empty);
	}
	
	public static void Show(int page)
	{
		EPlayAndroid.Show(page);
	}
	
	public static void Dismiss()
	{
		EPlayAndroid.Dismiss();
	}
	
	public static bool IsEnable()
	{
		return EPlayAndroid.IsEnable();
	}
	
	public static bool IsActive()
	{
		return EPlayAndroid.IsActive();
	}
	
	public static void Login(string account)
	{
		EPlayAndroid.Login(account);
	}
	
	public static void GetFriendList(MonoBehaviour obj, Callback callbackMethod)
	{
		EPlayAndroid.GetFriendList(obj, callbackMethod);
	}
	
	public static void GetUserInfo(int userID, MonoBehaviour obj, Callback callbackMethod)
	{
		EPlayAndroid.GetUserInfo(userID, obj, callbackMethod);
	}
	
	public static void SetSelfInfo(string name, string photo, int sex,  MonoBehaviour obj, Callback callbackMethod)
	{
		EPlayAndroid.SetSelfInfo(name, photo, sex, obj, callbackMethod);
	}
	
	public static void ShareWithEplay(bool isSilentSend, int postType, bool needCaptureScreen, string imagePath, string content, MonoBehaviour obj, Callback callbackMethod)
	{
		if (needCaptureScreen)
		{
			// With screen capture, the caller's imagePath is ignored and replaced by a fixed file
			// in persistentDataPath.
			imagePath = Application.persistentDataPath+"/EPlay_screenshot.png";

			if (File.Exists(imagePath))
			{
				// A leftover screenshot from an earlier share is removed first.
				File.Delete(imagePath);
			}
			
			mNeedCaptureScreen = true;
		}
		
		EPlayAndroid.ShareWithEplay(isSilentSend, postType, needCaptureScreen, imagePath, content);
	}
	
	public static void SetEplayNotificationCallback(MonoBehaviour obj, Callback callbackMethod)
	{
		EPlayAndroid.SetEplayNotificationCallback(obj, callbackMethod);
	}
	
	public static void SetEplayDismissCallback(MonoBehaviour obj, Callback callbackMethod)
	{
		EPlayAndroid.SetEplayDismissCallback(obj, callbackMethod);
	}
	
	public static string GetDeviceInfo()
	{
		// Returns "{}" when the adapter was never created.
		return EPlayAndroid.GetDeviceInfo();
	}
	
	public static void GetWholeRank(int rankID, int zoneID, int begin, int length, MonoBehaviour obj, Callback callbackMethod)
	{
		EPlayAndroid.GetWholeRank(rankID, zoneID, begin, length, obj, callbackMethod);
	}
	
	public static void GetMyRank(int rankID, int zoneID, int length, MonoBehaviour obj, Callback callbackMethod)
	{
		EPlayAndroid.GetMyRank(rankID, zoneID, length, obj, callbackMethod);
	}
	
	public static void SetMyRankScore(int rankID, int zoneID, int score, MonoBehaviour obj, Callback callbackMethod)
	{
		EPlayAndroid.SetMyRankScore(rankID, zoneID, score, obj, callbackMethod);
	}
	
	public static void SaveData(string data, MonoBehaviour obj, Callback callbackMethod)
	{
		EPlayAndroid.SaveData(data, obj, callbackMethod);
	}
	
	public static void RestoreData(MonoBehaviour obj, Callback callbackMethod)
	{
		EPlayAndroid.RestoreData(obj, callbackMethod);
	}
	
	public static string GetAccountInfo()
	{
		// Returns an empty string when the adapter was never created; AccountInfo.parse can turn a
		// non-empty result into an object.
		return EPlayAndroid.GetAccountInfo();
	}
	
	public void LateUpdate()
	{
	}
}
