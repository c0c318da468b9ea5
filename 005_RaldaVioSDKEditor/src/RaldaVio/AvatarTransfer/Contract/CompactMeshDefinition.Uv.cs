/*
 * Builds the eight UV channel slots for a new mesh definition. Each slot gets its own empty cloud
 * with dimension zero, so every channel starts out marked absent.
 */
namespace RaldaVio.AvatarTransfer.Contract
{
    internal partial class CompactMeshDefinition
    {
        private static CompactVectorCloud[] CreateUvChannels()
        {
            var channels = new CompactVectorCloud[8];
            for (var i = 0; i < channels.Length; i++)
            {
                channels[i] = new CompactVectorCloud();
            }

            return channels;
        }
    }
}
