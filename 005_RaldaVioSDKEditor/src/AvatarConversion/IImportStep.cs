namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// One ordered step of an avatar import run.
    /// </summary>
    internal interface IImportStep
    {
        string ProgressText { get; }

        void Execute(ImportContext context);
    }
}
