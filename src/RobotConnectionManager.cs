/*
 * Tracks every robot connection it creates and registers each one with both the receive thread and
 * the per-frame updater, so its Read and Update calls run. RemoveRobot undoes both registrations,
 * and the updater also disconnects the robot.
 */
using System.Collections.Generic;


public class RobotConnectionManager : Singleton<RobotConnectionManager>
{
    HashSet<RobotConnection> robotSet = new HashSet<RobotConnection>();

    public int GetCount()
    {
        return robotSet.Count;
    }

    /// <summary>
    /// 添加一个机器人
    /// </summary>
    public RobotConnection AddRobot()
    {
        RobotConnection newRobot = new RobotConnection();
        robotSet.Add(newRobot);
        Singleton<RobotConnectionThreadManager>.GetInstance().AddRobot(newRobot);
        RobotConnectionUpdater.GetInstance().AddRobot(newRobot);
        return newRobot;
    }

    public void RemoveRobot(RobotConnection rc)
    {
        robotSet.Remove(rc);
        Singleton<RobotConnectionThreadManager>.GetInstance().RemoveRobot(rc);
        RobotConnectionUpdater.GetInstance().RemoveRobot(rc);
    }
}
