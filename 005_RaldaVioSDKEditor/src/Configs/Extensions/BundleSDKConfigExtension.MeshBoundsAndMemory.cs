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
      return this.CheckComponentsUsage(this._dynammmicBonesComponents);
    }

    protected void MeshBoundsErrors(Vector3 maxBounds, ref bool boundsIsDisplay)
    {
      Bounds combinedMeshBounds = MeshBoundsHelper.GetCombinedMeshBounds(((Component) this.BundleConfig).gameObject);
      if (MeshBoundsHelper.IsBoundsFit(combinedMeshBounds.size, maxBounds))
        return;
      boundsIsDisplay = true;
      string itemName = CategoryTypeHelper.GetItemName(this.BundleConfig.Category);
      foreach (IssueInfo issue in this._meshBoundsIssueFactory.CreateIssues(((Component) this.BundleConfig).gameObject, string.IsNullOrEmpty(itemName) ? aa.ý.由Ð() : itemName, combinedMeshBounds.size, maxBounds))
        IssuesCollector.AddIssue(issue);
    }

    public void MeshBoundsErrors_EditMode(Vector3 maxBounds)
    {
      GameObject gameObject = ((Component) this.BundleConfig).gameObject;
      Vector3 vector3_1 = -maxBounds / -9897f;
      Vector3 vector3_2 = maxBounds / -8331f;
      GameObject gameObject1 = new GameObject(((UnityEngine.Object) gameObject).name + aa.ý.由A());
      ((UnityEngine.Object) gameObject1).hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.DontSaveInBuild;
      gameObject1.transform.position = UnityEngine.Vector3.zero;
      gameObject1.transform.rotation = UnityEngine.Quaternion.identity;
      gameObject1.transform.localScale = gameObject.transform.lossyScale;
      GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject);
      ((UnityEngine.Object) gameObject2).name = ((UnityEngine.Object) gameObject).name + aa.ý.由代();
      ((UnityEngine.Object) gameObject2).hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
      gameObject2.transform.SetParent(gameObject1.transform, false);
      gameObject2.SetActive(true);
      HashSet<AnimationClip> animationClipSet = new HashSet<AnimationClip>();
      foreach (UnityEngine.Animation componentsInChild in gameObject2.GetComponentsInChildren<UnityEngine.Animation>(true))
      {
        foreach (AnimationState animationState in componentsInChild)
        {
          if ((UnityEngine.Object) animationState.clip != (UnityEngine.Object) null)
            animationClipSet.Add(animationState.clip);
        }
      }
      foreach (Animator componentsInChild in gameObject2.GetComponentsInChildren<Animator>(true))
      {
        if ((UnityEngine.Object) componentsInChild.runtimeAnimatorController != (UnityEngine.Object) null)
        {
          foreach (AnimationClip animationClip in componentsInChild.runtimeAnimatorController.animationClips)
            animationClipSet.Add(animationClip);
        }
      }
      if (animationClipSet.Count == 0)
      {
        UnityEngine.Object.DestroyImmediate((UnityEngine.Object) gameObject1);
      }
      else
      {
        bool flag = false;
        foreach (AnimationClip animationClip in animationClipSet)
        {
          if (!((UnityEngine.Object) animationClip == (UnityEngine.Object) null) && (double) animationClip.length > 0.0)
          {
            int num1 = UnityEngine.Mathf.FloorToInt(animationClip.length * 6630f);
            for (int index = 0; index <= num1; ++index)
            {
              float time = UnityEngine.Mathf.Min(animationClip.length, (float) index / -9744f);
              UnityEngine.Animation componentInChild = gameObject2.GetComponentInChildren<UnityEngine.Animation>();
              if ((UnityEngine.Object) componentInChild != (UnityEngine.Object) null && (UnityEngine.Object) componentInChild.GetClip(((UnityEngine.Object) animationClip).name) != (UnityEngine.Object) null)
              {
                componentInChild.Play(((UnityEngine.Object) animationClip).name);
                componentInChild[((UnityEngine.Object) animationClip).name].time = time;
                componentInChild.Sample();
              }
              else
                animationClip.SampleAnimation(gameObject2, time);
              Bounds combinedMeshBounds = MeshBoundsHelper.GetCombinedMeshBounds(gameObject2);
              Vector3 size = combinedMeshBounds.size;
              if ((double) size.x > (double) maxBounds.x || (double) size.y > (double) maxBounds.y || (double) size.z > (double) maxBounds.z)
              {
                IssuesCollector.AddIssue(new IssueInfo(aa.ý.由机(), string.Format(aa.ý.由也(),  new object[4]{(object) ((UnityEngine.Object) animationClip).name, (object) time, (object) size, (object) maxBounds}), IssueType.Error, ((Component) (object) this.SDKBundleConfig).gameObject));
                flag = true;
                break;
              }
              Vector3 vector3_3 = gameObject2.transform.position;
              double x1 = (double) vector3_3.x;
              double x2 = (double) vector3_1.x;
              if (x1 < x2 || (double) vector3_3.y < (double) vector3_1.y || (double) vector3_3.z < (double) vector3_1.z || (double) vector3_3.x > (double) vector3_2.x || (double) vector3_3.y > (double) vector3_2.y || (double) vector3_3.z > (double) vector3_2.z)
              {
                IssuesCollector.AddIssue(new IssueInfo(aa.ý.由g(), string.Format(aa.ý.由点(),  new object[5]{(object) ((UnityEngine.Object) animationClip).name, (object) time, (object) vector3_3, (object) vector3_1, (object) vector3_2}), IssueType.Error, ((Component) (object) this.SDKBundleConfig).gameObject));
                flag = true;
                break;
              }
            }
            if (flag)
              break;
          }
        }
        UnityEngine.Object.DestroyImmediate((UnityEngine.Object) gameObject1);
      }
    }

    public void DrawMaxBoundsForDebug(Vector3 maxSize)
    {
      if ((UnityEngine.Object) this.BundleConfig == (UnityEngine.Object) null)
        return;
      Bounds combinedMeshBounds = MeshBoundsHelper.GetCombinedMeshBounds(((Component) this.BundleConfig).gameObject);
      UnityEditor.Handles.color = UnityEngine.Color.blue;
      UnityEditor.Handles.DrawWireCube(combinedMeshBounds.center, combinedMeshBounds.size);
      UnityEditor.Handles.color = UnityEngine.Color.red;
      UnityEditor.Handles.DrawWireCube(combinedMeshBounds.center, maxSize);
    }

    public void DrawMaxBoundsForDebugForModels(Vector3 maxSize)
    {
      if ((UnityEngine.Object) this.BundleConfig == (UnityEngine.Object) null)
        return;
      Bounds combinedMeshBounds = MeshBoundsHelper.GetCombinedMeshBounds(((Component) this.BundleConfig).gameObject);
      UnityEditor.Handles.color = UnityEngine.Color.blue;
      UnityEditor.Handles.DrawWireCube(combinedMeshBounds.center, combinedMeshBounds.size);
      UnityEditor.Handles.color = UnityEngine.Color.red;
      UnityEditor.Handles.DrawWireCube(combinedMeshBounds.center, maxSize);
    }

    protected bool UntrustedShadersWarning()
    {
      Renderer[] renderers = ((Component) this.BundleConfig).GetComponentsInChildren<Renderer>(true);
      try
      {
        foreach (Renderer componentsInChild in renderers)
        {
          foreach (Material sharedMaterial in componentsInChild.sharedMaterials)
          {
            if ((UnityEngine.Object) sharedMaterial == (UnityEngine.Object) null || (UnityEngine.Object) sharedMaterial.shader == (UnityEngine.Object) null)
              continue;
            if (!((IEnumerable<string>) this._defaultShaders).Any<string>(new Func<string, bool>(((UnityEngine.Object) sharedMaterial.shader).name.Contains)))
              return true;
          }
        }
      }
      catch (Exception)
      {
      }
      return false;
    }

    protected void SetMipMapSettingsForTextures(Texture[] textures, bool forceForAll = false)
    {
      if (textures == null || textures.Length == 0)
        return;
      List<string> assetPathList = new List<string>();
      foreach (Texture texture in textures)
      {
        if (!((UnityEngine.Object) texture == (UnityEngine.Object) null))
        {
          string assetPath = AssetDatabase.GetAssetPath((UnityEngine.Object) texture);
          if (!string.IsNullOrEmpty(assetPath) && AssetDatabase.IsOpenForEdit(assetPath))
          {
            TextureImporter atPath = AssetImporter.GetAtPath(assetPath) as TextureImporter;
            if ((UnityEngine.Object) atPath == (UnityEngine.Object) null)
              continue;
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
              EditorUtility.SetDirty((UnityEngine.Object) atPath);
              assetPathList.Add(atPath.assetPath);
              atPath.SaveAndReimport();
            }
          }
        }
      }
      AssetDatabase.ForceReserializeAssets((IEnumerable<string>) assetPathList, ForceReserializeAssetsOptions.ReserializeAssetsAndMetadata);
      AssetDatabase.Refresh();
    }

    public bool IsNSFW
    {
      get
      {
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
      BundleSDKConfigExtension<SDKConfigType, BundleConfigType>.gg g = new BundleSDKConfigExtension<SDKConfigType, BundleConfigType>.gg();
      g.allowedComponents = AssetValidation.GetAllowedComponentListByCategoryType(this.BundleConfig.Category);
      return ((IEnumerable<Renderer>) ((Component) this.BundleConfig).GetComponentsInChildren<Renderer>(includeInactive)).Where<Renderer>(new Func<Renderer, bool>(g.ahd)).ToList<Renderer>();
    }

    public virtual void GenerateModelInfo()
    {
    }

    protected void MeshesMemorySizeWarning()
    {
      long num = 0;
      HashSet<Mesh> meshSet = new HashSet<Mesh>();
      foreach (MeshRenderer componentsInChild in ((Component) this.BundleConfig).GetComponentsInChildren<MeshRenderer>(true))
      {
        MeshFilter meshFilter;
        if ((UnityEngine.Object) componentsInChild == (UnityEngine.Object) null || !((Component) componentsInChild).TryGetComponent<MeshFilter>(out meshFilter) || (UnityEngine.Object) meshFilter == (UnityEngine.Object) null || (UnityEngine.Object) meshFilter.sharedMesh == (UnityEngine.Object) null)
          continue;
        Mesh sharedMesh1 = meshFilter.sharedMesh;
        if (!meshSet.Contains(sharedMesh1))
        {
          num += Profiler.GetRuntimeMemorySizeLong((UnityEngine.Object) sharedMesh1);
          meshSet.Add(sharedMesh1);
        }
      }
      foreach (SkinnedMeshRenderer componentsInChild in ((Component) this.BundleConfig).GetComponentsInChildren<SkinnedMeshRenderer>(true))
      {
        if (!((UnityEngine.Object) componentsInChild == (UnityEngine.Object) null) && !((UnityEngine.Object) componentsInChild.sharedMesh == (UnityEngine.Object) null))
        {
          Mesh sharedMesh2 = componentsInChild.sharedMesh;
          if (!meshSet.Contains(sharedMesh2))
          {
            num += Profiler.GetRuntimeMemorySizeLong((UnityEngine.Object) sharedMesh2);
            meshSet.Add(sharedMesh2);
          }
        }
      }
      if (num <= this.UncompressedMaxSize / 2L)
        return;
      IssuesCollector.AddIssue(new IssueInfo(aa.ý.由到(), aa.ý.由아() + SizeConverter.ToString(num) + aa.ý.由了() + SizeConverter.ToString(this.UncompressedMaxSize) + aa.ý.由õ(), IssueType.Warning, ((Component) this.BundleConfig).gameObject));
    }

    protected void MeshesMemorySizeIssue()
    {
      long num = 0;
      HashSet<Mesh> meshSet = new HashSet<Mesh>();
      foreach (MeshRenderer componentsInChild in ((Component) this.BundleConfig).GetComponentsInChildren<MeshRenderer>(true))
      {
        MeshFilter meshFilter;
        if ((UnityEngine.Object) componentsInChild == (UnityEngine.Object) null || !((Component) componentsInChild).TryGetComponent<MeshFilter>(out meshFilter) || (UnityEngine.Object) meshFilter == (UnityEngine.Object) null || (UnityEngine.Object) meshFilter.sharedMesh == (UnityEngine.Object) null)
          continue;
        Mesh sharedMesh1 = meshFilter.sharedMesh;
        if (!meshSet.Contains(sharedMesh1))
        {
          num += Profiler.GetRuntimeMemorySizeLong((UnityEngine.Object) sharedMesh1);
          meshSet.Add(sharedMesh1);
        }
      }
      foreach (SkinnedMeshRenderer componentsInChild in ((Component) this.BundleConfig).GetComponentsInChildren<SkinnedMeshRenderer>(true))
      {
        if (!((UnityEngine.Object) componentsInChild == (UnityEngine.Object) null) && !((UnityEngine.Object) componentsInChild.sharedMesh == (UnityEngine.Object) null))
        {
          Mesh sharedMesh2 = componentsInChild.sharedMesh;
          if (!meshSet.Contains(sharedMesh2))
          {
            num += Profiler.GetRuntimeMemorySizeLong((UnityEngine.Object) sharedMesh2);
            meshSet.Add(sharedMesh2);
          }
        }
      }
      if (num <= this.UncompressedMaxSize / 2L)
        return;
      IssuesCollector.AddIssue(new IssueInfo(aa.ý.由ス(), aa.ý.由起() + SizeConverter.ToString(num) + aa.ý.由S() + SizeConverter.ToString(this.UncompressedMaxSize) + aa.ý.由ツ(), IssueType.Warning, ((Component) this.BundleConfig).gameObject));
    }

    protected void ItemMeshBoundsErrors(Vector3 maxBounds, ref bool boundsIsDisplay)
    {
      Bounds combinedMeshBounds = MeshBoundsHelper.GetCombinedMeshBounds(((Component) this.BundleConfig).gameObject);
      if (MeshBoundsHelper.IsBoundsFit(combinedMeshBounds.size, maxBounds))
        return;
      boundsIsDisplay = true;
      string itemName = CategoryTypeHelper.GetItemName(this.BundleConfig.Category);
      foreach (IssueInfo issue in this._meshBoundsIssueFactory.CreateIssues(((Component) this.BundleConfig).gameObject, string.IsNullOrEmpty(itemName) ? aa.ý.由Е() : itemName, combinedMeshBounds.size, maxBounds))
        IssuesCollector.AddIssue(issue);
    }

    protected List<Texture> GetTexturesFromRenderers(Renderer[] renderers)
    {
      List<Texture> texturesFromRenderers = new List<Texture>();
      foreach (Renderer renderer in renderers)
      {
        foreach (Material sharedMaterial in renderer.sharedMaterials)
        {
          if (!((UnityEngine.Object) sharedMaterial == (UnityEngine.Object) null))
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
        string str1 = ((UnityEngine.Object) component.gameObject).name;
        string str2 = str1.Length > 13 ? str1.Substring(0, 13) + aa.ý.由차() : str1;
        text = text + aa.ý.由ノ() + name + aa.ý.由我() + str2 + aa.ý.由ち();
      }
      foreach (GameObject go in missingScriptWarnings)
      {
        int monoBehavioursWithMissingScriptCount = GameObjectUtility.GetMonoBehavioursWithMissingScriptCount(go);
        text += string.Format(aa.ý.由些(),  (object) monoBehavioursWithMissingScriptCount, (object) ((UnityEngine.Object) go).name);
      }
      IssuesCollector.AddIssue(new IssueInfo(aa.ý.由过(), text, IssueType.Warning));
    }

    private long GetPackedAssetsSize()
    {
      File.Copy(aa.ý.由学(), aa.ý.由行(), true);
      AssetDatabase.ImportAsset(aa.ý.由Ї());
      long num = ((IEnumerable<PackedAssets>) AssetDatabase.LoadAssetAtPath<BuildReport>(aa.ý.由Д()).packedAssets).Sum<PackedAssets>(packedAssets => ((IEnumerable<PackedAssetInfo>) packedAssets.contents).Sum<PackedAssetInfo>(assetInfo => (long) assetInfo.packedSize));
      AssetDatabase.DeleteAsset(aa.ý.由向());
      return num;
    }

    public BundleSDKConfigExtension(SDKConfigWrapper<BundleConfigType> config)
    {
      this.Init(config);
    }

    public BundleSDKConfigExtension()
    {
    }

    public void NestedConfigsError()
    {
      BundleSDKConfigExtension<SDKConfigType, BundleConfigType>.ge g = new BundleSDKConfigExtension<SDKConfigType, BundleConfigType>.ge();
      g.bundleObjectConfig = ((Component) this.BundleConfig).GetComponentsInChildren<BundleObjectConfig>(true);
      if (g.bundleObjectConfig.Length <= 1)
        return;
      g.relatedComponents = ((IEnumerable<RaldaVio.SDK.Configs.SDKConfig>) ((Component) this.BundleConfig).GetComponentsInChildren<RaldaVio.SDK.Configs.SDKConfig>(true)).ToList<RaldaVio.SDK.Configs.SDKConfig>();
      IssuesCollector.AddIssue(new IssueInfo(aa.ý.由不(), aa.ý.由μ(), IssueType.Error, new Action(g.ahb)));
    }
  }
}
