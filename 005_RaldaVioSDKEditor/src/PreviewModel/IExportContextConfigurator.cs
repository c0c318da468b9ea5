/*
 * Hook that adjusts a UnityGLTF export context using the given GLTF settings.
 */
using UnityGLTF;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal interface IExportContextConfigurator
    {
        void Configure(GLTFSettings settings, ExportContext context);
    }
}
