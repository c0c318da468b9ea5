/*
 * Holds an import avatar id and a creator user id as a Unity asset that can be created from the
 * editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ScriptableObjects", menuName = "ScriptableObjects/ReuploadConfigScriptableObject", order = 1)]
public class ReuploadConfigScriptableObject : ScriptableObject
{
    public int ImportAvatarId;
    public string CreatorUserId;
}
