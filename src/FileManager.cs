/*
 * Static file-system helpers on top of System.IO. Paths starting with "jar" are treated as files
 * packed inside the Android package: existence checks and asset bundle loads for them go through a
 * Java helper class instead of System.IO. The directory helpers build on each other. Move and copy
 * first clear or create the destination and then delete it, so the destination starts out absent.
 * File copy and move create the missing parent directory through GetDirectory and CreateDirectory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class FileManager
{
    /// <summary>
    /// If creation throws an IOException, each prefix ending before a '/' is checked. The first
    /// prefix that is an existing file is deleted and creation is retried. Example: for
    /// "data/cfg/x" the prefixes "data" and "data/cfg" are checked. When no prefix is a file, the
    /// exception is swallowed and the loop ends. A path whose first '/' is at index 0 checks no
    /// prefixes.
    /// </summary>
    public static void CreateDirectory(string path)
    {
        if (!Directory.Exists(path))
        {
            bool retry = true;
            while (retry)
            {
                retry = false;
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (IOException)
                {
                    //如果是,该路径存在文件而不是路径,则把文件删除
                    for (int index = path.IndexOf('/', 0); index < path.Length && index >= 1; index = path.IndexOf('/', index + 1))
                    {
                        string file = path.Substring(0, index);
                        if (FileExist(file))
                        {
                            File.Delete(file);
                            retry = true;
                            break;
                        }
                    }
                }
            }
        }
    }

    public static void MoveDirectory(string from, string to)
    {
        if (Directory.Exists(to))
        {
            ClearDirectory(to);
        }
        else
        {
            CreateDirectory(to);
        }

        // The destination is removed entirely because Directory.Move requires the target not to
        // exist.
        DeleteDirectory(to);
        if (Directory.Exists(from))
        {
            Directory.Move(from, to);
        }
    }

    public static void CopyDirectory(string from, string to)
    {
        if (Directory.Exists(to))
        {
            ClearDirectory(to);
        }
        else
        {
            CreateDirectory(to);
        }

        // The destination is removed so the copy rebuilds it from scratch. If `from` does not
        // exist, nothing is copied and `to` ends up absent.
        DeleteDirectory(to);

        // A breadth-first walk with a queue. Each entry keeps its path relative to `from`, so the
        // same tree shape is recreated under `to`.
        Queue<string> dirs = new Queue<string>();
        dirs.Enqueue(from);

        while (dirs.Count > 0)
        {
            var curDir = dirs.Dequeue();
            var innerFiles = GetFileSystemEntries(curDir);
            for (int i = 0; i < innerFiles.Length; i++)
            {
                string relativePath = GetRelativePath(innerFiles[i], from);
                if (IsDirectory(innerFiles[i]))
                {
                    CreateDirectory(to + "/" + relativePath);
                    dirs.Enqueue(innerFiles[i]);
                }
                else if (IsFile(innerFiles[i]))
                {
                    CopyFile(innerFiles[i], to + "/" + relativePath);
                }
            }
        }
    }

    public static void DeleteDirectory(string path)
    {
        if (Directory.Exists(path))
        {
            string[] files = Directory.GetFiles(path);
            string[] dirs = Directory.GetDirectories(path);

            foreach (string item in files)
            {
                // Attributes are reset so read-only files can be deleted.
                File.SetAttributes(item, FileAttributes.Normal);
                File.Delete(item);
            }
            foreach (string item in dirs)
            {
                DeleteDirectory(item);
            }
            // The directory is deleted non-recursively; its contents were already removed above.
            Directory.Delete(path, false);
        }
    }

    public static void ClearDirectory(string path)
    {
        if (Directory.Exists(path))
        {
            DeleteDirectory(path);
            // The directory is recreated empty, so it exists afterwards only if it existed before.
            Directory.CreateDirectory(path);
        }
    }

    public static string[] GetFileSystemEntries(string dir)
    {
        if (DirectoryExist(dir))
        {
            return Directory.GetFileSystemEntries(dir);
        }
        else
        {
            // A missing directory gives an empty array instead of an exception.
            return (new string[0]);
        }
    }

    public static void DeleteEmptyDirectories(string dir)
    {
        string[] arrDir = GetFileSystemEntries(dir);
        // The directory is deleted only when it has no entries at all; otherwise the method
        // recurses into its subdirectories.
        if (arrDir.Length == 0)
        {
            DeleteDirectory(dir);
        }
        else
        {
            for (int i = 0; i < arrDir.Length; i++)
            {
                if (IsDirectory(arrDir[i]))
                {
                    DeleteEmptyDirectories(arrDir[i]);
                }
            }
        }
    }

    public static long GetFileSize(string path)
    {
        // A missing file reports a size of 0.
        if (!FileExist(path))
        {
            return 0;
        }
        FileInfo fi = new FileInfo(path);
        return fi.Length;
    }

    /// <summary>
    /// Sums the file lengths at every depth, recursing into subdirectories. A missing folder counts
    /// as 0.
    /// </summary>
    public static long GetFolderSize(string folder)
    {
        if (!DirectoryExist(folder))
        {
            return 0;
        }
        DirectoryInfo di = new DirectoryInfo(folder);
        long totalSize = 0;
        FileInfo[] fis = di.GetFiles();//获得目录文件
        foreach (FileInfo item in fis)
        {
            totalSize += item.Length;
        }
        DirectoryInfo[] dis = di.GetDirectories();//获得目录文件夹
        foreach (DirectoryInfo item in dis)
        {
            totalSize += FileManager.GetFolderSize(item.ToString());//递归获取目录下文件大小
        }
        return totalSize;
    }

    public static void CreateFile(string path)
    {
        if (FileExist(path))
        {
            return;
        }
        var directory = GetDirectory(path);
        CreateDirectory(directory);
        // A directory at the target path is removed so a file can be created there.
        if (DirectoryExist(path))
        {
            DeleteDirectory(path);
        }
        using (FileStream filestream = File.Create(path))
        {
            if (filestream != null)
                filestream.Close();
        }
    }

    public static void DeleteFile(string path)
    {
        if (File.Exists(path))
        {
            // The attributes value is a flags enum, so its ToString text contains "ReadOnly"
            // whenever that flag is set.
            if (File.GetAttributes(path).ToString().IndexOf("ReadOnly") != -1)
            {
                File.SetAttributes(path, FileAttributes.Normal);
            }
            File.Delete(path);
        }
    }

    public static void MoveFile(string from, string to)
    {
        // The destination is deleted first because File.Move fails when the target exists. It is
        // deleted even if `from` is missing.
        DeleteFile(to);
        if (File.Exists(from))
        {
            var directory = GetDirectory(to);
            if (!DirectoryExist(directory))
            {
                CreateDirectory(directory);
            }
            File.Move(from, to);
        }
    }

    public static void CopyFile(string from, string to)
    {
        DeleteFile(to);
        if (File.Exists(from))
        {
            var directory = GetDirectory(to);
            if (!DirectoryExist(directory))
            {
                CreateDirectory(directory);
            }
            File.Copy(from, to);
        }
    }

    public static bool FileExist(string path)
    {
        if (path.StartsWith("jar"))
        {
            AndroidJavaClass androidTools = new AndroidJavaClass("com.valdemex.jdc_androidtools.androidtools");
            // The streaming-assets prefix and the following slash are stripped, so the Java side
            // receives a path relative to the package assets.
            var isExists = androidTools.CallStatic<bool>("isFileExists", path.Replace(Application.streamingAssetsPath + "/", string.Empty));
            androidTools.Dispose();
            return isExists;
        }
        else
        {
            return File.Exists(path);
        }
    }

    public static bool DirectoryExist(string path)
    {
        return Directory.Exists(path);
    }

    public static AssetBundle LoadFromFile(string abUrl)
    {
        if (abUrl.StartsWith("jar"))
        {
            using (AndroidJavaClass androidTools = new AndroidJavaClass("com.valdemex.jdc_androidtools.androidtools"))
            {
                using (AndroidJavaObject assetObject = androidTools.CallStatic<AndroidJavaObject>("loadAssetsFile", abUrl.Replace(Application.streamingAssetsPath + "/", string.Empty)))
                {
                    // A null Java object gives a zero raw pointer; in that case the method falls
                    // through and returns null.
                    if (assetObject.GetRawObject() != IntPtr.Zero)
                    {
                        byte[] dataArray = AndroidJNIHelper.ConvertFromJNIArray<byte[]>(assetObject.GetRawObject());
                        return AssetBundle.LoadFromMemory(dataArray);
                    }
                }
            }
            return null;
        }
        else
        {
            return AssetBundle.LoadFromFile(abUrl);
        }
    }

    /// <summary>
    /// Returns everything up to and including the last '/', for example "a/b/c.txt" gives "a/b/". A
    /// path with no '/' gives "/". Backslashes are not considered.
    /// </summary>
    public static string GetDirectory(string path)
    {
        int nLastIndex = path.LastIndexOf("/");
        if (nLastIndex == -1)
            return "/";
        return path.Substring(0, nLastIndex) + "/";
    }

    public static bool IsDirectory(string path)
    {
        return DirectoryExist(path);
    }

    public static bool IsFile(string path)
    {
        return FileExist(path);
    }

    /// <summary>
    /// Both paths are normalized first. Example: path "root\\sub//f.txt" and root "root" give
    /// "root/sub/f.txt", the prefix "root" is removed, and the leading '/' is dropped, which yields
    /// "sub/f.txt". A path that does not start with the root logs a message and returns an empty
    /// string.
    /// </summary>
    public static string GetRelativePath(string path, string rootPath)
    {
        path = FormatPath(path);
        rootPath = FormatPath(rootPath);
        if (path.IndexOf(rootPath) != 0)
        {
            Debug.Log(path + " is not a subdir of " + rootPath);
            return string.Empty;
        }

        string strRelative = path.Substring(rootPath.Length, path.Length - rootPath.Length);
        if (strRelative.Length > 0 && strRelative[0] == '/')
        {
            strRelative = strRelative.Remove(0, 1);
        }

        return strRelative;
    }

    public static string ReadStreamingAssetFile(string filePath)
    {
        var fileContent = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            WWW getFileDataFromApk = new WWW(filePath);
            // On Android the WWW request is polled in a busy loop until it completes, which blocks
            // the calling thread. On error the message is logged and an empty string is returned.
            while (!getFileDataFromApk.isDone)
            {
            }
            if (string.IsNullOrEmpty(getFileDataFromApk.error))
            {
                fileContent = getFileDataFromApk.text;
            }
            else
            {
                Debug.LogError(getFileDataFromApk.error);
            }
            getFileDataFromApk.Dispose();
        }
        else
        {
            fileContent = File.ReadAllText(filePath);
        }
        return fileContent;
    }
    public static string ReadAllText(string filePath)
    {
        return File.ReadAllText(filePath);
    }

    /// <summary>
    /// Turns both kinds of separator into '/' and collapses runs of them, so "a\\\\b//c" becomes
    /// "a/b/c". A leading separator is kept as a single '/'.
    /// </summary>
    private static string FormatPath(string path)
    {
        string formattedPath = string.Empty;
        for (int i = 0; i < path.Length; ++i)
        {
            if ('/' != path[i] && '\\' != path[i])
            {
                formattedPath += path[i];
            }
            else if (0 == i || ('/' != path[i - 1] && '\\' != path[i - 1]))
            {
                formattedPath += '/';
            }
        }
        return formattedPath;
    }
}
