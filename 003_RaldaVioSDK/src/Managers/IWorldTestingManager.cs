/*
 * Contract for world test mode: initialized with a WorldSDKConfig, switches Menu/Main states,
 * respawns, sets camera height and exits.
 */
using RaldaVio.SDK.Configs;

namespace RaldaVio.SDK.Managers
{
    public interface IWorldTestingManager
    {
        void Init(WorldSDKConfig worldSDKConfig);
        void SetTestingState(WorldTestingStateType state);
        void Respawn();
        void ExitTestMode();
        void SetCameraHeight(float height);
    }
}
