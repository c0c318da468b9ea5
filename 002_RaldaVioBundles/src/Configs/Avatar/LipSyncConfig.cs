/*
 * Avatar lip sync settings: a jaw bone rotated about an axis, one blend shape of a mesh, or
 * viseme blend shapes of that mesh.
 */
using System;
using System.Linq;
using RaldaVio.Common.Transform;
using UnityEngine;

namespace RaldaVio.Bundles.Configs.Avatar
{
    public enum LipSyncType
    {
        None,
        BlendShape,
        JawBone,
        Visemes
    }

    [Serializable]
    public class LipSyncConfig
    {
        public LipSyncType Type;
        public Transform JawBone;
        public Vector3 StartRotation;
        public AxisType RotateAxisJaw;
        public float Angle;
        public bool IsInverseWeigh;
        public SkinnedMeshRenderer MorphMesh;
        public int BlendShapeIdForMorph;
        /// <summary>
        /// Blend shape index on MorphMesh per viseme; a negative id means none.
        /// </summary>
        public int[] VisemeIds;

        public bool IsHaveBlendShapes => MorphMesh != null && MorphMesh.sharedMesh != null && MorphMesh.sharedMesh.blendShapeCount > 0;

        // Every viseme has a blend shape of the morph mesh assigned
        public bool ValidateVisemeBlendShapes() => IsHaveBlendShapes && VisemeIds != null && VisemeIds.Length > 0
            && VisemeIds.All(id => id >= 0 && id < MorphMesh.sharedMesh.blendShapeCount);
    }
}
