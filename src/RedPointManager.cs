/*
 * Shows or hides a "redPoint" marker child on registered UI objects, based on a check function for
 * each RedPointType. Objects are registered per type with a string value. Checks rerun on quest
 * and mail events, from Update for ZENVALOR, and when an object registers. Each check clears the
 * shared checkResult table, runs the type's checker to fill it by value, then sets each registered
 * object's marker from the entry for its value. A value with no entry counts as false. The marker
 * comes from a prefab that is loaded on first use, and it starts hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class RedPointManager : Singleton<RedPointManager>
{
    private GameObject redPointPrefab;
    private const string RED_POINT_NAME = "redPoint";

    /// <summary>
    /// Per type, maps each registered object to the value whose checkResult entry decides its
    /// marker. An object may sit under several types, but they share its one marker child, so the
    /// check that runs last sets it.
    /// </summary>
    private Dictionary<RedPointType, Dictionary<GameObject, string>> registerInfo = new Dictionary<RedPointType, Dictionary<GameObject, string>>();

    private delegate bool RedPointChecker(string val = "");
    private Dictionary<RedPointType, RedPointChecker> registerChecker = new Dictionary<RedPointType, RedPointChecker>();

    /// <summary>
    /// The checkers fill this during one CheckRedPoint call, and the next call clears it first, so
    /// it holds results for one type at a time.
    /// </summary>
    private Dictionary<string, bool> checkResult = new Dictionary<string, bool>();

    public RedPointManager()
    {
        EventManager.RegisterEvent(this, EventSignal.QuestStateChanged, OnQuestStateChanged);
        EventManager.RegisterEvent(this, EventSignal.QuestInfoInit, OnQuestInfoInit);
        EventManager.RegisterEvent(this, EventSignal.MailListChanged, OnMailInfoInit);
        GlobalBehaviour.RegisterUpdateFunc(this, Update);
        RegisterAllCheckers();
    }

    /// <summary>
    /// Runs the ZENVALOR check every frame because no event signals that notification state has
    /// changed.
    /// </summary>
    private void Update(float t)
    {
        OnZenvalorNotifyChanged();
    }

    private void RegisterAllCheckers()
    {
        RegisterChecker(RedPointType.QUEST, QuestCheck);
        RegisterChecker(RedPointType.ZENVALOR, ZenvalorCheck);
        RegisterChecker(RedPointType.MAIL, MailCheck);
    }

    private void RegisterChecker(RedPointType type, RedPointChecker checker)
    {
        registerChecker[type] = checker;
    }

    public void UnregisterRedPoint(GameObject obj)
    {
        var enu = registerInfo.GetEnumerator();
        while (enu.MoveNext())
        {
            var redPointInfo = enu.Current.Value;
            if (redPointInfo.ContainsKey(obj))
            {
                redPointInfo.Remove(obj);
            }
        }
    }

    public void RegisterRedPoint(GameObject obj, RedPointType type, string val = "", Vector2 pos = default(Vector2))
    {
        if (obj == null)
        {
            Debug.LogWarning("register red point [" + type + "] fail. gameObject is null");
            return;
        }

        // The table entry, the marker and the first check all happen in the callback handed to
        // BasicFunc.AddAwakeFunc, not here. Registering the same object and type again replaces
        // its value, for example a quest ID, instead of adding a second entry.
        BasicFunc.AddAwakeFunc(obj, () =>
        {
            var info = GetRegisterInfoByType(type);
            if (info.ContainsKey(obj) == false)
            {
                info.Add(obj, val);
            }
            else
            {
                info[obj] = val;
            }
            AddRedPoint(obj, pos);
            LaunchChecker(type);
        });

        // Removing the object from every type's table when it is destroyed stops later checks from
        // iterating it.
        BasicFunc.AddDestroyFunc(obj, () => { UnregisterRedPoint(obj); });
    }

    private GameObject GetPrefab()
    {
        if (redPointPrefab == null)
        {
            redPointPrefab = ResourceManager.GetInstance().LoadResource<GameObject>(AssetBundleLinkObject.GetInstance().RedPointPrefab.relativePath) as GameObject;
        }
        return redPointPrefab;
    }

    public GameObject AddRedPoint(GameObject obj, Vector2 pos = default(Vector2))
    {
        // An existing marker is reused as it is, so pos only takes effect when the marker is first
        // created.
        var redPoint = obj.transform.FindChild(RED_POINT_NAME);
        if (redPoint == null)
        {
            var go = (GameObject)MonoBehaviour.Instantiate(GetPrefab());
            go.name = RED_POINT_NAME;
            var rt = go.GetComponent<RectTransform>();
            // Anchoring both corners at (1, 1) pins the marker to the parent's top-right corner,
            // so pos becomes an offset from that corner.
            rt.anchorMin = new Vector2(1, 1);
            rt.anchorMax = new Vector2(1, 1);
            BasicFunc.SetParent(go, obj);
            rt.anchoredPosition = pos;
            redPoint = go.transform;
        }
        // Every marker starts hidden, and only a check run can make it visible.
        redPoint.gameObject.SetActive(false);
        return redPoint.gameObject;
    }

    private void SetRedPoint(GameObject obj, bool val)
    {
        var redPoint = obj.transform.FindChild(RED_POINT_NAME);
        if (redPoint == null)
        {
            Debug.Log("no red point? it shall be added when registering");
            redPoint = AddRedPoint(obj, default(Vector2)).transform;
        }

        redPoint.gameObject.SetActive(val);
    }

    private Dictionary<GameObject, string> GetRegisterInfoByType(RedPointType type)
    {
        if (!registerInfo.ContainsKey(type))
        {
            registerInfo.Add(type, new Dictionary<GameObject, string>());
        }
        return registerInfo[type];
    }

    private void CheckRedPoint(RedPointType type, RedPointChecker checker)
    {
        var info = GetRegisterInfoByType(type);
        // With nothing registered for the type, the checker is not run at all.
        if (info.Count == 0)
        {
            return;
        }

        checkResult.Clear();
        // Checkers are always called with an empty value. QuestCheck also records one entry per
        // quest ID, while the other checkers write only the empty-value entry.
        checker(string.Empty);

        var enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            var pair = enu.Current;
            var val = false;
            // Values the checker never wrote resolve to false and hide the marker.
            if (checkResult.ContainsKey(pair.Value))
            {
                val = checkResult[pair.Value];
            }

            // Unity's overloaded equality treats destroyed objects as null, so such entries are
            // skipped.
            if (pair.Key != null)
            {
                SetRedPoint(pair.Key, val);
            }
        }
    }

    private void LaunchChecker(RedPointType type)
    {
        if (!registerChecker.ContainsKey(type))
        {
            Debug.LogWarning("No checker [" + type + "]");
            return;
        }
        CheckRedPoint(type, registerChecker[type]);
    }

    private void OnQuestInfoInit(BaseObject obj)
    {
        LaunchChecker(RedPointType.QUEST);
    }

    private void OnQuestStateChanged(BaseObject obj)
    {
        LaunchChecker(RedPointType.QUEST);
    }

    private void OnZenvalorNotifyChanged()
    {
        LaunchChecker(RedPointType.ZENVALOR);
    }

    private void OnMailInfoInit(BaseObject obj)
    {
        LaunchChecker(RedPointType.MAIL);
    }

    private bool QuestCheck(string id = "")
    {
        bool val = false;
        // With an empty id the method recurses over all quests: each quest ID gets its own entry,
        // and the empty id gets the OR of them all. Example: quest A is FINISHED and quest B is in
        // another state, giving A=true, B=false and empty=true. A marker registered with "B" stays
        // hidden, while one registered with the default value shows.
        if (id == string.Empty)
        {
            val = false;
            var infos = QuestManager.GetInstance().GetAllQuestInfo();
            for (var i = 0; i < infos.Count; i++)
            {
                val |= QuestCheck(infos[i].configInfo.questID);
            }
        }
        else
        {
            var info = QuestManager.GetInstance().GetQuestInfo(id);
            // An unknown quest ID yields false.
            val = (info != null && info.State == QuestState.FINISHED);
        }

        checkResult[id] = val;

        return val;
    }

    private bool ZenvalorCheck(string id = "")
    {
        var val = GlobalBehaviour.ZenvaLorSDKManager.NtHasNotification;
        checkResult[id] = val;
        return val;
    }

    private bool MailCheck(string id = "")
    {
        var val = MailManager.GetInstance().HasUnReadMail();
        checkResult[id] = val;
        return true;
    }
}
