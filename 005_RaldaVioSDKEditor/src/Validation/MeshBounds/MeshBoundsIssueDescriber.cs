/*
 * Builds the English messages shown for mesh-bounds findings. Every public Describe method starts
 * from DescribeSizes, the sentence "Name is a×b×c, not x×y×z." DescribeMismatches and DescribePart
 * then add transform paths taken relative to a caller-supplied root, tagged with turned-off state
 * and mesh counts, and follow them with text chosen by cause. The class keeps no state besides
 * constants, so its methods can be called in any order. Numbers are written in the invariant
 * culture, so the messages read the same under any locale.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    /// <summary>
    /// Turns mesh-bounds findings into the user-facing messages shown for them.
    /// </summary>
    internal class MeshBoundsIssueDescriber
    {
        /// <summary>
        /// Shows up to two decimals and drops trailing zeros, so 2.0 prints as "2" and 1.234 as
        /// "1.23".
        /// </summary>
        private const string NUMBER_FORMAT = "0.##";
        /// <summary>
        /// Caps how many renderers DescribeMismatches lists by name; the rest are only counted.
        /// </summary>
        private const int MAX_LISTED_MISMATCHES = 5;
        /// <summary>
        /// Appended by DescribePart when the part, or any of its direct child parts, is disabled or
        /// inactive.
        /// </summary>
        private const string TURNED_OFF_NOTE = " Turned-off objects count too, because they can be turned on in-world.";

        public string DescribeOtherParts(string objectName, Vector3 size, Vector3 maxSize)
        {
            return DescribeSizes(objectName, size, maxSize) +
                   " It's cut off across multiple parts. The part that extends furthest is below. The bounds on any single mesh are only this size beyond its resting point.";
        }

        public string DescribeWithoutCore(string objectName, Vector3 size, Vector3 maxSize)
        {
            return DescribeSizes(objectName, size, maxSize) + " Neither mesh is dominant enough to anchor its total. " + objectName.ToLowerInvariant() + " is a child whose obj is missing.";
        }

        public string DescribeWithoutParts(string objectName, Vector3 size, Vector3 maxSize)
        {
            return DescribeSizes(objectName, size, maxSize) + " It's cut off. No single part uses more than a few percent of it. " + objectName.ToLowerInvariant() + " is a child whose obj is missing.";
        }

        /// <summary>
        /// With an empty list this still produces the plural sentence, lists no renderers and gives
        /// the generic fix text.
        /// </summary>
        public string DescribeMismatches(string objectName, Transform root, Vector3 size, Vector3 maxSize, IReadOnlyList<BoundsMismatch> mismatches)
        {
            var sb = new StringBuilder(DescribeSizes(objectName, size, maxSize));
            sb.Append(mismatches.Count == 1 ? " This renderer's bounds don't match its mesh." : " These renderers' bounds don't match their meshes.");

            foreach (var mismatch in mismatches.Take(MAX_LISTED_MISMATCHES))
            {
                // Each entry is the renderer's path below root, tagged "(turned off)" when the
                // renderer is disabled or its object is inactive in the hierarchy.
                sb.Append(" " + GetName(mismatch.Renderer.transform, root, IsTurnedOff(mismatch.Renderer)) + ": " + DescribeMismatch(mismatch));
            }

            if (mismatches.Count > MAX_LISTED_MISMATCHES)
            {
                // For example, 8 mismatches list five renderers and then add "(and 3 more)".
                sb.Append($" (and {mismatches.Count - MAX_LISTED_MISMATCHES} more)");
            }

            // "Fix " is completed by DescribeFix's fragment, which starts in lower case so the two
            // read as one sentence.
            sb.Append(" Fix " + DescribeFix(mismatches));
            return sb.ToString();
        }

        private string DescribeMismatch(BoundsMismatch mismatch)
        {
            var countedBounds = mismatch.CountedBounds;

            // A renderer with no mesh has no fitted bounds to compare against, so only the size it
            // lists is reported.
            if (mismatch.Cause == BoundsMismatchCause.NoMesh)
            {
                return "Lists " + FormatSize(countedBounds.size) + " with no mesh behind it.";
            }

            return "Lists " + FormatSize(countedBounds.size) + ", expected " + FormatSize(mismatch.FittedWorldBounds.size) + ".";
        }

        /// <summary>
        /// The wording depends on which causes are present. Stale bounds alone, or neither cause,
        /// fall through to the generic last sentence.
        /// </summary>
        private string DescribeFix(IReadOnlyList<BoundsMismatch> mismatches)
        {
            var anyMissing = mismatches.Any(m => m.Cause == BoundsMismatchCause.NoMesh);
            var anyStale = mismatches.Any(m => m.Cause == BoundsMismatchCause.StoredBoundsLargerThanMesh);

            if (anyMissing && anyStale)
            {
                return "the listed renderers' bounds in the MeshRenderer component, which sets each one's culling; and any stale MeshCollider bounds by recalculating them.";
            }

            if (anyMissing)
            {
                return "the listed renderers' bounds in the MeshRenderer component, which sets each one's culling: they list a size even though there's no mesh behind them.";
            }

            return "these renderers' bounds in the MeshRenderer component, which sets each one's culling.";
        }

        /// <summary>
        /// A null meshCount leaves out the count tag; a result could read "Body/Arm (turned off, 3
        /// meshes)".
        /// </summary>
        private string GetName(Transform transform, Transform root, bool isTurnedOff, int? meshCount = null)
        {
            var annotations = new List<string>();
            if (isTurnedOff)
            {
                annotations.Add("turned off");
            }

            if (meshCount != null)
            {
                annotations.Add(meshCount == 1 ? "one mesh" : $"{meshCount} meshes");
            }

            var path = GetPath(transform, root);
            return annotations.Count == 0
                ? path
                : path + " (" + string.Join(", ", annotations) + ")";
        }

        /// <summary>
        /// The transform's path relative to the given root, not the scene root.
        /// </summary>
        private string GetPath(Transform transform, Transform root)
        {
            // The root itself is shown by its own name, because the loop below would stop at once
            // and return an empty path.
            if (transform == root)
            {
                return transform.name;
            }

            var names = new List<string>();
            // The walk stops at root, which is left out of the path, or at the scene top if
            // transform isn't below root. Insert(0) puts ancestors first, so child B of A under
            // root gives "A/B".
            for (var node = transform; node != null && node != root; node = node.parent)
            {
                names.Insert(0, node.name);
            }

            return string.Join("/", names);
        }

        private string DescribeSizes(string objectName, Vector3 size, Vector3 maxSize)
        {
            return objectName + " is " + FormatSize(size) + ", not " + FormatSize(maxSize) + ".";
        }

        /// <summary>
        /// Used for the child parts listed inside a parent part's message. The two distance causes
        /// report a distance; any other cause reports the child's bounds size.
        /// </summary>
        private string DescribeChildCause(MeshBoundsPart child, string lowerObjectName)
        {
            return child.Cause switch
            {
                MeshBoundsCause.FarFromRest => $"sits {FormatNumber(child.Distance)} from the {lowerObjectName}",
                MeshBoundsCause.ReachesPastRest => $"reaches {FormatNumber(child.Distance)} beyond the {lowerObjectName}",
                _ => "covers " + FormatSize(child.Bounds.size),
            };
        }

        /// <summary>
        /// The message reads "&lt;part name&gt;: &lt;cause&gt; &lt;size sentence&gt;&lt;turned-off
        /// note&gt;".
        /// </summary>
        public string DescribePart(string objectName, Transform root, Vector3 size, Vector3 maxSize, MeshBoundsPart part)
        {
            // Only the part and the direct parts of its child diagnosis are checked, not deeper
            // levels.
            var inactiveNote = IsTurnedOff(part) || (part.ChildDiagnosis != null && part.ChildDiagnosis.Parts.Any(IsTurnedOff))
                ? TURNED_OFF_NOTE
                : string.Empty;

            return GetPartName(part, root) + ": " + DescribeCause(part, objectName.ToLowerInvariant()) + " " + DescribeSizes(objectName, size, maxSize) + inactiveNote;
        }

        private string GetPartName(MeshBoundsPart part, Transform root)
        {
            // A single-renderer part gets no mesh count, since its name already stands for one
            // mesh.
            int? meshCount = part.IsSingleRenderer ? null : part.Renderers.Count;
            return GetName(part.Node, root, IsTurnedOff(part), meshCount);
        }

        private string DescribeChildren(MeshBoundsPart part, string lowerObjectName)
        {
            // Child names are paths below the parent part's node, not below the overall root.
            var names = part.ChildDiagnosis.Parts.Select(child => GetPartName(child, part.Node) + " " + DescribeChildCause(child, lowerObjectName));

            return string.Join(", ", names) + (part.ChildDiagnosis.HasMoreParts ? ", among others" : string.Empty);
        }

        private string FormatSize(Vector3 size)
        {
            return FormatNumber(size.x) + "×" + FormatNumber(size.y) + "×" + FormatNumber(size.z);
        }

        private bool IsTurnedOff(Renderer renderer)
        {
            // Counts as turned off if the component is disabled or the object or any ancestor is
            // inactive.
            return !renderer.enabled || !renderer.gameObject.activeInHierarchy;
        }

        private bool IsTurnedOff(CountedRenderer counted)
        {
            return IsTurnedOff(counted.Renderer);
        }

        private bool IsTurnedOff(MeshBoundsPart part)
        {
            // All() is true for an empty renderer list, so a part with no renderers counts as
            // turned off.
            return !part.Node.gameObject.activeInHierarchy || part.Renderers.All(IsTurnedOff);
        }

        private string DescribeCause(MeshBoundsPart part, string lowerObjectName)
        {
            // Anything other than PartLargerThanLimit or FarFromRest falls through to the final
            // "reach beyond" sentence.
            if (part.Cause == MeshBoundsCause.PartLargerThanLimit)
            {
                if (part.IsSingleRenderer)
                {
                    var meshNote = part.Renderers[0].Renderer is SkinnedMeshRenderer ? " Skinned meshes are bounded by their resting pose, not once animated." : string.Empty;
                    return $"This one mesh's bounds are a {FormatSize(part.Bounds.size)} extent.{meshNote}";
                }

                // A null ChildDiagnosis makes the comparison null, which counts as false here, so
                // no children are described.
                if (part.ChildDiagnosis?.Parts.Count > 0)
                {
                    return $"Its renderers cover a {FormatSize(part.Bounds.size)} extent. Its renderers live on descendant transforms that travel beyond it, including {DescribeChildren(part, lowerObjectName)}.";
                }

                return $"Its renderers cover a {FormatSize(part.Bounds.size)} extent.";
            }

            if (part.Cause == MeshBoundsCause.FarFromRest)
            {
                // A zero-size single mesh has no extent to report, so its center point is given
                // instead.
                if (part.IsSingleRenderer && part.Bounds.size == Vector3.zero)
                {
                    return $"This one mesh's bounds sit at {FormatPoint(part.Bounds.center)}, {FormatNumber(part.Distance)} from the {lowerObjectName}'s resting point.";
                }

                return $"Its bounds sit {FormatNumber(part.Distance)} from the {lowerObjectName}'s resting point.";
            }

            return $"Its bounds reach {FormatNumber(part.Distance)} beyond the {lowerObjectName}'s resting point.";
        }

        private string FormatPoint(Vector3 point)
        {
            return "(" + FormatNumber(point.x) + ", " + FormatNumber(point.y) + ", " + FormatNumber(point.z) + ")";
        }

        private string FormatNumber(float value)
        {
            // The invariant culture keeps a period as the decimal separator whatever the editor's
            // locale.
            return value.ToString(NUMBER_FORMAT, CultureInfo.InvariantCulture);
        }
    }
}
