// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy, AndroidJavaRunnable): the device, plain.
using System;
using System.Linq;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    /// <summary>
    /// Calls answer default(T), except that an AndroidJavaObject asked for is a new blank one, so
    /// later calls still reach the bridge. Each void call writes one line to standard output,
    /// e.g. "[android] showToast: text | 0". Nothing ever calls back (no purchase completes).
    /// </summary>
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { Print(methodName, args); }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }

        public void CallStatic(string methodName, params object[] args) { Print(methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }

        public T GetStatic<T>(string fieldName) { return Answer<T>(); }

        static T Answer<T>()
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("");
            return default(T);
        }

        static void Print(string methodName, object[] args)
        {
            string line = "[android] " + methodName;
            if (args != null && args.Length > 0)
                line += ": " + string.Join(" | ", args.Select(a => a == null ? "null" : a.ToString()));
            Console.WriteLine(line);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>A Java interface implemented in C#; the device never calls it.</summary>
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }
}
