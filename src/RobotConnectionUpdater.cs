/*
 * A Unity component that calls each registered connection's Update once per frame, so each sends
 * at most one queued message per frame. GetInstance returns the most recently awakened instance,
 * and it must exist before robots are added. Removing a robot, or destroying this component,
 * disconnects the affected connections.
 */
using System.Collections.Generic;
using UnityEngine;

//机器人批量更新器
public class RobotConnectionUpdater : MonoBehaviour
{
    static RobotConnectionUpdater instance;

    HashSet<RobotConnection> list = new HashSet<RobotConnection>();
    void Awake()
    {
        instance = this;
    }
    public static RobotConnectionUpdater GetInstance()
    {
        return instance;
    }

    public int GetCount()
    {
        return list.Count;
    }

    public void AddRobot(RobotConnection rc)
    {
        list.Add(rc);
    }

    public void RemoveRobot(RobotConnection rc)
    {
        rc.Disconnect();
        list.Remove(rc);
    }

    void Update()
    {
        HashSet<RobotConnection>.Enumerator it = list.GetEnumerator();
        while (it.MoveNext())
        {
            it.Current.Update();
        }
    }

    void OnDestroy()
    {
        HashSet<RobotConnection>.Enumerator it = list.GetEnumerator();
        while (it.MoveNext())
        {
            it.Current.Disconnect();
        }
        list.Clear();
    }
}
