using UnityEngine;

namespace BrivoRix.Unity3d
{
    public class CrashHunter : MonoBehaviour
    {

		/// <summary>
		/// Every call below goes through AndroidJavaClass with this class name, so it only works in
		/// an Android player. The Java class must expose static methods with the exact names
		/// passed.
		/// </summary>
		private const string CH_JAVA_CLASS = "com.zenvalor.crashhunter.CrashHunter4U3D";

        /// <summary>
        /// Start CrashHunter Unity Plugin.
        /// </summary>
		public static void startHunter4CS() {
		   Hunter4CS.start();
        }
		
		 public static void start() {
			
		 }
		
        /// <summary>
        /// To set the information ( projectID , appKey ) for your project.
        /// </summary>
        /// <param name="projectID">
        /// Your project ID.
        /// </param>
        /// <param name="appKey">
        /// Your app key must be same as the appKey in any applications own it in case.
        /// </param>
        public static void setProjectInfo(string projectID, string appKey)
        {
            callSdkApiReturnVoid("setProjectInfo", new object[] { projectID, appKey });
        }

        /// <summary>
        /// Set the information of game versions for your project.
        /// </summary>
        /// <param name="engineVersion">
        /// Your engine version
        /// </param>
        /// <param name="resVersion">
        /// Your resource version
        /// </param>
        public static void setVersion(string engineVersion, string resVersion)
        {
            callSdkApiReturnVoid("setVersion", new object[] { engineVersion, resVersion });
        }

        /// <summary>
        /// Set up the user information
        /// </summary>
        /// <param name="server_name">
        /// Is the string of Server that Player created
        /// </param>
        /// <param name="uid">
        /// Is the string of Player ID.
        /// </param>
        /// <param name="username">
        /// Username of player
        /// </param>
        public static void setUserInfo(string server_name, string uid, string username)
        {
            callSdkApiReturnVoid("setUserInfo", new object[] { server_name, uid, username });
        }
        /// <summary>
        /// Use this method to post an script message to CrashHunter
        /// </summary>
        /// <param name="identify">
        /// The md5 about the scirpt log
        /// </param>
        /// <param name="content">
        /// The script log
        /// 
        /// </param>
        /// <returns>
        /// Log form etc: [Script] msg ( 93 Bytes / 100 Bytes )
        /// </returns>
        public static string postScriptDump(string identify, string content)
        {
            return callSdkApiReturnString("postScriptDump", new object[] { identify, content });
        }

        /// <summary>
        /// Use this method to post an message to CrashHunter
        /// </summary>
        /// <param name="title">
        /// Message title
        /// </param>
        /// <param name="msg">
        /// User feedback information
        /// 
        /// </param>
        /// <returns>
        /// Log form etc: [Message] msg
        /// </returns>
        public static string postMessage(string title, string msg)
        {
            return callSdkApiReturnString("postMessage", new object[] { title, msg });
        }

        /// <summary>
        /// For open gateway service to invoke this method
        /// </summary>
        /// <param name="urs">
        /// 用户通行证
        /// </param>
        /// <param name="uid">
        /// Prefix + UID
        /// </param>
        /// <param name="user_name">
        /// 用户昵称
        /// </param>
        /// <param name="server_name">
        /// 服务器名称
        /// </param>
        public static string postUserInfo(string urs, string uid,
            string user_name, string server_name)
        {
            return callSdkApiReturnString(
                "postUserInfo",
                new object[] { urs, uid, user_name, server_name });
        }

        /// <summary>
        /// For open gateway service to invoke this method.
        /// </summary>
        /// <param name="uid">
        /// Prefix + UID
        /// </param>
        /// <param name="user_name">
        /// 用户昵称
        /// </param>
        /// <param name="server_name">
        /// 服务器名称
        /// </param>
        public static string postUserInfo(string uid, string user_name,
            string server_name)
        {
            // Same Java method name as the four-argument overload; the Java overload is picked by
            // argument count and types.
            return callSdkApiReturnString(
                "postUserInfo",
                new object[] { uid, user_name, server_name });
        }
        
        /// <summary>
        /// A new AndroidJavaClass is created per call and disposed by the using block, so no Java
        /// reference is kept between calls.
        /// </summary>
        private static string callSdkApiReturnString(string apiName, params object[] args)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass(CH_JAVA_CLASS))
            {
                string ret = jc.CallStatic<string>(apiName, args);
                return ret;
            }
        }

        private static void callSdkApiReturnVoid(string apiName, params object[] args)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass(CH_JAVA_CLASS))
            {
                jc.CallStatic(apiName, args);
            }
        }
}
}
