/*
 * Sends debug requests that add coins, diamonds or energy to the player. Each method builds a
 * message with MessageHelperBase.GetMessageBodyBase, sends it through thb.RequestResponse, and
 * returns a task that the response callback completes. Every call creates its own local task and
 * there is no busy check, so several requests can be pending at once.
 */
using LitJson;

namespace JalveVia
{
    public class DebugManager : MonoBaseManager
    {
        public class DebugResult : BaseTaskResult
        {
        }

        public ManagedTask<DebugResult> addCoin(int num = 10000)
        {
            // The lambda captures this local task, so finishTask completes the task the caller
            // already received.
            ManagedTask<DebugResult> task = new ManagedTask<DebugResult>();

            JsonData message = MessageHelperBase.GetMessageBodyBase("addCurrency");
            // The currency name is sent as a string. Diamonds use the same "addCurrency" command
            // with a different value.
            message["currency"] = "Coin";
            message["amount"] = num;

            thb.RequestResponse(message.ToJson(), (bool success, JsonData data, JsonData send) =>
                    {
                        finishTask(ref task, new DebugResult(), success, data);
                        // Unlike AvatarManager's callbacks, which return true, these callbacks
                        // return false.
                        return false;
                    });
            return task;
        }

        public ManagedTask<DebugResult> addDimand(int num = 10000)
        {
            ManagedTask<DebugResult> task = new ManagedTask<DebugResult>();

            JsonData message = MessageHelperBase.GetMessageBodyBase("addCurrency");
            message["currency"] = "Diamond";
            message["amount"] = num;

            thb.RequestResponse(message.ToJson(), (bool success, JsonData data, JsonData send) =>
                    {
                        finishTask(ref task, new DebugResult(), success, data);
                        return false;
                    });
            return task;
        }

        public ManagedTask<DebugResult> addEnergy(int num = 1)
        {
            ManagedTask<DebugResult> task = new ManagedTask<DebugResult>();

            // Energy uses its own command, has no currency field, and adds 1 by default.
            JsonData message = MessageHelperBase.GetMessageBodyBase("addEnergy");
            message["amount"] = num;

            thb.RequestResponse(message.ToJson(), (bool success, JsonData data, JsonData send) =>
            {
                finishTask(ref task, new DebugResult(), success, data);
                return false;
            });
            return task;
        }
    }
}
