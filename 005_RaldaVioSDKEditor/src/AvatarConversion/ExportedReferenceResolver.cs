/*
 * Looks up nodes and skinned meshes of the duplicated avatar by the string paths the source data
 * carries, using a prebuilt path-to-Transform dictionary, and finds blend shape indices by name.
 * Every node lookup comes down to one exact-key dictionary read. Misses come back as null or -1
 * rather than as exceptions, whether the cause is a null or empty path, an unknown path, or a
 * missing component, mesh or shape. The differently named methods share these two behaviors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// 複製済みアバターから、元情報が持つ文字列パスでノード・メッシュ・シェイプを解決する。
    /// 変換先の解決は変換元のパス体系に揃える。
    /// </summary>
    internal class ExportedReferenceResolver
    {
        /// <summary>複製済みメッシュ・セレクトオブジェクト側のパス辞書。</summary>
        private readonly IReadOnlyDictionary<string, Transform> _transforms;


        /// <summary>
        /// 複製済みメッシュのパス辞書を指定して初期化する。
        /// </summary>
        /// <param name="transforms">複製済みメッシュ・セレクトオブジェクト側のパス辞書。</param>
        public ExportedReferenceResolver(IReadOnlyDictionary<string, Transform> transforms)
        {
            // The dictionary reference is stored as given, so later changes to the collection
            // behind it are visible here.
            _transforms = transforms;
        }


        /// <summary>
        /// 複製済みアバターからパスでノードを解決する。
        /// 空のパスとパスの不一致はどちらも null。
        /// </summary>
        /// <param name="path">文字列パス。</param>
        /// <returns>解決したノード。解決できなければ null。</returns>
        public Transform FindTransform(string path)
        {
            // Empty paths are rejected before the lookup, so an empty key in the dictionary can
            // never match and a null key never reaches TryGetValue.
            if (string.IsNullOrEmpty(path))
                return null;

            // Matching is an exact key lookup under whatever comparer the dictionary was built
            // with; the path is never matched partially or by suffix.
            return _transforms.TryGetValue(path, out var transform) ? transform : null;
        }


        /// <summary>
        /// パスの末尾ノードにつくスキンメッシュを解決する。パス無し・ノードも SkinnedMeshRenderer も無ければ null。
        /// </summary>
        /// <param name="path">文字列パス。</param>
        /// <returns>解決したスキンメッシュ。解決できなければ null。</returns>
        public SkinnedMeshRenderer FindSkinnedMesh(string path)
        {
            // Reuses FindTransform, so the same empty-path and unknown-path rules apply.
            var transform = FindTransform(path);
            if (transform == null)
                return null;
            // GetComponent returns null when the node has no SkinnedMeshRenderer, so a node found
            // at the path can still produce null.
            return transform.GetComponent<SkinnedMeshRenderer>();
        }


        /// <summary>
        /// 文字列パスでノードを引く。該当ノードが見当たらなければ null。
        /// </summary>
        /// <param name="path">文字列パス。</param>
        /// <returns>解決したノード。解決できなければ null。</returns>
        public Transform ResolveNode(string path)
        {
            // Same result as FindTransform for every input.
            if (string.IsNullOrEmpty(path))
                return null;

            if (_transforms.TryGetValue(path, out var transform))
                return transform;
            return null;
        }


        /// <summary>
        /// 指定パスからシェイプキー付きメッシュのノードを解決する。存在しなければ null。
        /// </summary>
        /// <param name="path">文字列パス。</param>
        /// <returns>解決したノード。解決できなければ null。</returns>
        public Transform ResolveShapeNode(string path)
        {
            // Returns whatever node sits at the path; nothing here checks that it carries a mesh
            // or shape keys.
            if (string.IsNullOrEmpty(path))
                return null;

            if (_transforms.TryGetValue(path, out var transform))
                return transform;
            return null;
        }


        /// <summary>
        /// 指定パスからスキンメッシュを解決する。ノードが無ければ null。
        /// </summary>
        /// <param name="path">文字列パス。</param>
        /// <returns>解決したスキンメッシュ。解決できなければ null。</returns>
        public SkinnedMeshRenderer ResolveSkinnedMesh(string path)
        {
            // Same result as FindSkinnedMesh, with the null test inverted.
            var transform = FindTransform(path);
            if (transform != null)
                return transform.GetComponent<SkinnedMeshRenderer>();
            return null;
        }


        /// <summary>
        /// 文字列パスでノードを引く。該当ノードが見当たらなければ null。
        /// 正本のパス辞書が Transform を返すため走査しない。
        /// </summary>
        /// <param name="path">文字列パス。</param>
        /// <returns>解決したノード。解決できなければ null。</returns>
        public Transform LookupTransform(string path)
        {
            // Same rules as FindTransform: an empty or unknown path gives null.
            if (string.IsNullOrEmpty(path))
                return null;

            if (_transforms.TryGetValue(path, out var transform))
                return transform;
            return null;
        }


        /// <summary>
        /// 複製済みアバターから、パスに対応するスキンメッシュを解決する。
        /// ノードが無ければ null。
        /// </summary>
        /// <param name="path">文字列パス。</param>
        /// <returns>解決したメッシュ。解決できなければ null。</returns>
        public SkinnedMeshRenderer LookupSkinnedMesh(string path)
        {
            // Same result as FindSkinnedMesh for every input.
            var transform = FindTransform(path);
            if (transform == null)
                return null;
            return transform.GetComponent<SkinnedMeshRenderer>();
        }


        /// <summary>
        /// 指定メッシュでブレンドシェイプを名前から引く。
        /// メッシュ・共有メッシュ・名前のいずれかが無いか、見つからなければ -1。
        /// </summary>
        /// <param name="skinnedMesh">シェイプキーを持つメッシュ。</param>
        /// <param name="blendShapeName">元のモードが持つシェイプキー名。</param>
        /// <returns>該当シェイプキーのインデックス。見つからない場合は -1。</returns>
        public int FindBlendShapeIndex(SkinnedMeshRenderer skinnedMesh, string blendShapeName)
        {
            // Unity's == null also holds for a destroyed renderer, so that case returns -1 too
            // instead of throwing when sharedMesh is read.
            if (skinnedMesh == null)
                return -1;

            // Order matters: sharedMesh is read only after the renderer check passes, and the name
            // is checked only once a mesh exists.
            if (skinnedMesh.sharedMesh == null)
                return -1;
            if (string.IsNullOrEmpty(blendShapeName))
                return -1;
            // Mesh.GetBlendShapeIndex returns -1 for a name it does not have. Example: with shapes
            // Blink and Smile, Smile gives 1 and Wink gives -1.
            return skinnedMesh.sharedMesh.GetBlendShapeIndex(blendShapeName);
        }


        /// <summary>
        /// 指定メッシュでブレンドシェイプを名前から引く。
        /// メッシュ・共有メッシュ・名前のいずれかが無いか、見つからなければ -1。
        /// </summary>
        /// <param name="skinnedMesh">シェイプキーを持つメッシュ。</param>
        /// <param name="blendShapeName">元のモードが持つシェイプキー名。</param>
        /// <returns>該当シェイプキーのインデックス。見つからない場合は -1。</returns>
        public int GetBlendShapeIndex(SkinnedMeshRenderer skinnedMesh, string blendShapeName)
        {
            // Same guards, order and result as FindBlendShapeIndex.
            if (skinnedMesh == null)
                return -1;

            if (skinnedMesh.sharedMesh == null)
                return -1;
            if (string.IsNullOrEmpty(blendShapeName))
                return -1;
            return skinnedMesh.sharedMesh.GetBlendShapeIndex(blendShapeName);
        }
    }
}
