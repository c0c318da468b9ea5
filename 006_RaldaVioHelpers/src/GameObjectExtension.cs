/*
 * Extension methods over Unity GameObjects. They gather components of one type from the object,
 * its parents and its children into one array, set a layer on an object or its whole subtree by
 * recursing through child transforms, and find an object's position in a depth-first walk of its
 * scene. GetHierarchyIndex drives the recursive FindIndexRecursive, which shares a running counter
 * by reference across all root objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RaldaVio.Helpers
{
    /// <summary>
    /// GameObject extensions
    /// </summary>
    public static class GameObjectExtension
    {
        public static T[] GetComponents<T>(this GameObject go, ComponenetsPlace place, bool includeInactive = false)
        {
            try
            {
                // Get every compontent from place
                var components = new List<T[]>();
                // Each defined ComponenetsPlace value whose bits are all set in place is visited
                // in ascending value order, as Enum.GetValues returns them, and its results are
                // appended in that order. Unity's parent and children searches include the object
                // itself, so combining Self with Parents or Childrens returns the object's own
                // components more than once.
                foreach (ComponenetsPlace p in Enum.GetValues(typeof(ComponenetsPlace)))
                    if ((place & p) == p)
                        switch (p)
                        {
                            // Get components from self
                            case ComponenetsPlace.Self:
                                components.Add(go.GetComponents<T>());
                                break;

                            // Get components from parent
                            case ComponenetsPlace.Parents:
                                components.Add(go.GetComponentsInParent<T>(includeInactive));
                                break;

                            // Get components from childrens
                            case ComponenetsPlace.Childrens:
                                components.Add(go.GetComponentsInChildren<T>(includeInactive));
                                break;

                            default: break;
                        }

                // Create full array
                T[] result = new T[components.Sum(a => a.Length)];
                // The parts are copied end to end: with lengths 2 and 3, the first part fills
                // indexes 0 to 1 and the second fills 2 to 4.
                int offset = 0;
                foreach (var c in components)
                {
                    Array.Copy(c, 0, result, offset, c.Length);
                    offset += c.Length;
                }

                // Exit
                return result;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown wrapped, with the requested places in the message and
                // the original exception as the inner exception.
                throw new Exception(string.Format("Can't get componenets from places[{0}] on GO", place), ex);
            }
        }

        /// <summary>
        /// Set recursive layer
        /// </summary>
        /// <param name="obj">GameObject</param>
        /// <param name="layer">Layer id</param>
        public static void SetLayer(this GameObject obj, int layer, bool includeChilds = false)
        {
            // Set target layer
            obj.layer = layer;

            // Exit
            if (!includeChilds)
                return;

            // Set recursive
            foreach (Transform child in obj.transform)
                if (child != null)
                    SetLayer(child.gameObject, layer, includeChilds);
        }

        /// <summary>
        /// Set recursive layer
        /// </summary>
        /// <param name="obj">GameObject</param>
        /// <param name="layer">Layer Mask</param>
        public static void SetLayer(this GameObject obj, LayerMask layer, bool includeChilds = false)
        {
            // Set target layer
            obj.layer = (int)Math.Round(Math.Log((uint)layer.value, 2));

            // Exit
            if (!includeChilds)
                return;

            // Set recursive
            foreach (Transform child in obj.transform)
                if (child != null)
                    SetLayer(child.gameObject, layer, includeChilds);
        }

        /// <summary>
        /// Get the hierarchy index of the GameObject among its siblings
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static int GetHierarchyIndex(this GameObject target)
        {
            // Counts every transform visited before the target in a pre-order walk over all root
            // objects of the target's scene, so the index is scene-wide rather than among
            // siblings. With roots A (children A1 and A2) and B, A is 0, A1 is 1, A2 is 2 and B is
            // 3.
            int index = 0; // Tracking the absolute index in the hierarchy
            var scene = target.scene;

            // Traverse all root objects in the scene
            foreach (var root in scene.GetRootGameObjects())
            {
                if (FindIndexRecursive(root.transform, target.transform, ref index, out int finalIndex))
                    return finalIndex;
            }

            // Reached only when the target is not found under any root of its own scene.
            return -1; // Not found
        }

        /// <summary>
        /// Helper method to find the absolute hierarchy index of a target transform
        /// </summary>
        private static bool FindIndexRecursive(Transform current, Transform target, ref int counter, out int finalIndex)
        {
            if (current == target)
            {
                finalIndex = counter;
                return true;
            }

            // Every non-target transform that is visited adds one, whether or not the target lies
            // below it. Because counter is passed by ref, the count carries across siblings and
            // roots.
            counter++;

            for (int i = 0; i < current.childCount; i++)
            {
                if (FindIndexRecursive(current.GetChild(i), target, ref counter, out finalIndex))
                    return true;
            }

            finalIndex = -1;
            return false;
        }
    }
}
