// The project's shared delegate types: plain callbacks with no argument or one, a getter, the
// after-callback of a ManagedTask (told whether a callback handled the result), and the action
// of a NotifyView button.
public delegate void BasicDelegateV();

public delegate void BasicDelegateV<T>(T arg);

public delegate T BasicDelegate<T>();

public delegate void AfterInvokeFunc(bool handled);

public delegate void NotifyButtonFunc();
