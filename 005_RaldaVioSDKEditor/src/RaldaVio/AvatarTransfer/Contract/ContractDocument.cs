using Newtonsoft.Json;

namespace RaldaVio.AvatarTransfer.Contract
{
    /// <summary>Fixed names of the export folder's entries.</summary>
    internal static class ContractDocument
    {
        public const string MeshesFolderName = "Meshes";
        public const string MeshFileExtension = ".bin";
        public const string TexturesFolderName = "Textures";
        public const string TextureFileExtension = ".png";
        public const string AudioClipsFolderName = "Audio";
        public static readonly string[] SupportedAudioExtensions = { ".wav", ".ogg", ".mp3" };

        /// <summary>Material id of a renderer slot the exporter could not convert.</summary>
        public const string FallbackMaterialId = "Fallback";
    }

    /// <summary>Reads the JSON documents of an export folder. Parse errors come out as <see cref="JsonException"/>.</summary>
    internal class ContractJsonSerializer
    {
        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
