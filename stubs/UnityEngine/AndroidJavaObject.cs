// Stand-in for the Unity engine: AndroidJavaObject. Each call goes to the IJavaSide registered
// for the Java class (AndroidJavaClass.register); where none is registered nothing happens and
// calls answer default values.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal IJavaSide side;
        readonly string javaClass;

        /// <summary>
        /// The constructor arguments are ignored here; Unity passes them to the Java constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            javaClass = className;
            side = AndroidJavaClass.handlerFor(className);
        }

        internal AndroidJavaObject(IJavaSide side, string className)
        {
            this.side = side;
            javaClass = className;
        }

        internal static T convert<T>(object value)
        {
            if (value == null) return default(T);
            if (value is T) return (T)value;
            Type t = typeof(T);
            if (value is IJavaSide && t.IsAssignableFrom(typeof(AndroidJavaObject)))
                return (T)(object)new AndroidJavaObject((IJavaSide)value, value.GetType().Name);
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(t) ?? t);
        }

        public void Call(string methodName, params object[] args) { if (side != null) side.call(methodName, args ?? new object[0]); }
        public T Call<T>(string methodName, params object[] args) { return side == null ? default(T) : convert<T>(side.call(methodName, args ?? new object[0])); }
        public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Call<T>(methodName, args); }

        public T Get<T>(string fieldName) { return side == null ? default(T) : convert<T>(side.get(fieldName)); }
        public void Set<T>(string fieldName, T val) { if (side != null) side.set(fieldName, val); }
        public T GetStatic<T>(string fieldName) { return Get<T>(fieldName); }
        public void SetStatic<T>(string fieldName, T val) { Set(fieldName, val); }

        public string getClassName() { return javaClass; }

        /// <summary>
        /// Dispose does nothing here, while Unity's releases the Java object reference.
        /// </summary>
        public void Dispose() { }
    }
}
