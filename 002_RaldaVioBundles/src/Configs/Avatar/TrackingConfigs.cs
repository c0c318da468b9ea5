/*
 * Avatar eye tracking platform, and face tracking: each parameter (a blend shape of the ARKit face
 * tracking set, by index) drives matching blend shapes of the avatar's meshes with a strength.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaldaVio.Bundles.Configs.Avatar
{
    public enum EyeTrackingType
    {
        None,
        PCUsingEyeTrackingSdk,
        Android
    }

    [Serializable]
    public class EyeTrackingConfig
    {
        public EyeTrackingType TrackingType;
    }

    public enum FaceTrackingType
    {
        None,
        ARKit
    }

    [Serializable]
    public class FaceTrackingConfig
    {
        private static readonly string[] ARKitBlendshapes =
        {
            "eyeblinkleft", "eyelookdownleft", "eyelookinleft", "eyelookoutleft", "eyelookupleft", "eyesquintleft", "eyewideleft",
            "eyeblinkright", "eyelookdownright", "eyelookinright", "eyelookoutright", "eyelookupright", "eyesquintright", "eyewideright",
            "jawforward", "jawleft", "jawright", "jawopen", "mouthclose", "mouthfunnel", "mouthpucker", "mouthleft", "mouthright",
            "mouthsmileleft", "mouthsmileright", "mouthfrownleft", "mouthfrownright", "mouthdimpleleft", "mouthdimpleright",
            "mouthstretchleft", "mouthstretchright", "mouthrolllower", "mouthrollupper", "mouthshruglower", "mouthshrugupper",
            "mouthpressleft", "mouthpressright", "mouthlowerdownleft", "mouthlowerdownright", "mouthupperupleft", "mouthupperupright",
            "browdownleft", "browdownright", "browinnerup", "browouterupleft", "browouterupright", "cheekpuff", "cheeksquintleft",
            "cheeksquintright", "nosesneerleft", "nosesneerright", "tongueout"
        };

        public FaceTrackingType Type;
        public List<Parameter> Parameters = new List<Parameter>();

        /// <summary>
        /// Lower-case names of the tracked blend shapes; a Parameter's Id indexes this array.
        /// </summary>
        public string[] GetFaceTrackingBlendshapes()
        {
            return Type == FaceTrackingType.ARKit ? ARKitBlendshapes : new string[0];
        }

        /// <summary>
        /// Valid when tracking is on and at least one parameter drives a mesh.
        /// </summary>
        public bool IsValid()
        {
            return Type != FaceTrackingType.None && Parameters != null
                && Parameters.Any(p => p.Matchs != null && p.Matchs.Any(m => m.RendererRef != null));
        }

        [Serializable]
        public class Parameter
        {
            public int Id;
            public List<MeshRendererMatch> Matchs = new List<MeshRendererMatch>();
        }

        [Serializable]
        public class MeshRendererMatch
        {
            public SkinnedMeshRenderer RendererRef;
            public int BlendshapeId;
            /// <summary>
            /// Percent of the tracked weight applied to the blend shape.
            /// </summary>
            public int Strength;

            public bool IsStrengthValid()
            {
                return Strength > 0;
            }
        }
    }
}
