/*
 * Serializable pairing of an item id string with its count.
 */
using System;

[Serializable]
public class ItemCountInfo
{
    public string id;
    public int count;

    public ItemCountInfo()
    {
    }

    public ItemCountInfo(string id, int count)
    {
        this.id = id;
        this.count = count;
    }
}
