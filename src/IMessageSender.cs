// IMessageSender: something that sends a message body to the server (ConnectionManager, the
// robot's RobotConnection).
public interface IMessageSender
{
    void SendMsg(string rawMessageBody);
}
