// Stand-in for UnityEngine.Terrain, TerrainData and TerrainLayer: size and layer textures; nothing is drawn.
namespace UnityEngine
{
    public partial class TerrainLayer : Object
    {
        public Texture2D diffuseTexture { get; set; }
        public Texture2D normalMapTexture { get; set; }
        public Texture2D maskMapTexture { get; set; }
    }

    public partial class TerrainData : Object
    {
        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public TerrainLayer[] terrainLayers { get; set; } = new TerrainLayer[0];
    }

    public partial class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }
}
