using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using System;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    /// <summary>
    /// Класс расширение для <see cref="AttributesContainer"/> предназначен для упращения кода
    /// </summary>
    public static class AttributesContainerExtension
    {
        /// <summary>
        /// Расширение для инициализации объекта <see cref="AttributesContainer"/>, инициализация происходит по enum'у реализующему <see cref="IConfigExtension"/>
        /// </summary>
        /// <param name="container"><see cref="AttributesContainer"/> контейнер</param>
        /// <param name="enumType">тип enum'a</param>
        /// <param name="extension">Экземпляр  <see cref="IConfigExtension"/></param>
        public static void InitializeContainer(this AttributesContainer container, Type enumType, IConfigExtension extension)
        {
            foreach (int enumValue in Enum.GetValues(enumType))
                container.Container.Add(extension.GetAttribute(enumValue));
        }
    }
}
