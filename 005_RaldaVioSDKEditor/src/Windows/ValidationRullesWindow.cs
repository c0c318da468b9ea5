/*
 * Declares an SDKWindow subclass that adds no members of its own.
 */
namespace RaldaVio.SDK.Editor.Windows
{
    public class ValidationRullesWindow : SDKWindow
    {
        public ValidationRullesWindow()
        {
        }
    }
}
