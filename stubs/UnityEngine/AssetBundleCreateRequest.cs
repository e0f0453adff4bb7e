// Stand-in for the Unity engine: AssetBundleCreateRequest, a bundle made from bytes (done at once).
namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
