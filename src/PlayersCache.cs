// PlayersCache: name and avatar of other players, asked from the server with "getPlayerProp"
// ({player}) and kept until marked dirty. The reply's "players" list holds PlayerInfoBase's keys
// (_id, name, Sex, CurAvatar, CurSkin, Level, Rank). The signed-in player is always answered from
// UserManager.
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class PlayersCache : Singleton<PlayersCache>
{
    private Dictionary<string, PlayerInfoBase> players = new Dictionary<string, PlayerInfoBase>();
    private HashSet<string> dirtyPlayers = new HashSet<string>();
    private Dictionary<string, List<Action<PlayerInfoBase>>> waitingCallbacks = new Dictionary<string, List<Action<PlayerInfoBase>>>();

    private PlayersCache()
    {
    }

    public void UpdatePlayerInfo(PlayerInfoBase info)
    {
        if (info == null || string.IsNullOrEmpty(info.id))
        {
            return;
        }
        players[info.id] = info;
        dirtyPlayers.Remove(info.id);
    }

    public void SetPlayerInfoDirty(string playerID)
    {
        dirtyPlayers.Add(playerID);
    }

    /// <summary>
    /// A fresh cached entry is passed at once; otherwise the callback runs when the server answers.
    /// If the server fails, the callback gets the old entry, or null when there is none.
    /// </summary>
    public void GetPlayerInfo(string playerID, Action<PlayerInfoBase> callback)
    {
        UserManager userManager = Singleton<UserManager>.GetInstance();
        if (!string.IsNullOrEmpty(playerID) && playerID == userManager.GetID())
        {
            callback(userManager.GetPlayerInfo());
            return;
        }

        PlayerInfoBase info;
        if (players.TryGetValue(playerID, out info) && !dirtyPlayers.Contains(playerID))
        {
            callback(info);
            return;
        }

        List<Action<PlayerInfoBase>> callbacks;
        if (waitingCallbacks.TryGetValue(playerID, out callbacks))
        {
            // A request for this player is already on its way.
            callbacks.Add(callback);
            return;
        }
        callbacks = new List<Action<PlayerInfoBase>>();
        callbacks.Add(callback);
        waitingCallbacks[playerID] = callbacks;

        string msg = MessageHelperBase.createGetPlayerPropObject(playerID);
        Singleton<ThreadHelperBase>.GetInstance().RequestResponse(msg, (bool success, JsonData data, JsonData send) =>
        {
            if (success)
            {
                ReadPlayers(BasicFunc.readJson(data, "players"));
            }
            else
            {
                Debug.LogWarning("get player info [" + playerID + "] failed");
            }
            FinishWaiting(playerID);
            return true;
        });
    }

    private void ReadPlayers(JsonData list)
    {
        if (list == null || !list.IsArray)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            PlayerInfoBase info = new PlayerInfoBase();
            info.UpdateInfoFromServer(list[i]);
            UpdatePlayerInfo(info);
        }
    }

    private void FinishWaiting(string playerID)
    {
        List<Action<PlayerInfoBase>> callbacks;
        if (!waitingCallbacks.TryGetValue(playerID, out callbacks))
        {
            return;
        }
        waitingCallbacks.Remove(playerID);

        PlayerInfoBase info;
        players.TryGetValue(playerID, out info);
        for (int i = 0; i < callbacks.Count; i++)
        {
            callbacks[i](info);
        }
    }
}
