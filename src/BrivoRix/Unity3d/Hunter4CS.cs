using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;

namespace BrivoRix.Unity3d
{
public class Hunter4CS : MonoBehaviour {
	
	#region Unity Action

	public static void start(){
		#if UNITY_4_3 || UNITY_4_4 || UNITY_4_5 || UNITY_4_6 || UNITY_4_7 
		Application.RegisterLogCallback (HandleLog);
		#else
		Application.logMessageReceived += HandleLog;
		#endif
	}
	
	public static void stop(){
		
		#if UNITY_4_3 || UNITY_4_4 || UNITY_4_5 || UNITY_4_6 || UNITY_4_7 
		Application.RegisterLogCallback (null);
		#else
		Application.logMessageReceived -= HandleLog;
		#endif
	}
	
	#endregion
	
	/**
	 * During implementation, this method will be registered as a delegate of UnityEngine.Application.
	 * A script dump is posted to CrashHunter once a LogType of 'Error', 'Exception' or 'Assert' is captured.
	 * 
	 * @param logString log string by Unity Debug.Log();
	 * @param stackTrace def. by Unity S.D.K.;
	 * @param type def. by Unity S.D.K.; More information see UnityEngine.LogType.
	 */
	public static void HandleLog (string logString, string stackTrace, LogType type) {
		if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) {
			byte[] bytes = System.Text.Encoding.Default.GetBytes(logString.Trim());
			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] hashBytes = md5.ComputeHash(bytes);
			string hashString = BitConverter.ToString(hashBytes). Replace("-", string.Empty);
			
			CrashHunter.postScriptDump (hashString, logString + "\n" + stackTrace);
		}
	}
	
}
}
