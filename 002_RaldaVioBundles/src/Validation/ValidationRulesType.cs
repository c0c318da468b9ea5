/*
 * Validation rules per category; a ValidationRecordDTO's ValidationId is the rule's value.
 */
namespace RaldaVio.Bundles.Validation
{
    /// <summary>
    /// No member sets a value, so each rule's value is its position counted from zero: TrisCount is
    /// 0 and UsedPoints is 28. Inserting, removing or reordering a member shifts the value of every
    /// member after it. That changes what an already stored ValidationId refers to.
    /// </summary>
    public enum AvatarValidationRulesType
    {
        TrisCount,
        MeshCount,
        SkinnedMeshCount,
        TrailRendererCount,
        LineRendererCount,
        TextureMemory,
        MaterialSlotsCount,
        ColliderCount,
        RigidbodiesCount,
        JointsCount,
        AnimatorCount,
        LightCount,
        AudioSourceCount,
        ParticleSystemCount,
        TrailRendererInParticleSystems,
        CollisionModulesInParticleSystems,
        ParticleSystemMaxParticlesCount,
        ParticleSystemMaxPolyCount,
        BoneCount,
        ClothCount,
        ClothVertices,
        LookAtIKCount,
        LookAtBodyCount,
        LookAtHeadCount,
        LookAtEyesCount,
        PhysBoneCount,
        PhysBoneColliderCount,
        ViewType,
        UsedPoints
    }

    /// <summary>
    /// Values again count from zero, so Polygons is 0 and OnlyCompatibilityComponents is 19. The
    /// same number means a different rule in each enum, so a ValidationId can only be read once the
    /// category is known.
    /// </summary>
    public enum WearableValidationRulesType
    {
        Polygons,
        MaterialsCount,
        Bones,
        TexturesVRamMemory,
        Shaders,
        Colliders,
        Animators,
        AudioSources,
        ParticleSystems,
        TrailsInParticleSystems,
        CollisionsInParticleSystems,
        ParticlesMemoryBunds,
        Cloths,
        ClothVerts,
        DynamicBoneRoots,
        DynamicBoneColliders,
        MagicaClothColliders,
        MagicaClothRoots,
        CompatibilityComponents,
        OnlyCompatibilityComponents
    }

    /// <summary>
    /// Triangles is 0 and LightSources is 6.
    /// </summary>
    public enum BuildingItemValidationRulesType
    {
        Triangles,
        OneMeshMultiMaterials,
        TextureMemory,
        HasSnippetProperties,
        AmountColliders,
        AmountAnimations,
        LightSources
    }

    /// <summary>
    /// This enum has no members, so no world rule has a name and only the default value 0 exists.
    /// </summary>
    public enum WorldValidationRulesType
    {
    }
}
