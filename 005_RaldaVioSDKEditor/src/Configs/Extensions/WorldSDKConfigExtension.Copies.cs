// Surplus same-signature copies of WorldSDKConfigExtension members, moved here from their pieces unchanged.
// This file stays out of the build (Compile Remove); above each copy: its piece and the piece of the built copy.
namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class WorldSDKConfigExtension
    {
        // from WorldSDKConfigExtension.WorldAndSpawnChecks.cs; built copy in WorldSDKConfigExtension.SceneChecks.cs
		private void RefreshTipJarUsage()
		{
			// The refreshed usage arrives through the OnTipJarUsageRefreshed handler passed to
			// GetTipJarUsage, not as a return value.
			GetTipJarUsage(OnTipJarUsageRefreshed);
		}

        // from WorldSDKConfigExtension.WorldAndSpawnChecks.cs; built copy in WorldSDKConfigExtension.ScriptingAndBundleSize.cs
		private bool IsVisualScriptingType(Type type)
		{
			// A null type is treated as not being a visual-scripting type.
			if (type == null)
			{
				return false;
			}

			var tn = type.FullName;
			// This compares the full name, namespace included, exactly against
			// VisualScriptingTypeNames. "Unity.VisualScripting.ScriptMachine" matches, but a
			// subclass's own name does not and falls through to the base-type step.
			foreach (var name in VisualScriptingTypeNames)
			{
				if (tn == name)
				{
					return true;
				}
			}

			// The walk climbs one level by passing BaseType to IsVisualScriptingComponent. A
			// missing base, or System.Object, ends it with false.
			return type.BaseType != null && type.BaseType != typeof(object) && IsVisualScriptingComponent(type.BaseType);
		}

        // from WorldSDKConfigExtension.WorldAndSpawnChecks.cs; built copy in WorldSDKConfigExtension.RespawnAndScriptNamespaces.cs
		public static void RequestTipJarUsage(Action<ResponseObject> tipJarResponse)
		{
			// The request is asynchronous. The method returns at once, and the lambda runs when
			// the response arrives; DataController.Token is passed along with the request.
			NetworkManager.CreateGetRequest(UrlHelper.BaseImportAddress + UrlHelper.TipJarUsage, (response) =>
			{
				// Only Success and Error are handled. Any other status leaves TipJarUsageInfo and
				// TIpJarServerError unchanged and does not invoke the callback.
				var status = (ResponseStatus)response;
				switch (status)
				{
					case ResponseStatus.Success:
						// The stored info is replaced by a newly constructed TipJarUsage before
						// tipJarResponse is invoked. The callback is null-checked.
						SDKBundleConfig.TipJarUsageInfo = new TipJarUsage();
						tipJarResponse?.Invoke(response);
						break;
					case ResponseStatus.Error:
						// On error, the info is cleared and only the error title is kept.
						// tipJarResponse is not invoked on this path.
						SDKBundleConfig.TipJarUsageInfo = null;
						SDKBundleConfig.TIpJarServerError = response.Error.Title;
						break;
				}
			}, DataController.Token);
		}

        // from WorldSDKConfigExtension.WorldAndSpawnChecks.cs; built copy in WorldSDKConfigExtension.SceneChecks.cs
		public (bool isValid, string message) ValidateScriptingAssembly()
		{
			// A stored check result counts only for the assembly that was checked. If
			// ScriptingAssembly has changed since, the answer is "check required" whatever
			// AssemblyAvailabilityCorrect holds.
			if (SDKBundleConfig.CheckedScriptingAssembly != SDKBundleConfig.ScriptingAssembly)
			{
				return (false, Strings.ScriptingAssemblyCheckRequired);
			}

			if (SDKBundleConfig.AssemblyAvailabilityCorrect)
			{
				return (true, Strings.ScriptingAssemblyValid);
			}

			return (false, Strings.ScriptingAssemblyInvalid);
		}

        // from WorldSDKConfigExtension.SceneChecks.cs; built copy in WorldSDKConfigExtension.cs
        private void RequestTipJarUsage()
        {
            // The result comes back through OnTipJarUsageReceived.
            GetTipJarUsage(OnTipJarUsageReceived);
        }

        // from WorldSDKConfigExtension.Preview360AndWorldUsage.cs; built copy in WorldSDKConfigExtension.SceneChecks.cs
        private void UpdateTipJarUsage()
        {
            var (tipJarUsed, error) = ValidateTipJarComponentsUsage();

            // TipJarUsed is true only when the components report use and no error came back. For
            // example, (true, issue) stores false and adds the issue.
            SDKBundleConfig.TipJarUsed = tipJarUsed && error == null;

            if (error != null)
            {
                IssuesCollector.AddIssue(error);
            }
        }

        // from WorldSDKConfigExtension.Preview360AndWorldUsage.cs; built copy in WorldSDKConfigExtension.WorldAndSpawnChecks.cs
        private void ValidateRespawnSettings()
        {
            // The check is skipped entirely for FallDownOnPosition. For every other behaviour, the
            // spawn point and each active object with a Collider or Renderer are compared against
            // RespawnHeightY.
            if (BundleConfig.RespawningBehavior != RespawningBehaviorType.FallDownOnPosition)
            {
                // The comparison uses <=, so a spawn point exactly at the respawn height is an
                // error. For example, spawn y 0 with RespawnHeightY 0 fails.
                if (BundleConfig.SpawnPointPos.y <= BundleConfig.RespawnHeightY)
                {
                    IssuesCollector.AddIssue(new IssueInfo(Application, Application.SDKWorldSpawnBelowRespawnHeight, IssueType.Error, SDKBundleConfig.gameObject));
                }

                // The GameObjects come back unsorted, so warnings are added in no fixed order.
                GameObject[] objectsInScene = Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None);

                for (int i = 0; i < objectsInScene.Length; i++)
                {
                    GameObject obj = objectsInScene[i];

                    if (obj.activeInHierarchy)
                    {
                        Collider[] colliders = obj.GetComponents<Collider>();
                        Renderer[] renderers = obj.GetComponents<Renderer>();

                        if (renderers.Length > 0 || colliders.Length > 0)
                        {
                            // GetLowestHeight receives the object with its colliders and
                            // renderers. A lowest point at or below the respawn height adds a
                            // warning on that object, formatted with the object's name, the lowest
                            // point and the respawn height.
                            float lowestPoint = GetLowestHeight(obj, colliders, renderers);

                            if (lowestPoint <= BundleConfig.RespawnHeightY)
                            {
                                IssuesCollector.AddIssue(new IssueInfo(Application, String.Format(Application.SDKWorldSpawnDropsBelowRespawnHeight, obj.name, lowestPoint, BundleConfig.RespawnHeightY), IssueType.Warning, obj));
                            }
                        }
                    }
                }
            }
        }
    }
}
