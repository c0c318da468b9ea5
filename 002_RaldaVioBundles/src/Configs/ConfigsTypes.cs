/*
 * Value type of an animation transition parameter, kind of a menu button, and hand gesture kind.
 */
namespace RaldaVio.Bundles.Configs
{
    public enum TransitionValueType
    {
        Int,
        Float,
        Bool
    }

    /// <summary>
    /// TransitionThreshold sets the parameter to the button's TransitionValue; Range moves it
    /// between MinTransitionValue and MaxTransitionValue.
    /// </summary>
    public enum MenuButtonType
    {
        TransitionThreshold,
        Range
    }

    public enum GestureType
    {
        NONE,
        Victory,
        Point,
        Right,
        Sit,
        Fall,
        Squat,
        Jump
    }
}
