/*
 * Keeps one world's upload state on a Unity component and turns it into upload metadata and server
 * checks. GetBundleDTO combines the category, attributes, subcategory and tags from Config with
 * the scripting choice, the tip-jar flag and WorldIdForUpload. CheckAssemblyAvailability puts that
 * DTO's Id into its request URL. GetAssemblyStatusCallback later records the server's answer in
 * AssemblyAvailabilityCorrect and CheckedScriptingAssembly. SelectedIndexForSize drives
 * SelectedWorldType, CalculateWorldSizeMB and IsLimitExceeded. OnWorldUploaded and
 * CleanWorldSelection switch DoReplaceExistingWorld, which changes how IsLimitExceeded compares
 * usage against the limit.
 */
using System;
using System.Collections.Generic;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Blockchain;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Managers;
using RaldaVio.SDK.Validation;
using UnityEditorInternal;
using UnityEngine;

namespace RaldaVio.SDK.Configs
{
    /// <summary>
    /// Unity adds a WorldConfig to the same GameObject whenever this component is added, so the
    /// Config values read in GetBundleDTO have a source.
    /// </summary>
    [RequireComponent(typeof(WorldConfig))]
    public class WorldSDKConfig : SDKConfigWrapper<WorldConfig>
    {
        [HideInInspector]
        public string Preview360PicturePath = "";

        [HideInInspector]
        public bool IsOpen360Preview = false;

        [HideInInspector]
        public bool IsEditSpawnPos = false;

        [HideInInspector] 
        public bool ShowRespawnHeight = false;

        /// <summary>
        /// Stays null until GetValidationData first creates the list, so callers should go through
        /// that method.
        /// </summary>
        [HideInInspector]
        public List<ValidationDataItem> ValidationData = null;

        [HideInInspector]
        public List<WorldTypeObject> OwnedTokens = new List<WorldTypeObject>();

        [HideInInspector]
        public List<BaseWorldType> OwnedWorldSizes = new List<BaseWorldType>();

        [HideInInspector]
        public List<WorldDTO> UploadedWorlds = new List<WorldDTO>();

        [HideInInspector]
        public bool InfoIsOpen = false;

        [HideInInspector]
        public WorldLimitations WorldLimitations = new WorldLimitations();

        [HideInInspector]
        public Cubemap Preview360Texture;

        [HideInInspector]
        public Vector3 Preview360Location;

        [HideInInspector]
        public BlockchainType blockchainType;

        [HideInInspector]
        public BaseWorldType WorldSizeType;
        [HideInInspector]
        public int WorldSizeMB;

        /// <summary>
        /// Sent as the DTO Id and as the crc query value, and reset to zero by CleanWorldSelection.
        /// </summary>
        [HideInInspector]
        public int WorldIdForUpload;

        /// <summary>
        /// Stops OnWorldUploaded from adding entries and lets IsLimitExceeded allow usage equal to
        /// the limit.
        /// </summary>
        [HideInInspector]
        public bool DoReplaceExistingWorld;

        [HideInInspector]
        public bool OpenScriptingSettings;

        [HideInInspector]
        public bool EnableScripting;

        [HideInInspector]
        public int AssemblyIndex;

        [HideInInspector]
        public string ScriptingAssembly;

        [HideInInspector]
        public bool AssemblyAvailabilityCorrect;

        [HideInInspector]
        public bool AssemblyVisualise;

        [HideInInspector]
        public AssemblyDefinitionAsset AsmdefReference;

        [HideInInspector]
        public int SelectedIndexForSize;

        [HideInInspector]
        public int SelectedIndexForWorldToReplace;

        [HideInInspector]
        public byte[] Preview360ImageData;

        /// <summary>
        /// Holds the assembly name from the last successful, parsable server reply, and is emptied
        /// on an error or an unreadable reply.
        /// </summary>
        [HideInInspector]
        public string CheckedScriptingAssembly;

        [HideInInspector]
        public bool TipJarUsed;

        [HideInInspector]
        public string TIpJarServerError;

        [HideInInspector]
        public TipJarUsage TipJarUsageInfo;

        #region Methods

        /// <summary>
        /// Registers a freshly uploaded world and selects it as the world to replace on the next upload
        /// </summary>
        public void OnWorldUploaded(int id, string name)
        {
            // While a replacement is already selected, the list and the selection stay unchanged.
            if (DoReplaceExistingWorld)
            {
                return;
            }

            UploadedWorlds.Add(new WorldDTO
            {
                Id = id,
                Name = name,
            });
            WorldIdForUpload = id;
            // Points at the entry just added; for example, two stored worlds become three, and the
            // index becomes 2.
            SelectedIndexForWorldToReplace = UploadedWorlds.Count - 1;
            DoReplaceExistingWorld = true;
        }

