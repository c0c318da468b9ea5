// Stand-in for UnityEditor.Build.Reporting's BuildReport: the packed assets of a build, each with its overhead
// and the packed size of each asset it holds.
namespace UnityEditor.Build.Reporting
{
    public struct PackedAssetInfo
    {
        public ulong packedSize { get; set; }
        public string sourceAssetPath { get; set; }
    }

    public partial class PackedAssets : UnityEngine.Object
    {
        public ulong overhead { get; set; }
        public PackedAssetInfo[] contents { get; set; } = new PackedAssetInfo[0];
    }

    public partial class BuildReport : UnityEngine.Object
    {
        public PackedAssets[] packedAssets { get; set; } = new PackedAssets[0];
    }
}
