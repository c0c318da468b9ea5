using RaldaVio.User.Authentication;

namespace RaldaVio.SDK.Editor.Controllers
{
    public partial class LoginController
    {
        /// <summary>A field only the two-factor answer of the login call holds: its presence marks that answer.</summary>
        private const string TwoFactorForLoginKey = nameof(TwoFactorDTO.PhoneNumberForTwoFactor);
    }
}
