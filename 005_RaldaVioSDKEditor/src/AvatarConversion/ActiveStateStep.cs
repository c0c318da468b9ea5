using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Restores the initial active state of every imported object.
    /// It runs after the eyes and mouth creation because those steps
    /// assume that all the objects are active.
    /// </summary>
    internal class ActiveStateStep : IImportStep
    {
        public string ProgressText
        {
            get { return "Applying the initial state"; }
        }

        public void Execute(ImportContext context)
        {
            foreach (TransformData transform in context.Package.Rig.Transforms)
            {
                if (!transform.IsActive)
                {
                    context.Transforms[transform.Path].gameObject.SetActive(false);
                }
            }
        }
    }
}
