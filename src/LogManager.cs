/*
 * Copies every Unity log message, with a time-of-day prefix and its stack trace, into a text file
 * under the persistent data path. The file is opened lazily by the first write, each line is
 * flushed at once, and the writer is closed when the application quits. Failures in opening,
 * writing or closing are swallowed, so logging never throws into the caller.
 */
using UnityEngine;
using System;
using System.IO;
using LitJson;

public class LogManager : Singleton<LogManager> {
    private const string FILE_FOLDER = "Log";
	private string fullFolderPath = string.Empty; 
    
    public bool hideLog = false;

    private StreamWriter streamWriter;
    private string logFilePath = string.Empty;
    public string GetLogFilePath() {
        return logFilePath;
    }

    #region file system
    //写文件系统
    private LogManager()
    {
        Application.logMessageReceived += HandleLog;

        GlobalBehaviour.RegisterOnApplicationQuitFunc(this, OnApplicationQuit);
    }
    private void OnApplicationQuit()
    {
        CloseFile();
    }


    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Treats client time as milliseconds and keeps only the seconds elapsed within the current
        // day.
        string str = BasicFunc.GetTimeString((int)((TimeManager.GetInstance().GetClientTime() / 1000) % 86400), "{2:D2}:{1:D2}:{0:D2}");
        string outputString = "[" + str + "]" + logString + "\n" + stackTrace;
        WriteLog(outputString);
    }

    private void WriteLog(string str)
    {
        if (streamWriter == null)
        {
            OpenFile();
        }
        // If opening the file failed, the message is dropped.
        if (streamWriter == null)
        {
            return;
        }
        try
        {
            streamWriter.WriteLine(str);
            streamWriter.Flush();
        }
        catch
        {
        }
    }
    private void OpenFile()
    {
        if (streamWriter != null)
        {
            return;
        }
        try
        {
            string versionString = VersionManager.GetInstance().GetVersion();

			// The name comes from the current date and time; replacing "/" and ":" with "_" keeps
			// it a valid file name.
			string fileName = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(); //fileName必须不包含特殊字符
            fileName = fileName.Replace("/", "_");
            fileName = fileName.Replace(":", "_");

			string folder = GetFolder ();
			logFilePath = folder + "/" + fileName + ".txt";

            // Two opens within the same second produce the same name, so the existing file is
            // appended to instead of recreated.
            if (File.Exists(logFilePath))
            {
                streamWriter = File.AppendText(logFilePath);
            }
            else
            {
                //创建文件设置路径为放到Log文件夹中
                streamWriter = File.CreateText(logFilePath);
                // The writer is already set at this point, so this nested WriteLog writes the
                // header straight into the new file.
                WriteLog("version : " + versionString + "\n" + fileName + "\n ************************* \n\n");
            }

        }
        catch
        {
            if (streamWriter != null)
            {
                streamWriter.Dispose();
                streamWriter = null;
            }
        }
    }
    public void CloseFile()
    {
        try
        {
            if (streamWriter != null)
            {
                streamWriter.Flush();
                streamWriter.Close();
                streamWriter = null;
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Only points the writer at filePath if that file exists; otherwise the current writer is left
    /// as it is.
    /// </summary>
    public void ReopenFile(string filePath)
    {
        try
        {
            logFilePath = filePath;
            if (File.Exists(logFilePath))
            {
                streamWriter = File.AppendText(logFilePath);
            }
        }
        catch
        {
            if (streamWriter != null)
            {
                streamWriter.Dispose();
                streamWriter = null;
            }
        }
    }

	private string GetFolder(){
		// The folder is computed and created once, then cached; both platform branches use the
		// persistent data path.
		if (fullFolderPath == string.Empty) {
			if (Application.platform == RuntimePlatform.WindowsEditor) {
				fullFolderPath = Application.persistentDataPath;
			} else {
				fullFolderPath = Application.persistentDataPath;
			}

			fullFolderPath = fullFolderPath + "/Log_" + LocalInfo.testID;
			FileManager.CreateDirectory(fullFolderPath);
			Debug.Log(fullFolderPath);
		}		

		return fullFolderPath;
	}



    #endregion
}
