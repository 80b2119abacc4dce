/*
 * Captures Unity log messages through Application.logMessageReceived once Awake has registered the
 * handler, timestamps and colors them, and stores them in a static paged buffer per LogType. A
 * panel shows one page at a time and opens or closes on Switch. Every captured message is filed
 * under LogType.Log, so the color is the only marker of its real type. Pages hold up to MAX_LENGTH
 * characters, and paging past either end wraps around.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LogPanel : MonoBehaviourPanel
{
    /// <summary>
    /// The page size limit in characters and also the largest accepted message. A longer message is
    /// dropped entirely, not split.
    /// </summary>
    private const int MAX_LENGTH = 1500;
    private static LogPanel instance = null;

    [SerializeField]
    private Text logText;
    [SerializeField]
    private InputField inputToCopy;
    [SerializeField]
    private GameObject logShowPanel;

    /// <summary>
    /// Static, so it is shared by all panel instances. Entries are created lazily by GetLogInfo.
    /// </summary>
    private static Dictionary<LogType, LogInfo> logs = new Dictionary<LogType, LogInfo>();

    private LogType currentType;
    /// <summary>
    /// Filled by _ShowLog. PrevPage and NextPage read the entry for currentType, so a page must
    /// have been shown for that type first.
    /// </summary>
    private Dictionary<LogType, int> currentPage = new Dictionary<LogType, int>();

    void Awake()
    {
        instance = this;
        Application.logMessageReceived += this.HandleLog;
        logShowPanel.gameObject.SetActive(false);

        if (inputToCopy != null)
        {
            inputToCopy.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stack traces are appended only for Exception, Assert and Error, which keeps warnings and
    /// plain logs to one line.
    /// </summary>
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        string localTime = TimeManager.GetInstance().GetCurrentTimeString();
        string msg = "[" + localTime + "]" + logString + "\n";
        if (type == LogType.Exception || type == LogType.Assert || type == LogType.Error)
        {
            msg = msg + stackTrace + "\n";
        }

        PolishMsg(ref msg, type);

        // Filing under LogType.Log means the default ShowLog and Switch calls display every
        // captured message.
        AddLog(msg, LogType.Log);
    }

    void PolishMsg(ref string msg, LogType type)
    {
        if (type == LogType.Warning)
        {
            msg = "<color=yellow>" + msg + "</color>";
        }
        else if (type == LogType.Error || type == LogType.Exception)
        {
            msg = "<color=#ff0066>" + msg + "</color>";
        }
        else
        {
            // Plain log messages are colored only when they contain one of these marker strings.
            if (msg.Contains("SEND MESSAGE") || msg.Contains("RECEIVE MESSAGE"))
            {
                msg = "<color=Aqua>" + msg + "</color>";
            }
        }
    }

    public static LogPanel GetInstance()
    {
        return instance;
    }

    protected void Show(string msg)
    {
        logText.text = msg;
    }

    private void AddLog(string str, LogType type)
    {
        GetLogInfo(type).AddLog(str);
    }

    private LogInfo GetLogInfo(LogType type)
    {
        if (!logs.ContainsKey(type))
        {
            logs[type] = new LogInfo();
        }
        return logs[type];
    }

    public static void Switch(LogType type = LogType.Log, int page = -1)
    {
        if (instance == null)
            return;

        instance._Switch(type, page);
    }

    private void _Switch(LogType type = LogType.Log, int page = -1)
    {
        if (logShowPanel.activeSelf)
        {
            CloseLog();
        }
        else
        {
            _ShowLog(type, page);
        }
    }

    public static void ShowLog(LogType type = LogType.Log, int page = -1)
    {
        if (instance == null)
            return;

        instance._ShowLog(type, page);
    }

    /// <summary>
    /// Resolves special page values. -1 means the last page, and a value equal to the page count
    /// wraps to 0. For example, with three pages, NextPage from page 2 asks for 3 and shows page 0.
    /// PrevPage from 0 asks for -1 and shows page 2.
    /// </summary>
    private void _ShowLog(LogType type, int page)
    {
        logShowPanel.SetActive(true);

        if (page == -1)
        {
            page = GetLogInfo(type).pages.Count - 1;
        }
        if (page == GetLogInfo(type).pages.Count)
        {
            page = 0;
        }

        Show(GetLogs(type, page));
        currentPage[type] = page;
        currentType = type;
    }

    public void PrevPage()
    {
        _ShowLog(currentType, currentPage[currentType] - 1);
    }

    public void NextPage()
    {
        _ShowLog(currentType, currentPage[currentType] + 1);
    }

    public void CloseLog()
    {
        logShowPanel.SetActive(false);
    }

    public void SendToServer()
    {
    }

    /// <summary>
    /// Toggles the copy field's visibility and copies the visible text into it every time, even
    /// when hiding it.
    /// </summary>
    public void SaveLog()
    {
        if (inputToCopy == null)
            return;

        inputToCopy.gameObject.SetActive(!inputToCopy.gameObject.activeSelf);

        inputToCopy.text = logText.text;
    }

    public void ClearLog()
    {
        _ClearLog(currentType);
    }

    private void _ClearLog(LogType type)
    {
        GetLogInfo(type).Clear();
        logText.text = string.Empty;
    }

    protected string GetLogs(LogType type, int page)
    {
        return GetLogInfo(type).GetLogs(page);
    }

    public class LogPageInfo
    {
        public int length;
        public List<string> list = new List<string>();

        public void AddLog(string str)
        {
            list.Add(str);
            length += str.Length;
        }

        public string GetLogs()
        {
            string result = string.Empty;
            for (int i = 0, imax = list.Count; i < imax; i++)
            {
                result += list[i];
            }
            return result;
        }
    }

    public class LogInfo
    {
        public List<LogPageInfo> pages = new List<LogPageInfo>();

        public LogInfo()
        {
            CreatePage();
        }

        private void CreatePage()
        {
            pages.Add(new LogPageInfo());
        }

        public string GetLogs(int page)
        {
            if (pages.Count == 0)
            {
                return string.Empty;
            }

            // Wraps any index into range, negatives included. With 3 pages, -1 gives (-1+3)%3 = 2,
            // and 7 gives 1.
            page = (page % pages.Count + pages.Count) % pages.Count;

            return pages[page].GetLogs();
        }

        public void AddLog(string str)
        {
            if (str.Length > MAX_LENGTH)
            {
                return;
            }

            // Starts a new page when appending would exceed the limit. For example, 1400 + 200 =
            // 1600 opens a page, while a total of exactly 1500 still fits.
            if (pages[pages.Count - 1].length + str.Length > MAX_LENGTH)
            {
                CreatePage();
            }

            pages[pages.Count - 1].AddLog(str);
        }

        public void Clear()
        {
            // Leaves one empty page, so pages is never empty after Clear.
            pages.Clear();
            CreatePage();
        }
    }
}
