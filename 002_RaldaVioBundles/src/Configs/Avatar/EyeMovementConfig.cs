/*
 * Avatar eye settings: how the eyes move (bones, blend shapes or both) and blink, the eye bones,
 * the blend shape names for closing and looking in each direction, and the gaze and blink tuning.
 */
using System;
using UnityEngine;

namespace RaldaVio.Bundles.Configs.Avatar
{
    public enum EyeMovementType
    {
        None,
        Bones,
        BlendShapes,
        BonesAndBlendShapes
    }

    public enum BlinkingType
    {
        None,
        Bones,
        BlendShapes
    }

    [Serializable]
    public class EyeMovementConfig
    {
        public EyeMovementType EyeMovType;
        public BlinkingType BlinkType;
        public SkinnedMeshRenderer BlinkSkinMesh;
        public Transform EyeBoneLeft;
        public Transform EyeBoneRight;

        // Blend shape names on BlinkSkinMesh
        public string EyeCloseLeft;
        public string EyeCloseRight;
        public string EyeLookUpLeft;
        public string EyeLookUpRight;
        public string EyeLookDownLeft;
        public string EyeLookDownRight;
        public string EyeLookInLeft;
        public string EyeLookInRight;
        public string EyeLookOutLeft;
        public string EyeLookOutRight;
        public string GazeHorizontalLeftMinus;
        public string GazeHorizontalLeftPlus;
        public string GazeHorizontalRightMinus;
        public string GazeHorizontalRightPlus;
        public string GazeVerticalDownLeft;
        public string GazeVerticalDownRight;
        public string GazeVerticalUpLeft;
        public string GazeVerticalUpRight;

        public float GazeAngleX;
        public float GazeAngleY;
        public float GazeRangeHorizontal;
        /// <summary>
        /// x is the range down, y the range up.
        /// </summary>
        public Vector2 GazeRangeVertical;
        public float EyeGazeTransitionSpeed;
        public float GazeDelay;
        public float GazeBlendShapeWeight;
        public float LipLeftRightDistance;
        public float LipUpDownDistance;

        public float BlinkSpeed;
        public float BlinkInterval;
        public float BlinkMinInterval;
        public float BlinkDuration;
        public float BlinkValue;
        public float BlinkThreshold;
        public float EyesCloseSpeed;
        public float EyesOpenSpeed;

        public bool IsHaveBlendShapes => BlinkSkinMesh != null && BlinkSkinMesh.sharedMesh != null && BlinkSkinMesh.sharedMesh.blendShapeCount > 0;
    }
}
