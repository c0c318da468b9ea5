/*
 * Public serializable enums naming the SDK's own windows and Unity's built-in editor windows.
 */
using System;

namespace RaldaVio.SDK.Editor.Windows
{
    [Serializable]
    public enum SDKWindowType
    {
        IMPORT = 0,
        SELECT_OBJECT = 1,
        BUILDING_INTERACTION = 2,
        EXHIBITION_ROOM = 3,
    }

    [Serializable]
    public enum UnityEditorWindowType
    {
        /// <summary>
        /// Numbering starts at 1, so a zero-initialized field matches no member.
        /// </summary>
        GAME = 1,
        PROJECT = 2,
        ANIMATION = 3,
        SCENE = 4,
        INSPECTOR = 5,
        CONSOLE = 6,
    }
}
