// Config: the client's own configuration: the game servers (ServerList, DefaultServer, and the
// ports phones and the TV connect to: phonePort, monitorPort), the
// screens the device may run as, addresses, score display values and developer flags. It is read
// once, on first use of Config.Data, from StreamingAssets/config.json. Developer flags changed
// with Config.Data.SetValue are kept by Config.Save in persistentDataPath/config.json, which later
// loads lay over the shipped file. The same class is reached as JalveVia.Config (see
// JalveVia/Config.cs).
using System;
using System.IO;
using System.Reflection;
using LitJson;
using UnityEngine;

public class ServerInfo
{
    public string name = string.Empty;
    public string server = string.Empty;
}

public class ConfigData
{
    public ServerInfo DefaultServer = new ServerInfo();
    public ServerInfo[] ServerList = new ServerInfo[0];
    public string phonePort = "4001";
    public string monitorPort = "3001";
    public bool autoChooseDefaultServer;
    public bool firstScreenEnabled;
    public bool secondScreenEnabled;
    public string appDownloadAddress = string.Empty;
    public string uploadLogServer = string.Empty;
    public int MaxScore;
    public long DanceModeScoreShowLatencyMs;
    public bool userIsQC;
    public bool allIsMiss;
    public bool hidePictos;
    public bool hideLyrics;
    public bool showDanceGameTime;

    /// <summary>
    /// The value of the field with this name, or null when there is none.
    /// </summary>
    public object GetValue(string fieldName)
    {
        FieldInfo field = typeof(ConfigData).GetField(fieldName);
        return field == null ? null : field.GetValue(this);
    }

    /// <summary>
    /// Sets the bool field with this name; other names are ignored.
    /// </summary>
    public void SetValue(string fieldName, bool value)
    {
        FieldInfo field = typeof(ConfigData).GetField(fieldName);
        if (field != null && field.FieldType == typeof(bool))
        {
            field.SetValue(this, value);
        }
    }

    /// <summary>
    /// A server's id is its host; gives the listed name of that server, or the id when it is not
    /// listed.
    /// </summary>
    public string GetServerNameByID(string id)
    {
        for (int i = 0; i < ServerList.Length; i++)
        {
            if (ServerList[i].server == id)
            {
                return ServerList[i].name;
            }
        }
        if (DefaultServer.server == id)
        {
            return DefaultServer.name;
        }
        return id;
    }
}

public class Config
{
    private const string FILE_NAME = "config.json";
    private static ConfigData data;

    protected Config()
    {
    }

    public static ConfigData Data
    {
        get
        {
            if (data == null)
            {
                data = Load();
            }
            return data;
        }
    }

    /// <summary>
    /// Writes the bool fields (the developer flags) to persistentDataPath/config.json.
    /// </summary>
    public static void Save()
    {
        JsonData flags = new JsonData();
        flags.SetJsonType(JsonType.Object);
        foreach (FieldInfo field in typeof(ConfigData).GetFields())
        {
            if (field.FieldType == typeof(bool))
            {
                flags[field.Name] = (bool)field.GetValue(Data);
            }
        }
        try
        {
            File.WriteAllText(Application.persistentDataPath + "/" + FILE_NAME, flags.ToJson());
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    private static ConfigData Load()
    {
        ConfigData loaded = null;
        string shippedPath = Application.streamingAssetsPath + "/" + FILE_NAME;
        try
        {
            loaded = JsonMapper.ToObject<ConfigData>(FileManager.ReadStreamingAssetFile(shippedPath));
        }
        catch (Exception e)
        {
            Debug.LogError("config not read from " + shippedPath + ": " + e.Message);
        }
        if (loaded == null)
        {
            loaded = new ConfigData();
        }
        if (loaded.DefaultServer == null)
        {
            loaded.DefaultServer = new ServerInfo();
        }
        if (loaded.ServerList == null)
        {
            loaded.ServerList = new ServerInfo[0];
        }

        string savedPath = Application.persistentDataPath + "/" + FILE_NAME;
        if (File.Exists(savedPath))
        {
            try
            {
                JsonData saved = JsonMapper.ToObject(File.ReadAllText(savedPath));
                foreach (string key in saved.Keys)
                {
                    if (saved[key] != null && saved[key].IsBoolean)
                    {
                        loaded.SetValue(key, (bool)saved[key]);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("saved config not read from " + savedPath + ": " + e.Message);
            }
        }
        return loaded;
    }
}
