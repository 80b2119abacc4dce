/*
 * Keeps the game's configuration tables in one LitJson object and mirrors them to files under the
 * persistent data path. Each table is stored as <name>.json, and settings.json indexes the tables
 * as name-to-hash pairs. In memory, a table sits under its name and its hash under its name plus
 * "Hash". CopySettingFiles seeds the folder from StreamingAssets on first run, LoadSettings reads
 * it back, and UpdateSettings merges a server payload, rewrites the affected tables and the index,
 * and picks up service addresses.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections;
using Assets.Scripts.UI.Page;
using LitJson;

public class SettingManager : Singleton<SettingManager>
{
    /// <summary>
    /// Holds both the table contents and their hash keys; GetSetting returns this same object.
    /// </summary>
    JsonData m_settings = new JsonData();

    string assetBundleURL = "undefine";
    string songStreamURL = "undefine";

    string m_settingRelativeDirectory = "/Setting/";
    string m_settingRelativePath = "settings.json";

    public void LoadSettings()
    {
        string settingDownloadRoot = Application.persistentDataPath + m_settingRelativeDirectory;

        FileManager.CreateDirectory(settingDownloadRoot);

        string settingPath = settingDownloadRoot + m_settingRelativePath;

        // Without an index file nothing is loaded, even if table files exist.
        if (FileManager.FileExist(settingPath))
        {
            var settingJson = JsonMapper.ToObject(FileManager.ReadAllText(settingPath));

            foreach (string fileName in settingJson.Keys)
            {
                string filePath = settingDownloadRoot + fileName + ".json";
                // A table listed in the index but missing on disk is skipped, so neither its hash
                // nor its content is loaded.
                if (FileManager.FileExist(filePath))
                {
                    var json = JsonMapper.ToObject(FileManager.ReadAllText(filePath));
                    m_settings[fileName + "Hash"] = settingJson[fileName].ToString();
                    m_settings[fileName] = json;
                }
            }
        }
    }

    public void UpdateSettings(JsonData settingFromServer, string settingRoot = null)
    {
        if (settingRoot == null)
        {
            settingRoot = Application.persistentDataPath + m_settingRelativeDirectory;
        }

        FileManager.CreateDirectory(settingRoot);
        foreach (string fileName in settingFromServer.Keys)
        {
            // Every server key, service addresses included, is copied into memory before any file
            // is written.
            m_settings[fileName] = settingFromServer[fileName];

            // Keys are matched case-sensitively, and Replace removes every occurrence of "Hash".
            // Example: the key "songsHash" writes the server's "songs" object to songs.json.
            if (fileName.Contains("Hash"))
            {
                string settingName = fileName.Replace("Hash", "");
                JsonData configData = BasicFunc.readJson(settingFromServer, settingName);
                string settingPath = settingRoot + settingName + ".json";

                // If the table file cannot be written, its hash key is removed from memory so the
                // index built below does not list the table.
                try
                {
                    File.WriteAllText(settingPath, configData.ToJson());
                }
                catch
                {
                    ((IDictionary)m_settings).Remove(fileName);
                }
            }
        }

        JsonData newSettingFile = new JsonData();
        // The index is rebuilt from every hash key in memory, so tables loaded earlier that the
        // server did not resend stay listed. Example: songsHash "a1" and itemsHash "b2" produce
        // {"songs":"a1","items":"b2"}.
        foreach (string fileName in m_settings.Keys)
        {
            if (fileName.Contains("Hash"))
            {
                string settingName = fileName.Replace("Hash", "");
                newSettingFile[settingName] = m_settings[fileName].ToString();
            }
        }

        string keyList = newSettingFile.ToJson();

        if (!string.IsNullOrEmpty(keyList))
        {
            string keyListPath = settingRoot + m_settingRelativePath;
            // A failed index write is ignored, and the in-memory settings stay updated.
            try
            {
                File.WriteAllText(keyListPath, keyList);
            }
            catch
            {
            }
        }

        // A missing address becomes an empty string, and the bundle address goes to VersionManager
        // even when it is empty.
        assetBundleURL = BasicFunc.readString(settingFromServer, "assetBundleURL", string.Empty);
        songStreamURL = BasicFunc.readString(settingFromServer, "songStreamURL", string.Empty);
        VersionManager.GetInstance().SetAssetBundleVersionByURL(assetBundleURL);

        string argAppDownloadAddress = BasicFunc.readString(settingFromServer, "appDownloadAddress", string.Empty);
        // The app download and log upload addresses only override Config when the server sends a
        // non-empty value.
        if (argAppDownloadAddress != string.Empty)
        {
            Config.Data.appDownloadAddress = argAppDownloadAddress;
        }

        string argUploadLogServer = BasicFunc.readString(settingFromServer, "logUploadAddress", string.Empty);
        if (argUploadLogServer != string.Empty)
        {
            Config.Data.uploadLogServer = argUploadLogServer;
        }
    }

    public JsonData GetSetting()
    {
        return m_settings;
    }

    public string GetAssetBundleURL()
    {
        return assetBundleURL;
    }

    public string GetSongStreamURL()
    {
        return songStreamURL;
    }

    /// <summary>
    /// The copy only runs when the persistent Setting folder is absent. LoadSettings and
    /// UpdateSettings both call FileManager.CreateDirectory on that folder, so if either runs first
    /// and creates it, this skips the copy and calls finishCallback straight away.
    /// </summary>
    public void CopySettingFiles(BasicDelegateV finishCallback)
    {
        var targetFolder = Application.persistentDataPath + m_settingRelativeDirectory;
        if (!FileManager.DirectoryExist(targetFolder))
        {
            string sourceFolder = Application.streamingAssetsPath + m_settingRelativeDirectory;
            string[] settingFileNames = new string[]{
                "songs.json",
                "currency.json",
                "avatars.json",
                "items.json",
                "buffs.json",
                "shops.json",
                "communityRemix.json",
                "catalog.json",
                "energy.json",
                "gameplay.json",
                "quests.json",
                "cashItems.json",
                "settings.json",
                "noticeboard.json"
            };

            int totalCount = settingFileNames.Length;
            if (totalCount > 0)
            {
                int copiedCount = 0;
                for (int i = 0; i < totalCount; i++)
                {
                    var settingName = settingFileNames[i];
                    var sourcePath = sourceFolder + settingName;
                    var targetPath = targetFolder + settingName;

                    // A missing source file still counts as copied, so the callback can still
                    // fire.
                    if (!FileManager.FileExist(sourcePath))
                    {
                        OneCopied(ref copiedCount, totalCount, finishCallback);
                    }
                    else
                    {
                        // copiedCount is captured by the closures and passed by ref, so every
                        // completion, immediate or later, increments the same counter. The
                        // callback fires once the counter reaches all 14 names.
                        GlobalBehaviour.CopyFileFunc(sourcePath, targetPath, () =>
                        {
                            OneCopied(ref copiedCount, totalCount, finishCallback);
                        });
                    }
                }
            }
            else if (finishCallback != null)
                finishCallback();
        }
        else if (finishCallback != null)
            finishCallback();
    }

    /// <summary>
    /// Calls finishCallback only when the count reaches the total.
    /// </summary>
    private void OneCopied(ref int copiedCount, int totalCount, BasicDelegateV finishCallback)
    {
        copiedCount++;
        if (copiedCount == totalCount && finishCallback != null)
            finishCallback();
    }
}
