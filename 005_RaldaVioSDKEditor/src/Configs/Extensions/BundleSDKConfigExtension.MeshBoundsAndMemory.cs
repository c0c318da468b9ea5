/*
 * Adds mesh bounds, shader, texture, memory, component and nesting checks to the same bundle
 * config extension, plus a tag flag and scene debug drawing. Most checks read the hierarchy under
 * BundleConfig, including inactive objects, and report through IssuesCollector, sometimes with a
 * fix action. The edit mode bounds check works on a hidden clone placed under a temporary parent.
 * It samples every animation clip found on that clone and measures the combined mesh bounds at
 * each sample. The texture mipmap helper writes importer settings and reimports, so it changes
 * project assets rather than only reporting.
 */
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Common.SizeConvert;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Validation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEditor.Build.Reporting;
using UnityEngine;
using UnityEngine.Profiling;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
  public partial class BundleSDKConfigExtension<SDKConfigType, BundleConfigType> : ISDKConfigExtension<BundleConfigType>, IConfigExtension where SDKConfigType: SDKConfigWrapper<BundleConfigType> where BundleConfigType: BundleObjectConfig
  {
    protected bool JointsWarning()
    {
      // Returns whatever CheckComponentsUsage reports for the listed bone component names.
      return this.CheckComponentsUsage(this._dynammmicBonesComponents);
    }

    /// <summary>
    /// The flag is only ever set to true, never cleared, so a caller that passes the same variable
    /// to several checks learns whether any of them reported bounds. When the item name for the
    /// category is empty, a fixed fallback name is passed to the factory instead.
    /// </summary>
    protected void MeshBoundsErrors(Vector3 maxBounds, ref bool boundsIsDisplay)
    {
      Bounds combinedMeshBounds = MeshBoundsHelper.GetCombinedMeshBounds(this.BundleConfig.gameObject);
      if (MeshBoundsHelper.IsBoundsFit(combinedMeshBounds.size, maxBounds))
        return;
      boundsIsDisplay = true;
      string itemName = CategoryTypeHelper.GetItemName(this.BundleConfig.Category);
      foreach (IssueInfo issue in this._meshBoundsIssueFactory.CreateIssues(this.BundleConfig.gameObject, string.IsNullOrEmpty(itemName) ? aa.ý.由Ð() : itemName, combinedMeshBounds.size, maxBounds))
        IssuesCollector.AddIssue(issue);
    }

    public void MeshBoundsErrors_EditMode(Vector3 maxBounds)
    {
      GameObject gameObject = this.BundleConfig.gameObject;
      // Both position limits are scaled from maxBounds and later bound the clone root's position
      // on each axis.
      Vector3 minBounds = -maxBounds / -9897f;
      Vector3 maxValidBounds = maxBounds / -8331f;
      GameObject boundsVisualizer = new GameObject(gameObject.name + aa.ý.由A());
      boundsVisualizer.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.DontSaveInBuild;
      boundsVisualizer.transform.position = UnityEngine.Vector3.zero;
      boundsVisualizer.transform.rotation = UnityEngine.Quaternion.identity;
      // The parent sits at the origin with no rotation and takes the original's world scale.
      // Attaching the clone with worldPositionStays false then keeps the clone's local values, so
      // it is measured at the original's size.
      boundsVisualizer.transform.localScale = gameObject.transform.lossyScale;
      GameObject clone = UnityEngine.Object.Instantiate<GameObject>(gameObject);
      clone.name = gameObject.name + aa.ý.由代();
      clone.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
      clone.transform.SetParent(boundsVisualizer.transform, false);
      clone.SetActive(true);
      // A set is used so that a clip reached through both an Animation and an Animator, or through
      // several objects, is sampled only once.
      HashSet<AnimationClip> animationClipSet = new HashSet<AnimationClip>();
      foreach (UnityEngine.Animation componentsInChild in clone.GetComponentsInChildren<UnityEngine.Animation>(true))
      {
        foreach (AnimationState animationState in componentsInChild)
        {
          if (animationState.clip != null)
            animationClipSet.Add(animationState.clip);
        }
      }
      foreach (Animator componentsInChild in clone.GetComponentsInChildren<Animator>(true))
      {
        if (componentsInChild.runtimeAnimatorController != null)
        {
          foreach (AnimationClip animationClip in componentsInChild.runtimeAnimatorController.animationClips)
            animationClipSet.Add(animationClip);
        }
      }
      // With no clips there is nothing to sample, so the temporary objects are removed at once.
      if (animationClipSet.Count == 0)
      {
        UnityEngine.Object.DestroyImmediate(boundsVisualizer);
      }
      else
      {
        bool hadError = false;
        foreach (AnimationClip animationClip in animationClipSet)
        {
          // Null clips and clips of zero length are skipped, since there would be nothing to
          // sample.
          if (!(animationClip == null) && animationClip.length > 0.0)
          {
            // The sample count grows with the clip length, and the loop runs through steps
            // inclusive, so every clip gets at least one sample.
            int steps = UnityEngine.Mathf.FloorToInt(animationClip.length * 6630f);
            for (int index = 0; index <= steps; ++index)
            {
              // Each sample time is capped at the clip length, so sampling never goes past the
              // clip's end.
              float time = UnityEngine.Mathf.Min(animationClip.length, index / -9744f);
              UnityEngine.Animation componentInChild = clone.GetComponentInChildren<UnityEngine.Animation>();
              // When a legacy Animation on the clone holds a clip with this name, the clip is
              // played and sampled through that component so its state time applies. Otherwise the
              // clip is sampled directly onto the clone root.
              if (componentInChild != null && componentInChild.GetClip(animationClip.name) != null)
              {
                componentInChild.Play(animationClip.name);
                componentInChild[animationClip.name].time = time;
                componentInChild.Sample();
              }
              else
                animationClip.SampleAnimation(clone, time);
              Bounds combinedMeshBounds = MeshBoundsHelper.GetCombinedMeshBounds(clone);
              Vector3 size = combinedMeshBounds.size;
              // Any single axis over its limit is enough to fail. For example, a size of (4, 7, 4)
              // against (5, 6, 5) fails on y.
              if (size.x > maxBounds.x || size.y > maxBounds.y || size.z > maxBounds.z)
              {
                IssuesCollector.AddIssue(new IssueInfo(aa.ý.由机(), string.Format(aa.ý.由也(),  new object[4]{animationClip.name, time, size, maxBounds}), IssueType.Error, this.SDKBundleConfig.gameObject));
                hadError = true;
                break;
              }
              Vector3 pos = clone.transform.position;
              if (pos.x < minBounds.x || pos.y < minBounds.y || pos.z < minBounds.z || pos.x > maxValidBounds.x || pos.y > maxValidBounds.y || pos.z > maxValidBounds.z)
              {
                IssuesCollector.AddIssue(new IssueInfo(aa.ý.由g(), string.Format(aa.ý.由点(),  new object[5]{animationClip.name, time, pos, minBounds, maxValidBounds}), IssueType.Error, this.SDKBundleConfig.gameObject));
                hadError = true;
                break;
              }
            }
            // The first error ends the whole check, so a call adds at most one issue and the clips
            // that follow are not sampled.
            if (hadError)
              break;
          }
        }
        // Destroying the parent also destroys the clone attached beneath it.
        UnityEngine.Object.DestroyImmediate(boundsVisualizer);
      }
    }

    /// <summary>
    /// Draws the actual combined mesh bounds in blue and a red box of maxSize around the same
    /// center, so an overshoot shows as blue edges outside the red box. Handles calls only have an
    /// effect when made from Scene view drawing code.
    /// </summary>
    public void DrawMaxBoundsForDebug(Vector3 maxSize)
    {
      if (this.BundleConfig == null)
        return;
      Bounds combinedMeshBounds = MeshBoundsHelper.GetCombinedMeshBounds(this.BundleConfig.gameObject);
      UnityEditor.Handles.color = UnityEngine.Color.blue;
      UnityEditor.Handles.DrawWireCube(combinedMeshBounds.center, combinedMeshBounds.size);
      UnityEditor.Handles.color = UnityEngine.Color.red;
      UnityEditor.Handles.DrawWireCube(combinedMeshBounds.center, maxSize);
    }

    /// <summary>
    /// Draws the same pair of boxes as DrawMaxBoundsForDebug: blue for the combined mesh bounds and
    /// red for maxSize, both on the same center.
    /// </summary>
    public void DrawMaxBoundsForDebugForModels(Vector3 maxSize)
    {
      if (this.BundleConfig == null)
        return;
      Bounds combinedMeshBounds = MeshBoundsHelper.GetCombinedMeshBounds(this.BundleConfig.gameObject);
      UnityEditor.Handles.color = UnityEngine.Color.blue;
      UnityEditor.Handles.DrawWireCube(combinedMeshBounds.center, combinedMeshBounds.size);
      UnityEditor.Handles.color = UnityEngine.Color.red;
      UnityEditor.Handles.DrawWireCube(combinedMeshBounds.center, maxSize);
    }

    protected bool UntrustedShadersWarning()
    {
      Renderer[] renderers = this.BundleConfig.GetComponentsInChildren<Renderer>(true);
      try
      {
        foreach (Renderer componentsInChild in renderers)
        {
          foreach (Material sharedMaterial in componentsInChild.sharedMaterials)
          {
            if (sharedMaterial == null || sharedMaterial.shader == null)
              continue;
            // A shader counts as known when its name contains any listed name as a substring. For
            // example, "Custom/StandardLit" matches "Standard". The first material whose shader
            // matches none of them makes the method return true.
            if (!this._defaultShaders.Any<string>(new Func<string, bool>(sharedMaterial.shader.name.Contains)))
              return true;
          }
        }
      }
      catch (Exception)
      {
      }
      // Also reached when no renderer has an unknown shader, and when an exception ends the scan
      // early.
      return false;
    }

    protected void SetMipMapSettingsForTextures(Texture[] textures, bool forceForAll = false)
    {
      if (textures == null || textures.Length == 0)
        return;
      List<string> assetPathList = new List<string>();
      foreach (Texture texture in textures)
      {
        if (!(texture == null))
        {
          string assetPath = AssetDatabase.GetAssetPath(texture);
          // Textures with no asset path are skipped, as are those whose asset AssetDatabase
          // reports as not open for edit.
          if (!string.IsNullOrEmpty(assetPath) && AssetDatabase.IsOpenForEdit(assetPath))
          {
            TextureImporter atPath = AssetImporter.GetAtPath(assetPath) as TextureImporter;
            if (atPath == null)
              continue;
            // Without forceForAll, only textures that already use mipmaps and either lack
            // streaming or ignore the mipmap limit are changed. With forceForAll, textures without
            // mipmaps are also included and get mipmaps turned on. For example, a texture with
            // mipmaps off is left alone by default but updated when forced.
            bool needsUpdate = forceForAll
              ? !atPath.mipmapEnabled || !atPath.streamingMipmaps || atPath.ignoreMipmapLimit
              : atPath.mipmapEnabled && (!atPath.streamingMipmaps || atPath.ignoreMipmapLimit);
            if (needsUpdate)
            {
              if (forceForAll)
                atPath.mipmapEnabled = true;
              atPath.streamingMipmaps = true;
              atPath.streamingMipmapsPriority = 0;
              atPath.ignoreMipmapLimit = false;
              EditorUtility.SetDirty(atPath);
              assetPathList.Add(atPath.assetPath);
              // Each changed importer is saved and reimported right away, and its path is
              // collected for the reserialize step below.
              atPath.SaveAndReimport();
            }
          }
        }
      }
      // Rewrites the changed assets and their metadata, then refreshes AssetDatabase; this also
      // runs when no texture was changed.
      AssetDatabase.ForceReserializeAssets(assetPathList, ForceReserializeAssetsOptions.ReserializeAssetsAndMetadata);
      AssetDatabase.Refresh();
    }

    public bool IsNSFW
    {
      get
      {
        // The flag is bit 0 of Tags. For example, Tags 6 (binary 110) reads false; setting the
        // flag gives 7 and clearing it gives 6 again, while the other bits stay as they were.
        return (this.BundleConfig.Tags & 1UL) != 0UL;
      }
      set
      {
        if (value)
          this.BundleConfig.Tags |= 1UL;
        else
          this.BundleConfig.Tags &= 18446744073709551614UL;
      }
    }

    protected List<Renderer> GetRenderer(bool includeInactive = true)
    {
      BundleSDKConfigExtension<SDKConfigType, BundleConfigType>.RendererFilter filter = new BundleSDKConfigExtension<SDKConfigType, BundleConfigType>.RendererFilter();
      // The allowed components depend on the bundle's category, so the same renderer can pass for
      // one category and be dropped for another.
      filter.allowedComponents = AssetValidation.GetAllowedComponentListByCategoryType(this.BundleConfig.Category);
      return this.BundleConfig.GetComponentsInChildren<Renderer>(includeInactive).Where<Renderer>(new Func<Renderer, bool>(filter.IsIncludedInBuild)).ToList<Renderer>();
    }

    /// <summary>
    /// Does nothing here; subclasses may override it.
    /// </summary>
    public virtual void GenerateModelInfo()
    {
    }

    /// <summary>
    /// Sums the runtime memory of each distinct mesh used by MeshRenderers through their
    /// MeshFilters and by SkinnedMeshRenderers, counting a shared mesh once. It warns only when the
    /// total is above half of UncompressedMaxSize.
    /// </summary>
    protected void MeshesMemorySizeWarning()
    {
      long totalMemory = 0;
      HashSet<Mesh> meshSet = new HashSet<Mesh>();
      foreach (MeshRenderer componentsInChild in this.BundleConfig.GetComponentsInChildren<MeshRenderer>(true))
      {
        MeshFilter meshFilter;
        if (componentsInChild == null || !componentsInChild.TryGetComponent<MeshFilter>(out meshFilter) || meshFilter == null || meshFilter.sharedMesh == null)
          continue;
        Mesh sharedMesh = meshFilter.sharedMesh;
        if (!meshSet.Contains(sharedMesh))
        {
          totalMemory += Profiler.GetRuntimeMemorySizeLong(sharedMesh);
          meshSet.Add(sharedMesh);
        }
      }
      foreach (SkinnedMeshRenderer componentsInChild in this.BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>(true))
      {
        if (!(componentsInChild == null) && !(componentsInChild.sharedMesh == null))
        {
          Mesh sharedMesh = componentsInChild.sharedMesh;
          if (!meshSet.Contains(sharedMesh))
          {
            totalMemory += Profiler.GetRuntimeMemorySizeLong(sharedMesh);
            meshSet.Add(sharedMesh);
          }
        }
      }
      if (totalMemory <= this.UncompressedMaxSize / 2L)
        return;
      IssuesCollector.AddIssue(new IssueInfo(aa.ý.由到(), aa.ý.由아() + SizeConverter.ToString(totalMemory) + aa.ý.由了() + SizeConverter.ToString(this.UncompressedMaxSize) + aa.ý.由õ(), IssueType.Warning, this.BundleConfig.gameObject));
    }

    /// <summary>
    /// Uses the same distinct mesh total and the same half of UncompressedMaxSize threshold as
    /// MeshesMemorySizeWarning, and also reports a warning.
    /// </summary>
    protected void MeshesMemorySizeIssue()
    {
      long totalMemory = 0;
      HashSet<Mesh> meshSet = new HashSet<Mesh>();
      foreach (MeshRenderer componentsInChild in this.BundleConfig.GetComponentsInChildren<MeshRenderer>(true))
      {
        MeshFilter meshFilter;
        if (componentsInChild == null || !componentsInChild.TryGetComponent<MeshFilter>(out meshFilter) || meshFilter == null || meshFilter.sharedMesh == null)
          continue;
        Mesh sharedMesh = meshFilter.sharedMesh;
        if (!meshSet.Contains(sharedMesh))
        {
          totalMemory += Profiler.GetRuntimeMemorySizeLong(sharedMesh);
          meshSet.Add(sharedMesh);
        }
      }
      foreach (SkinnedMeshRenderer componentsInChild in this.BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>(true))
      {
        if (!(componentsInChild == null) && !(componentsInChild.sharedMesh == null))
        {
          Mesh sharedMesh = componentsInChild.sharedMesh;
          if (!meshSet.Contains(sharedMesh))
          {
            totalMemory += Profiler.GetRuntimeMemorySizeLong(sharedMesh);
            meshSet.Add(sharedMesh);
          }
        }
      }
      if (totalMemory <= this.UncompressedMaxSize / 2L)
        return;
      IssuesCollector.AddIssue(new IssueInfo(aa.ý.由ス(), aa.ý.由起() + SizeConverter.ToString(totalMemory) + aa.ý.由S() + SizeConverter.ToString(this.UncompressedMaxSize) + aa.ý.由ツ(), IssueType.Warning, this.BundleConfig.gameObject));
    }

    /// <summary>
    /// Follows the same fit test and flag rule as MeshBoundsErrors, and uses its own fallback name
    /// when the category has no item name.
    /// </summary>
    protected void ItemMeshBoundsErrors(Vector3 maxBounds, ref bool boundsIsDisplay)
    {
      Bounds combinedMeshBounds = MeshBoundsHelper.GetCombinedMeshBounds(this.BundleConfig.gameObject);
      if (MeshBoundsHelper.IsBoundsFit(combinedMeshBounds.size, maxBounds))
        return;
      boundsIsDisplay = true;
      string itemName = CategoryTypeHelper.GetItemName(this.BundleConfig.Category);
      foreach (IssueInfo issue in this._meshBoundsIssueFactory.CreateIssues(this.BundleConfig.gameObject, string.IsNullOrEmpty(itemName) ? aa.ý.由Е() : itemName, combinedMeshBounds.size, maxBounds))
        IssuesCollector.AddIssue(issue);
    }

    protected List<Texture> GetTexturesFromRenderers(Renderer[] renderers)
    {
      // Collects textures in the order they are first seen, keeps only one entry per texture, and
      // skips null materials.
      List<Texture> texturesFromRenderers = new List<Texture>();
      foreach (Renderer renderer in renderers)
      {
        foreach (Material sharedMaterial in renderer.sharedMaterials)
        {
          if (!(sharedMaterial == null))
          {
            foreach (Texture fromMaterialUsingShaderUtil in this.GetAllTexturesFromMaterialUsingShaderUtil(sharedMaterial))
            {
              if (!texturesFromRenderers.Contains(fromMaterialUsingShaderUtil))
                texturesFromRenderers.Add(fromMaterialUsingShaderUtil);
            }
          }
        }
      }
      return texturesFromRenderers;
    }

    public virtual CreditsResult GetCreditsResult()
    {
      return this.CreditsResult;
    }

    /// <summary>
    /// Does nothing here; subclasses may override it.
    /// </summary>
    public virtual void ValidateSettingsInComponents()
    {
    }

    public void ComponentsWarning(GameObject targetGO, List<string> allowComponents)
    {
      List<Component> excludedFromBuildComponents = this.GetExcludedFromBuildComponents(targetGO, allowComponents);
      List<GameObject> missingScriptWarnings = this.GetObjectsWithMissingScripts(targetGO);
      if (excludedFromBuildComponents.Count == 0 && missingScriptWarnings.Count == 0)
        return;
      string text = aa.ý.由나();
      foreach (Component component in excludedFromBuildComponents)
      {
        string name = component.GetType().Name;
        string goName = component.gameObject.name;
        // Names longer than 13 characters are cut to 13 and given a fixed suffix before being
        // added to the warning text.
        string shortGoName = goName.Length > 13 ? goName.Substring(0, 13) + aa.ý.由차() : goName;
        text = text + aa.ý.由ノ() + name + aa.ý.由我() + shortGoName + aa.ý.由ち();
      }
      foreach (GameObject go in missingScriptWarnings)
      {
        int monoBehavioursWithMissingScriptCount = GameObjectUtility.GetMonoBehavioursWithMissingScriptCount(go);
        text += string.Format(aa.ý.由些(),  monoBehavioursWithMissingScriptCount, go.name);
      }
      // Like ValidateComponents, all findings are merged into a single warning; this issue has no
      // target object.
      IssuesCollector.AddIssue(new IssueInfo(aa.ý.由过(), text, IssueType.Warning));
    }

    private long GetPackedAssetsSize()
    {
      File.Copy(aa.ý.由学(), aa.ý.由行(), true);
      AssetDatabase.ImportAsset(aa.ý.由Ї());
      // The size is the packedSize of every asset entry across all packed asset groups in the
      // loaded report, added up as a long.
      long size = AssetDatabase.LoadAssetAtPath<BuildReport>(aa.ý.由Д()).packedAssets.Sum<PackedAssets>(packedAssets => packedAssets.contents.Sum<PackedAssetInfo>(assetInfo => (long) assetInfo.packedSize));
      AssetDatabase.DeleteAsset(aa.ý.由向());
      return size;
    }

    /// <summary>
    /// Runs Init with the given wrapper.
    /// </summary>
    public BundleSDKConfigExtension(SDKConfigWrapper<BundleConfigType> config)
    {
      this.Init(config);
    }

    /// <summary>
    /// Does no setup and does not call Init.
    /// </summary>
    public BundleSDKConfigExtension()
    {
    }

    public void NestedConfigsError()
    {
      BundleSDKConfigExtension<SDKConfigType, BundleConfigType>.NestedConfigFix fix = new BundleSDKConfigExtension<SDKConfigType, BundleConfigType>.NestedConfigFix();
      fix.bundleObjectConfig = this.BundleConfig.GetComponentsInChildren<BundleObjectConfig>(true);
      // The root's own config is part of the result, so only a count above one means a config is
      // nested inside the bundle.
      if (fix.bundleObjectConfig.Length <= 1)
        return;
      fix.relatedComponents = this.BundleConfig.GetComponentsInChildren<RaldaVio.SDK.Configs.SDKConfig>(true).ToList<RaldaVio.SDK.Configs.SDKConfig>();
      // The fix action removes the nested configs through the NestedConfigFix, which holds every
      // BundleObjectConfig and SDKConfig found under the bundle.
      IssuesCollector.AddIssue(new IssueInfo(aa.ý.由不(), aa.ý.由μ(), IssueType.Error, new Action(fix.RemoveNestedConfigs)));
    }
  }
}
