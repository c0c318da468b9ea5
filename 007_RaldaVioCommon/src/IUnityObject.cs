/*
 * Contract that exposes a wrapped GameObject, adds components to it by Type or by generic
 * parameter, and switches it active or inactive.
 */
using System;
using UnityEngine;

namespace RaldaVio.Common
{
	public interface IUnityObject
	{
		GameObject gameObject { get; }

		Component AddComponent(Type componentType);
		T AddComponent<T>() where T : Component;
		void SetActive(bool isActive);
	}
}
