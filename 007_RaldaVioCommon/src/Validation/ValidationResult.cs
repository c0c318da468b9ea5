/*
 * Outcome of a self-validation: whether it passed and why not.
 */
namespace RaldaVio.Common.Validation
{
	public class ValidationResult
	{
		public bool IsValid;
		public string Message;
	}
}
