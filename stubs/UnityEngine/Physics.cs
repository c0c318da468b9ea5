// Stand-in for UnityEngine.Physics settings: gravity and the layer collision matrix, kept in the project's
// ProjectSettings/DynamicsManager.asset (one word per layer, bit set = the layers collide; all collide at first).
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static partial class Physics
    {
        sealed class DynamicsManager : Object
        {
            [SerializeField] public Vector3 m_Gravity = new Vector3(0, -9.81f, 0);
            [SerializeField] public uint[] m_LayerCollisionMatrix = Enumerable.Repeat(uint.MaxValue, 32).ToArray();
        }

        static DynamicsManager Current => ProjectSettingsLoader.Load<DynamicsManager>("ProjectSettings/DynamicsManager.asset");

        public static Vector3 gravity { get => Current.m_Gravity; set { Current.m_Gravity = value; ProjectSettingsLoader.Save(Current); } }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (Current.m_LayerCollisionMatrix[layer1] >> layer2 & 1) == 0;
        public static void IgnoreLayerCollision(int layer1, int layer2) => IgnoreLayerCollision(layer1, layer2, true);
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            var m = Current.m_LayerCollisionMatrix;
            if (ignore) { m[layer1] &= ~(1u << layer2); m[layer2] &= ~(1u << layer1); }
            else { m[layer1] |= 1u << layer2; m[layer2] |= 1u << layer1; }
            ProjectSettingsLoader.Save(Current);
        }
    }
}
