/*
 * Contract for objects that validate themselves and can supply a default value of type T.
 */
namespace RaldaVio.Common.Validation
{
    public interface IValidation<T>
    {
        T GetDefault();

		ValidationResult Validate();
    }
}
