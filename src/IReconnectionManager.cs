// IReconnectionManager: told by a connection that it dropped. cb_disconnect returns true to let
// the connection raise Disconnected, false when it takes over (reconnecting quietly).
public interface IReconnectionManager
{
    bool cb_disconnect();
}
