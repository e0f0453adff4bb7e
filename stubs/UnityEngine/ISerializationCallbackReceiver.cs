// Stand-in for the Unity engine: ISerializationCallbackReceiver, told before an object is saved and after it is loaded.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
