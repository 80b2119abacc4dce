/*
 * Room-side player record whose GetIndex turns its 1-based slot into a 0-based index.
 */
using UnityEngine;
using LitJson;

namespace TelsaNor
{
    public class MultiModePlayerRoomInfo : PlayerRoomInfoBase, IIndex
    {
        public int slot;
        public int GetIndex()
        {
            return slot - 1;
        }
    }

    
}
