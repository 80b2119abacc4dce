/*
 * Loads a guid-to-path table from the "ResReference" TextAsset in Resources and answers path
 * lookups by guid. The singleton fills the table in its constructor, and reloadFile can rebuild it
 * later.
 */
using System.Collections;
using UnityEngine;
using SYVINIXWrapper;
using LitJson;
using System;
using JDC;

[Serializable]
public class GuidHashes
{
    public GuidHash[] hashes;
}

[Serializable]
public class GuidHash
{
    public string guid;
    public string path;
}

public class ResConfigGenerator : Singleton<ResConfigGenerator>
{
    private Hashtable m_hashes;

    private ResConfigGenerator()
    {
        reloadFile();
    }

    public void reloadFile()
    {
        // The table is replaced as a whole, so entries left over from an earlier load do not
        // survive a reload.
        m_hashes = new Hashtable();
        m_hashes.Clear();
        
        TextAsset text = Resources.Load<TextAsset>("ResReference");
        var guidhash = JsonUtility.FromJson<GuidHashes>(text.text);
        GuidHash[] temp = guidhash.hashes;

        for( int i=0; i< temp.Length; i++ )
        {
            string guid = temp[i].guid;
            string path = temp[i].path;
            // If a guid appears more than once in the file, the later entry's path wins.
            if (!m_hashes.ContainsKey(guid))
            {
                m_hashes.Add(guid, path);
            }
            else
            {
                m_hashes[guid] = path;
            }
        }
    }
    

    public string GetPathByGuid(string guid)
    {
        // Hashtable returns null for an unknown guid, so callers get null rather than an
        // exception.
        string ret = m_hashes[guid] as string;
        return ret;
    }
}
