/*
 * Locks materials by calling, through reflection, two static methods looked up by type name in any
 * loaded assembly: a keyword step first, then a lock step. If either method is missing, Lock
 * returns the missing type or method name instead of acting, and an exception from either call is
 * returned as its message. A material counts as unlocked when its shader's lock-button property
 * has a default other than 1. Lock uses this test afterwards to list materials still unlocked, and
 * FindUnlocked applies it across renderers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.SDK.Editor.Helpers
{
    internal class ShaderOptimizerLocker // in Helpers
    {
        private const string SHADER_EDITOR_TYPE = "Thry.ShaderEditor";
        private const string FIX_KEYWORDS_METHOD = "FixKeywords";
        private const string OPTIMIZER_TYPE = "Thry.ThryEditor.ShaderOptimizer";
        private const string LOCK_METHOD = "LockMaterials";
        private const string LOCK_BUTTON_ATTRIBUTE = "ThryShaderOptimizerLockButton";
        private const float LOCKED_DEFAULT_VALUE = 1f;

        public ShaderLockResult Lock(IReadOnlyList<Material> materials)
        {
            List<string> names = materials.Select(material => material.name).ToList();
            MethodInfo fixKeywords = FindStaticMethod(SHADER_EDITOR_TYPE, FIX_KEYWORDS_METHOD);
            MethodInfo lockMaterials = FindStaticMethod(OPTIMIZER_TYPE, LOCK_METHOD);
            if (fixKeywords == null || lockMaterials == null)
            {
                // Only the first missing step is named: the type when it isn't loaded, else the
                // method, e.g. a loaded editor type without a matching FixKeywords yields
                // "FixKeywords".
                string unavailableStep = fixKeywords == null
                    ? (FindType(SHADER_EDITOR_TYPE) != null ? FIX_KEYWORDS_METHOD : SHADER_EDITOR_TYPE)
                    : (FindType(OPTIMIZER_TYPE) != null ? LOCK_METHOD : OPTIMIZER_TYPE);
                return new ShaderLockResult(materials.Count, names, unavailableStep);
            }
            try
            {
                // If the keyword step throws, the lock step is never run.
                Invoke(fixKeywords, materials);
                Invoke(lockMaterials, materials);
            }
            catch (TargetInvocationException exception)
            {
                // Reflection wraps the callee's exception, so the inner message is reported, or
                // the wrapper's if there is none.
                Exception inner = exception.InnerException ?? exception;
                return new ShaderLockResult(materials.Count, names, inner.Message);
            }
            // Neither call threw, but some materials may still be unlocked, so they are re-checked
            // here.
            return new ShaderLockResult(
                materials.Count,
                materials.Where(IsUnlocked).Select(material => material.name).ToList());
        }

        public bool IsUnlocked(Material material)
        {
            Shader shader = material != null ? material.shader : null;
            int lockSwitchIndex = FindLockSwitchIndex(shader);
            if (lockSwitchIndex < 0)
            {
                // A null material, null shader or shader without the lock attribute counts as not
                // unlocked.
                return false;
            }
            // Reads the shader's declared default, not the material's value; a default of 0 means
            // unlocked, 1 means locked.
            float defaultValue = shader.GetPropertyType(lockSwitchIndex) == ShaderPropertyType.Int
                ? shader.GetPropertyDefaultIntValue(lockSwitchIndex)
                : shader.GetPropertyDefaultFloatValue(lockSwitchIndex);
            return defaultValue != LOCKED_DEFAULT_VALUE;
        }

        public List<Material> FindUnlocked(IEnumerable<Renderer> renderers)
        {
            return renderers
                .SelectMany(renderer => renderer.sharedMaterials)
                .Where(IsUnlocked)
                .Distinct()
                .ToList();
        }

        private Type FindType(string typeName)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType(typeName, false))
                .FirstOrDefault(foundType => foundType != null);
        }

        private MethodInfo FindStaticMethod(string typeName, string methodName)
        {
            Type type = FindType(typeName);
            if (type == null)
            {
                return null;
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
            return type.GetMethods(flags).FirstOrDefault(method =>
                method.Name == methodName && IsMaterialListMethod(method));
        }

        private bool IsMaterialListMethod(MethodInfo method)
        {
            System.Reflection.ParameterInfo[] parameters = method.GetParameters();
            // Requires a first parameter of exactly IEnumerable<Material> and only optional
            // parameters after it, so Invoke can fill every argument.
            if (parameters.Length == 0 || parameters[0].ParameterType != typeof(IEnumerable<Material>))
            {
                return false;
            }
            return parameters.Skip(1).All(parameter => parameter.HasDefaultValue);
        }

        private void Invoke(MethodInfo method, IReadOnlyList<Material> materials)
        {
            // The null fallback only reaches the first slot, which is overwritten next.
            object[] arguments = method.GetParameters()
                .Select(parameter => parameter.HasDefaultValue ? parameter.DefaultValue : null)
                .ToArray();
            arguments[0] = materials;
            method.Invoke(null, arguments);
        }

        private int FindLockSwitchIndex(Shader shader)
        {
            if (shader == null)
            {
                return -1;
            }
            for (int i = 0; i < shader.GetPropertyCount(); i++)
            {
                // Only the first property carrying the attribute is used.
                if (Array.IndexOf(shader.GetPropertyAttributes(i), LOCK_BUTTON_ATTRIBUTE) >= 0)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
