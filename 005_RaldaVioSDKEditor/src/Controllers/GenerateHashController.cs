/*
 * Declares an empty controller class whose only member is a parameterless constructor.
 */
namespace RaldaVio.SDK.Editor.Controllers
{
    public class GenerateHashController
    {
        public GenerateHashController()
        {
        }
    }
}
