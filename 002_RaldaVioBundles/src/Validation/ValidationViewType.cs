/*
 * How a validation record shows its result: as a used/max count or as a passed flag.
 */
namespace RaldaVio.Bundles.Validation
{
    public enum ValidationViewType
    {
        Number,
        Boolean
    }
}
