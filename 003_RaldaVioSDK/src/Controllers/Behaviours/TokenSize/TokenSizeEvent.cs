using RaldaVio.Bundles.Worlds.Blockchain;

namespace RaldaVio.SDK.Controllers.Behaviours.TokenSize
{
    /// <summary>
    ///  Unity event for Token size select
    /// </summary>
    [System.Serializable]
    public class TokenSizeEvent : UnityEngine.Events.UnityEvent <EthereumWorldType> { }
}
