namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>The validation rules of the user tab category that the converter reads.</summary>
    internal enum UploadCommunication
    {
        box_texture_memory_size,
    }
}
