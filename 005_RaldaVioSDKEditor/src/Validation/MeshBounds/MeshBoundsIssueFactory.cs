/*
 * Builds the error issues reported when an object's mesh bounds exceed a maximum size. Renderer
 * bounds-mismatch candidates are found first, and their corrected renderers go to the part finder,
 * which returns a diagnosis with optional core bounds and offending parts. The candidates are then
 * filtered against that core and the maximum size. Issues are added in a fixed order: one grouped
 * mismatch issue with a fix action, a missing-core issue, one issue per part, a summary of further
 * parts, and a fallback when nothing else was added.
 */
using System.Collections.Generic;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    internal class MeshBoundsIssueFactory
    {
        /// <summary>
        /// Every issue from this factory shares this name and differs only in message and target
        /// object.
        /// </summary>
        private const string ISSUE_NAME = "Mesh bounds size exceeded";
        private readonly BoundsMismatchFinder _mismatchFinder = new BoundsMismatchFinder();
        private readonly BoundsMismatchFixer _mismatchFixer = new BoundsMismatchFixer();
        private readonly MeshBoundsPartFinder _partFinder = new MeshBoundsPartFinder();
        private readonly MeshBoundsIssueDescriber _describer = new MeshBoundsIssueDescriber();

        /// <summary>
        /// Converts a mesh-bounds diagnosis into user-facing issues.
        ///
        /// The mismatch fix button must be attached to the first mismatch issue.
        /// </summary>
        public List<IssueInfo> CreateIssues(
            GameObject root,
            string objectName,
            Vector3 size,
            Vector3 maxSize
        )
        {
            List<IssueInfo> issues = new List<IssueInfo>();

            BoundsMismatchSearchResult mismatchSearchResult =
                _mismatchFinder.FindCandidates(MeshBoundsHelper.GetMeshRenderers(root));

            // The part finder receives the corrected renderers from the mismatch search, not the
            // raw renderers, so the search must run first.
            MeshBoundsDiagnosis diagnosis = _partFinder.Find(
                root.transform,
                mismatchSearchResult.CorrectedRenderers,
                maxSize
            );

            // Selection uses diagnosis.CoreBounds, so it can only run after the part finder.
            List<BoundsMismatch> mismatches = _mismatchFinder.SelectEffective(
                mismatchSearchResult.Candidates,
                diagnosis.CoreBounds,
                maxSize
            );

            // All selected mismatches share one issue rather than producing one issue each.
            if (mismatches.Count > 0)
            {
                string message = _describer.DescribeMismatches(
                    objectName,
                    root.transform,
                    size,
                    maxSize,
                    mismatches
                );

                // The fix action captures the whole list, so one click fixes every mismatch, while
                // the issue itself points at the first mismatch's renderer.
                issues.Add(
                    new IssueInfo(
                        ISSUE_NAME,
                        message,
                        IssueType.Error,
                        mismatches[0].Renderer.gameObject,
                        () => _mismatchFixer.Fix(mismatches)
                    )
                );
            }

            // Reported at root only when renderers exist but no core was found; with no corrected
            // renderers this issue is skipped.
            if (diagnosis.CoreBounds == null &&
                mismatchSearchResult.CorrectedRenderers.Count > 0)
            {
                issues.Add(
                    new IssueInfo(
                        ISSUE_NAME,
                        _describer.DescribeWithoutCore(objectName, size, maxSize),
                        IssueType.Error,
                        root
                    )
                );
            }

            // Each part becomes its own issue targeting the part's node.
            foreach (MeshBoundsPart part in diagnosis.Parts)
            {
                issues.Add(
                    new IssueInfo(
                        ISSUE_NAME,
                        _describer.DescribePart(
                            objectName,
                            root.transform,
                            size,
                            maxSize,
                            part
                        ),
                        IssueType.Error,
                        part.Node.gameObject
                    )
                );
            }

            // Parts not listed individually are summarised in a single issue on root.
            if (diagnosis.HasMoreParts)
            {
                issues.Add(
                    new IssueInfo(
                        ISSUE_NAME,
                        _describer.DescribeOtherParts(objectName, size, maxSize),
                        IssueType.Error,
                        root
                    )
                );
            }

            // Guarantees a non-empty result: with no mismatches, a found core and no parts, a
            // single generic issue on root is still returned.
            if (issues.Count == 0)
            {
                issues.Add(
                    new IssueInfo(
                        ISSUE_NAME,
                        _describer.DescribeWithoutParts(objectName, size, maxSize),
                        IssueType.Error,
                        root
                    )
                );
            }

            return issues;
        }
    }
}
