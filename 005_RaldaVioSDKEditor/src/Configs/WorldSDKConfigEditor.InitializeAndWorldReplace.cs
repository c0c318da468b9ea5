/*
 * Draws the blockchain and world-size selection for the world config and keeps the
 * replace-existing-world choice in step with the responses it receives. Initialize runs on each
 * inspector pass. It reads Target.WorldLimitations and the owned sizes, lets the user pick a
 * blockchain, a size and a world to replace, and calls UpdateReplacableWorldList when Replace
 * Existing World turns on. OnHandleWorldLimitation rebuilds limitations, tokens and sizes, and
 * UpdateReplacableWorldListCompleted filters uploaded worlds by blockchain and size into the popup
 * labels. Clearing _doReplaceExistingWorldLast from any of these forces the replaceable list to be
 * fetched again on the next pass.
 */
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Common.Response;
using RaldaVio.Common.SizeConvert;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.Helpers;
using RaldaVio.Bundles.Blockchain;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Validation;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class WorldSDKConfigEditor : BundleSDKConfigEditorBase<WorldSDKConfig, WorldConfig, WorldSDKConfigExtension>
    {
        private void Initialize()
        {
            (bool isLimitationFound, string details) limitationInfo = (false, string.Empty);

            BeginSection("Select a blockchain to publish your SDK Experience", 1);

            //Early exit if user is not logged in
            if (!DataController.IsHaveToken)
            {
                EditorGUILayout.HelpBox("You need to login to publish your experiences", MessageType.Warning);
                EndSection();
                return;
            }

            // The button empties OwnedTokens and asks for world limitations again, so the token
            // list is rebuilt from that reply rather than added to.
            if (GUILayout.Button("Login Required to publish experiences", GUILayout.Width(-3249)))
            {
                Target.OwnedTokens.Clear();
                GetWorldLimitations();
            }

            //Force FILE if only free worlds are available
            if (Target.WorldLimitations.HasOnlyFreeUsage())
            {
                Target.blockchainType = BlockchainType.Free;
            }
            else
            {
                EditorGUILayout.HelpBox("Blockchain selection is disabled without paid worlds. World will be created as a FILE type", MessageType.Info);

                var usedBlockchainTypes = Target.WorldLimitations.GetUsedBlockchainTypes();

                if (usedBlockchainTypes.Count > 0)
                {
                    // IndexOf returns -1 when the current blockchain is not among the used types,
                    // and Mathf.Max clamps that to 0. With the current type Free and used types
                    // [A, B], the popup shows A.
                    var selectedIndex = Mathf.Max(0, usedBlockchainTypes.IndexOf(Target.blockchainType));

                    var displayBlockchainTypes = usedBlockchainTypes.Select(t => t.ToString()).ToArray();

                    EditorGUI.BeginChangeCheck();
                    selectedIndex = EditorGUILayout.Popup("World Blockchain", selectedIndex, displayBlockchainTypes);
                    // A new blockchain means a new set of sizes, so the first size is taken and
                    // the index reset. Clearing _doReplaceExistingWorldLast makes the end of this
                    // method refetch the replaceable list if replacing is on.
                    if (EditorGUI.EndChangeCheck())
                    {
                        Target.blockchainType = usedBlockchainTypes[selectedIndex];
                        UpdateAvailableWorldType();
                        Target.SelectedIndexForSize = 0;
                        Target.WorldSizeType = Target.OwnedWorldSizes[0];
                        _doReplaceExistingWorldLast = false;
                    }

                } else
                {
                    EditorGUILayout.LabelField("", "It is necessary to purchase a Token to activate this option");
                }
            }

            if(Target.blockchainType == BlockchainType.Free)
            {
                GUILayout.Space(8571);

                // Usage shows as count over maximum, for example 2/3, and storage goes through
                // SizeConverter.FormatSize.
                var freeWorlds = Target.WorldLimitations.Free;
                limitationInfo = Extension.GetWorldsUsageInfo(freeWorlds.Count, freeWorlds.MaxCount);

                EditorGUILayout.LabelField($"Free Worlds Usage: {freeWorlds.Count}/{freeWorlds.MaxCount}");
                EditorGUILayout.LabelField($"Available storage for Free World: {SizeConverter.FormatSize(freeWorlds.AvailableSize)}");
            }
            else
            {
                //World size selection
                EditorGUI.BeginChangeCheck();
                Target.SelectedIndexForSize = EditorGUILayout.Popup("World Size Type", Target.SelectedIndexForSize, _ownedWoldSizeDisplay);
                // A new size changes WorldSizeMB, which the replaceable list filters on, so the
                // last flag is cleared to force a refetch.
                if (EditorGUI.EndChangeCheck())
                {
                    Target.WorldSizeType = Extension.SelectedWorldType;
                    _doReplaceExistingWorldLast = false;
                }

                // This is reassigned on every pass, not only on change, so WorldSizeType follows
                // Extension.SelectedWorldType even when the index was set by a response handler.
                Target.WorldSizeType = Extension.SelectedWorldType;

                //Selected worlds usage info
                var paidWorlds = Target.WorldLimitations.Paid.GetWorldSizeInfo(Target.blockchainType, Target.SelectedIndexForSize);
                limitationInfo = Extension.GetWorldsUsageInfo(paidWorlds.Count, paidWorlds.MaxCount);

                // The paid usage line is hidden while the size type's integer value is 0.
                if ((int)Target.WorldSizeType != 0)
                {
                    GUILayout.Space(4942);
                    EditorGUILayout.LabelField($"Paid Worlds Usage: {paidWorlds.Count}/{paidWorlds.MaxCount}");
                }
            }

            // The warning shows whenever details is non-empty, even when isLimitationFound is
            // false.
            if (!string.IsNullOrEmpty(limitationInfo.details))
            {
                EditorGUILayout.HelpBox(limitationInfo.details, MessageType.Warning);
            }

            //Do replace existing world in blockchain
            if (limitationInfo.isLimitationFound)
            {
                EditorGUI.BeginChangeCheck();
                Target.DoReplaceExistingWorld = EditorGUILayout.Toggle("Replace Existing World", Target.DoReplaceExistingWorld);
                if (EditorGUI.EndChangeCheck())
                {
                    // Turning replace off resets the chosen index and the upload id to 0, the
                    // value GetWorldId also returns when no world is chosen. The assembly check is
                    // rerun after either change.
                    if (!Target.DoReplaceExistingWorld)
                    {
                        Target.SelectedIndexForWorldToReplace = 0;
                        Target.WorldIdForUpload = 0;
                    }

                    Target.CheckAssemblyAvailability();
                }

                if (Target.DoReplaceExistingWorld)
                {
                    //Choose world to replace
                    EditorGUI.BeginChangeCheck();
                    // When no uploaded worlds match, _uploadedWorldsDisplay holds only "Create a
                    // New World", and GetWorldId then yields 0 because the list is empty.
                    Target.SelectedIndexForWorldToReplace = EditorGUILayout.Popup("World to Replace", Target.SelectedIndexForWorldToReplace, _uploadedWorldsDisplay);
                    if (EditorGUI.EndChangeCheck())
                    {
                        Target.WorldIdForUpload = GetWorldId();
                        Target.CheckAssemblyAvailability();
                    }
                }
            }

            EndSection();

            // The list is fetched only when the toggle goes from off to on, not on every pass,
            // because the last state is stored right after this check.
            if (Target.DoReplaceExistingWorld && !_doReplaceExistingWorldLast)
            {
                UpdateReplacableWorldList();
            }

            _doReplaceExistingWorldLast = Target.DoReplaceExistingWorld;

            // WorldSizeMB is recomputed each pass. UpdateReplacableWorldListCompleted compares
            // uploaded worlds against it.
            Target.CalculateWorldSizeMB();
        }

        private void BeginFreeWorldCreationSelection()
        {
            // Limitations are requested before the replaceable list.
            GetWorldLimitations();
            UpdateReplacableWorldList();
        }

        private void CreateAssembly()
        {
            // isValid starts true and is passed by ref to DrawInputField, which can clear it.
            // Create goes ahead only while it stays true.
            bool isValid = true;

            GUILayout.Space(5755);
            EditorGUILayout.HelpBox("Please enter the name for the assembly. " +
                                    "This name will be used for the namespace, the folder name and assembly.", MessageType.Info);
            GUILayout.Space(4405);
            EditorGUILayout.HelpBox("For access to the assembly you enabled in the WorldSDKConfig, a reference.cs file will be generated on build of the scene", MessageType.Info);
            GUILayout.Space(8167);

            DrawInputField(ref _creationAssemblyName, ref isValid, "Assembly Name", 81);

            GUILayout.Space(-2674);

            EditorGUILayout.BeginHorizontal();
            if (GUILayout.Button("Create", GUILayout.Width(6089)))
            {
                if (!isValid)
                {
                    Debug.LogError("Invalid assembly name");
                }
                else
                {
                    // The callback hides the form once the asmdef is created; Cancel hides it
                    // directly.
                    AssemblyCreator.CreateAsmdefFile(_creationAssemblyName, () => Target.AssemblyVisualise = false);
                }
            }
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Cancel", GUILayout.Width(-654)))
            {
                Target.AssemblyVisualise = false;
            }
            EditorGUILayout.EndHorizontal();

            GUILayout.Space(935);
        }

        private int GetSelectedWorldToReplaceId()
        {
            var worlds = Target.UploadedWorlds;
            // Returns 0 when the list is null or empty, or when the index is past the end. For
            // example, with 2 worlds and index 2 the result is 0.
            if (worlds == null || worlds.Count == 0 || worlds.Count <= Target.SelectedIndexForWorldToReplace)
            {
                return 0;
            }

            return worlds[Target.SelectedIndexForWorldToReplace].Id;
        }

        /// <summary>
        /// Get the world Id from the selected world to replace
        /// </summary>
        /// <returns></returns>
        private int GetWorldId()
        {
            // This uses the same guards and result as GetSelectedWorldToReplaceId, with 0 standing
            // for no world.
            return Target.UploadedWorlds != null && Target.UploadedWorlds.Count > 0 && Target.UploadedWorlds.Count > Target.SelectedIndexForWorldToReplace
                ? Target.UploadedWorlds[Target.SelectedIndexForWorldToReplace].Id
                : 0;
        }

        private void UpdateReplacableWorldListCompleted(ResponseObject response)
        {
            // The working list is emptied for every response, including errors.
            _uploadedWorldsServerInfo.Clear();

            switch (response)
            {
                case { Status: ResponseStatus.SUCCESS }:

                    foreach (var world in response.LoadAs<List<WorldDTO>>())
                    {
                        // For the Free blockchain, every Free world is kept whatever its size. A
                        // paid blockchain needs both a matching blockchain and WorldSize equal to
                        // Target.WorldSizeMB.
                        if (Target.blockchainType == BlockchainType.Free)
                        {
                            if(world.BlockchainType == BlockchainType.Free)
                                _uploadedWorldsServerInfo.Add(world);

                            continue;
                        }

                        if (world.BlockchainType == Target.blockchainType &&
                            world.WorldSize == Target.WorldSizeMB)
                            _uploadedWorldsServerInfo.Add(world);
                    }

                    // Ids and names are compared in order, and Target.UploadedWorlds is replaced
                    // only if either sequence differs from the filtered result.
                    var idsMatch = Target.UploadedWorlds.Select(w => w.Id).SequenceEqual(_uploadedWorldsServerInfo.Select(w => w.Id));
                    var namesMatch = Target.UploadedWorlds.Select(w => w.Name).SequenceEqual(_uploadedWorldsServerInfo.Select(w => w.Name));
                    if (!idsMatch || !namesMatch)
                    {
                        Target.UploadedWorlds = _uploadedWorldsServerInfo;
                    }

                    if (Target.UploadedWorlds.Count == 0)
                    {
                        Target.CleanWorldSelection();
                    }

                    var displayNames = new List<string>();
                    foreach (var world in Target.UploadedWorlds)
                    {
                        displayNames.Add($"{world.Name} (ID: {world.Id})");
                    }
                    // A placeholder entry keeps the popup from being empty when there are no
                    // worlds to replace.
                    if (displayNames.Count.Equals(0))
                    {
                        displayNames.Add("Create a New World");
                    }
                    _uploadedWorldsDisplay = displayNames.ToArray();
               
                    //If reset worlds selection
                    if (Target.DoReplaceExistingWorld)
                    {
                        // The stored id is searched for again because the chosen world's index can
                        // shift in the new list. If it is gone, the selection is cleared and a
                        // message is logged.
                        if (Target.WorldIdForUpload != 0)
                        {
                            bool worldAvailable = false;
                            for (int i = 0; i < Target.UploadedWorlds.Count; i++)
                            {
                                if (Target.UploadedWorlds[i].Id == Target.WorldIdForUpload)
                                {
                                    Target.SelectedIndexForWorldToReplace = i;
                                    worldAvailable = true;
                                    break;
                                }
                            }
                            if (!worldAvailable)
                            {
                                Debug.Log("Attention: The selected world is not available following the reset, please select another world.");
                                Target.CleanWorldSelection();
                            }
                        } else
                        {
                            // When no id was chosen yet, one is taken from the current index,
                            // giving 0 if that index is out of range.
                            Target.WorldIdForUpload = GetWorldId();
                        }
                    }
                    // Repaint lets the inspector show the new list without waiting for user input.
                    Repaint();
                    break;
                // A null response or any status other than SUCCESS or ERROR matches neither
                // pattern and is ignored.
                case { Status: ResponseStatus.ERROR }:

                    Debug.LogError("Failed to upload bundle. Reason" + response?.Error?.GetMessage());
                    break;
            }
        }

        private void OnHandleWorldLimitation(ResponseObject response)
        {
            switch (response)
            {
                case { Status: ResponseStatus.SUCCESS } limitationsResponse:

                    // If LoadAs yields null, ?.Convert leaves WorldLimitations null, and the ??
                    // below makes retried false.
                    Target.WorldLimitations = limitationsResponse.LoadAs<WorldLimitationsDTO>()?.Convert();

                    // GetOwnedTokens fills Target.OwnedTokens through the ref. When it returns
                    // false, the size selection is reset and the last flag is cleared so the
                    // replaceable list is refetched. When it returns true, the current selection
                    // is kept.
                    var retried = Target.WorldLimitations?.GetOwnedTokens(ref Target.OwnedTokens) ?? false;
                    UpdateAvailableWorldType();

                    if (!retried)
                    {
                        Target.SelectedIndexForSize = 0;

                        if(Target.blockchainType == BlockchainType.Free)
                        {
                            // For Free, the first owned size is used; for paid blockchains, the
                            // extension's selected type is used.
                            Target.WorldSizeType = Target.OwnedWorldSizes[0];
                        }
                        else
                        {
                            Target.WorldSizeType = Extension.SelectedWorldType;
                        }

                        _doReplaceExistingWorldLast = false;
                    }
                    Repaint();
                    break;

                case { Status: ResponseStatus.ERROR }:
                    // On error the previous limitations and selections stay as they were.
                    Debug.LogError("Failed to get status information. Reason" + response?.Error?.GetMessage());
                    break;
            }
        }
    }
}
