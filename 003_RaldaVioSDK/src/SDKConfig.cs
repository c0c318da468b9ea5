/*
 * Holds shared enums: world testing states, keys for saved SDK settings, and fallback shader
 * choices whose Description attributes carry display labels.
 */
using System;

namespace RaldaVio.SDK
{
    public enum WorldTestingStateType
    {
        Menu,
        Main,
        JoinTest,
        Subtest
    }

    /// <summary>
    /// Unity serializes enum fields by integer value, so reordering members remaps saved values.
    /// </summary>
    [Serializable]
    public enum SDKRegKeysType
    {
        SHOW_AT_STARTUP_LOGIN_VIEW,
        SHOW_IMPORT_VIEW,
        REMEMBER_ME,
        TOKEN,
        BUNDLE_TYPE_KEY,
        BUNDLE_DTO_KEY,
        ASSET_BUNDLE_HASH,
        PACKAGE_VERSION,
        USER_INFO,
        SHOW_AT_STARTUP_WELCOME_VIEW,
        TEST_SERVERS_USED,
        TEMPORARY_TOKEN
    }

    [Serializable]
    public enum FallbackShaderType
    {
        [System.ComponentModel.Description("Lit (Realistic)")]
        Lit,
        [System.ComponentModel.Description("Unlit (Toon)")]
        Unlit,
    }
    
}
