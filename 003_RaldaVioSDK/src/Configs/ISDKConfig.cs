/*
 * Contract for a content config: supplies its bundle DTO and its validation items.
 */
using System.Collections.Generic;
using RaldaVio.Bundles;
using RaldaVio.SDK.Validation;

namespace RaldaVio.SDK.Configs
{
    public interface ISDKConfig
    {
        AssetBundleDTO GetBundleDTO();
        List<ValidationDataItem> GetValidationData();
    }
}
