// Stand-in for the Unity engine: AssetBundleRequest, an asset loaded from a bundle (done at once).
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; }
    }
}