        /// <summary>
        /// Verifies whether selected Assembly is available
        /// </summary>
        public void CheckAssemblyAvailability()
        {
            if (!EnableScripting)
            {
                return;
            }

            // Set before the request is sent; the callback overwrites it only on Success or Error,
            // so any other status leaves it true.
            AssemblyAvailabilityCorrect = true;

            string link = UrlHelper.BaseImportAddress + UrlHelper.UploadBundle;

            // The crc value is GetBundleDTO().Id, which is WorldIdForUpload.
            link +=
                $"?scripting={ScriptingAssembly}" +
                $"&crc={GetBundleDTO().Id}";

            NetworkManager.CreateGetRequest(link, GetAssemblyStatusCallback, DataController.Token);
        }

        /// <summary>
        /// Use only in world export process to get BundleDTO
        /// </summary>
        public override AssetBundleDTO GetBundleDTO()
        {
            ScriptingData data = new ScriptingData
            {
                ScriptingEnabled = EnableScripting,
                AssemblyName = EnableScripting ? ScriptingAssembly : String.Empty,
                Version = ScriptingVersions.CurrentVersion,
            };

          
            WorldDTO dto = new WorldDTO
            {
                Id = WorldIdForUpload,
                Category = Config.Category,
                Attributes = Config.Attributes.Container,
                Subcategory = Config.Subcategory,
                Tags = Config.Tags,
                Scripting = data,
                TipJarUsed = TipJarUsed,
            };
            return dto;
        }

        /// <summary>
        /// Returns world type which is selected in dropdown
        /// </summary>
        public BaseWorldType SelectedWorldType
        {
            get
            {
                // Guards the index; for example, with two sizes and SelectedIndexForSize 2, the
                // result is NONE and no exception is thrown.
                if (OwnedWorldSizes == null || OwnedWorldSizes.Count == 0 || OwnedWorldSizes.Count <= SelectedIndexForSize)
                {
                    return BaseWorldType.NONE;
                }
                return OwnedWorldSizes[SelectedIndexForSize];
            }
        }

        private void GetAssemblyStatusCallback(ResponseObject response)
        {
            switch ((ResponseStatus)response)
            {
                case ResponseStatus.SUCCESS:
                    // Boolean.TryParse accepts only "true" or "false", ignoring case; any other
                    // body counts as a failure.
                    if (!Boolean.TryParse(response.Data, out bool available))
                    {
                        Debug.LogError("Server response for scripting was unexpected, assuming that assembly is not correct...");
                        AssemblyAvailabilityCorrect = false;
                        CheckedScriptingAssembly = string.Empty;
                        return;
                    }

                    AssemblyAvailabilityCorrect = available;
                    CheckedScriptingAssembly = ScriptingAssembly;
                    // References are reloaded only after a readable answer, whether it says
                    // available or not.
                    WorldScriptingHelper.LoadScriptingReferencesInfo();
                    break;

                case ResponseStatus.ERROR:
                    Debug.LogError("Unable to get scripting assembly info, because : " + response.Error);
                    AssemblyAvailabilityCorrect = false;
                    CheckedScriptingAssembly = string.Empty;
                    break;
            }
        }

        public void CalculateWorldSizeMB()
        {
            // Reads SelectedWorldType, so an index outside the owned sizes converts
            // BaseWorldType.NONE.
            WorldSizeMB = WorldSizeTypeHelper.ConvertToSize(blockchainType, SelectedWorldType);
        }

        public override List<ValidationDataItem> GetValidationData()
        {
            if (ValidationData == null)
            {
                ValidationData = new List<ValidationDataItem>();
            }

            return ValidationData;
        }

        public bool IsLimitExceeded()
        {
            (int used, int total) = WorldLimitations?.GetWorldUsage(blockchainType, SelectedIndexForSize) ?? (0,0);
            // A replacement takes no new slot; with used 3 and total 3, a new upload is refused
            // but replacing is still allowed.
            return DoReplaceExistingWorld ? used > total : used >= total;
        }

        public void CleanWorldSelection()
        {
            // Returns to new-upload mode, so the next OnWorldUploaded adds and selects the
            // uploaded world again.
            DoReplaceExistingWorld = false;
            SelectedIndexForWorldToReplace = 0;
            WorldIdForUpload = 0;
        }
        #endregion
    }

    [Serializable]
    public class TipJarUsage
    {
        public int Max;

        public List<UsedTipJarWorld> UsedWorlds;

        /// <summary>
        /// Starts with a zero Max and an empty list, so UsedWorlds is never null on a fresh
        /// instance.
        /// </summary>
        public TipJarUsage()
        {
            this.Max = 0;
            this.UsedWorlds = new List<UsedTipJarWorld>();
        }
    }

    [Serializable]
    public class UsedTipJarWorld
    {
        public int Id;

        public string Name;
    }
}
