/*
 * Reads the JSON chunk of a GLB file and summarizes its images. The images are counted in total
 * and by JPEG or PNG MIME type. The byte lengths of the buffer views they reference are summed.
 * ReadJson takes the first chunk after the 12-byte header to be the JSON chunk.
 */
using System;
using System.IO;
using System.Text;

using Newtonsoft.Json.Linq;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class GlbFileInspector
    {
        private const uint GLB_MAGIC = 0x46546C67u;
        private const int HEADER_LENGTH = 12;
        private const int CHUNK_HEADER_LENGTH = 8;
        private const string JPEG_MIME_TYPE = "image/jpeg";
        private const string PNG_MIME_TYPE = "image/png";

        private JObject ReadJson(string glbFilePath)
        {
            using (FileStream stream = File.OpenRead(glbFilePath))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                // BinaryReader reads little-endian, which matches the GLB header.
                if (reader.ReadUInt32() != GLB_MAGIC) throw new InvalidDataException($"{glbFilePath} is not a GLB file.");
                // The first chunk header starts at offset 12 and begins with the chunk length. The
                // chunk type is skipped, and data is read from offset 20.
                stream.Seek(HEADER_LENGTH, SeekOrigin.Begin);
                int length = (int)reader.ReadUInt32();
                stream.Seek(HEADER_LENGTH + CHUNK_HEADER_LENGTH, SeekOrigin.Begin);
                return JObject.Parse(Encoding.UTF8.GetString(reader.ReadBytes(length)));
            }
        }

        public GlbImageStatistics ReadImageStatistics(string glbFilePath)
        {
            JObject root = ReadJson(glbFilePath);
            GlbImageStatistics result = new GlbImageStatistics();
            if (!(root["images"] is JArray images))
            {
                // When there is no images array, all counts stay zero.
                return result;
            }

            JArray bufferViews = root["bufferViews"] as JArray;
            foreach (JToken imageToken in images)
            {
                result.ImageCount++;
                // Other MIME types count only toward ImageCount.
                string mimeType = (string)imageToken["mimeType"];
                if (mimeType == JPEG_MIME_TYPE)
                {
                    result.JpegCount++;
                }
                else if (mimeType == PNG_MIME_TYPE)
                {
                    result.PngCount++;
                }

                int? bufferView = (int?)imageToken["bufferView"];
                // Images without a bufferView, or with an index past the bufferViews array, add no
                // bytes. A view lacking byteLength adds 0.
                if (bufferViews != null
                    && bufferView.HasValue
                    && bufferView.Value < bufferViews.Count)
                {
                    result.ImageBytes += (long?)bufferViews[bufferView.Value]["byteLength"] ?? 0;
                }
            }

            return result;
        }
    }
}
