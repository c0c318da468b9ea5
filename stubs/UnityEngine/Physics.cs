// Stand-in for UnityEngine.Physics settings: gravity and the layer collision matrix (all pairs collide at first).
namespace UnityEngine
{
    public static partial class Physics
    {
        static readonly bool[,] ignored = new bool[32, 32];
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignored[layer1, layer2];
        public static void IgnoreLayerCollision(int layer1, int layer2) => IgnoreLayerCollision(layer1, layer2, true);
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { ignored[layer1, layer2] = ignore; ignored[layer2, layer1] = ignore; }
    }
}
