/*
 * Answers device questions for the rest of the program. It provides a low-memory quality flag
 * fixed at construction, identifiers and OS text read from SystemInfo, and camera availability. It
 * also gives a coarse device type, computed once and cached, which the iPad, iPhone and mouse
 * checks read.
 */
using UnityEngine;
using TelsaNor;

public class DeviceManager : Singleton<DeviceManager>
{
	public enum DeviceSimpleType
	{
		NULL = 0,
		Unknown,
		Android,
		AndroidPad,
		IPhone,
		IPad,
		MAC,
		PC
	}
	
	protected DeviceManager() {
		// systemMemorySize is in megabytes, so devices with about 1 GB or less get low quality;
		// field initializers run before this body, so the false default does not undo it.
		if (SystemInfo.systemMemorySize <= 1000) {
			m_needLowQuality = true;
		}
	}
	
	private bool m_needLowQuality = false;
	public bool NeedLowQuality {
		get {return m_needLowQuality;}
	}

	public string GetSession()
	{
		return @"SESSION_PLACEHOLDER";
	}
	
	public string GetDevice()
	{
		return "PC";
	}

	public string GetPlatform()
	{
		return "PC";
	}
	
	public string DeviceID {
		get { return SystemInfo.deviceUniqueIdentifier; } 
	}
	
	public string DeviceModel{
		get{return SystemInfo.deviceModel;}
	}

	public string OS
	{
		// Keeps only the first word of the OS string, e.g. "Mac OS X ..." gives "Mac".
		get {return SystemInfo.operatingSystem.Split(' ')[0];}
	}

	public string osVersion
	{
		get {return SystemInfo.operatingSystem;}
	}
	
	public bool HasCamera ()
	{
		bool hasCamera = false;
		
		// Android and iPhone count as having a camera without any check; Windows and macOS count
		// webcam devices, and every other platform reports none.
		hasCamera |= (Application.platform == RuntimePlatform.Android);
		hasCamera |= (Application.platform == RuntimePlatform.IPhonePlayer);
		
		if (Application.platform == RuntimePlatform.WindowsPlayer
			|| Application.platform == RuntimePlatform.WindowsEditor
				)
		{
			hasCamera = (WebCamTexture.devices.Length > 0);
		} 
		else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
		{
			// The macOS webcam list is read only if authorization has already been granted by the
			// time of the check.
			Application.RequestUserAuthorization(UserAuthorization.WebCam);
			if (Application.HasUserAuthorization(UserAuthorization.WebCam))
			{
				hasCamera = (WebCamTexture.devices.Length > 0);
			}
		}
		
		return hasCamera;
	}
	
	public bool IsIpad() {
		return GetDeviceSimpleType() == DeviceSimpleType.IPad;
	}
	
	public bool IsIphone() {
		return GetDeviceSimpleType() == DeviceSimpleType.IPhone;
	}
	
	public bool CanUseCamera()
	{
		bool canUseCamera = false;
		// On top of HasCamera, webcam authorization is required on every platform.
		canUseCamera = HasCamera() && Application.HasUserAuthorization(UserAuthorization.WebCam);
		return canUseCamera;
	}
	
	private DeviceSimpleType deviceSimpleType = DeviceSimpleType.NULL;
	public DeviceSimpleType GetDeviceSimpleType() {
		// NULL means not yet computed; the first call stores the result and later calls return it.
		if (deviceSimpleType == DeviceSimpleType.NULL) {
			switch (Application.platform) {
				case RuntimePlatform.Android:
				{
					deviceSimpleType = DeviceSimpleType.Android;
					break;
				}
				case RuntimePlatform.IPhonePlayer:
				{
					deviceSimpleType = DeviceSimpleType.Unknown;
					break;
				}
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.WindowsPlayer:
				{
					deviceSimpleType = DeviceSimpleType.PC;
					break;
				}
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.OSXPlayer:
				{
					deviceSimpleType = DeviceSimpleType.MAC;
					break;
				}
				default:
				{
					deviceSimpleType = DeviceSimpleType.Unknown;
					break;
				}
			}
		}
		
		return deviceSimpleType;
	}
	
	public bool IsControlledByMouse() {
		DeviceSimpleType type = GetDeviceSimpleType();
		// True for the Windows and macOS editor and player.
		return type == DeviceSimpleType.PC || type == DeviceSimpleType.MAC;
	}
}
