// Stand-in for Unity's Java bridge. A Java class NAME is the C# class of that full name (its Java
// side written as a stand-in in stubs/), and Call invokes the method of that name on it.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected readonly object target;
        internal AndroidJavaObject(object target) { this.target = target; }

        public void Call(string methodName, params object[] args)
        {
            var type = target as Type ?? target.GetType();
            var m = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            m.Invoke(target is Type ? null : target, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            var type = target as Type ?? target.GetType();
            var value = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static)?.GetValue(null)
                     ?? type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(value == null ? null : new AndroidJavaObject(value));
            return (T)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Find(className)) { }

        static Type Find(string className)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className, false)).FirstOrDefault(t => t != null);
            if (type == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
            return type;
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }
}
