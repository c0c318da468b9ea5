/*
 * Contract for any type that supplies a byte array through GetEntropy.
 */
namespace RaldaVio.Helpers
{
    public interface IEntropyTransform
    {
        byte[] GetEntropy();
    }
}
