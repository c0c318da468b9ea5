/*
 * Hook that alters an export copy of a GameObject and collects objects it creates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal interface IExportCopyProcessor
    {
        void Process(GameObject exportCopy, ICollection<Object> createdObjects);
    }
}
