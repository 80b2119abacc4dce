/*
 * Derives the bundle name for song-data asset paths. Only paths containing the dance song-data
 * folder qualify. Split cuts the path at the first slash after "dancesong" into a prefix, a folder
 * part up to the last slash, and the file name. Replace maps the first one or two segments of the
 * folder part to one of three screen folders. The result is the prefix plus that folder,
 * lowercased; any failure returns false and leaves bundleName unchanged.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// 歌曲数据的bundlehelper
/// </summary>
public static class SongDataBundleHelper
{
    public const string FIRST_SCREEN_FOLDER = "firstscreen";
    public const string SECOND_SCREEN_FOLDER = "secondscreen";
    public const string COMMON_FOLDER = "common";

    public static bool GetBundleNameIfItIsSongDataAssetPath(string path, ref string bundleName)
    {
        if (!SongDataBundleHelper.IsSongDataBundle(path))
        {
            return false;
        }

        string prefix = string.Empty;
        string replace = string.Empty;
        string assetfilename = string.Empty;

        if (!Split(path, ref prefix, ref replace, ref assetfilename))
        {
            return false;
        }

        replace = Replace(replace, assetfilename);
        if (replace == string.Empty)
        {
            return false;
        }

        // For example, "Assets/SongData/Dance/dancesong01/assets/app/x_1s_a.png" gives the prefix
        // "Assets/SongData/Dance/dancesong01", the folder "assets/app" and the file "x_1s_a.png",
        // which maps to firstscreen, so the result is
        // "assets/songdata/dance/dancesong01/firstscreen".
        bundleName = prefix + "/" + replace;
        bundleName = bundleName.ToLower();

        return true;

    }

    public static bool IsSongDataBundle(string path)
    {
        return path.Contains("SongData/Dance");
    }

    /// <summary>
    /// Lower-case match for names that GetBundleNameIfItIsSongDataAssetPath has already lowercased.
    /// </summary>
    public static bool IsSongDataBundleByBundleName(string bundleName)
    {
        return bundleName.Contains("songdata/dance");
    }

    static bool Split(string path, ref string prefixPart, ref string replacePart, ref string fileNamePart)
    {
        try
        {
            // If "dancesong" is absent, IndexOf returns -1 and the slash search from -1 throws. A
            // missing slash after it, or a file placed directly in the song folder, gives a
            // negative Substring argument that also throws; all of these are caught below.
            int dancesongIdx = path.IndexOf("dancesong");
            int thirdSlash = path.IndexOf('/', dancesongIdx);
            int lastSlash = path.LastIndexOf('/');
            prefixPart = path.Substring(0, thirdSlash);
            replacePart = path.Substring(thirdSlash + 1, lastSlash - thirdSlash - 1);
            fileNamePart = path.Substring(lastSlash + 1);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Debug.LogWarning("Split asset path : " + path);
            return false;
        }
    }

    static string Replace(string folder, string fileName)
    {
        string str = string.Empty;

        try
        {
            string[] strGroup = folder.Split('/');
            // Comparisons use the folder's original casing, so "Assets/app" matches no case and
            // yields an empty result.
            switch (strGroup[0])
            {
                case "assets":
                    switch (strGroup[1])
                    {
                        case "app":
                            {
                                // "_1s_" or "_2s_" in the file name selects the first or second
                                // screen; any other file under assets/app is common.
                                if (fileName.Contains("_1s_"))
                                {
                                    str = FIRST_SCREEN_FOLDER;
                                }
                                else if (fileName.Contains("_2s_"))
                                {
                                    str = SECOND_SCREEN_FOLDER;
                                }
                                else
                                {
                                    str = COMMON_FOLDER;
                                }
                            }
                            break;
                        case "common":
                            str = COMMON_FOLDER;
                            break;
                        case "img":
                        case "web":
                            str = SECOND_SCREEN_FOLDER;
                            break;
                        default:
                            break;
                    }
                    break;
                case "data":
                case "main":
                    str = COMMON_FOLDER;
                    break;
                default:
                    break;
            }
        }
        catch (System.IndexOutOfRangeException)
        {
            Debug.LogError("invalid folder : [" + folder + "]");
        }

        return str;
    }



}
