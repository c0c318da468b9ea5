using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;

using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    /// <summary>
    /// Вспомогательный класс для упрощения работы с <see cref="IBundleConfig"/>
    /// </summary>
    public static class BundleHelper
    {
        /// <summary>
        /// Расширение для <see cref="BundleObjectConfig"/>. Определяет есть ли в бандле модель.
        /// </summary>
        /// <param name="bundleConfig"></param>
        /// <returns></returns>
        private static bool IsBundleContainsModels(this BundleObjectConfig bundleConfig)
        {
            var list = bundleConfig.GetNameOfModels();
            if (list == null)
                return false;

            return list.Count > 0;
        }

        /// <summary>
        /// Размер превью картинки в сцене с миром
        /// </summary>
        public static Vector2Int PreviewPictureSize = new Vector2Int(630, 410);

        /// <summary>
        /// Проверка валидности размера картинки
        /// </summary>
        /// <param name="imageAbsolutePath">Путь к картинке абсолютный</param>
        /// <param name="size">Размеры к котором должна соответствовать картинка</param>
        /// <returns>True - размер картинки соответсвует / False - размер картинки не соответсвует</returns>
        public static bool IsImageSizeValid(string imageAbsolutePath, Vector2Int size)
        {
            if (string.IsNullOrEmpty(imageAbsolutePath) || !File.Exists(imageAbsolutePath))
            {
                Debug.LogError("File not found! path: " + imageAbsolutePath);
                return false;
            }

            try
            {
                using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(imageAbsolutePath))
                {
                    var imageSize = new Vector2Int(image.Width, image.Height);
                    return imageSize == size;
                }
            }
            catch(Exception exception)
            {
                Debug.LogError($"Failed to open image file: {imageAbsolutePath}\nMessage: {exception.Message}");
                return false;
            }
        }

        /// <summary>
        /// Расширение для <see cref="BundleObjectConfig"/>. Список файлов моделей в бандле
        /// </summary>
        /// <param name="bundleConfig"><see cref="BundleObjectConfig"/></param>
        /// <returns>Список файлов моделей в бандле</returns>
        public static List<FileInfo> GetModelFiles(this BundleObjectConfig bundleConfig)
        {
            List<FileInfo> list = new List<FileInfo>();
            if (!RaldaVio.SDK.Helpers.BundleHelper.IsHaveMeshOnBundle(bundleConfig))
                return null;

            if (bundleConfig.IsBundleContainsComboModel())
            {
                foreach (var fileName in bundleConfig.GetNameOfModels())
                {
                    if (string.IsNullOrEmpty(fileName))
                        continue;

                    var path = Path.Combine(Directory.GetParent(Application.dataPath).FullName, fileName);
                    if(File.Exists(path))
                    {
                        var file = new FileInfo(path);

                        if(!list.Contains(file))
                            list.Add(file);
                    }
                }
            }
            else
            {
                if (bundleConfig.IsBundleContainsModels())
                {
                    var path = Path.Combine(Directory.GetParent(Application.dataPath).FullName, bundleConfig.GetNameOfModels()[0]);
                    if (File.Exists(path))
                        list.Add(new FileInfo(path));
                }
            }

            return list;
        }


        /// <summary>
        /// Расширение для <see cref="BundleObjectConfig"/>. Получение <see cref="IConfigExtension"/>
        /// </summary>
        /// <param name="bundleConfig"><see cref="BundleObjectConfig"/></param>
        /// <returns>Экземпляр <see cref="IConfigExtension"/></returns>
        public static IConfigExtension GetExtension(this BundleObjectConfig bundleConfig)
        {
            switch (bundleConfig.Category)
            {
                case CategoryType.Avatars: return new AvatarSDKConfigExtension(bundleConfig.GetComponent<SDKConfigWrapper<AvatarConfig>>());
                case CategoryType.Wearables: return new WearableSDKConfigExtension(bundleConfig.GetComponent<SDKConfigWrapper<WearableConfig>>());
                case CategoryType.Worlds: return new WorldSDKConfigExtension(bundleConfig.GetComponent<SDKConfigWrapper<WorldConfig>>());
                case CategoryType.BuildingItems: return new BuildingItemSDKConfigExtension(bundleConfig.GetComponent<SDKConfigWrapper<BuildingItemConfig>>());
            }

            return null;
        }

        /// <summary>
        /// Расширение для <see cref="BundleObjectConfig"/>. Получения размера в байтах всех моделей в бандле 
        /// </summary>
        /// <param name="bundleConfig"><see cref="BundleObjectConfig"/></param>
        /// <returns>Размер всех моделей</returns>
        public static long GetModelSize(this BundleObjectConfig bundleConfig)
        {
            var result = 0L;

            var list = bundleConfig.GetModelFiles();
            if (list == null || list.Count <= 0)
                return result;

            foreach(var file in list)
                result += file.Length;

            return result;
        }

        /// <summary>
        /// Расширение для <see cref="BundleObjectConfig"/>. Получения списка моделей в бандле
        /// </summary>
        /// <param name="bundleConfig"><see cref="BundleObjectConfig"/></param>
        /// <returns>Список имен всех моделей в бандле</returns>
        private static List<string> GetNameOfModels(this BundleObjectConfig bundleConfig)
        {
            List<string> list = new List<string>();
            foreach (var mesh in RaldaVio.SDK.Helpers.BundleHelper.GetAllMeshes(bundleConfig))
            {
                var name = AssetDatabase.GetAssetPath(mesh);
                if (!list.Contains(name))
                    list.Add(name);
            }

            return list;
        }

        /// <summary>
        /// Расширение для <see cref="BundleObjectConfig"/>. Определяет есть ли в бандле комбо модель
        /// </summary>
        /// <param name="bundleConfig"><see cref="BundleObjectConfig"/></param>
        /// <returns>True - в бандле комбо модель / False - В синглтон</returns>
        private static bool IsBundleContainsComboModel(this BundleObjectConfig bundleConfig)
        {
            if (!bundleConfig.IsBundleContainsModels())
                return false;

            return bundleConfig.GetNameOfModels().Count > 1;
        }

        public static string GetObjectAssetAbsolutePath(UnityEngine.Object objectAsset)
        {
            string assetPath = AssetDatabase.GetAssetPath(objectAsset);
            return Path.Combine(Directory.GetParent(Application.dataPath).FullName, assetPath);
        }
    }
}
