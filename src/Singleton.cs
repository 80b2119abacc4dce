using System;
using System.Reflection;
public abstract class Singleton<T> : ISingleton where T : class
{
    private static T instance;
    private static object _lock = new object();

    public static T GetInstance()
    {
        // Double-checked lock: the outer test skips locking after the first creation, and the
        // inner test stops two threads both creating an instance.
        if (instance == null)
        {
            lock (_lock)
            {
                if (instance == null)
                {
                    Type typeFromHandle = typeof(T);
                    // Finds a public or non-public parameterless constructor, so T can keep its
                    // constructor private; with none, info is null and Invoke throws.
                    ConstructorInfo info = typeFromHandle.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[0], new ParameterModifier[0]);
                    instance = info.Invoke(new object[0]) as T;
                }
            }
        }
        return instance;
    }
}
