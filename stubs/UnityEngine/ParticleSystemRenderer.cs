// Stand-in for UnityEngine.ParticleSystemRenderer: how particles are drawn and the meshes drawn in mesh mode.
namespace UnityEngine
{
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

    public partial class ParticleSystemRenderer : Renderer
    {
        [SerializeField] Mesh[] m_Meshes = new Mesh[0];

        public ParticleSystemRenderMode renderMode { get; set; }
        public int meshCount => m_Meshes.Length;

        /// <summary>Copies the renderer's meshes into the array; returns how many were copied.</summary>
        public int GetMeshes(Mesh[] meshes)
        {
            var count = System.Math.Min(meshes.Length, m_Meshes.Length);
            System.Array.Copy(m_Meshes, meshes, count);
            return count;
        }
    }
}
