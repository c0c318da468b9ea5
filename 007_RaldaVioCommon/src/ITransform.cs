/*
 * Contract for reading and changing an object's transform: world and local position and rotation,
 * scale and parent. Setup and SetScale take either a full scale vector or a single multiplier. The
 * position and rotation setters default to local space, and TransformIsNull reports a missing
 * transform.
 */
using UnityEngine;

namespace RaldaVio.Common
{
	public interface ITransform
	{
		Vector3 Position { get; }
		Vector3 LocalPosition { get; }
		Quaternion Rotation { get; }
		Quaternion LocalRotation { get; }
		Vector3 Scale { get; }
		bool TransformIsNull { get; }

		void Setup(Vector3 pos, Quaternion rot, Vector3 scale, UnityEngine.Transform parent = null);
		void Setup(Vector3 pos, Quaternion rot, float scaleMultiplayer, UnityEngine.Transform parent = null);
		void SetParent(UnityEngine.Transform parent);
		void SetPosition(Vector3 position, bool isLocal = true);
		void SetRotation(Quaternion rotation, bool isLocal = true);
		void SetScale(Vector3 scale);
		void SetScale(float scaleMultiplayer);
		Vector3 InverseTransformPoint(Vector3 center);
	}
}
