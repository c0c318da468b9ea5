namespace RaldaVio.SDK.Editor.Controllers
{
    /// <summary>Keys of the attributes the validation writes on a bundle config.</summary>
    public static class ConfigConstants
    {
        public const string PerformanceRank = "Performance Rank";
    }

    /// <summary>Kinds of attribute values.</summary>
    public enum AttributesType
    {
        String
    }
}
