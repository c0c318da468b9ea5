/*
 * Door interaction settings for a building item: the door, mesh and handle transforms, the opening
 * type, the start pose, angles and visualisation flags. The rotation methods pose the door
 * transform in the scene, and Validate requires all three transforms.
 */
using UnityEngine;

namespace RaldaVio.Bundles.Configs.BuildingInteraction
{
    public class DoorInteractionConfig : BuildingInteractionConfigBase
    {
        [HideInInspector]
        public DoorOpeningType DoorOpeningType;
        [HideInInspector]
        public Transform DoorTransform;
        [HideInInspector]
        public Transform DoorMeshTransform;
        [HideInInspector]
        public Transform DoorHandleTransform;
        [HideInInspector]
        public Vector3 StartDoorRotation;
        [HideInInspector]
        public Vector3 StartDoorHandlePosition;
        [HideInInspector]
        public float Angle;
        [HideInInspector]
        public bool IsVisualise2DMode;
        [HideInInspector]
        public bool IsDoorOpened2DMode;
        [HideInInspector]
        public bool IsVisualiseVRMode;
        [HideInInspector]
        public float Offset;
        [HideInInspector]
        public float OpenAngle;
        [HideInInspector]
        public float CloseAngle;
        [HideInInspector]
        public float Visualise;
        [HideInInspector]
        public float DoorOffset;

        /// <summary>
        /// Acts only for the ROTATION opening type. When the door is opened, the start rotation is
        /// followed by Angle degrees about its local up axis, so a start of (0, 90, 0) with Angle
        /// 45 gives a yaw of 135. When closed, the start rotation is restored.
        /// </summary>
        public void UpdateRotationValue()
        {
            if (DoorOpeningType == DoorOpeningType.ROTATION)
            {
                if (DoorTransform == null)
                {
                    return;
                }

                if (IsDoorOpened2DMode)
                {
                    DoorTransform.localRotation =  Quaternion.Euler(StartDoorRotation) * Quaternion.Euler(Vector3.up * Angle);
                }
                else
                {                    
                    DoorTransform.localRotation = Quaternion.Euler(StartDoorRotation);
                }
            }
        }

        /// <summary>
        /// Restores the start rotation regardless of the opening type or the opened flag.
        /// </summary>
        public void ResetRotationValue()
        {
            if (DoorTransform == null)
            {
                return;
            }

            DoorTransform.localRotation = Quaternion.Euler(StartDoorRotation);
        }

        /// <summary>
        /// Fails on any missing transform before the base check runs.
        /// </summary>
        public override (bool, string) Validate()
        {
            if (DoorTransform == null || DoorMeshTransform == null || DoorHandleTransform == null)
            {
                return (false, "Door config is not setup completely.");
            }

            return base.Validate();
        }
    }
}
