/*
 * Keeps a persisted flag that chooses test or live servers, read and written through DataHelper,
 * and inverts it on each switch call.
 */
using RaldaVio.SDK.Helpers;

namespace RaldaVio.SDK.Managers
{
    public class SwitchServersManager
    {
        public static bool TestServersUsed
        {
            get => DataHelper.LoadAs<bool>(SDKRegKeysType.TEST_SERVERS_USED, false);
            set => DataHelper.SaveAs(SDKRegKeysType.TEST_SERVERS_USED, value, false);
        }

        public static void SwitchServers() => TestServersUsed = !TestServersUsed;
    }
}
