using System;
using UnityEngine;
using System.Collections.Generic;

public static class AssetBundleHelper
{
    #region Function
    /// <summary>
    /// Get the catalog folder of the base catalog.
    /// </summary>
    /// 
    /// <returns>
    /// The catalog folder of the base catalog.
    /// </returns>
    public static string GetBaseCatalog()
    {
        return "base";
    }

    /// <summary>
    /// Get the catalog folder of the artworks.
    /// </summary>
    /// 
    /// <returns>
    /// The catalog folder of the artworks.
    /// </returns>
    public static string GetArtworksCatalog()
    {
        return "artworks";
    }

    /// <summary>
    /// Get the catalog folder of an application mode.
    /// </summary>
    /// <param name="mode">The mode to find catalog folder</param>
    /// 
    /// <returns>
    /// The catalog folder of the given mode.
    /// </returns>
    public static string GetModeCatalog(AppMode mode)
    {
        // The enum name is lowered, so renaming an AppMode value changes its catalog folder.
        return mode.ToString().ToLower();
    }

    /// <summary>
    /// Get the catalog folder of the touch song list.
    /// </summary>
    /// 
    /// <returns>
    /// The catalog folder of the touch song list, which does not contain bundle name.
    /// </returns>
    public static string getTouchSongListCatalog()
    {
        return "songdata/touchsonglist";
    }

    /// <summary>
    /// Get the catalog folder of the touch song note datas.
    /// </summary>
    /// 
    /// <returns>
    /// The catalog folder of the touch song note datas, which does not contain bundle name.
    /// </returns>
    public static string getTouchSongNotesCatalog()
    {
        return "songdata/touch";
    }

    /// <summary>
    /// Get the catalog folder of the dance song list.
    /// </summary>
    /// 
    /// <returns>
    /// The catalog folder of the dance song list, which does not contain bundle name.
    /// </returns>
    public static string getDanceSongCatalog()
    {
        return "songdata/dance";
    }

    /// <summary>
    /// Get the catalog folder of a dance song.
    /// </summary>
    /// 
    /// <param name="songID">The id of dance song</param>
    /// <returns>
    /// The catalog folder of the dance song, which does not contain bundle name.
    /// </returns>
    public static string getDanceSongCatalog(string songID)
    {
        // The song id is lowered here, so "A01" gives "songdata/dance/dancesong_a01".
        return getDanceSongCatalog() + "/dancesong_" + songID.ToLower();
    }

    /// <summary>
    /// Get the catalog folder of the touch song notes.
    /// </summary>
    /// 
    /// <returns>
    /// The catalog folder of the touch song notes, which does not contain bundle name.
    /// </returns>
    public static string getTouchSongNotesCatalog(string songID)
    {
        // The song id keeps its case here. For example, "12" gives "songdata/touch/song_12".
        return getTouchSongNotesCatalog() + "/song_" + songID;
    }

    /// <summary>
    /// Get the asset name from the asset path.
    /// </summary>
    /// <param name="assetPath">The asset path to find asset name</param>
    /// 
    /// <returns>
    /// The file name of the asset, without its folder.
    /// </returns>
    public static string GetAssetFileNameByAssetPath(string assetPath)
    {
        // With no slash, the whole path is taken as the file name. For example, "a/b/c.png" gives
        // "c.png". A path ending in a slash gives an empty string.
        var index = assetPath.LastIndexOf('/');
        if (index != -1)
        {
            return assetPath.Remove(0, index + 1);
        }
        else
        {
            return assetPath;
        }
    }

    /// <summary>
    /// Get the bundle name from the asset path, the result bundle name is changed to lower.
    /// </summary>
    /// <param name="assetPath">The asset path to find bundle name</param>
    /// 
    /// <returns>
    /// The bundle name that is corresponding with the asset path.
    /// </returns>
    public static string GetBundleNameByAssetPath(string assetPath)
    {
        string bundleName = string.Empty;
        if (IsSpecialBundle(assetPath, ref bundleName))
        {
        }
        else
        {
            // Ordinary assets share one bundle per folder. For example, "UI/Icons/star.png" maps
            // to the bundle "ui/icons" if FileManager.GetDirectory returns the folder part.
            string directory = FileManager.GetDirectory(assetPath);
            bundleName = GetBundleNameByBundlePath(directory);
        }

        return bundleName;
    }

