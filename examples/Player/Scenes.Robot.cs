// The Robot scene (the load-test robot, src/VelveRa): RobotMain with its step pages, each page object
// carrying its page script wired back to RobotMain. Started as the first scene (--scene Robot), it
// also holds the global object (as Main makes it) whose per-frame functions dispatch server replies.
using UnityEngine;
using VelveRa;

namespace Player
{
    public static partial class Scenes
    {
        private static void BuildRobot()
        {
            Canvases();
            if (GlobalBehaviour.GetInstance() == null)
            {
                new GameObject("GlobalManager", typeof(GlobalBehaviour));
            }
            Spawn<RobotMain>("RobotMain", main =>
            {
                RobotPage<RobotChooseServer>(main, "chooseServerPage");
                RobotPage<CreatePage>(main, "createPage");
                RobotPage<EnterRoomPage>(main, "enterRoomPage");
                RobotPage<LeaveRoomPage>(main, "leaveRoomPage");
            });
        }

        /// <summary>Puts the page script on the page object RobotMain switches, its robotMain field set first.</summary>
        private static void RobotPage<T>(RobotMain main, string pageField) where T : MonoBehaviour
        {
            GameObject page = main.transform.Find(pageField).gameObject;
            if (page.GetComponent<T>() != null) return;
            T script = page.AddComponent<T>();
            if (typeof(T).GetField("robotMain", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null)
            {
                Set(script, "robotMain", main);
            }
            Prefabs.FillSerializedFields(script, 2);
        }
    }
}
