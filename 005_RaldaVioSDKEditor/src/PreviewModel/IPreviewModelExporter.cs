/*
 * Try-pattern exporter that writes a GameObject to a named file in a folder and returns its path.
 */
using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal interface IPreviewModelExporter
    {
        bool TryExport(GameObject source, string outputFolder, string fileName, out string exportedFilePath);
    }
}
