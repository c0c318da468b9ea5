/*
 * Public serializable enums naming why a mesh's bounds were flagged: a bounds mismatch or a size
 * problem.
 */
using System;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    [Serializable]
    public enum BoundsMismatchCause
    {
        NoMesh = 0,
        StoredBoundsLargerThanMesh = 1,
    }

    [Serializable]
    public enum MeshBoundsCause
    {
        PartLargerThanLimit = 0,
        FarFromRest = 1,
        ReachesPastRest = 2,
    }
}
