/*
 * Scene component holding an avatar's settings: lip sync, eye movement and eye tracking,
 * animations, gestures, face tracking, camera view offset, gender and rendering path. Every field
 * is hidden from the default inspector, and the category is fixed to avatars, which
 * CategoryTypeHelper maps to the config name AvatarConfig.
 */
using RaldaVio.Bundles.Avatars;
using RaldaVio.Bundles.Configs.Avatar;
using UnityEngine;

namespace RaldaVio.Bundles.Configs
{
    [HelpURL("https://docs.example/documentation/sdk/avatars/your-first-avatar")]
    public class AvatarConfig : BundleObjectConfig
    {
        [HideInInspector]
        public LipSyncConfig LipSync;
        [HideInInspector]
        public EyeMovementConfig EyeMovement;
        [HideInInspector]
        public AnimationsConfig AnimationsConfig;
        [HideInInspector]
        public GesturesConfig GesturesConfig;
        [HideInInspector]
        public EyeTrackingConfig EyeTracking;
        [HideInInspector]
        public Vector3 CameraViewOffset;
        [HideInInspector]
        public AnimationConfig CustomAnimation;
        [HideInInspector]
        public FaceTrackingConfig FaceTracking;
        [HideInInspector]
        public AvatarGenderType Gender;
        [HideInInspector]
        public int RenderingPath;

        public override CategoryType Category { get => CategoryType.Avatars; }
    }
}
