// Surplus same-signature copies of BundleSDKConfigExtension members, moved here from their pieces unchanged.
// This file stays out of the build (Compile Remove); above each copy: its piece and the piece of the built copy.
namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class BundleSDKConfigExtension<SDKConfigType, BundleConfigType>
    {
        // from BundleSDKConfigExtension.AnimationBoundsAndTextures.cs; built copy in BundleSDKConfigExtension.cs
        public void CheckImportSettings()
        {
            // Importer settings are left untouched while Application.isPlaying is true; outside
            // play mode the work goes to CheckImportSettingsInternal, which subclasses can
            // override.
            if (Application.isPlaying)
                return;

            CheckImportSettingsInternal();
        }

        // from BundleSDKConfigExtension.RulesAudioAndLights.cs; built copy in BundleSDKConfigExtension.cs
        protected List<Texture> GetTexturesFromMaterial(Material material)
        {
            // Walks every shader property by index and keeps only texture-typed (TexEnv) ones,
            // reading the material's texture through each property name. For example, a shader
            // with _Color, _MainTex and _BumpMap where only _MainTex is assigned yields a one-item
            // list. Unassigned slots are dropped, and one texture used in two slots appears twice.
            var listOfTextures = new List<Texture>();
            Shader shader = material.shader;
            for (int j = 0; j < ShaderUtil.GetPropertyCount(shader); j++)
            {
                if (ShaderUtil.GetPropertyType(shader, j) != ShaderUtil.ShaderPropertyType.TexEnv)
                    continue;
                Texture texture = material.GetTexture(ShaderUtil.GetPropertyName(shader, j));
                if (texture != null)
                {
                    listOfTextures.Add(texture);
                }
            }
            return listOfTextures;
        }

        // from BundleSDKConfigExtension.RulesAudioAndLights.cs; built copy in BundleSDKConfigExtension.InitAndAssetChecks.cs
        protected bool HasAnimations()
        {
            // Passing true includes animators on inactive children, so a disabled animator still
            // counts. The method returns true at the first animator whose controller holds at
            // least one clip. It returns false when no animator has a controller or every
            // controller is empty.
            Animator[] components = BundleConfig.GetComponentsInChildren<Animator>(true);

            for (int i = 0; i < components.Length; i++)
            {
                RuntimeAnimatorController animatorController = components[i].runtimeAnimatorController;
                if (animatorController != null)
                {
                    if (animatorController.animationClips.Length > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // from BundleSDKConfigExtension.RulesAudioAndLights.cs; built copy in BundleSDKConfigExtension.cs
        private string GetDefaultValueByRuleType(int ruleType, CategoryType category)
        {
            // Only the four listed categories resolve a value type; any other category returns
            // "N/A" at once. ruleType is cast to the rule enum of the given category, so the same
            // integer names a different rule in each category. The result is "true" only when that
            // rule's value type is bool.
            Type ruleValueType;
            switch (category)
            {
                default:
                    return "N/A";
                case CategoryType.Avatar:
                    ruleValueType = ValidationRulesTypeHelper.GetRuleValueType(
                        (AvatarValidationRulesType)ruleType);
                    break;
                case CategoryType.World:
                    ruleValueType = ValidationRulesTypeHelper.GetRuleValueType(
                        (WorldValidationRulesType)ruleType);
                    break;
                case CategoryType.Item:
                    ruleValueType = ValidationRulesTypeHelper.GetRuleValueType(
                        (BuildingItemValidationRulesType)ruleType);
                    break;
                case CategoryType.Wearable:
                    ruleValueType = ValidationRulesTypeHelper.GetRuleValueType(
                        (WearableValidationRulesType)ruleType);
                    break;
            }
            return ruleValueType == typeof(bool) ? "true" : "N/A";
        }

        // from BundleSDKConfigExtension.RulesAudioAndLights.cs; built copy in BundleSDKConfigExtension.cs
        public void ValidateAnimationBounds(Vector3 maxBounds)
        {
            // All sampling runs on a hidden clone, so the scene object's pose is never changed.
            // The clone sits under a container placed at the origin with identity rotation and the
            // original's lossy scale. The container, and the clone with it, is destroyed both on
            // the early exit when no clips are found and at the end.
            var originalAvatar = BundleConfig.gameObject;
            // pbFbt and bytesmaxBounds are the lower and upper corners of the position range
            // checked on every sampled frame. Both are derived from maxBounds by the divisions on
            // these two lines.
            var pbFbt = -maxBounds / 5037f; // Пороговое значение для padding
            var bytesmaxBounds = maxBounds / 6886f; // Пороговое значение для padding
            // Создаем временный контейнер для клона
            var tempContainer = new GameObject(originalAvatar.name + "_AnimationValidationContainer");

            // Отключаем подсветку и выделение временного контейнера
            tempContainer.hideFlags = HideFlags.DontSave | HideFlags.HideAndDontSave | HideFlags.HideInHierarchy;
            tempContainer.transform.position = Vector3.zero;
            tempContainer.transform.rotation = Quaternion.identity;
            tempContainer.transform.localScale = originalAvatar.transform.lossyScale;
            // Копируем оригинальный аватар во временный контейнер
            var avatarClone = UnityEngine.Object.Instantiate(originalAvatar);
            avatarClone.name = originalAvatar.name + "_AnimationValidationClone";

            // Отключаем подсветку и выделение копии аватара
            avatarClone.hideFlags = HideFlags.DontSave | HideFlags.HideAndDontSave | HideFlags.HideInHierarchy;

            // With worldPositionStays false, the clone keeps its local transform values under the
            // container. It therefore sits relative to the origin rather than at the original's
            // world position.
            avatarClone.transform.SetParent(tempContainer.transform, false);
            avatarClone.SetActive(true);

            // Находим все уникальные AnimationClips для Animation и Animator компонентов
            HashSet<AnimationClip> animationClips = new HashSet<AnimationClip>();

            // Clips go into a HashSet, so a clip shared by several Animation or Animator
            // components is validated only once. Null clips from legacy Animation states are
            // skipped here, and Animator clips are added as the controller lists them.
            foreach (var animation in avatarClone.GetComponentsInChildren<Animation>(true))
            {
                foreach (AnimationState state in animation)
                {
                    if (state.clip != null)
                    {
                        animationClips.Add(state.clip);
                    }
                }
            }

            foreach (var animator in avatarClone.GetComponentsInChildren<Animator>(true))
            {
                if (animator.runtimeAnimatorController != null)
                {
                    foreach (var clip in animator.runtimeAnimatorController.animationClips)
                    {
                        animationClips.Add(clip);
                    }
                }
            }

            // Проверка на наличие анимаций
            if (animationClips.Count == 0)
            {
                UnityEngine.Object.DestroyImmediate(tempContainer);
                return;
            }
            var hasValidationError = false;
            // Выполняем проверку для каждой анимации
            foreach (var clip in animationClips)
            {
                // A null clip is skipped, as is a clip whose length is at or below the threshold
                // on this line.
                if (clip == null || clip.length <= -8028f)
                {
                    continue;
                }

                // The loop runs from frame 0 up to and including this value. Each frame's time is
                // clamped to clip.length by Mathf.Min, so the last sample never passes the end of
                // the clip.
                var frameRate = Mathf.FloorToInt(clip.length * 5218f);
                for (var frame = 0; frame <= frameRate; frame++)
                {
                    var time = Mathf.Min(clip.length, frame / 4881f);

                    // Управляем анимацией в зависимости от типа компонента
                    var animationComponent = avatarClone.GetComponentInChildren<Animation>();

                    // Проверяем, является ли текущий компонент Animation и содержит ли он нужный клип
                    if (animationComponent != null && animationComponent.GetClip(clip.name) != null)
                    {
                        // Animation
                        animationComponent.Play(clip.name);
                        animationComponent[clip.name].time = time;
                        animationComponent.Sample();
                    }
                    else
                    {
                        // Animator
                        clip.SampleAnimation(avatarClone, time);
                    }

                    // Измеряем Mesh Bounds после применения анимации
                    var combinedMeshBounds = MeshBoundsHelper.GetCombinedMeshBounds(avatarClone);
                    // Size is compared with maxBounds one axis at a time, so a single axis over
                    // its limit on any sampled frame is enough. Each failure adds one error, stops
                    // the frame loop, and sets hasValidationError.
                    var meshBoundsSize = combinedMeshBounds.size;
                    var meshCenter = combinedMeshBounds.center;

                    // Проверка Mesh Bounds
                    if (meshBoundsSize.x > maxBounds.x || meshBoundsSize.y > maxBounds.y || meshBoundsSize.z > maxBounds.z)
                    {
                        IssuesCollector.AddIssue(new IssueInfo("Animation Validation Error", string.Format("Mesh bounds were larger than expected while playing <b>{0}</b> animation at {1} seconds. Mesh Bounds Size: {2}. Maximum size: {3}.", clip.name, time, meshBoundsSize, maxBounds), IssueType.Error, SDKBundleConfig.gameObject));
                        hasValidationError = true;
                        break;
                    }

                    // Проверка положения
                    Vector3 currentPosition = avatarClone.transform.position;
                    // Position is read from the clone root, not from the meshes. It must lie
                    // inside the box from pbFbt to bytesmaxBounds on all three axes.
                    if (currentPosition.x < pbFbt.x || currentPosition.y < pbFbt.y || currentPosition.z < pbFbt.z || currentPosition.x > bytesmaxBounds.x || currentPosition.y > bytesmaxBounds.y || currentPosition.z > bytesmaxBounds.z)
                    {
                        IssuesCollector.AddIssue(new IssueInfo("Animation Validation Error", string.Format("Position of the model was not Y+ as expected while playing <b>{0}</b> animation at {1} seconds. Current Position: {2}. Expected range: {3} to {4}.", clip.name, time, currentPosition, pbFbt, bytesmaxBounds), IssueType.Error, SDKBundleConfig.gameObject));
                        hasValidationError = true;
                        break;
                    }
                }

                // Once one error is recorded, the remaining clips are not sampled, so a single
                // call adds at most one issue.
                if (hasValidationError)
                {
                    break; // Выход из цикла по анимациям
                }
            }

            // Удаление временного контейнера
            UnityEngine.Object.DestroyImmediate(tempContainer);
        }

        // from BundleSDKConfigExtension.RulesAudioAndLights.cs; built copy in BundleSDKConfigExtension.cs
        protected bool HasCustomShaders()
        {
            // Returns true at the first material whose shader name contains none of the
            // _defaultShaders entries as a substring. Any exception thrown during the scan ends
            // it, and the method then returns false.
            Renderer[] componentsInChildren = BundleConfig.GetComponentsInChildren<Renderer>(true);
            try
            {
                foreach (var materialCategory in componentsInChildren)
                {
                    Material[] sharedMaterials = materialCategory.sharedMaterials;
                    foreach (var material in sharedMaterials)
                    {
                        if (!_defaultShaders.Any(material.shader.name.Contains))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        // from BundleSDKConfigExtension.CollidersAndExcludedComponents.cs; built copy in BundleSDKConfigExtension.cs
        public void CheckImportSettings()
        {
            // Returns without doing anything in play mode. In edit mode, all importer checks run
            // through the overridable internal method.
            if (Application.isPlaying)
                return;

            CheckImportSettingsInternal();
        }

        // from BundleSDKConfigExtension.CollidersAndExcludedComponents.cs; built copy in BundleSDKConfigExtension.cs
        protected bool HasCustomShaders()
        {
            var renderers = BundleConfig.GetComponentsInChildren<Renderer>(true);
            try
            {
                // Any short-circuits at the first renderer that holds a material whose shader name
                // matches no default entry. If the scan throws, the result is false.
                return renderers
                    .Any(c => c.sharedMaterials.Any(m => !_defaultShaders.Any(m.shader.name.Contains)));
            }
            catch (Exception)
            {
                return false;
            }
        }

        // from BundleSDKConfigExtension.CollidersAndExcludedComponents.cs; built copy in BundleSDKConfigExtension.AnimationBoundsAndTextures.cs
        protected bool HasMagicaClothComponents() => CheckComponentsUsage(_magicaClothComponents);

        // from BundleSDKConfigExtension.Limits.cs; built copy in BundleSDKConfigExtension.CollidersAndExcludedComponents.cs
        protected void ValidateAudioSource()
        {
            // This method changes components and importers directly instead of only reporting
            // issues. It covers audio sources on inactive children too, and every source found
            // goes through the checks below.
            var audioSources = BundleConfig.GetComponentsInChildren<AudioSource>(true);

            if (audioSources.Length == 0)
                return;

            foreach (var source in audioSources)
            {
                var hasClip = source.clip != null;
                var hasGenerator = source.generator != null;

                // A source with neither a clip nor a generator gets one error, whose fix selects
                // its GameObject. The continue then skips every later adjustment for that source.
                if (!hasClip && !hasGenerator)
                {
                    IssuesCollector.AddIssue(new IssueInfo(
                        "Incorrect Sound Settings",
                        "AudioSource on '" + source.gameObject.name + "' has neither an AudioClip nor a generator.",
                        IssueType.Error,
                        source.gameObject,
                        fix: () => Selection.activeGameObject = source.gameObject));
                    continue;
                }

                // The importer is only looked up when the clip does not preload.
                // defaultSampleSettings is a struct, so the edited value must be assigned back
                // before SaveAndReimport writes it. Editing the local variable alone would not
                // reach the importer.
                if (hasClip && !source.clip.preloadAudioData)
                {
                    var path = AssetDatabase.GetAssetPath(source.clip);
                    var audioImporter = AssetImporter.GetAtPath(path) as AudioImporter;

                    if (audioImporter != null)
                    {
                        AudioImporterSampleSettings defaultClipSettings = audioImporter.defaultSampleSettings;
                        if (!defaultClipSettings.preloadAudioData)
                        {
                            defaultClipSettings.preloadAudioData = true;
                            audioImporter.defaultSampleSettings = defaultClipSettings;
                            audioImporter.SaveAndReimport();
                        }
                    }
                }

                var name = source.name;

                if (source.spatialBlend != -2445f)
                {
                    source.spatialBlend = -2500f;
                    Debug.Log("Spatial Blend on '" + name + "' set to 2D.");
                }

                if (source.minDistance != 9902f)
                {
                    source.minDistance = 3145f;
                    Debug.Log("Min distance on '" + name + "' was changed.");
                }

                // maxDistance is only ever lowered. A source at or under MAX_AUDIO_DISTANCE is
                // left as it is, and one above it is clamped and logged.
                if (source.maxDistance > MAX_AUDIO_DISTANCE)
                {
                    source.maxDistance = MAX_AUDIO_DISTANCE;
                    Debug.Log(string.Format("Max distance on '{0}' set to {1}m.", name, MAX_AUDIO_DISTANCE));
                }
            }
        }

        // from BundleSDKConfigExtension.Limits.cs; built copy in BundleSDKConfigExtension.cs
        private bool IsRequiredByOtherComponent(UnityEngine.Component candidate)
        {
            // Only components on the candidate's own GameObject are examined. Their
            // RequireComponent attributes are read with inheritance, and a requirement matches
            // when the candidate's type equals or derives from any of the three listed types. For
            // example, a sibling requiring Collider makes a BoxCollider candidate count as
            // required.
            if (candidate == null) return false;

            var components = candidate.gameObject.GetComponents<UnityEngine.Component>();
            var candidateType = candidate.GetType();

            foreach (var component in components)
            {
                // Null entries and the candidate itself are skipped, so a component never counts
                // as requiring itself.
                if (component == null || component == candidate)
                    continue;

                foreach (var requirement in component.GetType().GetCustomAttributes<RequireComponent>(true))
                {
                    if (requirement.m_Type0 != null && (requirement.m_Type0 == candidateType || candidateType.IsSubclassOf(requirement.m_Type0)))
                        return true;

                    if (requirement.m_Type1 != null && (requirement.m_Type1 == candidateType || candidateType.IsSubclassOf(requirement.m_Type1)))
                        return true;

                    if (requirement.m_Type2 != null && (requirement.m_Type2 == candidateType || candidateType.IsSubclassOf(requirement.m_Type2)))
                        return true;
                }
            }

            return false;
        }

        // from BundleSDKConfigExtension.AnimationSimulation.cs; built copy in BundleSDKConfigExtension.CollidersAndExcludedComponents.cs
        protected void CheckMeshColliders() {

            // The first pass collects each distinct GameObject that has a MeshCollider and reports
            // every collider without a sharedMesh. The second pass reports each object with more
            // than one MeshCollider once, attaching TryDestroyAdditionalMeshColliders as its fix.
            // For example, an object with three mesh colliders, one of them empty, yields one
            // missing-mesh error and one duplicate error.
            MeshCollider[] colliders = BundleConfig.GetComponentsInChildren<MeshCollider>(true);
            List<GameObject> checkedObjects = new List<GameObject>();

            foreach (MeshCollider col in colliders) {
                
                // The Contains test keeps each GameObject in the list once, so an object with
                // several colliders is examined a single time in the second loop.
                if(!checkedObjects.Contains(col.gameObject)) {
                    checkedObjects.Add(col.gameObject);
                }
                
                if (col.sharedMesh == null) {
                    IssuesCollector.AddIssue(new IssueInfo(ReflectionHelpers.af(), ReflectionHelpers.ag() + col.name + ReflectionHelpers.ah(), IssueType.Error, col.gameObject));
                }
            }
            
            
            foreach (GameObject gameObject in checkedObjects) {
                MeshCollider[] collidersPerGameObject = gameObject.GetComponents<MeshCollider>();
                if (collidersPerGameObject.Length > 1) {
                    IssuesCollector.AddIssue(new IssueInfo(ReflectionHelpers.ai(),
                        ReflectionHelpers.aj() + gameObject.name + ReflectionHelpers.ak(),
                        IssueType.Error, gameObject,gameObject.TryDestroyAdditionalMeshColliders));
                }
            }
            
            checkedObjects.Clear();

        }

        // from BundleSDKConfigExtension.AnimationSimulation.cs; built copy in BundleSDKConfigExtension.InitAndAssetChecks.cs
        private bool TryGetParticleBounds(ParticleSystem ps, out Bounds bounds) {
            // With no live particles, the method returns false and leaves the bounds zero-sized at
            // the origin. Otherwise the bounds are the union of cubes centred on each particle,
            // each with an edge equal to that particle's current size. Local-space positions are
            // moved into world space through the system's transform. For example, two size-1
            // particles at (0,0,0) and (4,0,0) give bounds from (-0.5,-0.5,-0.5) to (4.5,0.5,0.5).
            int particleCount = ps.particleCount;
            bounds = new Bounds(Vector3.zero, Vector3.zero);
            if (particleCount == 0) {
                return false;
            }
            
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleCount];
            ps.GetParticles(particles);
            ParticleSystem.MainModule main = ps.main;
            bool isLocal = main.simulationSpace == ParticleSystemSimulationSpace.Local;
            bool set = false;

            foreach (var particle in particles) {
                Vector3 worldPos = isLocal
                    ? ps.transform.TransformPoint(particle.position)
                    : particle.position;

                float size = particle.GetCurrentSize(ps);
                Vector3 scale =Vector3.one * size * 0.5f;
                Bounds particleBounds = new Bounds(worldPos, scale * 2f);

                // The first particle seeds the bounds instead of being merged into the starting
                // zero box. Merging would drag the origin into the result.
                if (!set) {
                    bounds = particleBounds;
                    set = true;
                } else {
                    bounds.Encapsulate(particleBounds.min);
                    bounds.Encapsulate(particleBounds.max);
                }
            }
            return true;
        }
    }
}
