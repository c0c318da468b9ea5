// Stand-in for UnityEngine.Profiling.Profiler: the memory an object takes, counted from the data it holds
// (a mesh: its vertex attributes and indices; a texture: 4 bytes a pixel).
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetRuntimeMemorySizeLong(Object o)
        {
            if (o is Mesh m)
                return (long)m.vertexCount * 4 * (3 + (m.normals.Length > 0 ? 3 : 0) + (m.tangents.Length > 0 ? 4 : 0) + (m.uv.Length > 0 ? 2 : 0) + (m.colors.Length > 0 ? 4 : 0)) + m.triangles.Length * 4L;
            if (o is Texture t) return (long)t.width * t.height * 4;
            return 0;
        }
    }
}
