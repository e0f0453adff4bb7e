// Stand-in for the Unity engine: the phone's side of AndroidJavaClass/AndroidJavaObject.
// A stand-in for a Java class implements this and is registered with AndroidJavaClass.register.
namespace UnityEngine
{
    public interface IJavaSide
    {
        // A method call, static on the class or on an object; returns the Java answer (null for void).
        // An answer that is itself an IJavaSide reaches the game as an AndroidJavaObject.
        object call(string method, object[] args);

        // A field read and write, static or on an object.
        object get(string field);
        void set(string field, object value);
    }
}
