// ThreadFunctionEnum: the kind of an event queued on ThreadHelperBase. The connections queue
// server replies as SERVER_MESSAGE and Update dispatches OnMessage, so the two names are the
// same value.
public enum ThreadFunctionEnum
{
    SERVER_MESSAGE = 0,
    OnMessage = SERVER_MESSAGE,
}
