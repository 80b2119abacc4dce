// Stand-in for Unity's Android Java bridge. There is no Android device or Java VM here: calls do
// nothing and return defaults, but a typed static call goes to a C# stand-in of that Java class where
// stubs/Plugins has one (same full name, e.g. com.zenvalor.environment.EnvironmentManager). A call that
// returns a Java object gives an inert AndroidJavaObject (GetRawObject() is IntPtr.Zero), so chained
// calls go on as no-ops.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly Type standIn;

        public AndroidJavaObject(string className, params object[] args)
        {
            standIn = string.IsNullOrEmpty(className) ? null : Type.GetType(className + ", Plugins");
        }

        private static T Default<T>()
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(string.Empty);
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(string.Empty);
            return default(T);
        }

        public T Call<T>(string methodName, params object[] args) { return Default<T>(); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args)
        {
            MethodInfo method = standIn == null ? null : standIn.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
            return method != null ? (T)method.Invoke(null, args) : Default<T>();
        }
        public T GetStatic<T>(string fieldName) { return Default<T>(); }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNIHelper
    {
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array) { return default(ArrayType); }
    }
}