    /// <summary>
    /// Get the bundle name from the bundle folder.
    /// </summary>
    /// <param name="bundlePath">The bundle folder to find bundle name</param>
    /// 
    /// <returns>
    /// The bundle name that is corresponding with the bundle path.
    /// </returns>
    public static string GetBundleNameByBundlePath(string bundlePath)
    {
        // The path is normalised before lowering and trimming, so bundle names compare equal
        // whatever the input's case or trailing slash. For example, "Songs/Pop/" gives
        // "songs/pop".
        bundlePath = BasicFunc.FormatPath(bundlePath);
        bundlePath = bundlePath.ToLower();
        if (bundlePath.EndsWith("/"))
        {
            // Only one trailing slash is removed.
            bundlePath = bundlePath.Remove(bundlePath.Length - 1, 1);
        }
        return bundlePath;
    }

    /// <summary>
    /// Get the bundle name with hash.
    /// </summary>
    /// <param name="bundleName">The normal bundle name to be build</param>
    /// <param name="hash">The hash value of the file</param>
    /// 
    /// <returns>
    /// The combinated bundle name with hash value.
    /// </returns>
    public static string GetBundleNameWithHash(string bundleName, string hash)
    {
        // The mark sits between name and hash so that GetBundleNameWithoutHash can split them
        // again. A bundle name that already holds the mark would be cut early on the way back.
        return bundleName + hashSpecialMark + hash;
    }

    /// <summary>
    /// Get the bundle name without hash.
    /// </summary>
    /// 
    /// <param name="bundleNameWithHash">The combinated bundle name with hash value.</param>
    /// <returns>
    /// The normal bundle name, or null if the name holds no hash.
    /// </returns>
    public static string GetBundleNameWithoutHash(string bundleNameWithHash)
    {
        // The name is cut at the first occurrence of the mark. For example, "base__00wSYmAAkab12"
        // gives "base". Callers must handle null when the mark is absent.
        int hashIndex = bundleNameWithHash.IndexOf(hashSpecialMark);
        if (hashIndex == -1)
        {
            return null;
        }
        return bundleNameWithHash.Substring(0, hashIndex);
    }

    /// <summary>
    /// Judge whether the asset path can be special or not.
    /// </summary>
    /// <param name="assetPath">The asset path to be judged</param>
    /// <param name="bundleName">The bundle name of the special asset</param>
    /// 
    /// <returns>
    /// True if IsSpecialBundle.
    /// </returns>
    private static bool IsSpecialBundle(string assetPath, ref string bundleName)
    {
        // Song data is tested before artwork animation, so a path that matches both gets the song
        // data bundle name.
        if (SongDataBundleHelper.GetBundleNameIfItIsSongDataAssetPath(assetPath, ref bundleName))
        {
            return true;
        }

        if (GetBundleNameIfItIsArtworkAnimation(assetPath, ref bundleName))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Judte whether the asset path is belongs to artworkAnimation.
    /// </summary>
    /// <param name="path">The asset path to be judged</param>
    /// <param name="bundleName">The bundle of the artwork animation</param>
    /// 
    /// <returns>
    /// True if it is belongs to artworkAnimation.
    /// </returns>
    private static bool GetBundleNameIfItIsArtworkAnimation(string path, ref string bundleName)
    {
        string animPath = "ArtWorks/Animations";
        // Any path containing this text, in this exact case, falls into one shared bundle however
        // deep it sits.
        if (path.Contains(animPath))
        {
            // The result is "artworks/animationsbundle", with no slash before "bundle".
            bundleName = animPath.ToLower() + "bundle";
            return true;
        }
        return false;
    }
    #endregion
    #region Fields
    private const string hashSpecialMark = "__00wSYmAAk";
    #endregion
}
